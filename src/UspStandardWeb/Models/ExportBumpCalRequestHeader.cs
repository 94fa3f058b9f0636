/*
 * Holds the export request fields that BumpCalCertificateApi.ExportCertificate copies into its
 * message.
 */
using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.operations.models;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace UspStandardWeb.Models
{
    public class ExportBumpCalRequestHeader
    {
        public string Content { get; set; }
        public string FolderLocation { get; set; }
        public string deviceSerialNo { get; set; }
        public int TestType { get; set; }
        /// <summary>
        /// Sent on as the message's TemplateId, not as a device id.
        /// </summary>
        public ulong Id { get; set; }
    }
}
