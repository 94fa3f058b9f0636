/*
 * Request and constant types for certificate work: two report type names, plus payloads for
 * exporting, generating, looking up and saving certificate templates. Every payload carries a
 * Token string, and none of the types has behavior.
 */
using System.Web;

namespace UspStandardWeb.Models
{
    /// <summary>
    /// Represents a CertificateReportType class
    /// </summary>
    public class CertificateReportType
    {
        public const string BumpReport = "BumpReport";

        public const string CalReport = "CalReport";
    }

    /// <summary>
    /// Represents a ExportBumpCalRequestHeader class
    /// </summary>
    public class ExportBumpCalRequestHeader
    {
        public string Token { get; set; }

        public string FolderLocation { get; set; }

        /// <summary>
        /// AllowHtml lets MVC model binding accept markup in Content without request validation
        /// rejecting it. The other properties here stay under that validation.
        /// </summary>
        [System.Web.Mvc.AllowHtml]
        public string Content { get; set; }

        public string deviceSerialNo { get; set; }

        public int TestType { get; set; }

        public int Id { get; set; }
    }

    /// <summary>
    /// Represents a InvokeCertificateGenerateRquestHeader class
    /// </summary>
    public class InvokeCertificateGenerateRquestHeader
    {
        public string Token { get; set; }

        public int Id { get; set; }

        public string SerialNumber { get; set; }
    }

    /// <summary>
    /// Represents a CertificateTemplateDetailsRequestHeader class
    /// </summary>
    public class CertificateTemplateDetailsRequestHeader
    {
        public string Token { get; set; }

        public int Id { get; set; }
    }

    /// <summary>
    /// Represents a SaveCertificateTemplateRequestHeader class
    /// </summary>
    public class SaveCertificateTemplateRequestHeader
    {
        public string Token { get; set; }

        public int Id { get; set; }

        public int TestType { get; set; }

        public string Name { get; set; }

        public int Orientation { get; set; }

        public string Logo { get; set; }

        public bool IsDefault { get; set; }

        public string Sections { get; set; }
        
        /// <summary>
        /// Plain bool, so it binds as false when the request omits it.
        /// </summary>
        public bool IsHeaderLogoFullWidth { get; set; }        
    }
}
