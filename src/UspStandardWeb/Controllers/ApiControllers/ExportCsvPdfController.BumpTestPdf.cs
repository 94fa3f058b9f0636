/*
 * Builds a bump-test certificate as one HTML string from a posted JSON payload and stores the
 * finished page in session state under "pdfBytes". The single action first compares four request
 * values with session state. Only then does it parse the payload's ExportBumpPdfData,
 * InstrumentTested and Filtercontent objects and append one HTML block for each section flag that
 * is on, picking rows by the numeric productType. Data values are HTML-encoded after passing
 * through LanguageHelper.GetValue, while fixed labels are looked up and inserted as they are. Each
 * call that passes the check consumes the posted guid and returns a new one, so a client must
 * carry the guid from each response into its next request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Net.Http.Formatting;
using System.Web.Http;
using System.Web.Script.Serialization;
using System.Data;
using System.Web.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using UspStandardWeb.BusinessLayers.Utility;
using System.Reflection;
using GemBox.Spreadsheet;
using static UspStandardWeb.USPConstants.USPConstants;
using System.Web.UI.WebControls.WebParts;
using com.honeywell.usp.common.applicationlogger;
using System.Web.Security;
using NReco.PdfGenerator;
using System.Diagnostics.Eventing.Reader;
using Microsoft.Win32;
using System.Net.Mail;

namespace UspStandardWeb.Controllers.ApiControllers
{
    public partial class ExportCsvPdfController : Controller
    {
        /// <summary>
        /// Builds the bump-test certificate as one HTML page from the posted JSON, keeps it in
        /// session, and returns a JSON result with an error code and a rotated token. Sections are
        /// included according to the flags in Filtercontent. ErrorCode is 0 on success, 1 when the
        /// page could not be built, and 999999 when the request itself could not be read. A request
        /// that fails the token check gets an empty response.
        /// </summary>
        [System.Web.Mvc.HttpPost]
        public JObject ExportPdfOfBumpTest(string data, string locale)
        {
            // The outer try covers parsing of the token object and the check itself. A second try
            // inside the check covers page building. Where an exception is raised therefore
            // decides the reply: ErrorCode 999999 with the guid left in place, or ErrorCode 1 with
            // the guid rotated.
            try
            {
                // A blank locale falls back to the application-wide "UserLocale" value. That value
                // is shared by all users, not kept per session.
                if (string.IsNullOrWhiteSpace(locale))
                {
                    // If the application entry is also missing, Convert.ToString returns an empty
                    // string, so locale stays blank. The locale test inside the check then keeps
                    // the default English label and value classes. For example, a blank posted
                    // locale with no "UserLocale" entry produces the same classes as "en".
                    locale = Convert.ToString(HttpContext.Application["UserLocale"]);
                }
                // The stylesheet is linked by its physical file path on this server. The styles
                // apply only where the HTML is rendered with access to that local file, not when
                // the page is opened from another machine.
                string strPath = Server.MapPath("~/static/css/CertificateExportPdf/ExportPdf.css");
                // BW is held as a long while RAE and BIO are ints. The comparisons against the
                // long productType work either way, because the int values are widened.
                long BW = Convert.ToInt64(USPConstants.USPConstants.ProductType.BW);
                int RAE = Convert.ToInt32(USPConstants.USPConstants.ProductType.RAE);
                int BIO = Convert.ToInt32(USPConstants.USPConstants.ProductType.BIO);

                // dataObject is the single parsed payload that every later read draws on: the
                // token object, the three section objects, productType and the docking-station
                // name. Malformed text, or a root that is not a JSON object, makes this call throw
                // and ends in the outer catch with ErrorCode 999999.
                JObject dataObject = JObject.Parse(data);
                // data must be a JSON object whose "token" member is itself an object carrying
                // "Token" and "guid". A missing "token" member converts to an empty string, and
                // JObject.Parse throws on it, which also ends in the outer catch.
                string token = Convert.ToString(JObject.Parse(Convert.ToString(dataObject["token"]))["Token"]);
                // The token member is converted to text and parsed again for each of the two
                // reads, so Token and guid always come from the same object. A missing Token or
                // guid member becomes an empty string, not null. The guid read here is also the
                // key removed from session once page building is reached.
                string guid = Convert.ToString(JObject.Parse(Convert.ToString(dataObject["token"]))["guid"]);
                // For an unknown or already used guid this is null, so the comparison with the
                // posted guid fails.
                string yzK = (string)Session[guid];
                // If the X-Csrf-Token header is missing, GetValues returns null and FirstOrDefault
                // throws. Such a request therefore ends in the outer catch with 999999, not with
                // the empty reply of a failed check.
                string xzK = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                // A missing "SessionHeaderAjax" entry converts to an empty string rather than
                // null, so the later comparison is between strings on both sides.
                string stoken = Convert.ToString(Session["SessionHeaderAjax"]);
                // The posted Token must equal this session's ID, so a token taken from another
                // session fails the check below.
                string sessionid = System.Web.HttpContext.Current.Session.SessionID;

                // The request passes only when all four checks hold. The posted Token must equal
                // this session's ID. The posted guid must be a session key whose stored value is
                // the guid itself. The request must be marked as an AJAX call. The X-Csrf-Token
                // header must equal the value kept under "SessionHeaderAjax". If any check fails,
                // nothing is rotated, so the posted guid stays valid. The action then returns
                // null, which MVC turns into an empty response.
                if (token == sessionid && guid == yzK
                    && Request.IsAjaxRequest() && stoken == xzK)
                {
                    // Failures from here on happen after the check has passed. A bad section
                    // object, a missing array or a malformed field therefore yields ErrorCode 1
                    // and a fresh guid, not the 999999 of the outer catch.
                    try
                    {
                        // These two class names go into the class attribute of every label and
                        // value cell written below. A change here restyles every section at once,
                        // and the "_others" pair chosen next replaces both together.
                        string headingclass = "bump_test_certificate_section_heading";
                        string valueclass = "bump_test_certificate_section_value";
                        // The comparison ignores case. "en" and "EN" keep the default classes,
                        // while "en-US", "de" or any other value switch both label and value
                        // styles to the "_others" classes.
                        if (!string.IsNullOrWhiteSpace(locale) && locale.ToLower() != "en")
                        {
                            headingclass = "bump_test_certificate_section_heading_others";
                            valueclass = "bump_test_certificate_section_value_others";
                        }

                        JObject bumpData = new JObject();
                        // ExportBumpPdfData, InstrumentTested and Filtercontent are always parsed,
                        // whichever sections are chosen. A missing member converts to an empty
                        // string and JObject.Parse throws on it. Because this happens after the
                        // token check, the request returns ErrorCode 1 and the guid is still
                        // rotated.
                        bumpData = JObject.Parse(Convert.ToString(dataObject["ExportBumpPdfData"]));

                        JObject instrumentData = new JObject();
                        // instrumentData is read only by the instrument section, for product name,
                        // model, serial number and firmware. It is still parsed when that section
                        // is off, so the member must be present for any export to succeed.
                        instrumentData = JObject.Parse(Convert.ToString(dataObject["InstrumentTested"]));

                        // Filtercontent supplies the ten section flags read below. After this
                        // parse, each flag is a plain string comparison, and the lookups are
                        // case-sensitive, so every key must match the client's spelling exactly.
                        JObject filterContent = JObject.Parse(Convert.ToString(dataObject["Filtercontent"]));

                        SpreadsheetInfo.SetLicense("YOUR-GEMBOX-LICENSE-KEY");
                        ExcelFile workbook = new ExcelFile();
                        workbook.Worksheets.Add("BumpTest");
                        // A section flag counts as on only when its text is exactly "True". A JSON
                        // boolean true converts to "True". A string "true", a 1, or a missing flag
                        // leaves the section out.
                        string summary = Convert.ToString(filterContent["Summary"]);
                        string instrument = Convert.ToString(filterContent["Instrument"]);
                        // The key "ControllerCradel" must be spelled exactly as the client sends
                        // it, because a JObject lookup does not ignore case. A flag under any
                        // other spelling reads as missing and leaves the docking-station section
                        // out.
                        string controllercradel = Convert.ToString(filterContent["ControllerCradel"]);
                        // CalibrationDetailResult switches on the detailed-results section, which
                        // holds the audio, visual, flash and vibrator rows. It is independent of
                        // the Detailed flag read below.
                        string calibrationDetailResult = Convert.ToString(filterContent["CalibrationDetailResult"]);
                        // Sensor and Alarmsettingchkbox control two separate passes over the same
                        // _SensorSummary array. Either can be on without the other.
                        string sensor = Convert.ToString(filterContent["Sensor"]);
                        string alarmsetting = Convert.ToString(filterContent["Alarmsettingchkbox"]);
                        // Detailed and Inlet do not produce sections on their own. The inlet table
                        // appears only when both are "True", together with the further conditions
                        // checked at that table.
                        string detailed = Convert.ToString(filterContent["Detailed"]);
                        string inlet = Convert.ToString(filterContent["Inlet"]);
                        string freshAirCalibration = Convert.ToString(filterContent["FreshairCalibration"]);
                        string span2 = Convert.ToString(filterContent["Span2"]);
                        // A missing productType converts to 0 rather than failing. The type then
                        // decides which rows appear in almost every section below.
                        long productType = Convert.ToInt64(dataObject["productType"]);
                        // This reads the same ExportBumpPdfData object as bumpData, straight from
                        // the request. It is empty when there is no Dockstation or no ProductName,
                        // and then BW output takes the second heading in the check below.
                        string docstationInfo = dataObject["ExportBumpPdfData"]["Dockstation"] is JObject ? Convert.ToString(dataObject["ExportBumpPdfData"]["Dockstation"]["ProductName"]) : "";
                        // The docstationInfo lookup above indexes dataObject["ExportBumpPdfData"]
                        // directly. ExportBumpPdfData must therefore arrive as a nested JSON
                        // object: a string holding JSON would still parse into bumpData, but
                        // indexing a string value throws, and the export returns ErrorCode 1.
                        Random random = new Random();
                        // _SensorSummary is parsed even when neither the sensor section nor the
                        // alarm section is chosen. It must be present, and an empty array is
                        // enough; otherwise the whole export fails with ErrorCode 1.
                        JArray summarySensorArr = JArray.Parse(Convert.ToString(bumpData["_SensorSummary"]));
                        int number = random.Next(1000);
                        string formatted = number.ToString("D3");
                        // The page is built by appending text in document order. Every div a
                        // branch opens must be closed in that same branch, or the sections written
                        // after it end up nested inside it.
                        string replaceString = "";
                        replaceString += "<html>";
                        replaceString += "<head>";
                        replaceString += "<style>";
                        replaceString += "</style>";
                        replaceString += "<link href='" + strPath + "' rel='stylesheet' />";
                        replaceString += "</head>";
                        replaceString += "<body>";
                        replaceString += "<div class='bump_test_certificate'>";
                        replaceString += "<div class='full bump_test_certificate_marg'>";
                        // Fixed labels such as this heading are looked up by their English key and
                        // inserted without HTML encoding. Only values taken from the request are
                        // encoded.
                        replaceString += string.Format("<div class='bump_test_certificate_heading'> {0} </div>", LanguageHelper.GetValue("Bump Test Certificate"));
                        replaceString += "<div class='bump_test_certificate_right_side'>";
                        replaceString += string.Format("<div class='bump_test_certificate_generate'>{0}</div>", LanguageHelper.GetValue("CERTIFICATE GENERATED ON"));
                        // Data values are HTML-encoded before insertion, so characters such as <
                        // and & from the request are shown as text rather than read as markup. Any
                        // new value taken from the request should be encoded the same way.
                        replaceString += "<div class='bump_test_certificate_generate_date'>" + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["currentDate"]))) + "</div>";
                        replaceString += "</div>";
                        replaceString += "</div>";
                        // The summary writes three rows for every type: test date, test result,
                        // and either recommended action or placed-in-service date. The
                        // type-specific rows follow. All of them sit in one space_row div that is
                        // closed at the end of this block.
                        if (summary == "True")
                        {
                            replaceString += "<div class='full space_bottom'>";
                            replaceString += "<div class='bump_test_certificate_subheading_bg full'>";
                            replaceString += string.Format("<div class='bump_test_certificate_subheading'>{0}</div>", LanguageHelper.GetValue("BUMP TEST SUMMARY"));
                            replaceString += "</div>";
                            replaceString += "<div class='full space_row'>";
                            // Each row is a bump_test_certificate_section holding one label div
                            // followed by one value div. The section's own closing tag must follow
                            // the value, or the next row nests inside it.
                            replaceString += "<div class='bump_test_certificate_section'>";
                            replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("BUMP TEST PERFORMED ON"));
                            // _TestDate has no NA fallback. A missing date converts to an empty
                            // string and is passed to the lookup and the encoder as it is.
                            replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["_TestDate"]))) + "</div>";
                            replaceString += "</div>";
                            replaceString += "<div class='bump_test_certificate_section'>";
                            replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("BUMP TEST RESULT"));
                            // The same TestResult field appears again under OVERALL TEST RESULT
                            // for BW. A BW summary therefore shows it twice: here without a
                            // fallback, and there with NA when it is empty.
                            replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["TestResult"]))) + "</div>";
                            replaceString += "</div>";
                            // Non-BIO certificates always show NA for the recommended action. BIO
                            // certificates show the placed-in-service date instead, with NA when
                            // that value is empty.
                            if (productType != BIO)
                            {
                                replaceString += "<div class='bump_test_certificate_section'>";
                                replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("RECOMMENDED ACTION"));
                                // The NA text comes from the lookup and is not encoded, the same
                                // as every fixed label in this method.
                                replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                replaceString += " </div>";
                            }
                            else
                            {
                                replaceString += "<div class='bump_test_certificate_section'>";
                                replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("PLACED IN SERVICE DATE"));
                                // Trace: an empty PlacedInServiceDate converts to "", so the
                                // expression looks up "NA". A filled value such as a date string
                                // is looked up itself. The encode on the next line then covers
                                // whichever of the two was chosen.
                                string placedInServiceDate = !string.IsNullOrEmpty(Convert.ToString(bumpData["PlacedInServiceDate"])) ? LanguageHelper.GetValue(Convert.ToString(bumpData["PlacedInServiceDate"])) : LanguageHelper.GetValue("NA");
                                replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(placedInServiceDate) + "</div>";
                                replaceString += " </div>";
                            }
                            // The further summary rows depend on type. BW adds result, hibernate,
                            // CSA and data-log rows, BIO adds calibration, span and response rows,
                            // and RAE adds none.
                            if (productType == BW)
                            {
                                replaceString += "<div class='bump_test_certificate_section'>";
                                // These later summary rows add space_top to the label class. The
                                // first three rows of the section do not.
                                replaceString += string.Format("<div class='{0} space_top'>{1}</div>", headingclass, LanguageHelper.GetValue("OVERALL TEST RESULT"));
                                // An empty result shows NA instead of an empty cell; the BW rows
                                // below follow the same rule.
                                if (Convert.ToString(bumpData["TestResult"]) != "" && Convert.ToString(bumpData["TestResult"]) != null)
                                {
                                    replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["TestResult"]))) + "</div>";
                                }
                                else
                                {
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                }
                                replaceString += " </div>";


                                replaceString += "<div class='bump_test_certificate_section'>";
                                replaceString += string.Format("<div class='{0} space_top'>{1}</div>", headingclass, LanguageHelper.GetValue("HIBERNATE MODE"));
                                if (Convert.ToString(bumpData["HibernateMode"]) != "" && bumpData["HibernateMode"] != null)
                                {
                                    replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["HibernateMode"]))) + "</div>";
                                }
                                else
                                {
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                }
                                replaceString += " </div>";


                                replaceString += "<div class='bump_test_certificate_section'>";
                                replaceString += string.Format("<div class='{0} space_top'>{1}</div>", headingclass, LanguageHelper.GetValue("CSA BUMP TEST"));
                                JArray noOfDaysList = new JArray();

                                // Only "0", "1" and "2" are mapped. Any other value, including a
                                // missing one, leaves the heading with no value under it.
                                if (Convert.ToString(bumpData["csaBumpTestResult"]).Equals("0"))
                                {
                                    // A JSON number 0 converts to the text "0", the same as the
                                    // string "0". Numeric and string forms of csaBumpTestResult
                                    // therefore map to the same label.
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("No"));
                                }
                                else if (Convert.ToString(bumpData["csaBumpTestResult"]).Equals("1"))
                                {
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("YES"));
                                }
                                else if (Convert.ToString(bumpData["csaBumpTestResult"]).Equals("2"))
                                {
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));    
                                }
                                replaceString += " </div>";

                                replaceString += "<div class='bump_test_certificate_section'>";
                                replaceString += string.Format("<div class='{0} space_top'>{1}</div>", headingclass, LanguageHelper.GetValue("DATA LOG INTERVAL"));
                                if (Convert.ToString(bumpData["DeviceDatalogInterval"]) != "" && Convert.ToString(bumpData["DeviceDatalogInterval"]) != null)
                                {
                                    replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["DeviceDatalogInterval"]))) + "</div>";
                                }
                                else
                                {
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                }
                                replaceString += " </div>";
                            }
                            else if (productType == BIO)
                            {
                                replaceString += "<div class='bump_test_certificate_section'>";
                                replaceString += string.Format("<div class='{0} space_top'>{1}</div>", headingclass, LanguageHelper.GetValue("LAST GAS CALIBRATION DATE"));
                                // Each BIO row falls back to NA when its field is empty, so these
                                // rows are always written in full.
                                string lastgasCalDate = !string.IsNullOrEmpty(Convert.ToString(bumpData["LastGasCalDate"])) ? LanguageHelper.GetValue(Convert.ToString(bumpData["LastGasCalDate"])) : LanguageHelper.GetValue("NA");
                                replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(lastgasCalDate) + "</div>";
                                replaceString += " </div>";

                                replaceString += "<div class='bump_test_certificate_section'>";
                                replaceString += string.Format("<div class='{0} space_top'>{1}</div>", headingclass, LanguageHelper.GetValue("MAX SPAN"));
                                string maxSpan = !string.IsNullOrEmpty(Convert.ToString(bumpData["MaxSpan"])) ? LanguageHelper.GetValue(Convert.ToString(bumpData["MaxSpan"])) : LanguageHelper.GetValue("NA");
                                replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(maxSpan) + "</div>";
                                replaceString += " </div>";

                                replaceString += "<div class='bump_test_certificate_section'>";
                                replaceString += string.Format("<div class='{0} space_top'>{1}</div>", headingclass, LanguageHelper.GetValue("SENSOR RESPONSE"));
                                string sensorResponse = !string.IsNullOrEmpty(Convert.ToString(bumpData["SensorResponse"])) ? LanguageHelper.GetValue(Convert.ToString(bumpData["SensorResponse"])) : LanguageHelper.GetValue("NA");
                                replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(sensorResponse) + "</div>";
                                replaceString += " </div>";
                            }
                            // These two tags close the space_row and space_bottom divs opened at
                            // the start of the summary. They are written for every product type,
                            // so the type branches above must stay balanced on their own.
                            replaceString += "</div>";
                            replaceString += "</div>";
                        }
                        // The instrument section writes product name, model, serial number and
                        // firmware for every type. BW alone adds a hardware-version row.
                        if (instrument == "True")
                        {
                            replaceString += "<div class='full space_bottom'>";
                            replaceString += "<div class='bump_test_certificate_subheading_bg full'>";
                            replaceString += string.Format("<div class='bump_test_certificate_subheading'>{0}</div>", LanguageHelper.GetValue("INSTRUMENT TESTED"));
                            replaceString += " </div>";
                            replaceString += "<div class='full space_row'>";
                            replaceString += " <div class='bump_test_certificate_section'>";
                            replaceString += string.Format(" <div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("PRODUCT NAME"));
                            // Product, model and serial number come from InstrumentTested, not
                            // bumpData. They are written without a fallback, so a missing value
                            // shows as an empty cell.
                            replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(instrumentData["SessionProductName"]))) + "</div>";
                            replaceString += "  </div>";
                            replaceString += " <div class='bump_test_certificate_section'>";
                            replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("MODEL NAME"));
                            replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(instrumentData["model_number"]))) + "</div>";
                            replaceString += "</div>";
                            replaceString += "<div class='bump_test_certificate_section'>";
                            replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("SERIAL NUMBER"));
                            replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(instrumentData["serial_number"]))) + "</div>";
                            replaceString += "</div>";
                            replaceString += "<div class='bump_test_certificate_section'>";
                            replaceString += string.Format("<div class='{0} space_top'>{1}</div>", headingclass, LanguageHelper.GetValue("FIRMWARE"));
                            // A JSON null firmwareversion converts to an empty string and fails
                            // the first test. The string "null" fails the second. Both end on the
                            // NA row.
                            if (!string.IsNullOrEmpty(Convert.ToString(instrumentData["firmwareversion"])) && Convert.ToString(instrumentData["firmwareversion"]) != "null")
                            {
                                // Commas become dots, so "1,2,0" is shown as "1.2.0". The literal
                                // text "null" counts as missing, the same as an empty value.
                                replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(Convert.ToString(instrumentData["firmwareversion"]).Replace(',', '.')) + "</div>";
                            }
                            else
                            {
                                // This branch writes the looked-up NA text unencoded, while the
                                // other branch encodes the request value.
                                replaceString += string.Format("<div class='{0}'>", valueclass) + LanguageHelper.GetValue("NA") + "</div>";
                            }

                            replaceString += " </div>";
							// Only BW gets a hardware row, and it is read from bumpData, not from
							// InstrumentTested. The text "null" counts as missing here as well.
							if (productType == BW)
                            {
                                replaceString += "<div class='bump_test_certificate_section'>";
                                replaceString += string.Format("<div class='{0} space_top'>{1}</div>", headingclass, LanguageHelper.GetValue("HARDWARE VERSION"));
                                if (Convert.ToString(bumpData["HardwareVersion"]) != "" && Convert.ToString(bumpData["HardwareVersion"]) != null && Convert.ToString(bumpData["HardwareVersion"]) != "null")
                                {
                                    replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["HardwareVersion"]))) + "</div>";
                                }
                                else
                                {
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                }
                                replaceString += "</div>";
                            }
                            // These close the space_row and space_bottom divs of the instrument
                            // section. They must come after the optional BW hardware row so that
                            // this row stays inside the section.
                            replaceString += "</div>";
                            replaceString += "</div>";
                        }

                        // The docking-station section writes a heading chosen by product type,
                        // then the four docking fields. After those come a cradle row for RAE and
                        // the four board versions for BW, in that order.
                        if (controllercradel == "True")
                        {
                            // This condition and the one after this block are exact opposites.
                            // Exactly one docking-station block is written: real values when
                            // Dockstation has content, placeholders otherwise.
                            if (bumpData["Dockstation"] != null && Convert.ToString(bumpData["Dockstation"]) != "")
                            {
                                replaceString += "<div class='full space_bottom'>";
                                replaceString += " <div class='bump_test_certificate_subheading_bg full'>";
                                // The docking heading is chosen from the product type first, and
                                // for BW also from the docking name. For example, ProductName
                                // "MicroDock" or "MICRODOCK" both lower-case to text containing
                                // "microdock" and get the first heading. Any name that lacks it
                                // gets the second.
                                if (productType == BW)
                                {
                                    // The match is on a lower-cased copy, so any casing of the
                                    // name counts. Every other BW docking station, including one
                                    // with a blank name, gets the second heading.
                                    if (docstationInfo.ToLower().Contains("microdock"))
                                    {
                                        replaceString += string.Format("<div class='bump_test_certificate_subheading'>{0}</div>", LanguageHelper.GetValue("MICRODOCK II AUTOMATIC TEST AND CALIBRATION SYSTEM"));
                                    }
                                    else
                                        replaceString += string.Format("<div class='bump_test_certificate_subheading'>{0}</div>", LanguageHelper.GetValue("INTELLIDOX AUTOMATIC TEST AND CALIBRATION SYSTEM"));
                                }
                                else if (productType == RAE)
                                {
                                    // RAE gets a fixed heading and ignores docstationInfo, so the
                                    // docking name does not affect RAE output.
                                    replaceString += string.Format("<div class='bump_test_certificate_subheading'>{0}</div>", LanguageHelper.GetValue("AUTORAE 2 AUTOMATIC TEST AND CALIBRATION SYSTEM"));
                                }
                                else
                                {
                                    // Every type other than BW and RAE lands here, including BIO
                                    // and the 0 that a missing productType produces.
                                    replaceString += string.Format("<div class='bump_test_certificate_subheading'>{0}</div>", LanguageHelper.GetValue("TOXIPRO IQ EXPRESS AUTOMATIC TEST AND CALIBRATION SYSTEM"));
                                }
                                replaceString += "</div>";
                                replaceString += "<div class='full space_row'>";
                                replaceString += " <div class='bump_test_certificate_section'>";
                                replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("PRODUCT NAME"));
                                // Each docking-station field shows NA when it is missing or empty;
                                // a filled value is encoded like every other data value.
                                if (bumpData["Dockstation"]["ProductName"] == null || Convert.ToString(bumpData["Dockstation"]["ProductName"]) == "")
                                {
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                }
                                else
                                {
                                    replaceString += string.Format(" <div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["Dockstation"]["ProductName"]))) + "</div>";
                                }
                                replaceString += "</div>";
                                replaceString += "<div class='bump_test_certificate_section'>";
                                replaceString += string.Format(" <div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("MODEL NAME"));
                                if (bumpData["Dockstation"]["ModelName"] == null || Convert.ToString(bumpData["Dockstation"]["ModelName"]) == "")
                                {
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                }
                                else
                                {
                                    replaceString += string.Format(" <div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["Dockstation"]["ModelName"]))) + "</div>";
                                }
                                replaceString += "</div>";
                                replaceString += "<div class='bump_test_certificate_section'>";
                                replaceString += string.Format(" <div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("SERIAL NUMBER"));
                                if (bumpData["Dockstation"]["SerialNumber"] == null || Convert.ToString(bumpData["Dockstation"]["SerialNumber"]) == "")
                                {
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                }
                                else
                                {
                                    replaceString += string.Format(" <div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["Dockstation"]["SerialNumber"]))) + "</div>";
                                }
                                replaceString += "</div>";
                                replaceString += "<div class='bump_test_certificate_section'>";
                                replaceString += string.Format(" <div class='{0} space_top'>{1}</div>", headingclass, LanguageHelper.GetValue("FIRMWARE"));
                                // FirmwareVersion is expected as an object whose FormattedVersion
                                // member holds the text that is shown.
                                if (bumpData["Dockstation"]["FirmwareVersion"] == null || Convert.ToString(bumpData["Dockstation"]["FirmwareVersion"]) == "" || Convert.ToString(bumpData["Dockstation"]["FirmwareVersion"]) == "null")
                                {
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                }
                                if (bumpData["Dockstation"]["FirmwareVersion"] != null && Convert.ToString(bumpData["Dockstation"]["FirmwareVersion"]) != "" && Convert.ToString(bumpData["Dockstation"]["FirmwareVersion"]["FormattedVersion"]) != "null")
                                {
                                    replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(Convert.ToString(bumpData["Dockstation"]["FirmwareVersion"]["FormattedVersion"])) + "</div>";
                                }
                                else
                                {
                                    replaceString += string.Format("<div class='{0}'>", valueclass) + LanguageHelper.GetValue("NA") + " </div>";
                                }
                                replaceString += "</div>";

                                // For RAE, a second row is written from CradleInfo. CradleInfo
                                // must be present whenever Dockstation is, because its members are
                                // read without a null check. A missing CradleInfo throws, and the
                                // export returns ErrorCode 1.
                                if (productType == RAE)
                                {
                                    replaceString += "<div class='full space_row'>";
                                    replaceString += " <div class='bump_test_certificate_section'>";
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("PRODUCT NAME"));
                                    if (bumpData["CradleInfo"]["ProductName"] == null || Convert.ToString(bumpData["CradleInfo"]["ProductName"]) == "")
                                    {
                                        replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                    }
                                    else
                                    {
                                        replaceString += string.Format(" <div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["CradleInfo"]["ProductName"]))) + "</div>";
                                    }
                                    replaceString += "</div>";
                                    replaceString += "<div class='bump_test_certificate_section'>";
                                    replaceString += string.Format(" <div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("MODEL NAME"));
                                    if (bumpData["CradleInfo"]["ModelName"] == null || Convert.ToString(bumpData["CradleInfo"]["ModelName"]) == "")
                                    {
                                        replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                    }
                                    else
                                    {
                                        replaceString += string.Format(" <div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["CradleInfo"]["ModelName"]))) + "</div>";
                                    }
                                    replaceString += "</div>";
                                    replaceString += "<div class='bump_test_certificate_section'>";
                                    replaceString += string.Format(" <div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("SERIAL NUMBER"));
                                    if (bumpData["CradleInfo"]["SerialNumber"] == null || Convert.ToString(bumpData["CradleInfo"]["SerialNumber"]) == "")
                                    {
                                        replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                    }
                                    else
                                    {
                                        replaceString += string.Format(" <div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["CradleInfo"]["SerialNumber"]))) + "</div>";
                                    }
                                    replaceString += string.Format(" <div class='{0} space_top'>{1}</div>", headingclass, LanguageHelper.GetValue("FIRMWARE"));
                                    if (bumpData["CradleInfo"]["FirmwareVersion"] == null || Convert.ToString(bumpData["CradleInfo"]["FirmwareVersion"]) == "" || Convert.ToString(bumpData["CradleInfo"]["FirmwareVersion"]) == "null")
                                    {
                                        replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                    }
                                    if (bumpData["CradleInfo"]["FirmwareVersion"] != null && Convert.ToString(bumpData["CradleInfo"]["FirmwareVersion"]) != "" && Convert.ToString(bumpData["CradleInfo"]["FirmwareVersion"]) != "null")
                                    {
                                        // Commas in the cradle version become dots, as for the
                                        // instrument firmware. The docking-station version above
                                        // is written as it comes.
                                        replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(Convert.ToString(bumpData["CradleInfo"]["FirmwareVersion"]["FormattedVersion"]).Replace(',', '.')) + "</div>";
                                    }
                                    replaceString += "</div>";
                                    replaceString += "</div>";
                                }
                                // Only BW shows the four board versions. Each reads a top-level
                                // bumpData field and shows NA when the value is empty or is the
                                // text "null".
                                if (productType == BW)
                                {
                                    replaceString += "<div class='bump_test_certificate_section'>";
                                    replaceString += string.Format(" <div class='{0} space_top'>{1}</div>", headingclass, LanguageHelper.GetValue("MAIN BOARD VERSION"));
                                    if (Convert.ToString(bumpData["MainBoard"]) != "" && Convert.ToString(bumpData["MainBoard"]) != null && Convert.ToString(bumpData["MainBoard"]) != "null")
                                    {
                                        replaceString += string.Format(" <div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["MainBoard"]))) + "</div>";
                                    }
                                    else
                                    {
                                        replaceString += string.Format(" <div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                    }
                                    replaceString += "</div>";
                                    replaceString += "<div class='bump_test_certificate_section'>";
                                    replaceString += string.Format(" <div class='{0} space_top'>{1}</div>", headingclass, LanguageHelper.GetValue("UI BOARD VERSION"));
                                    if (Convert.ToString(bumpData["UIBoard"]) != "" && Convert.ToString(bumpData["UIBoard"]) != null && Convert.ToString(bumpData["UIBoard"]) != "null")
                                    {
                                        replaceString += string.Format(" <div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["UIBoard"]))) + "</div>";
                                    }
                                    else
                                    {
                                        replaceString += string.Format(" <div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                    }
                                    replaceString += "</div>";
                                    replaceString += "<div class='bump_test_certificate_section'>";
                                    replaceString += string.Format(" <div class='{0} space_top'>{1}</div>", headingclass, LanguageHelper.GetValue("ROUTER BOARD VERSION"));
                                    if (Convert.ToString(bumpData["RouterBoard"]) != "" && Convert.ToString(bumpData["RouterBoard"]) != null && Convert.ToString(bumpData["RouterBoard"]) != "null")
                                    {
                                        replaceString += string.Format(" <div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["RouterBoard"]))) + "</div>";
                                    }
                                    else
                                    {
                                        replaceString += string.Format(" <div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                    }
                                    replaceString += "</div>";
                                    replaceString += "<div class='bump_test_certificate_section'>";
                                    replaceString += string.Format(" <div class='{0} space_top'>{1}</div>", headingclass, LanguageHelper.GetValue("SENSOR BOARD VERSION"));
                                    if (Convert.ToString(bumpData["SensorBoard"]) != "" && Convert.ToString(bumpData["SensorBoard"]) != null && Convert.ToString(bumpData["SensorBoard"]) != "null")
                                    {
                                        replaceString += string.Format(" <div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["SensorBoard"]))) + "</div>";
                                    }
                                    else
                                    {
                                        replaceString += string.Format(" <div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                    }

                                    replaceString += "</div>";
                                }
                                // These close the space_row and space_bottom divs opened for the
                                // docking section when Dockstation has content.
                                replaceString += "</div>";
                                replaceString += "</div>";

                            }
                            // With no docking data, the same four fields are written as NA, and
                            // for types other than BW a second NA row stands in for the cradle.
                            // The BW board versions come from the top level of bumpData, so they
                            // still show real values here.
                            if (bumpData["Dockstation"] == null || Convert.ToString(bumpData["Dockstation"]) == "")
                            {
                                replaceString += "<div class='full space_bottom'>";
                                replaceString += " <div class='bump_test_certificate_subheading_bg full'>";
                                // In this branch Dockstation is missing, JSON null or an empty
                                // string. docstationInfo is then empty as well, so BW output here
                                // takes the second heading.
                                if (productType == BW)
                                {
                                    if (docstationInfo.ToLower().Contains("microdock"))
                                    {
                                        replaceString += string.Format("<div class='bump_test_certificate_subheading'>{0}</div>", LanguageHelper.GetValue("MICRODOCK II AUTOMATIC TEST AND CALIBRATION SYSTEM"));
                                    }
                                    else
                                        replaceString += string.Format("<div class='bump_test_certificate_subheading'>{0}</div>", LanguageHelper.GetValue("INTELLIDOX AUTOMATIC TEST AND CALIBRATION SYSTEM"));
                                }
                                else if (productType == RAE)
                                {
                                    replaceString += string.Format("<div class='bump_test_certificate_subheading'>{0}</div>", LanguageHelper.GetValue("AUTORAE 2 AUTOMATIC TEST AND CALIBRATION SYSTEM"));
                                }
                                else
                                {
                                    // For types other than BW and RAE, this heading key differs
                                    // from the one used when docking data is present.
                                    replaceString += string.Format("<div class='bump_test_certificate_subheading'>{0}</div>", LanguageHelper.GetValue("TOXIPRO IQ MANAGER AUTOMATIC TEST AND CALIBRATION SYSTEM"));
                                }
                                replaceString += "</div>";
                                replaceString += "<div class='full space_row'>";
                                replaceString += " <div class='bump_test_certificate_section'>";
                                replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("PRODUCT NAME"));
                                // Placeholder rows carry only looked-up NA text and no request
                                // data, so nothing in them is encoded.
                                replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                replaceString += "</div>";
                                replaceString += "<div class='bump_test_certificate_section'>";
                                replaceString += string.Format(" <div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("MODEL NAME"));
                                replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                replaceString += "</div>";
                                replaceString += "<div class='bump_test_certificate_section'>";
                                replaceString += string.Format(" <div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("SERIAL NUMBER"));
                                replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                replaceString += "</div>";
                                replaceString += "<div class='bump_test_certificate_section'>";
                                replaceString += string.Format(" <div class='{0} space_top'>{1}</div>", headingclass, LanguageHelper.GetValue("FIRMWARE"));
                                replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                replaceString += "</div>";
                                if (productType != BW)
                                {
                                    // This placeholder cradle row is written for RAE, BIO and any
                                    // other non-BW type. The real cradle row in the branch above
                                    // appears only for RAE.
                                    replaceString += "<div class='full space_row'>";
                                    replaceString += " <div class='bump_test_certificate_section'>";
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("PRODUCT NAME"));
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                    replaceString += "</div>";
                                    replaceString += "<div class='bump_test_certificate_section'>";
                                    replaceString += string.Format(" <div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("MODEL NAME"));
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                    replaceString += "</div>";
                                    replaceString += "<div class='bump_test_certificate_section'>";
                                    replaceString += string.Format(" <div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("SERIAL NUMBER"));
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                    replaceString += string.Format(" <div class='{0} space_top'>{1}</div>", headingclass, LanguageHelper.GetValue("FIRMWARE"));
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                    replaceString += "</div>";
                                    replaceString += "</div>";
                                }
                                if (productType == BW)
                                {
                                    replaceString += "<div class='bump_test_certificate_section'>";
                                    replaceString += string.Format(" <div class='{0} space_top'>{1}</div>", headingclass, LanguageHelper.GetValue("MAIN BOARD VERSION"));
                                    if (Convert.ToString(bumpData["MainBoard"]) != "" && Convert.ToString(bumpData["MainBoard"]) != null && Convert.ToString(bumpData["MainBoard"]) != "null")
                                    {
                                        replaceString += string.Format(" <div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["MainBoard"]))) + "</div>";
                                    }
                                    else
                                    {
                                        replaceString += string.Format(" <div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                    }
                                    replaceString += "</div>";
                                    replaceString += "<div class='bump_test_certificate_section'>";
                                    replaceString += string.Format(" <div class='{0} space_top'>{1}</div>", headingclass, LanguageHelper.GetValue("UI BOARD VERSION"));
                                    if (Convert.ToString(bumpData["UIBoard"]) != "" && Convert.ToString(bumpData["UIBoard"]) != null && Convert.ToString(bumpData["UIBoard"]) != "null")
                                    {
                                        replaceString += string.Format(" <div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["UIBoard"]))) + "</div>";
                                    }
                                    else
                                    {
                                        replaceString += string.Format(" <div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                    }

                                    replaceString += "</div>";
                                    replaceString += "<div class='bump_test_certificate_section'>";
                                    replaceString += string.Format(" <div class='{0} space_top'>{1}</div>", headingclass, LanguageHelper.GetValue("ROUTER BOARD VERSION"));
                                    if (Convert.ToString(bumpData["RouterBoard"]) != "" && Convert.ToString(bumpData["RouterBoard"]) != null && Convert.ToString(bumpData["RouterBoard"]) != "null")
                                    {
                                        replaceString += string.Format(" <div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["RouterBoard"]))) + "</div>";
                                    }
                                    else
                                    {
                                        replaceString += string.Format(" <div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                    }
                                    replaceString += "</div>";
                                    replaceString += "<div class='bump_test_certificate_section'>";
                                    replaceString += string.Format(" <div class='{0} space_top'>{1}</div>", headingclass, LanguageHelper.GetValue("SENSOR BOARD VERSION"));
                                    if (Convert.ToString(bumpData["SensorBoard"]) != "" && Convert.ToString(bumpData["SensorBoard"]) != null && Convert.ToString(bumpData["SensorBoard"]) != "null")
                                    {
                                        replaceString += string.Format(" <div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["SensorBoard"]))) + "</div>";
                                    }
                                    else
                                    {
                                        replaceString += string.Format(" <div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                    }
                                    replaceString += "</div>";
                                }
                                // These close the space_row and space_bottom divs of the
                                // placeholder docking section.
                                replaceString += "</div>";
                                replaceString += "</div>";
                            }
                        }

                        // The detailed-results section writes an audio row and a visual row for
                        // every type. It then adds a flash row for BW and a vibrator row for every
                        // type except RAE.
                        if (calibrationDetailResult == "True")
                        {
                            replaceString += "<div class='full space_bottom'>";
                            replaceString += "<div class='bump_test_certificate_subheading_bg full'>";
                            replaceString += string.Format("<div class='bump_test_certificate_subheading'>{0}</div>", LanguageHelper.GetValue("BUMP TEST DETAILED RESULTS"));
                            replaceString += "</div>";

                            // The audio and visual rows each get their own section div, closed
                            // right after the value, so both type branches must write exactly one
                            // label and one value.
                            replaceString += "<div class='full space_row'>";
                            replaceString += "<div class='bump_test_certificate_section'>";
                            // BW labels these results as sensors and other types label them as
                            // alarms. Both read the same _AudioSensorTestResult and
                            // _VisualSensorTestResult fields.
                            if (productType == BW)
                            {
                                replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("AUDIO SENSORS"));
                                if (bumpData["_AudioSensorTestResult"] == null || Convert.ToString(bumpData["_AudioSensorTestResult"]) == "")
                                {
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                }
                                else
                                {
                                    // The trailing space sits after the encoded value inside the
                                    // div, so it is part of the markup, not of the encoded text.
                                    replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["_AudioSensorTestResult"]))) + " </div>";
                                }
                            }
                            else
                            {
                                replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("AUDIBLE ALARM"));
                                if (bumpData["_AudioSensorTestResult"] == null || Convert.ToString(bumpData["_AudioSensorTestResult"]) == "")
                                {
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                }
                                else
                                {
                                    replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["_AudioSensorTestResult"]))) + " </div>";
                                }
                            }

                            replaceString += "</div>";

                            replaceString += "<div class='bump_test_certificate_section'>";
                            if (productType == BW)
                            {
                                replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("VISUAL SENSORS"));
                                if (bumpData["_VisualSensorTestResult"] == null || Convert.ToString(bumpData["_VisualSensorTestResult"]) == "")
                                {
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                }
                                else
                                {
                                    replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["_VisualSensorTestResult"]))) + " </div>";
                                }
                            }
                            else
                            {
                                replaceString += string.Format(" <div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("VISUAL ALARM"));
                                if (bumpData["_VisualSensorTestResult"] == null || Convert.ToString(bumpData["_VisualSensorTestResult"]) == "")
                                {
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                }
                                else
                                {
                                    replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["_VisualSensorTestResult"]))) + " </div>";
                                }
                            }
                            replaceString += "</div>";

                            // The vibrator row is written for every type except RAE, and the flash
                            // row only for BW.
                            if (productType != RAE)
                            {

                                if (productType == BW)
                                {
                                    replaceString += "<div class='bump_test_certificate_section'>";
                                    replaceString += string.Format("<div class='{0} '>{1}</div>", headingclass, LanguageHelper.GetValue("INTELLI FLASH RESULT"));
                                    if (bumpData["IntelliflashTestResult"] == null || Convert.ToString(bumpData["IntelliflashTestResult"]) == "")
                                    {
                                        replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                    }
                                    else
                                    {
                                        replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["IntelliflashTestResult"]))) + "</div>";
                                    }
                                    replaceString += "</div>";
                                }
                                replaceString += "<div class='bump_test_certificate_section'>";
                                replaceString += string.Format("<div class='{0} space_top'>{1}</div>", headingclass, LanguageHelper.GetValue("VIBRATOR RESULT"));
                                if (bumpData["VibratorTestResult"] == null || Convert.ToString(bumpData["VibratorTestResult"]) == "")
                                {
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                }
                                else
                                {
                                    replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(bumpData["VibratorTestResult"]))) + "</div>";
                                }
                                replaceString += "</div>";
                            }
                            // These close the space_row and space_bottom divs of the
                            // detailed-results section.
                            replaceString += "</div>";
                            replaceString += "</div>";
                        }
                        // The inlet table needs the Detailed and Inlet flags both on, a non-BIO
                        // type, and a GasBottles member. Without GasBottles the table is left out
                        // entirely, while an empty array yields one row of NA placeholders.
                        if (productType!=BIO && detailed == "True" && inlet == "True" &&  bumpData["GasBottles"] != null)
                        {
                            // GasBottles is converted back to text and parsed as an array. A JSON
                            // object or a plain string here makes JArray.Parse throw, and the
                            // export returns ErrorCode 1.
                            JArray inletarray = JArray.Parse(Convert.ToString(bumpData["GasBottles"]));
                            // This is the heading row of the inlet table: three captions separated
                            // by white_border divs. Each data row below puts the inlet details
                            // first and then one name and concentration pair per gas.
                            replaceString += " <div class='full light_bg inlet_inf'>";
                            replaceString += string.Format("<div class='bump_tests_inlet_info'>{0}</div>", LanguageHelper.GetValue("INLET INFORMATION"));
                            replaceString += "<div class='white_border'></div>";
                            replaceString += string.Format("<div class='bump_tests_gas_info'>{0}</div>", LanguageHelper.GetValue("GAS"));
                            replaceString += "<div class='white_border'></div>";
                            replaceString += string.Format("<div class='bump_tests_concentration_info'>{0}</div>", LanguageHelper.GetValue("CONCENTRATION"));

                            replaceString += "</div>";
                            if (inletarray.Count == 0)
                            {
                                replaceString += "<div class='full space_row' style='background:#ffffff'>";
                                replaceString += "<div class='inletInfo'>";
                                replaceString += "<div class='inlet_count'>";
                                replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                replaceString += "</div>";

                                // In the NA row, lot-number and expiry placeholders appear only
                                // for non-BW types, which matches the columns of the filled rows.
                                if (productType != BW)
                                {
                                    replaceString += "<div class='inlet_lot_no'>";
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("LOT NO"));
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                    replaceString += " </div>";
                                    replaceString += "<div class='inlet_expiration_date'>";
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("EXPIRATION DATE"));
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                    replaceString += "</div>";
                                }
                                replaceString += "</div>";
                                // The NA gas pair follows the inletInfo block in the same way that
                                // real gas pairs follow it in filled rows, so both layouts line up
                                // under the table heading.
                                replaceString += "<div>";
                                replaceString += "<div class='inlet_gas_names'>";
                                replaceString += string.Format("<div class='bump_test_certificate_gas_name wordwrap'>{0}</div>", LanguageHelper.GetValue("NA"));
                                replaceString += "</div>";
                                replaceString += "<div class='inlet_gas_concentration'>";
                                replaceString += string.Format(" <div class='bump_test_certificate_gas_name wordwrap'>{0}</div>", LanguageHelper.GetValue("NA"));
                                replaceString += "</div>";
                                replaceString += "</div>";
                            }
                            else
                            {
                                // Trace: for three bottles whose UsedGasInlet values are "", the
                                // value of usedinlets, and some other text, rows are written for
                                // the first two. The third is skipped.
                                for (int x = 0; x < inletarray.Count; x++)
                                {
                                    // A missing or JSON null UsedGasInlet converts to an empty
                                    // string, so such a bottle is listed.
                                    string usedinletgas = Convert.ToString(inletarray[x]["UsedGasInlet"]);
                                    // Only bottles whose UsedGasInlet is empty or equals
                                    // usedinlets are listed. Any other bottle is skipped with no
                                    // placeholder, so a non-empty array can still leave the table
                                    // with only its heading row.
                                    if (usedinletgas == usedinlets || usedinletgas == null || usedinletgas == "")
                                    {
                                        // Each listed bottle opens a space_row holding an
                                        // inletInfo block and then an intesInfo block. Both are
                                        // closed after the gas loop.
                                        replaceString += "<div class='full space_row'>";
                                        replaceString += "<div class='inletInfo'>";
                                        // Non-BW rows show inlet, lot number and expiry date. BW
                                        // rows put the inlet number in the heading only.
                                        if (productType != BW)
                                        {
                                            replaceString += "<div class='inlet_count'>";
                                            replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("INLET"));
                                            replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(inletarray[x]["TestGasInlet"]))) + "</div>";
                                            replaceString += "</div>";
                                            replaceString += "<div class='inlet_lot_no'>";
                                            replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("LOT NO"));
                                            replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(inletarray[x]["GasBottleLotNumber"]))) + "</div>";
                                            replaceString += " </div>";
                                            replaceString += "<div class='inlet_expiration_date'>";
                                            replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("EXPIRATION DATE"));
                                            replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(inletarray[x]["_GasBottleExpirationDate"]))) + "</div>";
                                            replaceString += "</div>";
                                        }
                                        else
                                        {
                                            JArray gassenname = JArray.Parse(Convert.ToString(bumpData["GasBottles"][x]["Gases"]));
                                            replaceString += "<div class='inlet_count inletType'>";
                                            // For BW, the inlet value is appended inside the label
                                            // div, after the looked-up INLET text and a space. A
                                            // TestGasInlet of "2" therefore ends the label with "
                                            // 2", and no separate value cell is written.
                                            replaceString += string.Format("<div class='{0}'>{1}", headingclass, LanguageHelper.GetValue("INLET")) + " " + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(inletarray[x]["TestGasInlet"]))) + " </div>";
                                            replaceString += "</div>";
                                        }
                                        replaceString += "</div>";
                                        replaceString += "<div class='intesInfo'>";
                                        if (productType != BW)
                                        {
                                            // Gases is read from bumpData at the same index x.
                                            // That index lines up with inletarray because both
                                            // come from the same GasBottles array. Every listed
                                            // bottle needs a Gases array; a missing one makes
                                            // JArray.Parse throw, and the export returns ErrorCode
                                            // 1.
                                            JArray gasarr = JArray.Parse(Convert.ToString(bumpData["GasBottles"][x]["Gases"]));
                                            // One name and concentration pair is written per gas
                                            // in the bottle. A bottle with an empty Gases array
                                            // gets its inlet block and no gas rows.
                                            for (int b = 0; b < gasarr.Count; b++)
                                            {
                                                replaceString += "<div>";
                                                replaceString += "<div class='inlet_gas_names'>";
                                                // Name and unit are joined with a space before
                                                // encoding, so a name "CO" with unit "ppm" is shown
                                                // as "CO ppm". BW rows below show the name without
                                                // its unit.
                                                replaceString += "<div class='bump_test_certificate_gas_name wordwrap'>" + HttpUtility.HtmlEncode(Convert.ToString(gasarr[b]["GasName"] + " " + gasarr[b]["GasUnit"])) + "</div>";
                                                replaceString += "</div>";
                                                replaceString += "<div class='inlet_gas_concentration'>";
                                                // The concentration passes through the lookup before
                                                // encoding, while the gas name and unit above do
                                                // not.
                                                replaceString += " <div class='bump_test_certificate_gas_name wordwrap'>" + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(gasarr[b]["GasConcentration"]))) + "</div>";
                                                replaceString += "</div>";
                                                replaceString += "</div>";
                                            }
                                        }
                                        else
                                        {
                                            JArray gassenname = JArray.Parse(Convert.ToString(bumpData["GasBottles"][x]["Gases"]));
                                            for (int b = 0; b < gassenname.Count; b++)
                                            {
                                                replaceString += "<div>";
                                                replaceString += "<div class='inlet_gas_names'>";
                                                replaceString += "<div class='bump_test_certificate_gas_name wordwrap'>" + HttpUtility.HtmlEncode(Convert.ToString(gassenname[b]["GasName"])) + "</div>";
                                                replaceString += "</div>";
                                                replaceString += "<div class='inlet_gas_concentration'>";
                                                replaceString += " <div class='bump_test_certificate_gas_name wordwrap'>" + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(gassenname[b]["GasConcentration"]))) + "</div>";
                                                replaceString += "</div>";
                                                replaceString += "</div>";
                                            }
                                        }
                                        // These close the intesInfo block and this bottle's
                                        // space_row. Both tags sit inside the UsedGasInlet test,
                                        // so a skipped bottle writes nothing at all.
                                        replaceString += "</div>";
                                        replaceString += "</div>";
                                    }
                                }
                            }
                        }
                        if (sensor == "True")
                        {
                            // The sensor section always starts with a page-break element, so the
                            // renderer can begin it on a new page.
                            replaceString += "<div class='page-break'></div>";
                            replaceString += "<div class='full space_bottom'>";
                            replaceString += "<div class='bump_test_certificate_subheading_bg full'>";
                            replaceString += string.Format("<div class='bump_test_certificate_subheading'>{0}</div>", LanguageHelper.GetValue("SENSOR INFORMATION"));
                            replaceString += "</div>";
                            // One block is written per entry of _SensorSummary, in array order. An
                            // empty array leaves only the page break and the section heading.
                            for (int x = 0; x < summarySensorArr.Count; x++)
                            {
                                // Each sensor needs a SensorSetPoint array and a SensorCommonInfo
                                // object. If either is missing, the export throws and returns
                                // ErrorCode 1.
                                JArray arr = JArray.Parse(Convert.ToString(summarySensorArr[x]["SensorSetPoint"]));
                                // Every sensor opens a space_row that is closed after its DUE IN
                                // row. The optional spacer sits inside that row.
                                replaceString += "<div class='full space_row'>";
                                // A spacer row is added before the second sensor only; the first
                                // sensor and the later ones get none.
                                if (x == 1)
                                {
                                    replaceString += "<div class='full space_row'></div>";
                                }
                                replaceString += " <div class='bump_test_certificate_section'>";
                                replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("SENSOR INSTALLED"));
                                // The sensor name is encoded as received, while only the unit goes
                                // through the lookup. For example, SensorName "H2S" with UnitName
                                // "ppm" gives the name, a space, and the looked-up unit text.
                                replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(Convert.ToString(summarySensorArr[x]["SensorCommonInfo"]["SensorName"])) + " " + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(summarySensorArr[x]["SensorCommonInfo"]["UnitName"]))) + "</div>";
                                // For BW, the STEL PERIOD label and value share the section that
                                // starts with SENSOR INSTALLED, so this section holds two label
                                // and value pairs.
                                if (productType == BW)
                                {
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("STEL PERIOD"));
                                    // The STEL and TWA periods are shown only for BW, and only
                                    // when TestResult is not exactly "N/A". Any other text,
                                    // including an empty result, goes to the lookup.
                                    if (Convert.ToString(summarySensorArr[x]["TestResult"]) != "N/A")
                                    {
                                        // The set-point array parsed for this sensor is passed to
                                        // checkAlarmreading together with a fixed key. The
                                        // returned text is encoded before insertion.
                                        replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(checkAlarmreading(arr, "31331")) + "</div>";
                                    }
                                    else
                                    {
                                        replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                    }

                                }
                                replaceString += "</div>";

                                replaceString += "<div class='bump_test_certificate_section'>";
                                replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("STATUS"));
                                // A JSON null EnabledFlag converts to an empty string and shows
                                // NA. A JSON boolean true converts to "True" and is looked up as
                                // that text.
                                string sensorEnabled = Convert.ToString(summarySensorArr[x]["EnabledFlag"]);
                                // The literal text "null" counts as missing, the same as an empty
                                // value.
                                if (sensorEnabled != "" && sensorEnabled != "null")
                                {
                                    replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(sensorEnabled)) + "</div>";
                                }
                                else
                                {
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                }
                                if (productType == BW)
                                {
                                    replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("TWA PERIOD"));
                                    // This uses the same "N/A" test on the same TestResult as the
                                    // STEL row. For BW, both periods therefore show NA together or
                                    // are both looked up.
                                    if (Convert.ToString(summarySensorArr[x]["TestResult"]) != "N/A")
                                    {
                                        replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(checkAlarmreading(arr, "31332")) + "</div>";
                                    }
                                    else
                                    {
                                        replaceString += string.Format("<div class='{0}'>{1}</div>", valueclass, LanguageHelper.GetValue("NA"));
                                    }
                                }
                                replaceString += "</div>";

                                replaceString += "<div class='bump_test_certificate_section'>";
                                replaceString += string.Format(" <div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("RESULT"));
                                // RESULT, NEXT BUMP TEST DUE and DUE IN have no NA fallback.
                                // Missing values convert to empty strings and are passed to the
                                // lookup as they are.
                                replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(summarySensorArr[x]["TestResult"]))) + "</div>";
                                replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("NEXT BUMP TEST DUE"));
                                replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(summarySensorArr[x]["_OverdueDate"]))) + "</div>";
                                replaceString += "</div>";

                                replaceString += "<div class='bump_test_certificate_section4'>";
                                replaceString += string.Format("<div class='{0}'>{1}</div>", headingclass, LanguageHelper.GetValue("DUE IN"));
                                replaceString += string.Format("<div class='{0}'>", valueclass) + HttpUtility.HtmlEncode(LanguageHelper.GetValue(Convert.ToString(summarySensorArr[x]["OverdueDueIn"]))) + "  </div>";
                                replaceString += " </div>";

                                // This closes the space_row that was opened for this sensor at the
                                // top of the loop body.
                                replaceString += "</div>";
                            }

                            // This closes the space_bottom div opened with the section heading.
                            // The page-break div stands outside it.
                            replaceString += "</div>";
                        }

                        // The alarm grid reads the same _SensorSummary as the sensor section but
                        // does not depend on it. It writes a five-caption heading row and then one
                        // data row per sensor.
                        if (alarmsetting == "True")
                        {
                            replaceString += "<div class='full space_top'></div>";
                            replaceString += "<div class='full light_bg bump_test_certificate_grid'>";
                            replaceString += string.Format("<div class='bump_test_certificate_grid_heading'>{0}</div>", LanguageHelper.GetValue("ALARM SETTINGS"));
                            replaceString += "<div class='white_border'></div>";
                            replaceString += string.Format("<div class='bump_test_certificate_grid_heading'>{0}</div>", LanguageHelper.GetValue("LOW"));
                            replaceString += "<div class='white_border'></div>";
                            replaceString += string.Format("<div class='bump_test_certificate_grid_heading'>{0}</div>", LanguageHelper.GetValue("HIGH"));
                            replaceString += "<div class='white_border'></div>";
                            replaceString += string.Format("<div class='bump_test_certificate_grid_heading'>{0}</div>", LanguageHelper.GetValue("STEL"));
                            replaceString += "<div class='white_border'></div>";
                            replaceString += string.Format("<div class='bump_test_certificate_grid_heading'>{0}</div>", LanguageHelper.GetValue("TWA"));
                            replaceString += "</div>";
                            // One grid row is written per sensor, in the order of _SensorSummary;
                            // an empty array leaves only the heading row.
                            for (int x = 0; x < summarySensorArr.Count; x++)
                            {
                                string inletname = Convert.ToString(summarySensorArr[x]["SensorCommonInfo"]["SensorName"]);
                                // Each sensor needs a SensorSetPoint array here as well. A missing
                                // one throws and returns ErrorCode 1, even when the sensor section
                                // is off.
                                JArray arr = JArray.Parse(Convert.ToString(summarySensorArr[x]["SensorSetPoint"]));
                                string result = Convert.ToString(summarySensorArr[x]["TestResult"]);
                                replaceString += "<div class='full bump_test_certificate_grid_data'>";
                                // Here the name and unit are joined first and encoded together,
                                // with the unit not looked up. The sensor section instead encodes
                                // the name and looks up the unit separately.
                                replaceString += "<div class='bump_test_certificate_grid_data_value'>" + HttpUtility.HtmlEncode(Convert.ToString(summarySensorArr[x]["SensorCommonInfo"]["SensorName"]) + " " + Convert.ToString(summarySensorArr[x]["SensorCommonInfo"]["UnitName"])) + "</div>";
                                replaceString += "<div>";
                                replaceString += "<div class='white_border'></div>";
                                // These four keys fill the grid columns in heading order. Keep
                                // each call in the same position as its LOW, HIGH, STEL or TWA
                                // heading above. Unlike the sensor section, these cells are filled
                                // whatever the TestResult is.
                                replaceString += "<div class='bump_test_certificate_grid_data_value'>" + HttpUtility.HtmlEncode(checkAlarmreading(arr, "16031")) + "</div>";
                                replaceString += "</div>";
                                replaceString += "<div>";
                                replaceString += "<div class='white_border'></div>";
                                replaceString += "<div class='bump_test_certificate_grid_data_value'>" + HttpUtility.HtmlEncode(checkAlarmreading(arr, "16032")) + "</div>";
                                replaceString += "</div>";
                                replaceString += "<div>";
                                replaceString += "<div class='white_border'></div>";
                                replaceString += "<div class='bump_test_certificate_grid_data_value'>" + HttpUtility.HtmlEncode(checkAlarmreading(arr, "16035")) + "</div>";
                                replaceString += "</div>";
                                replaceString += "<div>";
                                replaceString += "<div class='white_border'></div>";
                                replaceString += "<div class='bump_test_certificate_grid_data_value'>" + HttpUtility.HtmlEncode(checkAlarmreading(arr, "16036")) + "</div>";
                                replaceString += "</div>";
                                // This closes the grid_data row of this sensor. The four value
                                // cells above each sit in their own div with a white_border before
                                // the value.
                                replaceString += " </div>";
                            }
                        }

                        DateTime d2 = DateTime.Now;

                        replaceString += "</body>";
                        replaceString += "</html>";
                        // The finished page is kept in session under "pdfBytes" as HTML text, not
                        // as bytes. The response carries only the name in "Path". A later export
                        // in the same session overwrites this value.
                        Session["pdfBytes"] = replaceString;
                        // JObject keeps keys in the order they are added. The success reply
                        // therefore serializes as ErrorCode, Token, Path.
                        JObject resposeData = new JObject();
                        JObject dataToken = new JObject();
                        // Guid.ToString with no format gives the 36-character hyphenated form.
                        // That text is both the new session key and its stored value.
                        string newguid = Convert.ToString(Guid.NewGuid());
                        // Each guid is used once. The posted one is dropped before the new one is
                        // issued, so the client must send the guid from this response with its
                        // next request. The Token part is echoed back unchanged because it is the
                        // session ID, which does not change between requests.
                        Session.Remove(guid);
                        resposeData.Add("ErrorCode", 0);
                        dataToken.Add("Token", token);
                        dataToken.Add("guid", newguid);
                        // The guid is stored as its own value because the check above compares the
                        // posted guid with Session[guid]. Storing anything else under this key
                        // would make the next request fail that check.
                        Session[newguid] = newguid;
                        // On success the response holds ErrorCode 0, a Token object with the
                        // echoed session ID and the new guid, and Path naming the export.
                        resposeData.Add("Token", dataToken);
                        resposeData.Add("Path", "BumpTest_Certificate");

                        // MVC turns a return value that is not an ActionResult into text with
                        // ToString, so the client receives the JObject as JSON text.
                        return resposeData;
                    }
                    catch (Exception e)
                    {
                        // The message carries only e.Message. The exception object itself is
                        // passed to the logger on the next line.
                        string strError = "SAVE  PdfOfBumpTest Exception: " + e.Message;
                        // MethodBase.GetCurrentMethod().Name records this action's name in the log
                        // entry next to the fixed file name.
                        ApplicationLogger.Instance.LogEntry(LogLevel.Error, e, 0, "", MethodBase.GetCurrentMethod().Name, "ExportCsvPdfController.cs", 0, strError, "");
                        JObject resposeData = new JObject();
                        JObject dataToken = new JObject();
                        string newguid = Convert.ToString(Guid.NewGuid());
                        // Rotation happens on failure too. A client that gets ErrorCode 1 must
                        // still switch to the new guid, because the old one has already been
                        // removed from session.
                        Session.Remove(guid);
                        dataToken.Add("Token", token);
                        dataToken.Add("guid", newguid);
                        Session[newguid] = newguid;
                        resposeData.Add("Token", dataToken);
                        // ErrorCode is added after Token here, so the key order differs from the
                        // success reply, and no Path is included. Clients should read members by
                        // name.
                        resposeData.Add("ErrorCode", 1);
                        return resposeData;
                    }
                    
                }
                // This line runs only when the check fails, because both inner paths return before
                // it.
                return null;
            }
            catch (Exception e)
            {
                // This catch sees only failures before or during the token check, such as
                // unparsable data, a missing token object or a missing header. It returns
                // ErrorCode 999999 with no new token and leaves the posted guid in session, so the
                // client can retry with the same guid.
                string strError = "ExportPdfOfBumpTest Exception: " + e.Message;
                // Both catches log in the same shape, and only the message prefix differs. That
                // prefix tells a request-level failure apart from a page-building failure in the
                // log.
                ApplicationLogger.Instance.LogEntry(LogLevel.Error, e, 0, "", MethodBase.GetCurrentMethod().Name, "ExportCsvPdfController.cs", 0, strError, "");

                JObject resposeData = new JObject();
                resposeData = JObject.Parse("{\"ErrorCode\":999999}");
                return resposeData;
            }
        }
    }
}
