/*
 * Exposes custom report operations as MVC actions that each build a new CustomReportApi, pass the
 * request parameters through, and return its result as a JObject. Any exception is logged and
 * turned into an error object, so callers always read an ErrorCode field rather than receive an
 * HTTP failure. The numeric 999999 code signals an unexpected exception, while string codes such
 * as "400" mark input or validation rejections. GenerateReport also records successful output in
 * session state under "DatalogDownload", so repeated generations in one session build up a
 * comma-separated list.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UspStandardWeb.BusinessLayers.DataHandler;
using UspStandardWeb.USPConstants;
using com.honeywell.usp.common.applicationlogger;
using System.Web.Mvc;
using com.honeywell.usp.message.operations.database;

namespace UspStandardWeb.Controllers.ApiControllers
{
    public class CustomReportController : Controller
    {
        [HttpGet]
        public JObject GetAllCustomReportTemplates()
        {
            try
            {
                var api = new CustomReportApi();
                return api.GetCustomReportTemplates();
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogError($"GetAllCustomReportTemplates Exception: {ex.Message}");

                //catching any exception and post internal server error
                var errorStr = "{\"ErrorCode\":999999}";
                return JObject.Parse(errorStr);
            }
        }


        [HttpGet]
        public JObject GetReportTemplatesByType(string reportType)
        {
            try
            {
                var jObject = new JObject();

                // A blank or whitespace-only type is rejected with ErrorCode "400" as a string,
                // and the API is never called.
                if (string.IsNullOrWhiteSpace(reportType))
                {
                    jObject.Add("ErrorCode", "400");
                    return jObject;
                }

                var api = new CustomReportApi();

                return api.GetReportTemplatesByType(reportType);
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogError($"GetReportTemplatesByType Exception: {ex.Message}");

                //catching any exception and post internal server error
                var errorStr = "{\"ErrorCode\":999999}";
                return JObject.Parse(errorStr);
            }
        }

        [HttpGet]
        public JObject GetTemplateByNameAndReportType(string templateName, string reportType)
        {
            try
            {
                var jObject = new JObject();

                // Only reportType is validated, and templateName is forwarded as given, even when
                // null or empty.
                if (string.IsNullOrWhiteSpace(reportType))
                {
                    jObject.Add("ErrorCode", "400");
                    return jObject;
                }

                var api = new CustomReportApi();

                return api.GetReportTemplatesByNameType(templateName, reportType);
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogError($"GetReportTemplatesByType Exception: {ex.Message}");

                //catching any exception and post internal server error
                var errorStr = "{\"ErrorCode\":999999}";
                return JObject.Parse(errorStr);
            }
        }

        [HttpGet]
        public JObject GetAllFields()
        {
            try
            {
                var api = new CustomReportApi();
                return api.GetAllFields();
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogError($"GetAllFields Exception: {ex.Message}");

                //catching any exception and post internal server error
                var errorStr = "{\"ErrorCode\":999999}";
                return JObject.Parse(errorStr);
            }
        }


        [HttpPost]
        public JObject GenerateReport(string data = "")
        {
            try
            {
                var api = new CustomReportApi();
                // A null response returns null from the action rather than an error object.
                GenerateCustomReportResponse response = api.GenerateReports(data);

                if (response != null)
                {
                    // Only ErrorCode 100 is treated as success worth remembering, and any other
                    // code is still returned to the caller but leaves the session untouched.
                    if (response.ErrorCode == 100)
                    {
                        // Each success appends to the existing value, so "a.csv" followed by
                        // "b.csv" leaves "a.csv,b.csv" in the session.
                        if (Session["DatalogDownload"] != null)
                            Session["DatalogDownload"] = Session["DatalogDownload"] + "," + response.Data;
                        else
                            Session["DatalogDownload"] = response.Data;
                    }
                }
                else
                {
                    //Something goes wrong.
                    return null;
                }

                // The typed response is serialized and parsed back so that it fits the JObject
                // return type shared by every action here.
                return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception expt)
            {
                ApplicationLogger.Instance.LogError($"GenerateReport Exception: {expt.Message}");

                //catching any exception and post internal server error
                var errorStr = "{\"ErrorCode\":999999}";
                return JObject.Parse(errorStr);
            }
        }

        [HttpPost]
        public JObject GenerateCsvReport(string data, string reportType, string fileType)
        {
            // The response is created outside the try so that the catch block can still add
            // ErrorCode "500" to it.
            var response = new JObject();

            try
            {
                var api = new CustomReportApi();
                string path = api.GenerateCsv(data, reportType ,fileType);

                // The file name is taken from the last backslash-separated segment, so
                // "D:\out\sales.csv" yields "sales.csv", and an empty or null path yields "".
                string[] resultPath = string.IsNullOrWhiteSpace(path) ? null : path.Split('\\');
                var fileName = resultPath != null && resultPath.Length > 0 ? resultPath[resultPath.Length - 1] : "";
                // The generated file must end with one of the supported report extensions,
                // otherwise the path is withheld and "400" is returned.
                if (string.IsNullOrWhiteSpace(fileName) || !USPConstants.USPConstants.SupportedReportTypes.Any(x => fileName.Trim().EndsWith(x)))
                {
                    response.Add("ErrorCode", "400"); //Validation Error
                    return response;
                }

                response.Add("ErrorCode", "0");
                response.Add("Path", path);
                return response;
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogError($"GenerateCsv exception: {ex.Message}");
                response.Add("ErrorCode", "500");
                return response;
            }
        }

    }
}
