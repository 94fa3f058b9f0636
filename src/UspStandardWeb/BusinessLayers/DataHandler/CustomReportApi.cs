/*
 * Wraps report template and report display setting operations. Each public method builds or
 * forwards a request message, sends it through ApiPost.SendMessage with no token, and reshapes the
 * reply for the web layer. The four display setting methods return an anonymous object holding
 * ErrorCode and a ResponseData with only Heading and ReportHeaderLogo. The template and field
 * lookups return the whole reply as a JObject, GenerateReports returns the typed response, and
 * GenerateCsv returns only a path. Every public method catches all exceptions, logs the stack
 * trace, the message and the inner message through ApplicationLogger, and returns null.
 */
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.database;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Reflection;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.DataHandler
{
    public class CustomReportApi
    {
        #region Report Header

        /// <summary>
        /// log4net logger keyed to the declaring type, resolved once by reflection when the static
        /// field is initialized.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger
            (MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Get Report Display Setting
        /// </summary>
        /// <returns></returns>
        public object GetReportDisplaySetting()
        {
            try
            {
                // Sends an empty request. The reply carries a template collection, and its first
                // entry holds the display setting.
                GetReportDisplaySetting reportDisplaySetting = ApiPost.SendMessage<GetReportDisplaySetting, GetReportDisplaySetting>(
                new GetReportDisplaySetting(), null);
                if (reportDisplaySetting == null)
                {
                    return null;
                }

                // Only the first template in the reply is read, and an empty collection gives a
                // null heading. If CustomReportTemplate itself is null, FirstOrDefault throws
                // ArgumentNullException, and the catch block turns that into a null result.
                string heading = reportDisplaySetting.CustomReportTemplate.FirstOrDefault()
                    ?.ReportDisplaySetting?.ReportHeading;

                // The shape {ErrorCode, ResponseData: {Heading, ReportHeaderLogo}} is the same in
                // all four display setting methods, so callers can read their results alike. Each
                // value is the first template's setting, or null when any link in the chain is
                // missing.
                return new
                {
                    ErrorCode = reportDisplaySetting.ErrorCode,
                    ResponseData = new
                    {
                        Heading = heading == null ? null : heading,
                        ReportHeaderLogo = reportDisplaySetting.CustomReportTemplate.FirstOrDefault()?.ReportDisplaySetting?.ReportHeaderLogo != null ?
                        reportDisplaySetting.CustomReportTemplate.FirstOrDefault().ReportDisplaySetting.ReportHeaderLogo : null
                    }
                };
            }
            catch (Exception exception)
            {
                // Packs the stack trace, the message and the inner exception's message into one
                // log text. When there is no inner exception, an empty string takes its place.
                var message = string.Format("StakTrace:{0},Message:{1},InnerException:{2}", exception.StackTrace, exception.Message, exception.InnerException?.Message ?? string.Empty);

                ApplicationLogger.Instance.LogEntry(LogLevel.Error, exception, 0, string.Empty,
                    "GetGetReportDisplaySetting", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DataHandler\\CustomReportApi.cs", 48, message, string.Empty);

                return null;
            }

        }

        /// <summary>
        /// Save Report Display Setting
        /// </summary>
        /// <param name="reportDisplaySetting"></param>
        /// <returns></returns>
        public object SaveReportDisplaySetting(CreateReportDisplaySetting reportDisplaySetting)
        {
            try
            {
                // The caller's request is sent unchanged, and only ErrorCode, heading and logo are
                // taken from the reply's template. The reply is not checked for null: a null reply
                // throws when ErrorCode is read, and the catch block returns null.
                CreateReportDisplaySetting reportDisplaySettingResponse = ApiPost.SendMessage<CreateReportDisplaySetting,
                    CreateReportDisplaySetting>(reportDisplaySetting, null);
                return new
                {
                    ErrorCode = reportDisplaySettingResponse.ErrorCode,
                    ResponseData = new
                    {
                        Heading = reportDisplaySettingResponse.CustomReportTemplate?.ReportDisplaySetting?.ReportHeading == null ? 
                        null : reportDisplaySettingResponse.CustomReportTemplate?.ReportDisplaySetting?.ReportHeading,
                        ReportHeaderLogo = reportDisplaySettingResponse.CustomReportTemplate?.ReportDisplaySetting?.ReportHeaderLogo != null ?
                        reportDisplaySettingResponse.CustomReportTemplate?.ReportDisplaySetting.ReportHeaderLogo : null
                    }
                };
            }
            catch (Exception exception)
            {
                // Same log text layout as in the other catch blocks: stack trace, message, then
                // the inner message or an empty string.
                var message = string.Format("StakTrace:{0},Message:{1},InnerException:{2}", exception.StackTrace, exception.Message, exception.InnerException?.Message ?? string.Empty);

                ApplicationLogger.Instance.LogEntry(LogLevel.Error, exception, 0, string.Empty,
                    "GetGetReportDisplaySetting", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DataHandler\\CustomReportApi.cs", 77, message, string.Empty);
                return null;
            }

        }

        /// <summary>
        /// Save Report Remove Display Setting
        /// </summary>
        /// <param name="customReportTemplate"></param>
        /// <returns></returns>
        public object RemoveReportDisplaySetting(CustomReportTemplate customReportTemplate)
        {
            try
            {
                // A fresh template is built from the argument, so the remove request carries only
                // ReportId, ReportName, ReportType, the heading and the logo. Any other data on
                // the argument is left out. A null argument or a null ReportDisplaySetting throws
                // during this construction, and the method returns null.
                RemoveReportDisplaySetting reportDisplaySettingResponse = ApiPost.SendMessage<RemoveReportDisplaySetting, RemoveReportDisplaySetting>(
                new RemoveReportDisplaySetting() { CustomReportTemplate = new CustomReportTemplate()
                {
                    ReportId = customReportTemplate.ReportId,
                    ReportName = customReportTemplate.ReportName,
                    ReportType = customReportTemplate.ReportType,
                    ReportDisplaySetting = new ReportDisplaySetting()
                    {
                        ReportHeading = customReportTemplate.ReportDisplaySetting.ReportHeading,
                        ReportHeaderLogo = customReportTemplate.ReportDisplaySetting.ReportHeaderLogo
                    }
                } }, null);
                // The reply goes through the same projection as save and update. A null reply
                // throws on ErrorCode and ends in the catch block.
                return new
                {
                    ErrorCode = reportDisplaySettingResponse.ErrorCode,
                    ResponseData = new
                    {
                        Heading = reportDisplaySettingResponse.CustomReportTemplate?.ReportDisplaySetting?.ReportHeading == null ?
                        null : reportDisplaySettingResponse.CustomReportTemplate?.ReportDisplaySetting?.ReportHeading,
                        ReportHeaderLogo = reportDisplaySettingResponse.CustomReportTemplate?.ReportDisplaySetting?.ReportHeaderLogo != null ?
                        reportDisplaySettingResponse.CustomReportTemplate?.ReportDisplaySetting.ReportHeaderLogo : null
                    }
                };
            }
            catch (Exception exception)
            {
                var message = string.Format("StakTrace:{0},Message:{1},InnerException:{2}", exception.StackTrace, exception.Message, exception.InnerException?.Message ?? string.Empty);

                ApplicationLogger.Instance.LogEntry(LogLevel.Error, exception, 0, string.Empty,
                    "GetGetReportDisplaySetting", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DataHandler\\CustomReportApi.cs", 119, message, string.Empty);
                return null;
            }

        }

        /// <summary>
        /// Update the Report Display setting
        /// </summary>
        /// <param name="reportDisplaySetting"></param>
        /// <returns></returns>
        public object UpdateReportDisplaySetting(UpdateReportDisplaySetting reportDisplaySetting)
        {
            try
            {
                // Forwarded as is, like the save request. The reply is reduced to ErrorCode,
                // heading and logo in the same way.
                UpdateReportDisplaySetting reportDisplaySettingResponse = ApiPost.SendMessage<UpdateReportDisplaySetting, UpdateReportDisplaySetting>(
                reportDisplaySetting, null);
                return new
                {
                    ErrorCode = reportDisplaySettingResponse.ErrorCode,
                    ResponseData = new
                    {
                        Heading = reportDisplaySettingResponse.CustomReportTemplate?.ReportDisplaySetting?.ReportHeading == null ?
                        null : reportDisplaySettingResponse.CustomReportTemplate?.ReportDisplaySetting?.ReportHeading,
                        ReportHeaderLogo = reportDisplaySettingResponse.CustomReportTemplate?.ReportDisplaySetting?.ReportHeaderLogo != null ?
                        reportDisplaySettingResponse.CustomReportTemplate?.ReportDisplaySetting?.ReportHeaderLogo : null
                    }
                };
            }
            catch (Exception exception)
            {
                var message = string.Format("StakTrace:{0},Message:{1},InnerException:{2}", exception.StackTrace, exception.Message, exception.InnerException?.Message ?? string.Empty);

                ApplicationLogger.Instance.LogEntry(LogLevel.Error, exception, 0, string.Empty,
                    MethodBase.GetCurrentMethod().Name, "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DataHandler\\CustomReportApi.cs", 150, message, string.Empty);
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Get all report templates from the database
        /// </summary>
        /// <returns></returns>
        public JObject GetCustomReportTemplates()
        {
            try
            {
                // Sends an empty list request. The whole reply, with its template collection and
                // error code, becomes a JObject without filtering.
                GetCustomReportTemplatList reportDisplayResponse = ApiPost.SendMessage<GetCustomReportTemplatList, GetCustomReportTemplatList>(
                new GetCustomReportTemplatList(), null);
                if (reportDisplayResponse == null)
                {
                    return null;
                }
                return JObject.Parse(JsonConvert.SerializeObject(reportDisplayResponse));
            }
            catch (Exception exception)
            {
                var message = string.Format("StakTrace:{0},Message:{1},InnerException:{2}", exception.StackTrace, exception.Message, exception.InnerException?.Message ?? string.Empty);

                ApplicationLogger.Instance.LogEntry(LogLevel.Error, exception, 0, string.Empty,
                    MethodBase.GetCurrentMethod().Name, "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DataHandler\\CustomReportApi.cs", 175, message, string.Empty);
                return null;
            }
        }

        /// <summary>
        /// Get report templates by report type
        /// </summary>
        /// <param name="reportType"></param>
        /// <returns></returns>
        public JObject GetReportTemplatesByType(string reportType)
        {
            try
            {
                // string.Equals here is ordinal and case-sensitive. "BumpReport" and "CalReport"
                // go to the certificate template API, while "bumpreport" or any other spelling
                // falls to the custom template lookup. A null reportType throws on the Equals call
                // and is turned into a null result.
                if (reportType.Equals("BumpReport") || reportType.Equals("CalReport"))
                {
                    CertificateHandler.BumpCalCertificateApi bumpCal = new CertificateHandler.BumpCalCertificateApi();
                    // The certificate handler returns a GetTestCertificateTemplateList. It is
                    // serialized the same way as the custom list, so callers get a JObject from
                    // either branch.
                    GetTestCertificateTemplateList reportTemplate = bumpCal.GetTestCertificateTemplatesByType(reportType);
                    if (reportTemplate == null)
                    {
                        return null;
                    }
                    return JObject.Parse(JsonConvert.SerializeObject(reportTemplate));
                }
                else
                {
                    // The private helper has no try block of its own. Its exceptions are logged
                    // and turned into null by the catch below.
                    return GetCustomReportTemplateByType(reportType);
                }

            }
            catch (Exception exception)
            {
                var message = string.Format("StakTrace:{0},Message:{1},InnerException:{2}", exception.StackTrace, exception.Message, exception.InnerException?.Message ?? string.Empty);

                ApplicationLogger.Instance.LogEntry(LogLevel.Error, exception, 0, string.Empty,
                    MethodBase.GetCurrentMethod().Name, "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DataHandler\\CustomReportApi.cs", 204, message, string.Empty);
                return null;
            }
        }

        /// <summary>
        /// Get report templates by template name and report type
        /// </summary>
        /// <param name="templateName"></param>
        /// <param name="reportType"></param>
        /// <returns></returns>
        public JObject GetReportTemplatesByNameType(string templateName, string reportType)
        {
            try
            {
                // The reply type is CustomReportTemplate itself, so the JObject holds one template
                // rather than a list wrapper. Name and type are passed through unchecked.
                CustomReportTemplate reportTemplate = ApiPost.SendMessage<GetCustomReportTemplateByNameReportType, CustomReportTemplate>(
                new GetCustomReportTemplateByNameReportType() { TemplateName = templateName, ReportType = reportType }, null);
                if (reportTemplate == null)
                {
                    return null;
                }
                return JObject.Parse(JsonConvert.SerializeObject(reportTemplate));
            }
            catch (Exception exception)
            {
                var message = string.Format("StakTrace:{0},Message:{1},InnerException:{2}", exception.StackTrace, exception.Message, exception.InnerException?.Message ?? string.Empty);

                ApplicationLogger.Instance.LogEntry(LogLevel.Error, exception, 0, string.Empty,
                    "GetReportTemplatesByType", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DataHandler\\CustomReportApi.cs", 232, message, string.Empty);
                return null;
            }
        }


        /// <summary>
        /// Get fields
        /// </summary>
        /// <returns></returns>
        public JObject GetAllFields()
        {
            try
            {
                // Sends an empty request and converts the whole reply to a JObject. A null reply
                // returns null.
                GetAllAvailableFields reportDisplayResponse = ApiPost.SendMessage<GetAllAvailableFields, GetAllAvailableFields>(
                new GetAllAvailableFields(), null);
                if (reportDisplayResponse == null)
                {
                    return null;
                }
                return JObject.Parse(JsonConvert.SerializeObject(reportDisplayResponse));
            }
            catch (Exception exception)
            {
                var message = string.Format("StakTrace:{0},Message:{1},InnerException:{2}", exception.StackTrace, exception.Message, exception.InnerException?.Message ?? string.Empty);

                ApplicationLogger.Instance.LogEntry(LogLevel.Error, exception, 0, string.Empty,
                    MethodBase.GetCurrentMethod().Name, "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DataHandler\\CustomReportApi.cs", 255, message, string.Empty);
                return null;
            }
        }

        /// <summary>
        /// Generate reports
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public GenerateCustomReportResponse GenerateReports(string data)
        {
            try
            {
                // data must be JSON that deserializes into a CustomReportTemplate. Malformed JSON
                // throws during deserialization, and the exception is logged and turned into null.
                // The typed response is returned directly, without a JObject conversion.
                return ApiPost.SendMessage<GenerateCustomReport, GenerateCustomReportResponse>(
                new GenerateCustomReport() { CustomReportTemplate = JsonConvert.DeserializeObject<CustomReportTemplate>(data) }, null);
            }
            catch (Exception exception)
            {
                var message = string.Format("StakTrace:{0},Message:{1},InnerException:{2}", exception.StackTrace, exception.Message, exception.InnerException?.Message ?? string.Empty);

                ApplicationLogger.Instance.LogEntry(LogLevel.Error, exception, 0, string.Empty,
                    MethodBase.GetCurrentMethod().Name, "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DataHandler\\CustomReportApi.cs", 275, message, string.Empty);
                return null;
            }
        }

        /// <summary>
        /// Generate csv
        /// </summary>
        /// <param name="data"></param>
        /// <param name="reportType"></param>
        /// <param name="fileType"></param>
        /// <returns></returns>
        public string GenerateCsv(string data, string reportType, string fileType)
        {
            try
            {
                // data is passed on as a raw string without parsing, together with the report type
                // and the export file type.
                GenerateCsvReportResponse generateCsvResponse = ApiPost.SendMessage<GenerateCsvReport, GenerateCsvReportResponse>(
                new GenerateCsvReport() { Data = data, ReportType = reportType, ExportFileType = fileType }, null);
                if (generateCsvResponse == null)
                {
                    return null;
                }
                // Only Path reaches the caller, and the rest of the reply, including its error
                // code, is dropped. A non-null reply with a null Path also yields null.
                return generateCsvResponse.Path;
            }
            catch (Exception exception)
            {
                var message = string.Format("StakTrace:{0},Message:{1},InnerException:{2}", exception.StackTrace, exception.Message, exception.InnerException?.Message ?? string.Empty);

                ApplicationLogger.Instance.LogEntry(LogLevel.Error, exception, 0, string.Empty,
                    MethodBase.GetCurrentMethod().Name, "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\DataHandler\\CustomReportApi.cs", 305, message, string.Empty);
                return null;
            }
        }

        /// <summary>
        /// Get templates by report type
        /// </summary>
        /// <param name="reportType"></param>
        /// <returns></returns>
        private JObject GetCustomReportTemplateByType(string reportType)
        {
            // Called from GetReportTemplatesByType for types other than the two certificate ones.
            // It uses the same reply type as GetCustomReportTemplates but asks for one ReportType
            // only.
            GetCustomReportTemplatList reportTemplate = ApiPost.SendMessage<GetCustomReportTemplateByType, GetCustomReportTemplatList>(
                new GetCustomReportTemplateByType() { ReportType = reportType }, null);
            if (reportTemplate == null)
            {
                return null;
            }
            return JObject.Parse(JsonConvert.SerializeObject(reportTemplate));
        }
    }
}
