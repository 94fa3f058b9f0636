 /*
  * Every action follows the same gate-then-delegate path. A blank Token yields errorLogin, and a
  * token that Helper.IsValidRequest rejects yields errorTechnical. Otherwise a fresh
  * BumpCalCertificateApi does the work, and Newtonsoft serializes its result and reparses it into
  * the JObject the action returns. A null result or any exception also becomes errorTechnical, so
  * the caller gets a JSON body instead of an unhandled error page. Apart from the static logger
  * nothing is kept between requests, and only the save, read and delete calls also pass a new Guid
  * to the business layer.
  */
 using log4net;
using System;
using System.Web;
using System.Web.Mvc;
using UspStandardWeb.Helpers;
using Newtonsoft.Json;
using com.honeywell.usp.message.models.errorcode;
using Newtonsoft.Json.Linq;
using UspStandardWeb.Models;
using com.honeywell.usp.common.applicationlogger;
using UspStandardWeb.BusinessLayers.UserHandler;
using UspStandardWeb.BusinessLayers;
using com.honeywell.usp.message.operations.database;
using UspStandardWeb.BusinessLayers.CertificateHandler;
using com.honeywell.usp.message.operations.deviceupload;
using com.honeywell.usp.message.models.common;

namespace UspStandardWeb.Controllers.ApiControllers
{
    /// <summary>
    /// Saves, reads and deletes certificate templates and generates or exports bump/calibration certificates
    /// </summary>
    public class CertificateController : Controller
    {
        /// <summary>
        /// Static log4net logger named after the declaring type, which is found through reflection,
        /// so it is created once and carries this controller's full type name.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// takes in all the details from the UI and sends to the DatAccess layer to be sotred.
        /// </summary>
        /// <param name="saveTemplateJson"></param>
        /// <returns></returns>
        [HttpPost]
        public JObject SaveTemplate(SaveCertificateTemplateRequestHeader saveTemplateJson)
        {
            // The try also covers the token checks, so a null request header, whose Token read
            // would throw, ends in the logged errorTechnical response too.
            try
            {

                // This check runs first so that a missing or whitespace-only token is reported as
                // errorLogin, a code kept apart from the errorTechnical used for a token that is
                // present but rejected.
                if (string.IsNullOrWhiteSpace(saveTemplateJson.Token))
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.errorLogin)));
                }

                // Helper.IsValidRequest decides whether the token is accepted. A rejection returns
                // the same errorTechnical code used for failures further down, so the code alone
                // does not tell the two apart.
                if (!Helper.IsValidRequest(saveTemplateJson.Token))
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.errorTechnical)));
                }

                // The business-layer object is created per request and the controller keeps no
                // reference to it after the action returns.
                var certificateTemplateResponseBeingSaved = new BumpCalCertificateApi();

                // Guid.NewGuid() gives each call a fresh value, so two saves of identical input
                // still pass different Guids to SaveTemplate.
                CommonResponse dat = certificateTemplateResponseBeingSaved.SaveTemplate(saveTemplateJson, Guid.NewGuid());

                // Without this check, SerializeObject(null) gives "null", which JObject.Parse
                // rejects, and the request would end in the catch block instead of this branch.
                if (dat != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(dat));
                }
                else
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.errorTechnical)));
                }
            }
            catch (Exception ex)
            {
                // Logs through ApplicationLogger with the method name as prefix, then swallows the
                // exception so the endpoint still answers with a JSON error.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, message: "CertificateController - SaveTemplate: " + ex.Message);
                return JObject.Parse(JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.errorTechnical)));
            }
        }




        /// <summary>
        /// Returns template details behind the same token gate as SaveTemplate, passing the
        /// business layer's GetCertificateTemplateResponse through unchanged as JSON whenever it is
        /// non-null.
        /// </summary>
        [HttpPost]
        public JObject GetTemplateDetails(CertificateTemplateDetailsRequestHeader certificateTemplatRequestHeader)
        {
            try
            {

                if (string.IsNullOrWhiteSpace(certificateTemplatRequestHeader.Token))
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.errorLogin)));
                }

                if (!Helper.IsValidRequest(certificateTemplatRequestHeader.Token))
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.errorTechnical)));
                }

                var certificateTemplateResponseGetTemplateDetails = new BumpCalCertificateApi();

                GetCertificateTemplateResponse dat = certificateTemplateResponseGetTemplateDetails.GetTemplateDetails(certificateTemplatRequestHeader, Guid.NewGuid());
                
                if (dat != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(dat));
                }
                else
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.errorTechnical)));
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, message: "CertificateController - GetTemplateDetails: " + ex.Message);
                return JObject.Parse(JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.errorTechnical)));
            }
        }        


        /// <summary>
        /// Deletes a template identified by the same header type that GetTemplateDetails takes and
        /// returns the business layer's CommonResponse; its gate, null handling and catch match the
        /// other actions.
        /// </summary>
        [HttpPost]
        public JObject DeleteTemplate(CertificateTemplateDetailsRequestHeader certificateTemplatRequestHeader)
        {
            try
            {

                if (string.IsNullOrWhiteSpace(certificateTemplatRequestHeader.Token))
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.errorLogin)));
                }

                if (!Helper.IsValidRequest(certificateTemplatRequestHeader.Token))
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.errorTechnical)));
                }

                var certificateTemplateResponseGetTemplateDetails = new BumpCalCertificateApi();

                CommonResponse dat = certificateTemplateResponseGetTemplateDetails.DeleteTemplate(certificateTemplatRequestHeader, Guid.NewGuid());

                if (dat != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(dat));
                }
                else
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.errorTechnical)));
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, message: "CertificateController - DeleteTemplate: " + ex.Message);
                return JObject.Parse(JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.errorTechnical)));
            }
        }


        /// <summary>
        /// Generates a certificate from the request and returns the ExportDeviceLogResponse as
        /// JSON; unlike the template actions, it passes no Guid to the business layer.
        /// </summary>
        [HttpPost]
        public JObject generateBumpCalReport(InvokeCertificateGenerateRquestHeader certificateTemplatRequestHeader)
        {
            try
            {

                if (string.IsNullOrWhiteSpace(certificateTemplatRequestHeader.Token))
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.errorLogin)));
                }

                if (!Helper.IsValidRequest(certificateTemplatRequestHeader.Token))
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.errorTechnical)));
                }

                var certificateTemplateResponseGetTemplateDetails = new BumpCalCertificateApi();

                // GenerateCertificate receives only the request header; a null result falls to the
                // same errorTechnical branch as the other actions.
                ExportDeviceLogResponse dat = certificateTemplateResponseGetTemplateDetails.GenerateCertificate(certificateTemplatRequestHeader);

                if (dat != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(dat));
                }
                else
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.errorTechnical)));
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, message: "CertificateController - SaveTemplate: " + ex.Message);
                return JObject.Parse(JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.errorTechnical)));
            }
        }

        /// <summary>
        /// Exports a certificate for the request header and returns the CommonResponse; like
        /// generateBumpCalReport, it passes no Guid.
        /// </summary>
        [HttpPost]
        public JObject exportBumpCalReport(ExportBumpCalRequestHeader certificateTemplatRequestHeader)
        {
            try
            {

                if (string.IsNullOrWhiteSpace(certificateTemplatRequestHeader.Token))
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.errorLogin)));
                }

                if (!Helper.IsValidRequest(certificateTemplatRequestHeader.Token))
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.errorTechnical)));
                }

                var certificateTemplateResponseGetTemplateDetails = new BumpCalCertificateApi();

                CommonResponse dat = certificateTemplateResponseGetTemplateDetails.ExportCertificate(certificateTemplatRequestHeader);

                if (dat != null)
                {
                    return JObject.Parse(JsonConvert.SerializeObject(dat));
                }
                else
                {
                    return JObject.Parse(JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.errorTechnical)));
                }
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, message: "CertificateController - SaveTemplate: " + ex.Message);
                return JObject.Parse(JsonConvert.SerializeObject(new CustomErrorCode<ErrorCodeTable>(ErrorCodeTable.errorTechnical)));
            }
        }
    }
}
