/*
 * Carries the Id and SerialNumber that BumpCalCertificateApi.GenerateCertificate sends, plus a
 * TestType enum value.
 */
using System.Web;
using WebRole1.UIModels.UserUIModel;

namespace UspStandardWeb.Models
{
    public class InvokeCertificateGenerateRquestHeader
    {
        #region filed
        public ulong Id { get; set; }
        public string SerialNumber { get; set; }
        public testtype TestType { get; set; }
        #endregion
    }
}

namespace WebRole1.UIModels.UserUIModel
{
    /// <summary>
    /// Numbering starts at 1, so a default testtype value of 0 matches no member.
    /// </summary>
    public enum testtype
    {
        [System.ComponentModel.Description("DTT_CALIBRATION")]
        DTT_CALIBRATION = 1,
        [System.ComponentModel.Description("DTT_BUMPTEST")]
        DTT_BUMPTEST = 2
    }


}
