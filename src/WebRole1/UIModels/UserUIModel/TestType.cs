namespace WebRole1.UIModels.UserUIModel
{
    /// <summary>
    /// Values 1 and 2 are explicit and match the TestType integers in
    /// SaveCertificateTemplateRequestHeader, where 1 is calibration and 2 is bump.
    /// Models/InvokeCertificateGenerateRequestHeader.cs declares it too; that file stays out of
    /// the build (its request class is repeated, fuller, in Models/CertificateReportModel.cs).
    /// </summary>
    public enum testtype
    {
        [System.ComponentModel.Description("DTT_CALIBRATION")]
        DTT_CALIBRATION = 1,
        [System.ComponentModel.Description("DTT_BUMPTEST")]
        DTT_BUMPTEST = 2
    }
}
