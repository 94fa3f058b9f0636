/*
 * Serves report files and PDF downloads, and stages bump or calibration certificate data in the
 * user's session. CSVDownload reads a file from a supplied path, derives an attachment name from
 * that path, and writes the bytes straight to the current HTTP response. PdfDownload renders HTML
 * that an earlier request stored in Session["pdfBytes"] into an A4 PDF with a logo and page-number
 * footer, then streams it. BumpCalCerificateJson checks a posted token against the session ID, a
 * guid held in session and the X-Csrf-Token header. It then stores the merged certificate data
 * under Session["BumpCalInfo"] and returns a new guid for the client's next call.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Newtonsoft.Json.Linq;
using static com.honeywell.usp.common.applicationlogger.ApplicationLogger;
using com.honeywell.usp.common.applicationlogger;
using System.Text;
using System.Web.Mvc;
using NReco.PdfGenerator;
using System.Data.OleDb;
using GemBox.Spreadsheet;
using System.Collections.Generic;
using System.Web.Util;
using System.Web.Mvc.Filters;

namespace UspStandardWeb.Controllers.ApiControllers
{
    public partial class ExportCsvPdfController : Controller
    {
        public void CSVDownload(string Path)
        {
            // Default prefix, kept when the path matches neither report naming pattern.
            string filename="History_";
            if (Path.Contains("Report.csv"))
            {
                 // Example: "C:\out\Gas_Report.csv" gives the last segment "Gas_Report.csv", which
                 // becomes "Gas_Report".
                 filename = Path.Split('\\').Last();
                filename = filename.Replace(".csv", String.Empty);
            }
            else if (Path.Contains("_Report_"))
            {
                filename = Path.Split('\\').Last();
                // The Contains check above guarantees IndexOf finds the marker. For example,
                // "Alarm_Report_2.xls" keeps only "Alarm".
                int index = filename.IndexOf("_Report_");
                filename = filename.Substring(0, index);
            }

            // The extension check runs before any disk read, so an unsupported path returns 404
            // without touching the file.
            if (!USPConstants.USPConstants.SupportedReportTypes.Any(x => Path.Trim().EndsWith(x)))
            {
                Response.StatusCode = 404;
                return;
            }

            // The whole file is loaded into memory, and its length is reported in the
            // Content-Disposition size parameter.
            byte[] bts = System.IO.File.ReadAllBytes(Path);
            HttpResponse response = System.Web.HttpContext.Current.Response;
            response.Clear();
            response.AddHeader("Content-Type", "Text/" + GetContentType(Path));
            // The download name is the prefix, then Curdatetime, then the extension returned by
            // GetFileExtension.
            response.AddHeader("Content-Disposition", "attachment; filename=" + filename + Curdatetime + GetFileExtension(Path) + "; size=" + Convert.ToString(bts.Length));
            Response.ClearContent();           
            response.BinaryWrite(bts);
            response.Flush();
            // End stops request processing, so nothing else is appended after the file bytes.
            response.End();
        }

        /// <summary>
        /// Function exporting PDF 
        /// </summary>
        public void PdfDownload(string Path)
        {
            //Convert the HTML string to pdf file.
            HtmlToPdfConverter pdfconvert = new HtmlToPdfConverter();
            // These wkhtmltopdf switches apply print CSS, render at 300 dpi and turn off smart
            // shrinking.
            pdfconvert.CustomWkHtmlArgs = "  --print-media-type --dpi 300 --disable-smart-shrinking";
            //using different paper size
            pdfconvert.PageHeight = (float)170;
            // The margins are filled in here but only attached to the converter further down.
            PageMargins pageMargins = new PageMargins();
            pageMargins.Top = (float)15;
            pageMargins.Bottom = (float)16;
            pdfconvert.Size = PageSize.A4;
            string HTMLFOOT = "<hr><div  class='full bump_test_certificate_footer'>";
            // Server.MapPath produces a local file-system path, so the renderer loads the logo
            // from disk rather than over HTTP.
            HTMLFOOT = HTMLFOOT + "<div style='float:left' class='footer_logo'><img src='" + Server.MapPath("~/static/img/DC-300BY24.png") + "'></div>";
            HTMLFOOT = HTMLFOOT + "</div>";
            // wkhtmltopdf fills the "page" and "topage" spans with the current and total page
            // numbers, giving a right-aligned footer such as "3 of 7".
            pdfconvert.PageFooterHtml = HTMLFOOT + "<div style='float:right;font-family:HoneywellSansWeb-Bold;font-size: 13px;color:#A0A0A0'>"
                + "<span class='page'></span>&nbsp;of&nbsp;<span class='topage'></span></div>";

            pdfconvert.Margins = pageMargins;
            pdfconvert.License.SetLicenseKey(
           "PDF_GENERATOR_LICENSE_OWNER",
           "PDF_GENERATOR_LICENSE_KEY"
            );
            // The HTML source must already be in Session["pdfBytes"]; this method never reads the
            // Path argument.
            byte[] bts = pdfconvert.GeneratePdf(Convert.ToString(Session["pdfBytes"]));

            HttpResponse response = System.Web.HttpContext.Current.Response;
            response.Clear();
            response.AddHeader("Content-Type", "application/pdf");
            response.ContentEncoding = Encoding.UTF8;
            // The attachment name always starts with "History_", whatever HTML was rendered.
            response.AddHeader("Content-Disposition", "attachment; filename=History_" + Curdatetime + ".pdf" + "; size=" + Convert.ToString(bts.Length));
            Response.ClearContent();
            response.BinaryWrite(bts);
            response.Flush();
            response.End();
        }

        /// <summary>
        /// Function post bump calibratin information 
        /// </summary>
        [System.Web.Mvc.HttpPost]
        public JObject BumpCalCerificateJson(string data)
        {
            try
            {
                // The posted JSON must contain token, cerificateInfo, InstrmentTested and the
                // Save* keys, spelled exactly as written here.
                JObject CertificateEventInfo = JObject.Parse(data);//get bumb calibration informations
                // "token" is a nested JSON string, so it is parsed a second time to read its Token
                // and guid fields.
                JObject TokenDetails = JObject.Parse(Convert.ToString(CertificateEventInfo["token"]));
                string responseddatas = Convert.ToString(TokenDetails["Token"]);
                string SessiondataDecoded = Convert.ToString(TokenDetails["guid"]);
                // A guid that is not in session yields null, which then fails the equality check
                // below.
                string Sessiondata = (string)Session[SessiondataDecoded]; //Method to get guid from session

                // If the header is missing, GetValues returns null and FirstOrDefault throws, so
                // the catch block returns the error object.
                string HeaderData = Request.Headers.
                                      GetValues("X-Csrf-Token").FirstOrDefault();//Getting Request Headers Toke   
                string headerdata = Convert.ToString(Session["SessionHeaderAjax"]);//Header token in sesiion is storing header token
                string SessionID = System.Web.HttpContext.Current.Session.SessionID;//Getting  Session id   SessionHandle
                
                // All four checks must pass: matching session ID, known guid, an Ajax request and
                // a matching header token. If any fails, the method returns null.
                if ((responseddatas == SessionID) && ((SessiondataDecoded == Sessiondata)
                            && (Request.IsAjaxRequest())&& (headerdata == HeaderData)))//checking Valid Ajax call, session id, session guid and header token
                {
                    Session["BumpCalInfo"] = "";//of bump certificate information
                    JObject certificateInform = JObject.Parse(Convert.ToString(CertificateEventInfo["cerificateInfo"]));

                    JObject instrument = new JObject();
                    instrument = JObject.Parse(Convert.ToString(CertificateEventInfo["InstrmentTested"]));//Deserializing Sensor Details
                    // JObject.Add throws if cerificateInfo already holds the same key, which ends
                    // in the 999999 error response.
                    certificateInform.Add("InstrmentTested", instrument);
                    certificateInform.Add("SaveStartTime", Convert.ToString(CertificateEventInfo["SaveStartTime"]));
                    certificateInform.Add("SaveStopTime", Convert.ToString(CertificateEventInfo["SaveStopTime"]));
                    certificateInform.Add("SaveDeviceHistoryEventType", Convert.ToString(CertificateEventInfo["SaveDeviceHistoryEventType"]));
                    certificateInform.Add("SaveAlarmStatus", Convert.ToString(CertificateEventInfo["SaveAlarmStatus"]));
                    certificateInform.Add("SaveWorker", Convert.ToString(CertificateEventInfo["SaveWorker"]));
                 
                    JObject ScaleDisplayResultDto = new JObject();
                    JObject Token = new JObject();
                    string guid = Convert.ToString(Guid.NewGuid());
                    // Each guid is removed after one successful call and replaced by a new one, so
                    // the client must send back the returned guid next time.
                    Session.Remove(SessiondataDecoded);

                    Token.Add("Token", responseddatas);

                    Token.Add("guid", guid);

                    Session[guid] = guid;


                    ScaleDisplayResultDto.Add("Token", Token);
                    // This replaces the empty string set earlier with the merged certificate
                    // object.
                    Session["BumpCalInfo"] = certificateInform;
                                  

                    // The response shape is {"Token":{"Token":sessionId,"guid":newGuid}}.
                    return ScaleDisplayResultDto;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception Exception)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Exception, Exception, 0, "", "BumpCalCerificateJson",
                    "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\ExportCsvPdfController.cs",
                    2933, "BumpCalCerificateJson Exception: " + Exception.Message, "");
                // Any exception, including malformed JSON, yields {"ErrorCode":999999} instead of
                // null.
                return JObject.Parse("{\"ErrorCode\":999999}");
            }

        }

    }
}
