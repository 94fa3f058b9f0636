using com.honeywell.usp.message.operations.database;
using com.honeywell.usp.message.operations.models;
using System;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace UspStandardWeb.Models
{
    /// <summary>
    /// Sections is a comma-separated list of section numbers that SaveTemplate parses into
    /// integers, for example "1,2,4". Leave it null for no sections. An empty or non-numeric entry
    /// makes the save fail and return null.
    /// </summary>
    public class SaveCertificateTemplateRequestHeader
    {
        /// <summary>
        /// Name of the certificate template
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Type of test certificate(2-Bump,1-Calibration)
        /// </summary>
        public int TestType { get; set; }

        /// <summary>
        /// Orientation of the test certificate 
        ///Portrait=0,Landscape=1
        /// </summary>
        public int Orientation { get; set; }

        /// <summary>
        /// Logo of the test certificate in base64
        /// </summary>
        public string Logo { get; set; }

        /// <summary>
        /// Id of template(0 for new template)
        /// </summary>
        public ulong Id { get; set; }

        /// <summary>
        /// Sections present in certificate template(1->Header ,2->Scan informagtion ,3->Summary 4->Footer)
        /// </summary>
        public string Sections { get; set; }

        /// <summary>
        /// Is Default  certificate template
        /// </summary>
        public bool IsDefault { get; set; }

        /// <summary>
        /// Is logo displayed in header is of full width 
        /// </summary>
        public bool IsHeaderLogoFullWidth { get; set; }

    }
}
