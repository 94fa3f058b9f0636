/*
 * Builds an HTML calibration certificate from a JSON request and stores it in session state under
 * pdfBytes. The response itself carries only a result code and a refreshed token.
 * ExportPdfOfCalibration first checks four anti-forgery values against the session and request
 * headers. It then reads device data, instrument data and a set of section flags from the payload.
 * Each section whose flag is exactly "True" appends markup to one growing string, branching on the
 * requested product type compared with the BW, RAE and BIO constants. Labels and most values pass
 * through LanguageHelper.GetValue, while set-point cells come from checkAlarmreading, and on
 * success or an inner failure the one-time guid held in session is replaced by a fresh one.
 */
using GemBox.Spreadsheet;
using log4net;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Web;
using System.Web.Mvc;
using UspStandardWeb.BusinessLayers;
using UspStandardWeb.BusinessLayers.Utility;
using UspStandardWeb.Models;
using UspStandardWeb.USPConstants;

namespace UspStandardWeb.Controllers.ApiControllers
{
    public partial class ExportCsvPdfController : System.Web.Mvc.Controller
    {
        /// <summary>
        /// Expects data to be a JSON object with token, ExportBumpPdfData, InstrumentTested,
        /// Filtercontent and productType members. Returns null when the token checks fail. On
        /// success it returns ErrorCode 0 with a rotated token and a Path value. When building the
        /// HTML throws, it returns ErrorCode 1 with a rotated token. When anything throws before or
        /// during the token checks, it returns only ErrorCode 999999. Nothing is written to
        /// Session["pdfBytes"] unless every step of the build succeeds.
        /// </summary>
        public JObject ExportPdfOfCalibration(string data)
        {
            long productType = 0;
            int rae = 0;
            int bio = 0;
            // Every path below assigns this: the success object, the inner-failure object, null
            // for a failed check, or the 999999 object from the outer catch. The single return at
            // the end relies on that.
            JObject response;
            try
            {
                // productType holds the BW constant as a long, while rae and bio hold the RAE and
                // BIO constants as int. All later comparisons are against the long productType1,
                // so the ints are widened and the three compare numerically. Note that productType
                // is the BW constant, not the requested type; the requested type is productType1.
                productType = Convert.ToInt64(USPConstants.USPConstants.ProductType.BW);
                rae = Convert.ToInt32(USPConstants.USPConstants.ProductType.RAE);
                bio = Convert.ToInt32(USPConstants.USPConstants.ProductType.BIO);
                // The whole request body must be valid JSON. A parse failure here is caught by the
                // outer handler, which returns ErrorCode 999999 and issues no new token.
                JObject obj = JObject.Parse(data);
                // The token member is turned back into text and parsed again, so it works whether
                // the client sent a nested object or a JSON-encoded string. Either way it must
                // contain Token and guid.
                JObject jsonToken = JObject.Parse(Convert.ToString(obj["token"]));
                // Token must equal the ASP.NET session ID, as the check below requires. The same
                // value is echoed back unchanged in every response that carries a token.
                var csrftoken = Convert.ToString(jsonToken["Token"]);
                String reqGuid = Convert.ToString(jsonToken["guid"]);
                // When a guid is issued, session stores it under itself as key (see the end of
                // this method). So this lookup returns the same string only while that guid is
                // live. An unknown or already-consumed guid yields null here and fails the check.
                String guid = (String)Session[reqGuid];
                // NameValueCollection.GetValues returns null for a header that is absent, and
                // FirstOrDefault on a null sequence throws. So a request without X-Csrf-Token ends
                // in the outer catch with ErrorCode 999999 rather than the null response.
                var headerToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                // The header value must match the string held in session under SessionHeaderAjax.
                // Convert.ToString turns a missing session entry into an empty string, so an empty
                // header would not be compared against null.
                var sessionKey = Convert.ToString(Session["SessionHeaderAjax"]);
                // This runs before the token check and outside the inner try. The is-JObject test
                // makes a null, string or array Dockstation give an empty name. However, a missing
                // ExportBumpPdfData makes the indexer chain dereference null and throw here, which
                // lands in the outer catch. The name is used later only to pick the dock-station
                // section heading for BW.
                string dockstationProductName = obj["ExportBumpPdfData"]["Dockstation"] is JObject ? Convert.ToString(obj["ExportBumpPdfData"]["Dockstation"]["ProductName"]) : "";
                var sessionToken = System.Web.HttpContext.Current.Session.SessionID;
                // The locale comes from application-wide state, not the user's session. Every
                // request therefore sees whatever value is stored there at that moment.
                var UserLocale = (string)HttpContext.Application["UserLocale"];
                // All four conditions must hold. Token must equal this session's ID, and the guid
                // must be live in session. The request must carry the marker IsAjaxRequest looks
                // for (the X-Requested-With header). The X-Csrf-Token header must equal the stored
                // session header key. Any mismatch skips generation entirely, returns null and
                // leaves the guid in session untouched.
                if (csrftoken == sessionToken && reqGuid == guid && Request.IsAjaxRequest() && sessionKey == headerToken)
                {
                    // From here on, any exception is reported as ErrorCode 1 and still rotates the
                    // guid, unlike failures before this point.
                    try
                    {
                        // These locals hold CSS class names, not display text. Every heading and
                        // value div below takes its class from them, so the locale switch that
                        // follows restyles the whole certificate in one place.
                        string bump_test_certificate_section_heading = "bump_test_certificate_section_heading";
                        string bump_test_certificate_section_value = "bump_test_certificate_section_value";
                        // The calibration_test_* classes style the six header cells of each
                        // calibration table. The calibration_value_* classes style the six
                        // matching cells of every sensor row. The two sets have to stay in step
                        // with each other and with the stylesheet.
                        string calibration_test_first_heading = "calibration_test_first_heading";
                        string calibration_test_second_heading = "calibration_test_second_heading";
                        string calibration_test_third_heading = "calibration_test_third_heading";
                        string calibration_test_fourth_heading = "calibration_test_fourth_heading";
                        string calibration_test_fifth_heading = "calibration_test_fifth_heading";
                        string calibration_test_sixth_heading = "calibration_test_sixth_heading";
                        string calibration_value_first_heading = "calibration_value_first_heading";
                        string calibration_value_second_heading = "calibration_value_second_heading";
                        string calibration_value_third_heading = "calibration_value_third_heading";
                        string calibration_value_fourth_heading = "calibration_value_fourth_heading";
                        string calibration_value_fifth_heading = "calibration_value_fifth_heading";
                        string calibration_value_sixth_heading = "calibration_value_sixth_heading";
                        // Any non-blank locale other than English switches to the alternative
                        // class names. The comparison is lower-cased, so "EN" still counts as
                        // English, and a null or blank locale keeps the defaults. For example,
                        // UserLocale "de" turns the section heading class into
                        // bump_test_certificate_section_heading_others. The two section classes
                        // take the suffix _others, the calibration classes take _other, and the
                        // stylesheet must define both spellings.
                        if (!string.IsNullOrWhiteSpace(UserLocale) && UserLocale.ToLower() != "en")
                        {
                            bump_test_certificate_section_heading = "bump_test_certificate_section_heading_others";
                            bump_test_certificate_section_value = "bump_test_certificate_section_value_others";
                            calibration_test_first_heading = "calibration_test_first_heading_other";
                            calibration_test_second_heading = "calibration_test_second_heading_other";
                            calibration_test_third_heading = "calibration_test_third_heading_other";
                            calibration_test_fourth_heading = "calibration_test_fourth_heading_other";
                            calibration_test_fifth_heading = "calibration_test_fifth_heading_other";
                            calibration_test_sixth_heading = "calibration_test_sixth_heading_other";
                            calibration_value_first_heading = "calibration_value_first_heading_other";
                            calibration_value_second_heading = "calibration_value_second_heading_other";
                            calibration_value_third_heading = "calibration_value_third_heading_other";
                            calibration_value_fourth_heading = "calibration_value_fourth_heading_other";
                            calibration_value_fifth_heading = "calibration_value_fifth_heading_other";
                            calibration_value_sixth_heading = "calibration_value_sixth_heading_other";
                        }
                        // Server.MapPath returns a physical file-system path, not a URL. The link
                        // written below therefore points at a file on the server's disk.
                        String styleSheetpath = Server.MapPath("~/static/css/CertificateExportPdf/ExportPdf.css");
                        JObject data1 = new JObject();
                        // Turning the member into text and parsing it again requires
                        // ExportBumpPdfData to be an object. The same applies to InstrumentTested
                        // and Filtercontent on the next lines. If one is missing, Convert.ToString
                        // gives an empty string, Parse throws, and the inner catch answers
                        // ErrorCode 1.
                        data1 = JObject.Parse(Convert.ToString(obj["ExportBumpPdfData"]));
                        JObject instrumentTestedResult = new JObject();
                        instrumentTestedResult = JObject.Parse(Convert.ToString(obj["InstrumentTested"]));
                        JObject Filtercontentresult = JObject.Parse(Convert.ToString(obj["Filtercontent"]));
                        // Each flag enables its section only when its text is exactly True. A JSON
                        // boolean true converts to "True" through Convert.ToString, but a JSON
                        // string "true" or a missing key does not, so those sections are left out.
                        String summary = Convert.ToString(Filtercontentresult["Summary"]);
                        String instrument = Convert.ToString(Filtercontentresult["Instrument"]);
                        String controllercradel = Convert.ToString(Filtercontentresult["ControllerCradel"]);
                        String calibrationdetailResult = Convert.ToString(Filtercontentresult["CalibrationDetailResult"]);
                        String sensor = Convert.ToString(Filtercontentresult["Sensor"]);
                        String alarmsetting = Convert.ToString(Filtercontentresult["Alarmsettingchkbox"]);
                        // detailed gates the whole block of inlet and calibration tables. inlet,
                        // freshair, zerocalibration, spancalibration and span2 are consulted only
                        // inside that block. freshair and span2 additionally require the RAE type.
                        String detailed = Convert.ToString(Filtercontentresult["Detailed"]);
                        String inlet = Convert.ToString(Filtercontentresult["Inlet"]);
                        String freshair = Convert.ToString(Filtercontentresult["FreshairCalibration"]);
                        String zerocalibration = Convert.ToString(Filtercontentresult["ZeroCalibration"]);
                        String spancalibration = Convert.ToString(Filtercontentresult["SpanCalibration"]);
                        String span2 = Convert.ToString(Filtercontentresult["Span2"]);

                        // GemBox needs its license set before an ExcelFile is created, so this
                        // call has to stay ahead of the next line.
                        SpreadsheetInfo.SetLicense("GEMBOX-LICENSE-KEY-PLACEHOLDER");
                        ExcelFile workbook = new ExcelFile();
                        workbook.Worksheets.Add("BumpTest");
                        // The requested product type drives every product branch below.
                        // Convert.ToInt64 on a missing member gives 0. A non-numeric value throws,
                        // which the inner catch turns into ErrorCode 1.
                        long productType1 = Convert.ToInt64(obj["productType"]);
                        // _SensorSummary is parsed unconditionally, so it must be present and be a
                        // JSON array even when no sensor-based section is enabled. An absent key
                        // becomes an empty string and Parse throws. The resulting array feeds the
                        // fresh air, zero, span, span2, sensor information and alarm grid
                        // sections.
                        JArray sensorSummary = JArray.Parse(Convert.ToString(data1["_SensorSummary"]));
                        // All markup accumulates in this one string. Sections are appended in a
                        // fixed order: header, summary, instrument, dock station, detailed
                        // results, inlet table, calibration tables, sensor information, then the
                        // alarm grid.
                        string strbumptest = "";
                        strbumptest += "<html>";
                        strbumptest += "<head>";
                        // The style element is left empty; all styling comes from the linked
                        // stylesheet.
                        strbumptest += "<style>";
                        strbumptest += "</style>";
                        // The href is the physical path from MapPath. It resolves only for a
                        // consumer that reads files from the server's disk, not for a browser
                        // loading the page over HTTP.
                        strbumptest += "<link href='" + styleSheetpath + "' rel='stylesheet' />";
                        strbumptest += "</head>";
                        strbumptest += "<body>";
                        strbumptest += "<div class='bump_test_certificate'>";
                        strbumptest += "<div class='full bump_test_certificate_marg'>";
                        // The title and generation date are written for every request, whatever
                        // the section flags say.
                        strbumptest += string.Format("<div class='bump_test_certificate_heading'> {0} </div>", LanguageHelper.GetValue("Calibration Certificate"));
                        strbumptest += "<div class='bump_test_certificate_right_side'>";
                        strbumptest += string.Format("<div class='bump_test_certificate_generate'>{0}</div>", LanguageHelper.GetValue("CERTIFICATE GENERATED ON"));
                        // currentDate is passed through LanguageHelper.GetValue like the fixed
                        // labels before insertion.
                        strbumptest += "<div class='bump_test_certificate_generate_date'>" + LanguageHelper.GetValue(Convert.ToString(data1["currentDate"])) + "</div>";
                        strbumptest += "</div>";
                        strbumptest += "</div>";
                        // The summary row is built from bump_test_certificate_section columns. The
                        // first column holds the test date and zero result. The second holds the
                        // fresh air result (RAE) or overall result (BW) above the span result. The
                        // third holds the action or in-service date plus optional span2. Per-type
                        // extra columns follow as siblings.
                        if (summary == "True")
                        {
                            strbumptest += "<div class='full space_bottom'>";
                            strbumptest += "<div class='bump_test_certificate_subheading_bg full'>";
                            strbumptest += string.Format("<div class='bump_test_certificate_subheading'>{0}</div>", LanguageHelper.GetValue("CALIBRATION  SUMMARY"));
                            strbumptest += "</div>";
                            strbumptest += "<div class='full space_row'>";
                            strbumptest += "<div class='bump_test_certificate_section'>";
                            strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("CALIBRATION PERFORMED ON"));
                            // _TestDate is concatenated after the opening div rather than placed
                            // through a format slot, but it still goes through GetValue like the
                            // values around it.
                            strbumptest += string.Format("<div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(data1["_TestDate"])) + "</div>";
                            strbumptest += string.Format("<div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("ZERO CALIBRATION"));
                            strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue(Convert.ToString(data1["_ZeroTestResult"])));
                            strbumptest += "</div>";
                            strbumptest += "<div class='bump_test_certificate_section'>";
                            // RAE shows its fresh air result at the top of the second column and
                            // BW shows the overall result. BIO and any other type show nothing
                            // above SPAN CALIBRATION in this column.
                            if (productType1 == rae)
                            {
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("FRESH AIR CALIBRATION"));
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue(Convert.ToString(data1["_FreshAirTestResult"])));
                            }
                            else if (productType1 == productType)
                            {
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("OVERALL TEST RESULT"));
                                // Convert.ToString returns an empty string for a missing key. So
                                // both a missing and an empty TestResult fall through to NA.
                                if (Convert.ToString(data1["TestResult"]) != "" && Convert.ToString(data1["TestResult"]) != null)
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue(Convert.ToString(data1["TestResult"])));
                                }
                                else
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                }
                            }
                            // Every product type gets the span result, placed under the
                            // type-specific entry of the same column.
                            strbumptest += string.Format("<div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("SPAN CALIBRATION"));
                            strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue(Convert.ToString(data1["_SpanTestResult"])));
                            strbumptest += "</div>";
                            strbumptest += "<div class='bump_test_certificate_section'>";
                            // Every type except BIO gets a fixed NA recommended action. BIO
                            // instead gets a nested section holding its placed-in-service date.
                            if (productType1 != bio)
                            {
                                strbumptest += string.Format(" <div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("RECOMMENDED ACTION"));
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                            }
                            else
                            {
                                strbumptest += "<div class='bump_test_certificate_section'>";
                                strbumptest += string.Format(" <div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("PLACED IN SERVICE DATE"));
                                // Unlike the Convert.ToString checks elsewhere, this calls
                                // ToString on the token directly. PlacedInServiceDate must
                                // therefore be present for BIO; an absent key throws and the inner
                                // catch returns ErrorCode 1. A present but empty value renders NA.
                                var placedInService = !string.IsNullOrEmpty(data1["PlacedInServiceDate"].ToString()) ? LanguageHelper.GetValue(data1["PlacedInServiceDate"].ToString()) : LanguageHelper.GetValue("NA");
                                strbumptest += string.Format("<div class='{0}'>", bump_test_certificate_section_value) + placedInService + "</div>";
                                strbumptest += " </div>";
                            }
                            // Only RAE adds a span2 result, under the third column's first entry.
                            if (productType1 == rae)
                            {
                                strbumptest += string.Format("<div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("SPAN2 CALIBRATION"));
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue(Convert.ToString(data1["_SpanHTestResult"])));
                            }
                            // This closes the third column. The per-type columns that follow sit
                            // as siblings inside the same summary row.
                            strbumptest += " </div>";
                            // BW adds three columns: hibernate mode, CSA bump test and data log
                            // interval. BIO adds three others: last gas calibration date, max span
                            // and sensor response. Any other type adds none.
                            if (productType1 == productType)
                            {
                                strbumptest += "<div class='bump_test_certificate_section'>";
                                strbumptest += string.Format(" <div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("HIBERNATE MODE"));
                                // Here a missing key is caught by the null test as well as the
                                // empty-string test. Both cases render NA.
                                if (Convert.ToString(data1["HibernateMode"]) != "" && data1["HibernateMode"] != null)
                                {
                                    strbumptest += string.Format("<div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(data1["HibernateMode"])) + "</div>";
                                }
                                else
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                }
                                strbumptest += " </div>";
                                strbumptest += "<div class='bump_test_certificate_section'>";
                                strbumptest += string.Format(" <div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("CSA BUMP TEST"));
                                // The CSA value is matched as text. "0" gives No, "1" gives YES
                                // and "2" gives NA. Any other value, including a missing key,
                                // writes the heading with no value div under it.
                                if (Convert.ToString(data1["csaBumpTestResult"]).Equals("0"))
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("No"));
                                }
                                else if (Convert.ToString(data1["csaBumpTestResult"]).Equals("1"))
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("YES"));
                                }
                                else if (Convert.ToString(data1["csaBumpTestResult"]).Equals("2"))
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                }
                                strbumptest += " </div>";
                                strbumptest += "<div class='bump_test_certificate_section'>";
                                strbumptest += string.Format(" <div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("DATA LOG INTERVAL"));
                                // A missing or empty interval shows NA; otherwise the interval
                                // text is looked up and inserted.
                                if (Convert.ToString(data1["DeviceDatalogInterval"]) != "" && Convert.ToString(data1["DeviceDatalogInterval"]) != null)
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue(Convert.ToString(data1["DeviceDatalogInterval"])));
                                }
                                else
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                }
                                strbumptest += " </div>";
                            } else if (productType1 == bio)
                            {
                                strbumptest += "<div class='bump_test_certificate_section'>";
                                strbumptest += string.Format("<div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("LAST GAS CALIBRATION DATE"));
                                // LastGasCalDate, MaxSpan and SensorResponse are read with a
                                // direct ToString, as at the placed-in-service date. All three
                                // keys must exist for BIO or the inner catch takes over. Empty
                                // values show NA.
                                var LastGasCalDate = !string.IsNullOrEmpty(data1["LastGasCalDate"].ToString()) ? LanguageHelper.GetValue(data1["LastGasCalDate"].ToString()) : LanguageHelper.GetValue("NA");
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LastGasCalDate);
                                strbumptest += " </div>";
                                strbumptest += "<div class='bump_test_certificate_section'>";
                                // The heading is two looked-up labels joined inside parentheses,
                                // with no space before the opening parenthesis. The sensor
                                // response heading below is built the same way.
                                strbumptest += string.Format(" <div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("MAX SPAN") + "(" + LanguageHelper.GetValue("ppm")+")");
                                var MaxSpan = !string.IsNullOrEmpty(data1["MaxSpan"].ToString()) ? LanguageHelper.GetValue(data1["MaxSpan"].ToString()) : LanguageHelper.GetValue("NA");
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, MaxSpan);
                                strbumptest += " </div>";
                                strbumptest += "<div class='bump_test_certificate_section'>";
                                strbumptest += string.Format(" <div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("SENSOR RESPONSE") + "(" + LanguageHelper.GetValue("ppm")+")");
                                var sensorResponse = !string.IsNullOrEmpty(data1["SensorResponse"].ToString()) ? LanguageHelper.GetValue(data1["SensorResponse"].ToString()) : LanguageHelper.GetValue("NA");
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, sensorResponse);
                                strbumptest += " </div>";
                            }
                            strbumptest += "</div>";
                        }
                        // The instrument section reads from InstrumentTested rather than
                        // ExportBumpPdfData. The one exception is BW's hardware version, which
                        // comes from ExportBumpPdfData.
                        if (instrument == "True")
                        {
                            strbumptest += "<div class='full space_bottom'>";
                            strbumptest += "<div class='bump_test_certificate_subheading_bg full'>";
                            strbumptest += string.Format("<div class='bump_test_certificate_subheading'>{0}</div>", LanguageHelper.GetValue("INSTRUMENT TESTED"));
                            strbumptest += " </div>";
                            strbumptest += "<div class='full space_row'>";
                            strbumptest += " <div class='bump_test_certificate_section'>";
                            strbumptest += string.Format(" <div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("PRODUCT NAME"));
                            // Missing product, model or serial members become empty strings
                            // through Convert.ToString and are still passed through GetValue. No
                            // NA fallback is applied in this section.
                            strbumptest += string.Format("<div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(instrumentTestedResult["SessionProductName"])) + "</div>";
                            strbumptest += "  </div>";
                            strbumptest += " <div class='bump_test_certificate_section'>";
                            strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("MODEL NAME"));
                            strbumptest += string.Format("<div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(instrumentTestedResult["model_number"])) + "</div>";
                            strbumptest += "</div>";
                            strbumptest += "<div class='bump_test_certificate_section'>";
                            strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("SERIAL NUMBER"));
                            strbumptest += string.Format("<div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(instrumentTestedResult["serial_number"])) + "</div>";
                            strbumptest += "</div>";
                            strbumptest += "<div class='bump_test_certificate_section'>";
                            strbumptest += string.Format("<div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("FIRMWARE"));
                            // The firmware text is not looked up. Commas are replaced by periods,
                            // so "1,4,2" is shown as "1.4.2".
                            strbumptest += string.Format("<div class='{0}'>", bump_test_certificate_section_value) + Convert.ToString(instrumentTestedResult["firmwareversion"]).Replace(',', '.') + "</div>";
                            strbumptest += " </div>";
                            // Only BW shows a hardware version. It is taken from
                            // ExportBumpPdfData, with NA when missing or empty.
                            if (productType1 == productType)
                            {
                                strbumptest += "<div class='bump_test_certificate_section'>";
                                strbumptest += string.Format("<div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("HARDWARE VERSION"));
                                if (Convert.ToString(data1["HardwareVersion"]) != "" && Convert.ToString(data1["HardwareVersion"]) != null)
                                {
                                    strbumptest += string.Format("<div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(data1["HardwareVersion"])) + "</div>";
                                }
                                else
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                }
                                strbumptest += "</div>";
                            }
                            strbumptest += "</div>";
                            strbumptest += "</div>";
                        }
                        // Two branches follow, chosen by whether Dockstation has content. With
                        // content, real dock and cradle fields are shown. Without it, a
                        // placeholder block of NA values is written under a heading picked by
                        // product type.
                        if (controllercradel == "True")
                        {
                            // Convert.ToString of an empty object gives "{}", which is not an
                            // empty string. So an empty Dockstation object still takes this branch
                            // and then shows NA for each missing field.
                            if (data1["Dockstation"] != null && Convert.ToString(data1["Dockstation"]) != "")
                            {
                                strbumptest += "<div class='full space_bottom'>";
                                strbumptest += " <div class='bump_test_certificate_subheading_bg full'>";
                                // The section heading key depends on the product type. For BW it
                                // also depends on the dock product name read at the top. RAE and
                                // any other type share the last heading.
                                if (productType1 == productType)
                                {
                                    // The lower-cased name is tested for the substring.
                                    // Differences in letter case therefore do not change which
                                    // heading is chosen, and an empty name picks the second
                                    // heading.
                                    if (dockstationProductName.ToLower().Contains("microdock"))
                                    {
                                        strbumptest += string.Format("<div class='bump_test_certificate_subheading'>{0}</div>", LanguageHelper.GetValue("MICRODOCK II AUTOMATIC TEST AND CALIBRATION SYSTEM"));
                                    }
                                    else
                                    {
                                        strbumptest += string.Format("<div class='bump_test_certificate_subheading'>{0}</div>", LanguageHelper.GetValue("INTELLIDOX AUTOMATIC TEST AND CALIBRATION SYSTEM"));
                                    }
                                }
                                else if (productType1 == bio)
                                {
                                    strbumptest += string.Format("<div class='bump_test_certificate_subheading'>{0}</div>", LanguageHelper.GetValue("TOXIPRO IQ EXPRESS AUTOMATIC TEST AND CALIBRATION SYSTEM"));
                                }
                                else
                                {
                                    strbumptest += string.Format("<div class='bump_test_certificate_subheading'>{0}</div>", LanguageHelper.GetValue("AUTORAE 2 AUTOMATIC TEST AND CALIBRATION SYSTEM"));
                                }
                                strbumptest += "</div>";
                                strbumptest += "<div class='full space_row'>";
                                strbumptest += " <div class='bump_test_certificate_section'>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("PRODUCT NAME"));
                                // Dockstation must be a JSON object here. Indexing a string or
                                // array value throws, and the inner catch answers ErrorCode 1.
                                // Missing or empty sub-fields render NA.
                                if (data1["Dockstation"]["ProductName"] == null || Convert.ToString(data1["Dockstation"]["ProductName"]) == "")
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                }
                                else
                                {
                                    strbumptest += string.Format(" <div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue(Convert.ToString(data1["Dockstation"]["ProductName"])));
                                }
                                strbumptest += "</div>";
                                strbumptest += "<div class='bump_test_certificate_section'>";
                                strbumptest += string.Format(" <div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("MODEL NAME"));
                                if (data1["Dockstation"]["ModelName"] == null || Convert.ToString(data1["Dockstation"]["ModelName"]) == "")
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                }
                                else
                                {
                                    strbumptest += string.Format(" <div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(data1["Dockstation"]["ModelName"])) + "</div>";
                                }
                                strbumptest += "</div>";
                                strbumptest += "<div class='bump_test_certificate_section'>";
                                strbumptest += string.Format(" <div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("SERIAL NUMBER"));
                                if (data1["Dockstation"]["SerialNumber"] == null || Convert.ToString(data1["Dockstation"]["SerialNumber"]) == "")
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                }
                                else
                                {
                                    strbumptest += string.Format(" <div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(data1["Dockstation"]["SerialNumber"])) + "</div>";
                                }
                                strbumptest += "</div>";
                                strbumptest += "<div class='bump_test_certificate_section'>";
                                strbumptest += string.Format(" <div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("FIRMWARE"));
                                // The two tests cover complementary conditions, so exactly one
                                // value div is written for the firmware.
                                if (data1["Dockstation"]["FirmwareVersion"] == null || Convert.ToString(data1["Dockstation"]["FirmwareVersion"]) == "")
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                }
                                // FirmwareVersion is expected to be an object holding
                                // FormattedVersion, whose commas become periods; for example
                                // "3,2,1" turns into "3.2.1". A FirmwareVersion that is a plain
                                // string makes the inner indexer throw.
                                if (data1["Dockstation"]["FirmwareVersion"] != null && Convert.ToString(data1["Dockstation"]["FirmwareVersion"]) != "")
                                {
                                    strbumptest += string.Format("<div class='{0}'>", bump_test_certificate_section_value) + Convert.ToString(data1["Dockstation"]["FirmwareVersion"]["FormattedVersion"]).Replace(',', '.') + "</div>";
                                }
                                strbumptest += "</div>";
                                // RAE adds a second block with the cradle's product, model, serial
                                // and firmware from CradleInfo. CradleInfo must exist whenever a
                                // dock station is present for RAE. If it is missing,
                                // data1["CradleInfo"] is null and the next indexer throws.
                                if (productType1 == rae)
                                {
                                    strbumptest += "<div class='full space_row'>";
                                    strbumptest += " <div class='bump_test_certificate_section'>";
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("PRODUCT NAME"));
                                    if (data1["CradleInfo"]["ProductName"] == null || Convert.ToString(data1["CradleInfo"]["ProductName"]) == "")
                                    {
                                        strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                    }
                                    else
                                    {
                                        strbumptest += string.Format(" <div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(data1["CradleInfo"]["ProductName"])) + "</div>";
                                    }
                                    strbumptest += "</div>";

                                    strbumptest += "<div class='bump_test_certificate_section'>";
                                    strbumptest += string.Format(" <div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("MODEL NAME"));
                                    if (data1["CradleInfo"]["ModelName"] == null || Convert.ToString(data1["CradleInfo"]["ModelName"]) == "")
                                    {
                                        strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                    }
                                    else
                                    {
                                        strbumptest += string.Format(" <div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(data1["CradleInfo"]["ModelName"])) + "</div>";
                                    }
                                    strbumptest += "</div>";

                                    strbumptest += "<div class='bump_test_certificate_section'>";
                                    strbumptest += string.Format(" <div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("SERIAL NUMBER"));
                                    if (data1["CradleInfo"]["SerialNumber"] == null || Convert.ToString(data1["CradleInfo"]["SerialNumber"]) == "")
                                    {
                                        strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                    }
                                    else
                                    {
                                        strbumptest += string.Format(" <div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(data1["CradleInfo"]["SerialNumber"])) + "</div>";
                                    }
                                    // The cradle's serial number and firmware share one section
                                    // div; it is closed only after the firmware value.
                                    strbumptest += string.Format(" <div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("FIRMWARE"));
                                    if (data1["CradleInfo"]["FirmwareVersion"] == null || Convert.ToString(data1["CradleInfo"]["FirmwareVersion"]) == "")
                                    {
                                        strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                    }
                                    if (data1["CradleInfo"]["FirmwareVersion"] != null && Convert.ToString(data1["CradleInfo"]["FirmwareVersion"]) != "")
                                    {
                                        // This is the same conversion as for the dock station
                                        // firmware: FormattedVersion text with commas turned into
                                        // periods.
                                        strbumptest += string.Format("<div class='{0}'>", bump_test_certificate_section_value) + Convert.ToString(data1["CradleInfo"]["FirmwareVersion"]["FormattedVersion"]).Replace(',', '.') + "</div>";
                                    }
                                    strbumptest += "</div>";
                                    strbumptest += "</div>";
                                }
                                // BW adds four board-version columns: main, UI, router and sensor.
                                // Each falls back to NA when missing or empty.
                                if (productType1 == productType)
                                {
                                    strbumptest += "<div class='bump_test_certificate_section'>";
                                    strbumptest += string.Format(" <div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("MAIN BOARD VERSION"));
                                    if (Convert.ToString(data1["MainBoard"]) != "" && Convert.ToString(data1["MainBoard"]) != null)
                                    {
                                        strbumptest += string.Format(" <div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(data1["MainBoard"])) + "</div>";
                                    }
                                    else
                                    {
                                        strbumptest += string.Format(" <div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                    }
                                    strbumptest += "</div>";
                                    strbumptest += "<div class='bump_test_certificate_section'>";
                                    strbumptest += string.Format(" <div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("UI BOARD VERSION"));
                                    if (Convert.ToString(data1["UIBoard"]) != "" && Convert.ToString(data1["UIBoard"]) != null)
                                    {
                                        strbumptest += string.Format(" <div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(data1["UIBoard"])) + "</div>";
                                    }
                                    else
                                    {
                                        strbumptest += string.Format(" <div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                    }
                                    strbumptest += "</div>";
                                    strbumptest += "<div class='bump_test_certificate_section'>";
                                    strbumptest += string.Format(" <div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("ROUTER BOARD VERSION"));
                                    if (Convert.ToString(data1["RouterBoard"]) != "" && Convert.ToString(data1["RouterBoard"]) != null)
                                    {
                                        strbumptest += string.Format(" <div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(data1["RouterBoard"])) + "</div>";
                                    }
                                    else
                                    {
                                        strbumptest += string.Format(" <div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                    }
                                    strbumptest += "</div>";
                                    strbumptest += "<div class='bump_test_certificate_section'>";
                                    strbumptest += string.Format(" <div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("SENSOR BOARD VERSION"));
                                    if (Convert.ToString(data1["SensorBoard"]) != "" && Convert.ToString(data1["SensorBoard"]) != null)
                                    {
                                        strbumptest += string.Format(" <div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(data1["SensorBoard"])) + "</div>";
                                    }
                                    else
                                    {
                                        strbumptest += string.Format(" <div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));

                                    }
                                    strbumptest += "</div>";
                                }
                                // These close the dock-station row and the section wrapper opened
                                // at the start of this branch.
                                strbumptest += "</div>";
                                strbumptest += "</div>";
                            }
                            // This is the placeholder branch for a missing or empty Dockstation.
                            // Every field is the NA label, and BW still shows its board versions
                            // from ExportBumpPdfData.
                            if (data1["Dockstation"] == null || Convert.ToString(data1["Dockstation"]) == "")
                            {
                                strbumptest += "<div class='full space_bottom'>";
                                strbumptest += " <div class='bump_test_certificate_subheading_bg full'>";
                                if (productType1 == productType)
                                {
                                    // With no dock station, BW always uses this heading. The
                                    // product-name substring test from the other branch plays no
                                    // part here.
                                    strbumptest += string.Format("<div class='bump_test_certificate_subheading'>{0}</div>", LanguageHelper.GetValue("INTELLIDOX  AUTOMATIC TEST AND CALIBRATION SYSTEM"));
                                }
                                else if (productType1 == bio)
                                {
                                    strbumptest += string.Format("<div class='bump_test_certificate_subheading'>{0}</div>", LanguageHelper.GetValue("TOXIPRO IQ EXPRESS AUTOMATIC TEST AND CALIBRATION SYSTEM"));
                                }
                                else
                                {
                                    strbumptest += string.Format("<div class='bump_test_certificate_subheading'>{0}</div>", LanguageHelper.GetValue("AUTORAE 2 AUTOMATIC TEST AND CALIBRATION SYSTEM"));
                                }
                                strbumptest += "</div>";
                                strbumptest += "<div class='full space_row'>";
                                strbumptest += " <div class='bump_test_certificate_section'>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("PRODUCT NAME"));
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                strbumptest += "</div>";
                                strbumptest += "<div class='bump_test_certificate_section'>";
                                strbumptest += string.Format(" <div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("MODEL NAME"));
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                strbumptest += "</div>";
                                strbumptest += "<div class='bump_test_certificate_section'>";
                                strbumptest += string.Format(" <div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("SERIAL NUMBER"));
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                strbumptest += "</div>";
                                strbumptest += "<div class='bump_test_certificate_section'>";
                                strbumptest += string.Format(" <div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("FIRMWARE"));
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                strbumptest += "</div>";
                                // RAE and BIO both get a second all-NA block here. When a dock
                                // station is present, only RAE gets the cradle block.
                                if (productType1 == rae || productType1 == bio)
                                {
                                    strbumptest += "<div class='full space_row'>";
                                    strbumptest += " <div class='bump_test_certificate_section'>";
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("PRODUCT NAME"));
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                    strbumptest += "</div>";
                                    strbumptest += "<div class='bump_test_certificate_section'>";
                                    strbumptest += string.Format(" <div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("MODEL NAME"));
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                    strbumptest += "</div>";
                                    strbumptest += "<div class='bump_test_certificate_section'>";
                                    strbumptest += string.Format(" <div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("SERIAL NUMBER"));
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                    strbumptest += string.Format(" <div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("FIRMWARE"));
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                    strbumptest += "</div>";
                                    strbumptest += "</div>";
                                }
                                // BW board versions are read from ExportBumpPdfData even without a
                                // dock station, so they can hold real values in this otherwise NA
                                // block.
                                if (productType1 == productType)
                                {
                                    strbumptest += "<div class='bump_test_certificate_section'>";
                                    strbumptest += string.Format(" <div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("MAIN BOARD VERSION"));
                                    if (Convert.ToString(data1["MainBoard"]) != "" && Convert.ToString(data1["MainBoard"]) != null)
                                    {
                                        strbumptest += string.Format(" <div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(data1["MainBoard"])) + "</div>";
                                    }
                                    else
                                    {
                                        strbumptest += string.Format(" <div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                    }
                                    strbumptest += "</div>";
                                    strbumptest += "<div class='bump_test_certificate_section'>";
                                    strbumptest += string.Format(" <div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("UI BOARD VERSION"));
                                    if (Convert.ToString(data1["UIBoard"]) != "" && Convert.ToString(data1["UIBoard"]) != null)
                                    {
                                        strbumptest += string.Format(" <div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(data1["UIBoard"])) + "</div>";
                                    }
                                    else
                                    {
                                        strbumptest += string.Format(" <div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                    }
                                    strbumptest += "</div>";
                                    strbumptest += "<div class='bump_test_certificate_section'>";
                                    strbumptest += string.Format(" <div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("ROUTER BOARD VERSION"));
                                    if (Convert.ToString(data1["RouterBoard"]) != "" && Convert.ToString(data1["RouterBoard"]) != null)
                                    {
                                        strbumptest += string.Format(" <div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(data1["RouterBoard"])) + "</div>";
                                    }
                                    else
                                    {
                                        strbumptest += string.Format(" <div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                    }
                                    strbumptest += "</div>";
                                    strbumptest += "<div class='bump_test_certificate_section'>";
                                    strbumptest += string.Format(" <div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("SENSOR BOARD VERSION"));
                                    if (Convert.ToString(data1["SensorBoard"]) != "" && Convert.ToString(data1["SensorBoard"]) != null)
                                    {
                                        strbumptest += string.Format(" <div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(data1["SensorBoard"])) + "</div>";
                                    }
                                    else
                                    {
                                        strbumptest += string.Format(" <div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));

                                    }
                                    strbumptest += "</div>";
                                }
                                strbumptest += "</div>";
                                strbumptest += "</div>";
                            }
                        }
                        // The detailed results row always holds the audio and visual columns. BW
                        // labels them as sensors and every other type labels them as alarms, but
                        // both read the same two keys.
                        if (calibrationdetailResult == "True")
                        {
                            strbumptest += "<div class='full space_bottom'>";
                            strbumptest += "<div class='bump_test_certificate_subheading_bg full'>";
                            strbumptest += string.Format("<div class='bump_test_certificate_subheading'>{0}</div>", LanguageHelper.GetValue("CALIBRATION DETAILED RESULTS"));
                            strbumptest += "</div>";
                            strbumptest += "<div class='full space_row'>";
                            strbumptest += "<div class='bump_test_certificate_section'>";
                            if (productType1 == productType)
                            {
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("AUDIO SENSORS"));
                                // A missing key and an empty value both route to NA. A present
                                // value is looked up and inserted.
                                if (data1["_AudioSensorTestResult"] == null || Convert.ToString(data1["_AudioSensorTestResult"]) == "")
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                }
                                else
                                {
                                    strbumptest += string.Format("<div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(data1["_AudioSensorTestResult"])) + "</div>";
                                }
                            }
                            else
                            {
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("AUDIBLE ALARM"));
                                if (data1["_AudioSensorTestResult"] == null || Convert.ToString(data1["_AudioSensorTestResult"]) == "")
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                }
                                else
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue(Convert.ToString(data1["_AudioSensorTestResult"])));
                                }
                            }
                            strbumptest += "</div>";
                            strbumptest += "<div class='bump_test_certificate_section'>";
                            if (productType1 == productType)
                            {
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("VISUAL SENSORS"));
                                if (data1["_VisualSensorTestResult"] == null || Convert.ToString(data1["_VisualSensorTestResult"]) == "")
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                }
                                else
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue(Convert.ToString(data1["_VisualSensorTestResult"])));
                                }
                            }
                            else
                            {
                                strbumptest += string.Format(" <div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("VISUAL ALARM"));
                                if (data1["_VisualSensorTestResult"] == null || Convert.ToString(data1["_VisualSensorTestResult"]) == "")
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                }
                                else
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue(Convert.ToString(data1["_VisualSensorTestResult"])));
                                }
                            }
                            strbumptest += "</div>";
                            // RAE stops after the audio and visual columns. BW adds an intelli
                            // flash column and then the vibrator column. BIO and any other type
                            // add the vibrator column only.
                            if (productType1 != rae)
                            {
                                if (productType1 == productType)
                                {
                                    strbumptest += "<div class='bump_test_certificate_section'>";
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("INTELLI FLASH RESULT"));
                                    if (data1["IntelliflashTestResult"] == null || Convert.ToString(data1["IntelliflashTestResult"]) == "")
                                    {
                                        strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                    }
                                    else
                                    {
                                        strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue(Convert.ToString(data1["IntelliflashTestResult"])));
                                    }
                                    strbumptest += "</div>";
                                }
                                strbumptest += "<div class='bump_test_certificate_section'>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("VIBRATOR RESULT"));
                                if (data1["VibratorTestResult"] == null || Convert.ToString(data1["VibratorTestResult"]) == "")
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                }
                                else
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue(Convert.ToString(data1["VibratorTestResult"])));
                                }
                                strbumptest += "</div>";
                            }
                            strbumptest += "</div>";
                            strbumptest += "</div>";
                        }
                        if (detailed == "True")
                        {
                            // The inlet table is left out for BIO and needs its own inlet flag as
                            // well as the detailed flag.
                            if (productType1 != bio && inlet == "True")
                            {
                                // A missing GasBottles key skips the inlet table entirely, header
                                // included. When present, it must parse as an array.
                                if (data1["GasBottles"] != null)
                                {
                                    JArray gasbottle = JArray.Parse(Convert.ToString(data1["GasBottles"]));
                                    strbumptest += " <div class='full light_bg inlet_inf'>";
                                    strbumptest += string.Format("<div class='bump_tests_inlet_info'>{0}</div>", LanguageHelper.GetValue("INLET INFORMATION"));
                                    strbumptest += "<div class='white_border'></div>";
                                    strbumptest += string.Format("<div class='bump_tests_gas_info'>{0}</div>", LanguageHelper.GetValue("GAS"));
                                    strbumptest += "<div class='white_border'></div>";
                                    strbumptest += string.Format("<div class='bump_tests_concentration_info'>{0}</div>", LanguageHelper.GetValue("CONCENTRATION"));
                                    strbumptest += "</div>";
                                    // An empty bottle array yields one NA row so the table is
                                    // never empty. Non-BW types also get NA lot and expiration
                                    // columns in that row.
                                    if (gasbottle.Count == 0)
                                    {
                                        // The inline white background is set only on this NA row;
                                        // the bottle rows below use the stylesheet's space_row
                                        // styling.
                                        strbumptest += "<div class='full space_row' style='background:#ffffff'>";
                                        strbumptest += "<div class='inletInfo'>";
                                        strbumptest += "<div class='inlet_count'>";
                                        strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                        strbumptest += "</div>";
                                        if (productType1 != productType)
                                        {
                                            strbumptest += "<div class='inlet_lot_no'>";
                                            strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("LOT NO"));
                                            strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                            strbumptest += " </div>";
                                            strbumptest += "<div class='inlet_expiration_date'>";
                                            strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("EXPIRATION DATE"));
                                            strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                            strbumptest += "</div>";
                                        }
                                        strbumptest += "</div>";
                                        strbumptest += "<div>";
                                        strbumptest += "<div class='inlet_gas_names'>";
                                        strbumptest += string.Format("<div class='bump_test_certificate_gas_name wordwrap'>{0}</div>", LanguageHelper.GetValue("NA"));
                                        strbumptest += "</div>";
                                        strbumptest += "<div class='inlet_gas_concentration'>";
                                        strbumptest += string.Format(" <div class='bump_test_certificate_gas_name wordwrap'>{0}</div>", LanguageHelper.GetValue("NA"));
                                        strbumptest += "</div>";
                                        strbumptest += "</div>";
                                    }
                                    else
                                    {
                                        // Bottles are walked in array order. The same index is
                                        // used for gasbottle and for data1["GasBottles"] when
                                        // reading each bottle's Gases.
                                        for (int gasbottlecount = 0; gasbottlecount < gasbottle.Count; gasbottlecount++)
                                        {
                                            string inletValue = Convert.ToString(gasbottle[gasbottlecount]["UsedGasInlet"]);
                                            // A bottle is listed only when its UsedGasInlet equals
                                            // usedinlets or has no value. Convert.ToString turns a
                                            // missing key into an empty string, which also passes.
                                            if (inletValue == usedinlets || inletValue == null || inletValue == "")
                                            {
                                                strbumptest += "<div class='full space_row'>";
                                                strbumptest += "<div class='inletInfo'>";
                                                // Non-BW types get three columns: inlet, lot number
                                                // and expiration date. BW gets a single heading
                                                // instead.
                                                if (productType1 != productType)
                                                {
                                                    strbumptest += "<div class='inlet_count'>";
                                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("INLET"));
                                                    strbumptest += string.Format("<div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(gasbottle[gasbottlecount]["TestGasInlet"])) + "</div>";
                                                    strbumptest += "</div>";
                                                    strbumptest += "<div class='inlet_lot_no'>";
                                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("LOT NO"));
                                                    strbumptest += string.Format("<div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(gasbottle[gasbottlecount]["GasBottleLotNumber"])) + "</div>";
                                                    strbumptest += " </div>";
                                                    strbumptest += "<div class='inlet_expiration_date'>";
                                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("EXPIRATION DATE"));
                                                    strbumptest += string.Format("<div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(gasbottle[gasbottlecount]["_GasBottleExpirationDate"])) + "</div>";
                                                    strbumptest += "</div>";
                                                }
                                                else
                                                {
                                                    JArray gas = JArray.Parse(Convert.ToString(data1["GasBottles"][gasbottlecount]["Gases"]));
                                                    strbumptest += "<div class='inlet_count inletType'>";
                                                    // For BW, the inlet label and inlet value are joined
                                                    // by a space into one heading. No lot or expiration
                                                    // columns are written.
                                                    strbumptest += string.Format("<div class='{0}'>{1} {2}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("INLET"), LanguageHelper.GetValue(Convert.ToString(gasbottle[gasbottlecount]["TestGasInlet"])));
                                                    strbumptest += "</div>";
                                                }
                                                strbumptest += "</div>";
                                                strbumptest += "<div class='intesInfo'>";
                                                // Each gas of the bottle gets one row pairing a name
                                                // with a concentration. Gases must parse as an array
                                                // for every listed bottle.
                                                if (productType1 != productType)
                                                {
                                                    JArray gas = JArray.Parse(Convert.ToString(data1["GasBottles"][gasbottlecount]["Gases"]));
                                                    for (int gassCount = 0; gassCount < gas.Count; gassCount++)
                                                    {

                                                        strbumptest += "<div>";
                                                        strbumptest += "<div class='inlet_gas_names'>";
                                                        // Adding a JToken and a string concatenates the
                                                        // token's text, so GasName "CO" with GasUnit "ppm"
                                                        // gives "CO ppm". A missing unit leaves "CO " with
                                                        // the trailing space. The result is HTML-encoded,
                                                        // while the concentration next to it is looked up.
                                                        strbumptest += "<div class='bump_test_certificate_gas_name wordwrap'>" + HttpUtility.HtmlEncode(Convert.ToString(gas[gassCount]["GasName"] + " " + gas[gassCount]["GasUnit"])) + "</div>";
                                                        strbumptest += "</div>";
                                                        strbumptest += "<div class='inlet_gas_concentration'>";
                                                        strbumptest += " <div class='bump_test_certificate_gas_name wordwrap'>" + LanguageHelper.GetValue(Convert.ToString(gas[gassCount]["GasConcentration"])) + "</div>";
                                                        strbumptest += "</div>";
                                                        strbumptest += "</div>";

                                                    }
                                                }
                                                else
                                                {
                                                    JArray gas = JArray.Parse(Convert.ToString(data1["GasBottles"][gasbottlecount]["Gases"]));
                                                    for (int gassCount = 0; gassCount < gas.Count; gassCount++)
                                                    {
                                                        strbumptest += "<div>";
                                                        strbumptest += "<div class='inlet_gas_names'>";
                                                        // BW shows the gas name alone, without the unit,
                                                        // still HTML-encoded.
                                                        strbumptest += "<div class='bump_test_certificate_gas_name wordwrap'>" + HttpUtility.HtmlEncode(Convert.ToString(gas[gassCount]["GasName"])) + "</div>";
                                                        strbumptest += "</div>";
                                                        strbumptest += "<div class='inlet_gas_concentration'>";
                                                        strbumptest += " <div class='bump_test_certificate_gas_name wordwrap'>" + LanguageHelper.GetValue(Convert.ToString(gas[gassCount]["GasConcentration"])) + "</div>";
                                                        strbumptest += "</div>";
                                                        strbumptest += "</div>";

                                                    }
                                                }
                                                strbumptest += "</div>";
                                                strbumptest += "</div>";
                                            }
                                        }
                                    }
                                }
                            }
                            // isallna is shared by the fresh air, zero, span and span2 tables.
                            // Each table resets it, and it is then reseeded for every sensor by
                            // naCheckPoint.
                            bool isallna = false;
                            // Fresh air results need both the RAE type and the freshair flag.
                            if (productType1 == rae && freshair == "True")
                            {
                                isallna = false;
                                // Two nested space_bottom divs open here. The outer one wraps the
                                // whole table and closes after the sensor loop; the inner one
                                // holds only the title bar.
                                strbumptest += "<div class='full space_bottom' >";
                                strbumptest += "<div class='full space_bottom'>";
                                strbumptest += "<div class='bump_test_certificate_subheading_bg full'>";
                                // The title bar holds the section name and two READING cells, each
                                // preceded by a white_border separator.
                                strbumptest += string.Format("<div class='bump_test_freshair_subheading'>{0}</div>", LanguageHelper.GetValue("FRESH AIR CALIBRATION RESULTS"));
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='bump_test_certificate_reading'>{0}</div>", LanguageHelper.GetValue("READING"));
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='bump_test_certificate_reading1'>{0}</div>", LanguageHelper.GetValue("READING"));
                                strbumptest += "</div>";
                                strbumptest += "</div>";
                                // This header row has six columns. They match, in order, the six
                                // value cells written for every sensor row below.
                                strbumptest += "<div class='full light_bg'>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_first_heading, LanguageHelper.GetValue("SENSORS ENABLED"));
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_second_heading, LanguageHelper.GetValue("GAS INLET"));
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_third_heading, LanguageHelper.GetValue("RESULTS"));
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_fourth_heading, LanguageHelper.GetValue("CONCENTRATION"));
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_fifth_heading, LanguageHelper.GetValue("BEFORE CALIBRATION"));
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_sixth_heading, LanguageHelper.GetValue("AFTER CALIBRATION"));
                                strbumptest += "</div>";
                                // One row per entry of _SensorSummary. Each row starts with the
                                // sensor name and unit, then adds at most one set of five result
                                // cells.
                                for (int sensorCount = 0; sensorCount < sensorSummary.Count; sensorCount++)
                                {
                                    strbumptest += "<div class='full space_top'>";
                                    // The sensor name is HTML-encoded and the unit is looked up;
                                    // name "H2S" with unit "ppm" shows as "H2S ppm".
                                    strbumptest += string.Format("<div class='{0}'>", calibration_value_first_heading) + HttpUtility.HtmlEncode(Convert.ToString(sensorSummary[sensorCount]["SensorCommonInfo"]["SensorName"])) + " " + LanguageHelper.GetValue(Convert.ToString(sensorSummary[sensorCount]["SensorCommonInfo"]["UnitName"])) + "</div>";
                                    strbumptest += "<div class='white_border'></div>";
                                    // SensorRaw must be an array for every sensor while this table
                                    // is on. A missing member makes Parse throw and ends the build
                                    // with ErrorCode 1.
                                    JArray sensorRawDataList = JArray.Parse(Convert.ToString(sensorSummary[sensorCount]["SensorRaw"]));
                                    // The fresh air table works with raw entries whose
                                    // SensorTestDataType is "1". naCheckPoint's result for that
                                    // code seeds isallna, which decides whether the fallback loop
                                    // below may write a row.
                                    isallna = naCheckPoint(sensorRawDataList, "1");
                                    // istestgas limits the first loop to the first matching entry
                                    // of this sensor.
                                    bool istestgas = false;
                                    for (int rawData = 0; rawData < sensorRawDataList.Count; rawData++)
                                    {
                                        // Only the first entry typed "1" is rendered; later
                                        // matches are ignored. For entries typed "2", "1", "1",
                                        // the row comes from the second entry.
                                        if (Convert.ToString(sensorRawDataList[rawData]["SensorTestDataType"]) == "1" && istestgas == false)
                                        {
                                            istestgas = true;
                                            strbumptest += "<div>";
                                            // Each cell below checks only for a missing key, so a
                                            // present but empty value is still passed to GetValue.
                                            // AfterTestReading is the exception: it also treats an
                                            // empty string as NA.
                                            if (sensorRawDataList[rawData]["TestGasInlet"] != null)
                                            {
                                                strbumptest += string.Format("<div class='{0}'>", calibration_value_second_heading) + LanguageHelper.GetValue(Convert.ToString(sensorRawDataList[rawData]["TestGasInlet"])) + "</div>";
                                            }
                                            else
                                            {
                                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_second_heading, LanguageHelper.GetValue("NA"));
                                            }
                                            strbumptest += "<div class='white_border'></div>";
                                            if (sensorRawDataList[rawData]["_SensorTestResult"] != null)
                                            {
                                                strbumptest += string.Format("<div class='{0}'>", calibration_value_third_heading) + LanguageHelper.GetValue(Convert.ToString(sensorRawDataList[rawData]["_SensorTestResult"])) + "</div>";
                                            }
                                            else
                                            {
                                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_third_heading, LanguageHelper.GetValue("NA"));
                                            }
                                            strbumptest += "<div class='white_border'></div>";
                                            if (sensorRawDataList[rawData]["GasConcentration"] != null)
                                            {
                                                strbumptest += string.Format("<div class='{0} '>", calibration_value_fourth_heading) + LanguageHelper.GetValue(Convert.ToString(sensorRawDataList[rawData]["GasConcentration"])) + "</div>";
                                            }
                                            else
                                            {
                                                strbumptest += string.Format("<div class='{0} '>{1}</div>", calibration_value_fourth_heading, LanguageHelper.GetValue("NA"));
                                            }
                                            strbumptest += "<div class='white_border'></div>";
                                            if (sensorRawDataList[rawData]["BeforeTestReading"] != null)
                                            {
                                                strbumptest += string.Format("<div class='{0}'>", calibration_value_fifth_heading) + LanguageHelper.GetValue(Convert.ToString(sensorRawDataList[rawData]["BeforeTestReading"])) + "</div>";
                                            }
                                            else
                                            {
                                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_fifth_heading, LanguageHelper.GetValue("NA"));
                                            }
                                            strbumptest += "<div class='white_border'></div>";
                                            if (sensorRawDataList[rawData]["AfterTestReading"] != null)
                                            {
                                                if (sensorRawDataList[rawData]["AfterTestReading"].ToString() != "")
                                                {
                                                    strbumptest += string.Format("<div class='{0}'>", calibration_value_sixth_heading) + LanguageHelper.GetValue(Convert.ToString(sensorRawDataList[rawData]["AfterTestReading"])) + "</div>";
                                                }
                                                else
                                                {
                                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_sixth_heading, LanguageHelper.GetValue("NA"));
                                                }
                                            }
                                            else
                                            {
                                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_sixth_heading, LanguageHelper.GetValue("NA"));
                                            }
                                            strbumptest += "</div>";
                                            // Setting isallna after the real row stops the
                                            // fallback loop from adding an NA row for the same
                                            // sensor.
                                            isallna = true;
                                        }
                                    }
                                    // The fallback runs only while isallna is still false, that
                                    // is, when naCheckPoint gave false and no "1" entry was found.
                                    // It writes one all-NA row for the first entry of another type
                                    // and then sets isallna. Each sensor therefore gets at most
                                    // one row from the two loops together.
                                    for (int rawData = 0; rawData < sensorRawDataList.Count; rawData++)
                                    {
                                        if (Convert.ToString(sensorRawDataList[rawData]["SensorTestDataType"]) != "1" && isallna == false)
                                        {
                                            strbumptest += "<div>";
                                            strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_second_heading, LanguageHelper.GetValue("NA"));
                                            strbumptest += "<div class='white_border'></div>";
                                            strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_third_heading, LanguageHelper.GetValue("NA"));
                                            strbumptest += "<div class='white_border'></div>";
                                            strbumptest += string.Format("<div class='{0} '>{1}</div>", calibration_value_fourth_heading, LanguageHelper.GetValue("NA"));
                                            strbumptest += "<div class='white_border'></div>";
                                            strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_fifth_heading, LanguageHelper.GetValue("NA"));
                                            strbumptest += "<div class='white_border'></div>";
                                            strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_sixth_heading, LanguageHelper.GetValue("NA"));
                                            strbumptest += "</div>";
                                            isallna = true;
                                        }
                                    }
                                    // An empty SensorRaw makes both loops do nothing, so this adds
                                    // the single all-NA row. It runs regardless of isallna.
                                    if (sensorRawDataList.Count == 0)
                                    {
                                        strbumptest += "<div>";
                                        strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_second_heading, LanguageHelper.GetValue("NA"));
                                        strbumptest += "<div class='white_border'></div>";
                                        strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_third_heading, LanguageHelper.GetValue("NA"));
                                        strbumptest += "<div class='white_border'></div>";
                                        strbumptest += string.Format("<div class='{0} '>{1}</div>", calibration_value_fourth_heading, LanguageHelper.GetValue("NA"));
                                        strbumptest += "<div class='white_border'></div>";
                                        strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_fifth_heading, LanguageHelper.GetValue("NA"));
                                        strbumptest += "<div class='white_border'></div>";
                                        strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_sixth_heading, LanguageHelper.GetValue("NA"));
                                        strbumptest += "</div>";
                                        isallna = true;
                                    }
                                    // Closes the sensor row; the next line after the loop closes
                                    // the table wrapper.
                                    strbumptest += "</div>";
                                }
                                strbumptest += "</div>";
                            }
                            // Zero calibration results are available to every product type when
                            // flagged. The title key and class vary: RAE and BIO get their own
                            // keys, and other types use the _styl class.
                            if (zerocalibration == "True")
                            {
                                isallna = false;
                                strbumptest += "<div class='full space_bottom' >";
                                strbumptest += "<div class='full space_bottom'>";
                                strbumptest += "<div class='bump_test_certificate_subheading_bg full'>";
                                if (productType1 == rae)
                                {
                                    strbumptest += string.Format("<div class='bump_test_freshair_subheading'>{0}</div>", LanguageHelper.GetValue("ZERO CALIBRATION RESULTS"));
                                }
                                else if (productType1 == bio)
                                {
                                    strbumptest += string.Format("<div class='bump_test_freshair_subheading'>{0}</div>", LanguageHelper.GetValue("ZERO CALIBRATION FRESH AIR RESULTS"));
                                }
                                else
                                {
                                    strbumptest += string.Format("<div class='bump_test_freshair_subheading_styl'>{0}</div>", LanguageHelper.GetValue("ZERO CALIBRATION RESULTS"));
                                }
                                // BW omits the first READING cell, because its fifth column splits
                                // into two set-point cells instead.
                                if (productType1 != productType)
                                {
                                    strbumptest += "<div class='white_border'></div>";
                                    strbumptest += string.Format("<div class='bump_test_certificate_reading'>{0}</div>", LanguageHelper.GetValue("READING"));
                                }
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='bump_test_certificate_reading1'>{0}</div>", LanguageHelper.GetValue("READING"));
                                strbumptest += "</div>";
                                strbumptest += "</div>";
                                strbumptest += "<div class='full light_bg'>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_first_heading, LanguageHelper.GetValue("SENSORS ENABLED"));
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_second_heading, LanguageHelper.GetValue("GAS INLET"));
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_third_heading, LanguageHelper.GetValue("RESULTS"));
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_fourth_heading, LanguageHelper.GetValue("CONCENTRATION"));
                                strbumptest += "<div class='white_border'></div>";
                                // Non-BW types get one BEFORE CALIBRATION header. BW gets LOWER
                                // TEST and HIGHER TEST headers with a fixed class that the locale
                                // switch does not change. BW rows therefore carry one more cell
                                // than rows of other types.
                                if (productType1 != productType)
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_fifth_heading, LanguageHelper.GetValue("BEFORE CALIBRATION"));
                                }
                                else if (productType1 == productType)
                                {
                                    strbumptest += string.Format("<div class='calibration_test_fifth_1_heading'>{0}</div>", LanguageHelper.GetValue("LOWER TEST"));
                                    strbumptest += "<div class='white_border'></div>";
                                    strbumptest += string.Format("<div class='calibration_test_fifth_1_heading'>{0}</div>", LanguageHelper.GetValue("HIGHER TEST"));
                                }
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_sixth_heading, LanguageHelper.GetValue("AFTER CALIBRATION"));
                                strbumptest += "</div>";
                                for (int sensorCount = 0; sensorCount < sensorSummary.Count; sensorCount++)
                                {
                                    // SensorSetPoint is parsed for every sensor, even for types
                                    // that never call checkAlarmreading in this table. It must be
                                    // a parseable array whenever this table is on.
                                    JArray setPointvalue = JArray.Parse(Convert.ToString(sensorSummary[sensorCount]["SensorSetPoint"]));
                                    strbumptest += "<div class='full space_top'>";
                                    strbumptest += string.Format("<div class='{0}'>", calibration_value_first_heading) + HttpUtility.HtmlEncode(Convert.ToString(sensorSummary[sensorCount]["SensorCommonInfo"]["SensorName"])) + " " + LanguageHelper.GetValue(Convert.ToString(sensorSummary[sensorCount]["SensorCommonInfo"]["UnitName"])) + "</div>";
                                    strbumptest += "<div class='white_border'></div>";
                                    JArray sensorRawDataList = JArray.Parse(Convert.ToString(sensorSummary[sensorCount]["SensorRaw"]));
                                    // The zero table works with raw entries typed "3" and seeds
                                    // isallna from naCheckPoint for that code.
                                    isallna = naCheckPoint(sensorRawDataList, "3");
                                    bool istestgas = false;
                                    for (int rawData = 0; rawData < sensorRawDataList.Count; rawData++)
                                    {
                                        if (Convert.ToString(sensorRawDataList[rawData]["SensorTestDataType"]) == "3" && istestgas == false)
                                        {
                                            istestgas = true;
                                            strbumptest += "<div>";
                                            if (sensorRawDataList[rawData]["TestGasInlet"] != null)
                                            {
                                                strbumptest += string.Format("<div class='{0}'>", calibration_value_second_heading) + LanguageHelper.GetValue(Convert.ToString(sensorRawDataList[rawData]["TestGasInlet"])) + "</div>";
                                            }
                                            else
                                            {
                                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_second_heading, LanguageHelper.GetValue("NA"));
                                            }
                                            strbumptest += "<div class='white_border'></div>";
                                            if (sensorRawDataList[rawData]["_SensorTestResult"] != null)
                                            {
                                                strbumptest += string.Format("<div class='{0}'>", calibration_value_third_heading) + LanguageHelper.GetValue(Convert.ToString(sensorRawDataList[rawData]["_SensorTestResult"])) + "</div>";
                                            }
                                            else
                                            {
                                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_third_heading, LanguageHelper.GetValue("NA"));
                                            }
                                            strbumptest += "<div class='white_border'></div>";
                                            if (sensorRawDataList[rawData]["GasConcentration"] != null)
                                            {
                                                strbumptest += string.Format("<div class='{0} '>", calibration_value_fourth_heading) + LanguageHelper.GetValue(Convert.ToString(sensorRawDataList[rawData]["GasConcentration"])) + "</div>";
                                            }
                                            else
                                            {
                                                strbumptest += string.Format("<div class='{0} '>{1}</div>", calibration_value_fourth_heading, LanguageHelper.GetValue("NA"));
                                            }
                                            strbumptest += "<div class='white_border'></div>";
                                            // RAE and BIO write one before-reading cell from the
                                            // raw entry. BW writes two cells from the sensor's set
                                            // points via checkAlarmreading, with the two codes in
                                            // LOWER then HIGHER order to match the header. A type
                                            // that is none of the three writes no fifth cell in
                                            // this row.
                                            if (productType1 == rae || productType1 == bio)
                                            {
                                                if (sensorRawDataList[rawData]["BeforeTestReading"] != null)
                                                {
                                                    strbumptest += string.Format("<div class='{0}'>", calibration_value_fifth_heading) + LanguageHelper.GetValue(Convert.ToString(sensorRawDataList[rawData]["BeforeTestReading"])) + "</div>";
                                                }
                                                else
                                                {
                                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_fifth_heading, LanguageHelper.GetValue("NA"));
                                                }
                                            }
                                            else if (productType1 == productType)
                                            {
                                                strbumptest += "<div class='calibration_value_fifth_1_heading'>" + checkAlarmreading(setPointvalue, "20103") + "</div>";
                                                strbumptest += "<div class='calibration_value_fifth_1_heading'>" + checkAlarmreading(setPointvalue, "20104") + "</div>";
                                            }
                                            strbumptest += "<div class='white_border'></div>";
                                            if (sensorRawDataList[rawData]["AfterTestReading"] != null)
                                            {
                                                if (sensorRawDataList[rawData]["AfterTestReading"].ToString() != "")
                                                {
                                                    strbumptest += string.Format("<div class='{0}'>", calibration_value_sixth_heading) + LanguageHelper.GetValue(Convert.ToString(sensorRawDataList[rawData]["AfterTestReading"])) + "</div>";
                                                }
                                                else
                                                {
                                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_sixth_heading, LanguageHelper.GetValue("NA"));
                                                }
                                            }
                                            else
                                            {
                                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_sixth_heading, LanguageHelper.GetValue("NA"));
                                            }
                                            strbumptest += "</div>";
                                            // As in the fresh air table, marking the sensor done
                                            // keeps the fallback loop from writing a second row.
                                            isallna = true;
                                        }
                                    }
                                    // This is the fallback for a sensor with no "3" entry whose
                                    // naCheckPoint seed was false. It writes one NA row from the
                                    // first entry of another type and then stops.
                                    for (int rawData = 0; rawData < sensorRawDataList.Count; rawData++)
                                    {
                                        if (Convert.ToString(sensorRawDataList[rawData]["SensorTestDataType"]) != "3" && isallna == false)
                                        {
                                            strbumptest += "<div>";
                                            strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_second_heading, LanguageHelper.GetValue("NA"));
                                            strbumptest += "<div class='white_border'></div>";
                                            strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_third_heading, LanguageHelper.GetValue("NA"));
                                            strbumptest += "<div class='white_border'></div>";
                                            strbumptest += string.Format("<div class='{0} '>{1}</div>", calibration_value_fourth_heading, LanguageHelper.GetValue("NA"));
                                            strbumptest += "<div class='white_border'></div>";
                                            // The NA row keeps BW's two set-point cells, because
                                            // those come from the sensor's set points rather than
                                            // from any raw entry.
                                            if (productType1 != productType)
                                            {
                                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_fifth_heading, LanguageHelper.GetValue("NA"));
                                            }
                                            else if (productType1 == productType)
                                            {
                                                strbumptest += "<div class='calibration_value_fifth_1_heading'>" + checkAlarmreading(setPointvalue, "20103") + "</div>";
                                                strbumptest += "<div class='calibration_value_fifth_1_heading'>" + checkAlarmreading(setPointvalue, "20104") + "</div>";
                                            }
                                            strbumptest += "<div class='white_border'></div>";
                                            strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_sixth_heading, LanguageHelper.GetValue("NA"));
                                            strbumptest += "</div>";
                                            isallna = true;
                                        }
                                    }
                                    // An empty SensorRaw yields one NA row. For BW the set-point
                                    // cells are still filled from SensorSetPoint.
                                    if (sensorRawDataList.Count == 0)
                                    {
                                        strbumptest += "<div>";
                                        strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_second_heading, LanguageHelper.GetValue("NA"));
                                        strbumptest += "<div class='white_border'></div>";
                                        strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_third_heading, LanguageHelper.GetValue("NA"));
                                        strbumptest += "<div class='white_border'></div>";
                                        strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_fourth_heading, LanguageHelper.GetValue("NA"));
                                        strbumptest += "<div class='white_border'></div>";
                                        if (productType1 != productType)
                                        {
                                            strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_fifth_heading, LanguageHelper.GetValue("NA"));
                                        }
                                        else if (productType1 == productType)
                                        {
                                            strbumptest += "<div class='calibration_value_fifth_1_heading'>" + checkAlarmreading(setPointvalue, "20103") + "</div>";
                                            strbumptest += "<div class='calibration_value_fifth_1_heading'>" + checkAlarmreading(setPointvalue, "20104") + "</div>";
                                        }
                                        strbumptest += "<div class='white_border'></div>";
                                        strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_sixth_heading, LanguageHelper.GetValue("NA"));
                                        strbumptest += "</div>";
                                        isallna = true;
                                    }
                                    strbumptest += "</div>";
                                }
                                strbumptest += "</div>";
                            }
                            // Span calibration results are open to every product type when
                            // flagged. Only the title class differs for BW, along with the READING
                            // and fifth-column layout shared with the zero table.
                            if (spancalibration == "True")
                            {
                                isallna = false;
                                strbumptest += "<div class='full space_bottom' >";
                                strbumptest += "<div class='full space_bottom'>";
                                strbumptest += "<div class='bump_test_certificate_subheading_bg full'>";
                                if (productType1 != productType)
                                {
                                    strbumptest += string.Format("<div class='bump_test_freshair_subheading'>{0}</div>", LanguageHelper.GetValue("SPAN CALIBRATION RESULTS"));
                                }
                                else if (productType1 == productType)
                                {
                                    strbumptest += string.Format("<div class='bump_test_freshair_subheading_styl'>{0}</div>", LanguageHelper.GetValue("SPAN CALIBRATION RESULTS"));
                                }
                                if (productType1 != productType)
                                {
                                    strbumptest += "<div class='white_border'></div>";
                                    strbumptest += string.Format("<div class='bump_test_certificate_reading'>{0}</div>", LanguageHelper.GetValue("READING"));
                                }
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='bump_test_certificate_reading1'>{0}</div>", LanguageHelper.GetValue("READING"));
                                strbumptest += "</div>";
                                strbumptest += "</div>";
                                strbumptest += "<div class='full light_bg'>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_first_heading, LanguageHelper.GetValue("SENSORS ENABLED"));
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_second_heading, LanguageHelper.GetValue("GAS INLET"));
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_third_heading, LanguageHelper.GetValue("RESULTS"));
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_fourth_heading, LanguageHelper.GetValue("CONCENTRATION"));
                                strbumptest += "<div class='white_border'></div>";
                                if (productType1 != productType)
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_fifth_heading, LanguageHelper.GetValue("BEFORE CALIBRATION"));
                                }
                                else if (productType1 == productType)
                                {
                                    strbumptest += string.Format("<div class='calibration_test_fifth_1_heading'>{0}</div>", LanguageHelper.GetValue("LOWER TEST"));
                                    strbumptest += "<div class='white_border'></div>";
                                    strbumptest += string.Format("<div class='calibration_test_fifth_1_heading'>{0}</div>", LanguageHelper.GetValue("HIGHER TEST"));
                                }
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_sixth_heading, LanguageHelper.GetValue("AFTER CALIBRATION"));
                                strbumptest += "</div>";
                                for (int sensorCount = 0; sensorCount < sensorSummary.Count; sensorCount++)
                                {
                                    // As in the zero table, SensorSetPoint must parse for every
                                    // sensor while this table is on.
                                    JArray setPointvalue = JArray.Parse(Convert.ToString(sensorSummary[sensorCount]["SensorSetPoint"]));
                                    strbumptest += "<div class='full space_top'>";
                                    strbumptest += string.Format("<div class='{0}'>", calibration_value_first_heading) + HttpUtility.HtmlEncode(Convert.ToString(sensorSummary[sensorCount]["SensorCommonInfo"]["SensorName"])) + " " + LanguageHelper.GetValue(Convert.ToString(sensorSummary[sensorCount]["SensorCommonInfo"]["UnitName"])) + "</div>";
                                    strbumptest += "<div class='white_border'></div>";
                                    JArray sensorRawDataList = JArray.Parse(Convert.ToString(sensorSummary[sensorCount]["SensorRaw"]));
                                    // The span table works with raw entries typed "2" and seeds
                                    // isallna from naCheckPoint for that code.
                                    isallna = naCheckPoint(sensorRawDataList, "2");
                                    bool istestgas = false;
                                    for (int rawData = 0; rawData < sensorRawDataList.Count; rawData++)
                                    {
                                        if (Convert.ToString(sensorRawDataList[rawData]["SensorTestDataType"]) == "2" && istestgas == false)
                                        {
                                            istestgas = true;
                                            strbumptest += "<div>";
                                            if (sensorRawDataList[rawData]["TestGasInlet"] != null)
                                            {
                                                strbumptest += string.Format("<div class='{0}'>", calibration_value_second_heading) + LanguageHelper.GetValue(Convert.ToString(sensorRawDataList[rawData]["TestGasInlet"])) + "</div>";
                                            }
                                            else
                                            {
                                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_second_heading, LanguageHelper.GetValue("NA"));
                                            }
                                            strbumptest += "<div class='white_border'></div>";
                                            // The result cell's source depends on the type. Non-BW
                                            // types use the matched raw entry's _SensorTestResult.
                                            // BW uses the sensor-level TestResult from
                                            // _SensorSummary, so it shows one result per sensor
                                            // whichever raw entry matched.
                                            if (productType1 != productType)
                                            {
                                                if (sensorRawDataList[rawData]["_SensorTestResult"] != null)
                                                {

                                                    strbumptest += string.Format("<div class='{0}'>", calibration_value_third_heading) + LanguageHelper.GetValue(Convert.ToString(sensorRawDataList[rawData]["_SensorTestResult"])) + "</div>";
                                                }
                                                else
                                                {
                                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_third_heading, LanguageHelper.GetValue("NA"));
                                                }
                                            }
                                            else if (sensorSummary[sensorCount]["TestResult"] != null)
                                            {

                                                strbumptest += string.Format("<div class='{0}'>", calibration_value_third_heading) + LanguageHelper.GetValue(Convert.ToString(sensorSummary[sensorCount]["TestResult"])) + "</div>";
                                            }
                                            else
                                            {
                                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_third_heading, LanguageHelper.GetValue("NA"));
                                            }
                                            strbumptest += "<div class='white_border'></div>";
                                            if (sensorRawDataList[rawData]["GasConcentration"] != null)
                                            {
                                                strbumptest += string.Format("<div class='{0} '>", calibration_value_fourth_heading) + LanguageHelper.GetValue(Convert.ToString(sensorRawDataList[rawData]["GasConcentration"])) + "</div>";
                                            }
                                            else
                                            {
                                                strbumptest += string.Format("<div class='{0} '>{1}</div>", calibration_value_fourth_heading, LanguageHelper.GetValue("NA"));
                                            }
                                            strbumptest += "<div class='white_border'></div>";
                                            // As in the zero table, BW replaces the before-reading
                                            // cell with two set-point cells from
                                            // checkAlarmreading.
                                            if (productType1 != productType)
                                            {
                                                if (sensorRawDataList[rawData]["BeforeTestReading"] != null)
                                                {
                                                    strbumptest += string.Format("<div class='{0}'>", calibration_value_fifth_heading) + LanguageHelper.GetValue(Convert.ToString(sensorRawDataList[rawData]["BeforeTestReading"])) + "</div>";
                                                }
                                                else
                                                {
                                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_fifth_heading, LanguageHelper.GetValue("NA"));
                                                }
                                            }
                                            else if (productType1 == productType)
                                            {
                                                strbumptest += "<div class='calibration_value_fifth_1_heading'>" + checkAlarmreading(setPointvalue, "20103") + "</div>";
                                                strbumptest += "<div class='calibration_value_fifth_1_heading'>" + checkAlarmreading(setPointvalue, "20104") + "</div>";
                                            }
                                            strbumptest += "<div class='white_border'></div>";
                                            if (sensorRawDataList[rawData]["AfterTestReading"] != null)
                                            {
                                                if (sensorRawDataList[rawData]["AfterTestReading"].ToString() != "")
                                                {
                                                    strbumptest += string.Format("<div class='{0}'>", calibration_value_sixth_heading) + LanguageHelper.GetValue(Convert.ToString(sensorRawDataList[rawData]["AfterTestReading"])) + "</div>";
                                                }
                                                else
                                                {
                                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_sixth_heading, LanguageHelper.GetValue("NA"));
                                                }
                                            }
                                            else
                                            {
                                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_sixth_heading, LanguageHelper.GetValue("NA"));
                                            }
                                            strbumptest += "</div>";
                                            isallna = true;
                                        }
                                    }
                                    // The fallback NA row for a sensor without a "2" entry. BW
                                    // still shows the sensor-level TestResult and set-point cells,
                                    // because neither depends on the raw entry.
                                    for (int rawData = 0; rawData < sensorRawDataList.Count; rawData++)
                                    {
                                        if (Convert.ToString(sensorRawDataList[rawData]["SensorTestDataType"]) != "2" && isallna == false)
                                        {
                                            strbumptest += "<div>";
                                            strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_second_heading, LanguageHelper.GetValue("NA"));
                                            strbumptest += "<div class='white_border'></div>";
                                            if (productType1 != productType)
                                            {
                                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_third_heading, LanguageHelper.GetValue("NA"));
                                            }
                                            else if (sensorSummary[sensorCount]["TestResult"] != null)
                                            {
                                                strbumptest += string.Format("<div class='{0}'>", calibration_value_third_heading) + LanguageHelper.GetValue(Convert.ToString(sensorSummary[sensorCount]["TestResult"])) + "</div>";
                                            }
                                            else
                                            {
                                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_third_heading, LanguageHelper.GetValue("NA"));
                                            }
                                            strbumptest += "<div class='white_border'></div>";
                                            strbumptest += string.Format("<div class='{0} '>{1}</div>", calibration_value_fourth_heading, LanguageHelper.GetValue("NA"));
                                            strbumptest += "<div class='white_border'></div>";
                                            if (productType1 != productType)
                                            {
                                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_fifth_heading, LanguageHelper.GetValue("NA"));
                                            }
                                            else if (productType1 == productType)
                                            {
                                                strbumptest += "<div class='calibration_value_fifth_1_heading'>" + checkAlarmreading(setPointvalue, "20103") + "</div>";
                                                strbumptest += "<div class='calibration_value_fifth_1_heading'>" + checkAlarmreading(setPointvalue, "20104") + "</div>";
                                            }
                                            strbumptest += "<div class='white_border'></div>";
                                            strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_sixth_heading, LanguageHelper.GetValue("NA"));
                                            strbumptest += "</div>";
                                            isallna = true;
                                        }
                                    }
                                    // An empty SensorRaw yields one row. For BW it still carries
                                    // the sensor's TestResult and set-point cells; everything else
                                    // is NA.
                                    if (sensorRawDataList.Count == 0)
                                    {
                                        strbumptest += "<div>";
                                        strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_second_heading, LanguageHelper.GetValue("NA"));
                                        strbumptest += "<div class='white_border'></div>";
                                        if (productType1 != productType)
                                        {
                                            strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_third_heading, LanguageHelper.GetValue("NA"));
                                        }
                                        else if (sensorSummary[sensorCount]["TestResult"] != null)
                                        {
                                            strbumptest += string.Format("<div class='{0}'>", calibration_value_third_heading) + LanguageHelper.GetValue(Convert.ToString(sensorSummary[sensorCount]["TestResult"])) + "</div>";
                                        }
                                        else
                                        {
                                            strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_third_heading, LanguageHelper.GetValue("NA"));
                                        }
                                        strbumptest += "<div class='white_border'></div>";
                                        strbumptest += string.Format("<div class='{0} '>{1}</div>", calibration_value_fourth_heading, LanguageHelper.GetValue("NA"));
                                        strbumptest += "<div class='white_border'></div>";
                                        if (productType1 != productType)
                                        {
                                            strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_fifth_heading, LanguageHelper.GetValue("NA"));
                                        }
                                        else if (productType1 == productType)
                                        {
                                            strbumptest += "<div class='calibration_value_fifth_1_heading'>" + checkAlarmreading(setPointvalue, "20103") + "</div>";
                                            strbumptest += "<div class='calibration_value_fifth_1_heading'>" + checkAlarmreading(setPointvalue, "20104") + "</div>";
                                        }
                                        strbumptest += "<div class='white_border'></div>";
                                        strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_sixth_heading, LanguageHelper.GetValue("NA"));
                                        strbumptest += "</div>";
                                        isallna = true;
                                    }
                                    strbumptest += "</div>";
                                }
                                strbumptest += "</div>";
                            }
                            // Span2 results need both the RAE type and the span2 flag, and they
                            // use the plain six-column layout.
                            if (productType1 == rae && span2 == "True")
                            {
                                // This starting value is replaced by naCheckPoint before it is
                                // read for any sensor. It survives only when _SensorSummary is
                                // empty, in which case nothing reads it.
                                isallna = true;
                                strbumptest += "<div class='full space_bottom' >";
                                strbumptest += "<div class='full space_bottom'>";
                                strbumptest += "<div class='bump_test_certificate_subheading_bg full'>";
                                strbumptest += string.Format("<div class='bump_test_freshair_subheading'>{0}</div>", LanguageHelper.GetValue("SPAN2 CALIBRATION RESULTS"));
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='bump_test_certificate_reading'>{0}</div>", LanguageHelper.GetValue("READING"));
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='bump_test_certificate_reading1'>{0}</div>", LanguageHelper.GetValue("READING"));
                                strbumptest += "</div>";
                                strbumptest += "</div>";
                                strbumptest += "<div class='full light_bg'>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_first_heading, LanguageHelper.GetValue("SENSORS ENABLED"));
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_second_heading, LanguageHelper.GetValue("GAS INLET"));
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_third_heading, LanguageHelper.GetValue("RESULTS"));
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_fourth_heading, LanguageHelper.GetValue("CONCENTRATION"));
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_fifth_heading, LanguageHelper.GetValue("BEFORE CALIBRATION"));
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_test_sixth_heading, LanguageHelper.GetValue("AFTER CALIBRATION"));
                                strbumptest += "</div>";
                                for (int sensorCount = 0; sensorCount < sensorSummary.Count; sensorCount++)
                                {
                                    strbumptest += "<div class='full space_top'>";
                                    strbumptest += string.Format("<div class='{0}'>", calibration_value_first_heading) + HttpUtility.HtmlEncode(Convert.ToString(sensorSummary[sensorCount]["SensorCommonInfo"]["SensorName"])) + " " + LanguageHelper.GetValue(Convert.ToString(sensorSummary[sensorCount]["SensorCommonInfo"]["UnitName"])) + "</div>";
                                    strbumptest += "<div class='white_border'></div>";
                                    JArray sensorRawDataList = JArray.Parse(Convert.ToString(sensorSummary[sensorCount]["SensorRaw"]));
                                    // The span2 table works with raw entries typed "4" and seeds
                                    // isallna from naCheckPoint for that code.
                                    isallna = naCheckPoint(sensorRawDataList, "4");
                                    bool istestgas = false;
                                    for (int rawData = 0; rawData < sensorRawDataList.Count; rawData++)
                                    {
                                        if (Convert.ToString(sensorRawDataList[rawData]["SensorTestDataType"]) == "4" && istestgas == false)
                                        {
                                            istestgas = true;
                                            strbumptest += "<div>";
                                            if (sensorRawDataList[rawData]["TestGasInlet"] != null)
                                            {
                                                strbumptest += string.Format("<div class='{0}'>", calibration_value_second_heading) + LanguageHelper.GetValue(Convert.ToString(sensorRawDataList[rawData]["TestGasInlet"])) + "</div>";
                                            }
                                            else
                                            {
                                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_second_heading, LanguageHelper.GetValue("NA"));
                                            }
                                            strbumptest += "<div class='white_border'></div>";
                                            if (sensorRawDataList[rawData]["_SensorTestResult"] != null)
                                            {

                                                strbumptest += string.Format("<div class='{0}'>", calibration_value_third_heading) + LanguageHelper.GetValue(Convert.ToString(sensorRawDataList[rawData]["_SensorTestResult"])) + "</div>";
                                            }
                                            else
                                            {
                                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_third_heading, LanguageHelper.GetValue("NA"));
                                            }
                                            strbumptest += "<div class='white_border'></div>";
                                            if (sensorRawDataList[rawData]["GasConcentration"] != null)
                                            {
                                                strbumptest += string.Format("<div class='{0} '>", calibration_value_fourth_heading) + LanguageHelper.GetValue(Convert.ToString(sensorRawDataList[rawData]["GasConcentration"])) + "</div>";
                                            }
                                            else
                                            {
                                                strbumptest += string.Format("<div class='{0} '>{1}</div>", calibration_value_fourth_heading, LanguageHelper.GetValue("NA"));
                                            }
                                            strbumptest += "<div class='white_border'></div>";
                                            if (sensorRawDataList[rawData]["BeforeTestReading"] != null)
                                            {
                                                strbumptest += string.Format("<div class='{0}'>", calibration_value_fifth_heading) + LanguageHelper.GetValue(Convert.ToString(sensorRawDataList[rawData]["BeforeTestReading"])) + "</div>";
                                            }
                                            else
                                            {
                                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_fifth_heading, LanguageHelper.GetValue("NA"));
                                            }
                                            strbumptest += "<div class='white_border'></div>";
                                            if (sensorRawDataList[rawData]["AfterTestReading"] != null)
                                            {
                                                if (Convert.ToString(sensorRawDataList[rawData]["AfterTestReading"]) != "")
                                                {
                                                    strbumptest += string.Format("<div class='{0}'>", calibration_value_sixth_heading) + LanguageHelper.GetValue(Convert.ToString(sensorRawDataList[rawData]["AfterTestReading"])) + "</div>";
                                                }
                                                else
                                                {
                                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_sixth_heading, LanguageHelper.GetValue("NA"));
                                                }
                                            }
                                            else
                                            {
                                                strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_sixth_heading, LanguageHelper.GetValue("NA"));
                                            }
                                            strbumptest += "</div>";
                                            isallna = true;
                                        }
                                    }
                                    // The fallback NA row for a sensor without a "4" entry, under
                                    // the same one-row-per-sensor rule as the other tables.
                                    for (int rawData = 0; rawData < sensorRawDataList.Count; rawData++)
                                    {
                                        if (Convert.ToString(sensorRawDataList[rawData]["SensorTestDataType"]) != "4" && isallna == false)
                                        {
                                            strbumptest += "<div>";
                                            strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_second_heading, LanguageHelper.GetValue("NA"));
                                            strbumptest += "<div class='white_border'></div>";
                                            strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_third_heading, LanguageHelper.GetValue("NA"));
                                            strbumptest += "<div class='white_border'></div>";
                                            strbumptest += string.Format("<div class='{0} '>{1}</div>", calibration_value_fourth_heading, LanguageHelper.GetValue("NA"));
                                            strbumptest += "<div class='white_border'></div>";
                                            strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_fifth_heading, LanguageHelper.GetValue("NA"));
                                            strbumptest += "<div class='white_border'></div>";
                                            strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_sixth_heading, LanguageHelper.GetValue("NA"));
                                            strbumptest += "</div>";
                                            isallna = true;
                                        }
                                    }
                                    if (sensorRawDataList.Count == 0)
                                    {
                                        strbumptest += "<div>";
                                        strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_second_heading, LanguageHelper.GetValue("NA"));
                                        strbumptest += "<div class='white_border'></div>";
                                        strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_third_heading, LanguageHelper.GetValue("NA"));
                                        strbumptest += "<div class='white_border'></div>";
                                        strbumptest += string.Format("<div class='{0} '>{1}</div>", calibration_value_fourth_heading, LanguageHelper.GetValue("NA"));
                                        strbumptest += "<div class='white_border'></div>";
                                        strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_fifth_heading, LanguageHelper.GetValue("NA"));
                                        strbumptest += "<div class='white_border'></div>";
                                        strbumptest += string.Format("<div class='{0}'>{1}</div>", calibration_value_sixth_heading, LanguageHelper.GetValue("NA"));
                                        strbumptest += "</div>";
                                        isallna = true;
                                    }
                                    strbumptest += "</div>";
                                }
                                strbumptest += "</div>";
                            }
                        }
                        // Sensor information writes one row per sensor with four columns. The
                        // first holds the installed name and, for BW, the STEL period. The second
                        // holds status and, for BW, the TWA period. The third holds result, next
                        // calibration due and, for RAE, warranty expiry. The fourth holds the
                        // due-in values.
                        if (sensor == "True")
                        {
                            strbumptest += "<div class='full space_bottom'>";
                            strbumptest += "<div class='bump_test_certificate_subheading_bg full'>";
                            strbumptest += string.Format("<div class='bump_test_certificate_subheading'>{0}</div>", LanguageHelper.GetValue("SENSOR INFORMATION"));
                            strbumptest += "</div>";
                            for (int sensorCount = 0; sensorCount < sensorSummary.Count; sensorCount++)
                            {
                                // SensorSetPoint must parse for every sensor while this section is
                                // on, although only BW reads it here.
                                JArray setPointvalue = JArray.Parse(Convert.ToString(sensorSummary[sensorCount]["SensorSetPoint"]));
                                strbumptest += "<div class='full space_row'>";
                                strbumptest += " <div class='bump_test_certificate_section'>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("SENSOR INSTALLED"));
                                strbumptest += string.Format("<div class='{0}'>", bump_test_certificate_section_value) + HttpUtility.HtmlEncode(Convert.ToString(sensorSummary[sensorCount]["SensorCommonInfo"]["SensorName"])) + " " + LanguageHelper.GetValue(Convert.ToString(sensorSummary[sensorCount]["SensorCommonInfo"]["UnitName"])) + "</div>";
                                // BW shows a STEL period from the set points unless TestResult is
                                // exactly "N/A", with the slash. For example, a TestResult of
                                // "N/A" shows the NA label, while "Pass" shows the
                                // checkAlarmreading value.
                                if (productType1 == productType)
                                {
                                    strbumptest += string.Format("<div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("STEL PERIOD"));
                                    if (Convert.ToString(sensorSummary[sensorCount]["TestResult"]) != "N/A")
                                    {
                                        strbumptest += string.Format("<div class='{0}'>", bump_test_certificate_section_value) + checkAlarmreading(setPointvalue, "31331") + "</div>";
                                    }
                                    else
                                    {
                                        strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                    }
                                }
                                strbumptest += "</div>";
                                strbumptest += "<div class='bump_test_certificate_section'>";
                                strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("STATUS"));
                                // EnabledFlag is shown when it has text. Empty, null and the
                                // literal text "null" all fall back to NA.
                                string EnabledFlag = Convert.ToString(sensorSummary[sensorCount]["EnabledFlag"]);
                                if (EnabledFlag != "" && EnabledFlag != null && EnabledFlag != "null")
                                {
                                    strbumptest += string.Format("<div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(EnabledFlag) + "</div>";
                                }
                                else
                                {
                                    strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                }
                                // The TWA period follows the same "N/A" rule as the STEL period
                                // above, with a different code passed to checkAlarmreading.
                                if (productType1 == productType)
                                {
                                    strbumptest += string.Format("<div class='{0}   space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("TWA PERIOD"));
                                    if (Convert.ToString(sensorSummary[sensorCount]["TestResult"]) != "N/A")
                                    {
                                        strbumptest += string.Format("<div class='{0}'>", bump_test_certificate_section_value) + checkAlarmreading(setPointvalue, "31332") + "</div>";
                                    }
                                    else
                                    {
                                        strbumptest += string.Format("<div class='{0}'>{1}</div>", bump_test_certificate_section_value, LanguageHelper.GetValue("NA"));
                                    }
                                }
                                strbumptest += "</div>";
                                strbumptest += "<div class='bump_test_certificate_section'>";
                                strbumptest += string.Format(" <div class='{0}'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("RESULT"));
                                // The result is looked up as is, so an "N/A" TestResult goes
                                // through GetValue here rather than being replaced by the NA
                                // label.
                                strbumptest += string.Format("<div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(sensorSummary[sensorCount]["TestResult"])) + "</div>";
                                strbumptest += string.Format("<div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("NEXT CALIBRATION DUE"));
                                strbumptest += string.Format("<div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(sensorSummary[sensorCount]["_OverdueDate"])) + "</div>";
                                // Only RAE shows the warranty expiry date, under the
                                // next-calibration entry.
                                if (productType1 == rae)
                                {
                                    strbumptest += string.Format("<div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("WARRANTY EXPIRES"));
                                    strbumptest += string.Format("<div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(sensorSummary[sensorCount]["_WarrantyExpiryDate"])) + "</div>";
                                }
                                strbumptest += "</div>";
                                // The fourth column first writes an empty heading/value pair. This
                                // makes DUE IN its second entry, level with NEXT CALIBRATION DUE
                                // in the previous column.
                                strbumptest += "<div class='bump_test_certificate_section4'>";
                                strbumptest += string.Format("<div class='{0}'></div><div class='{1}'></div>", bump_test_certificate_section_heading, bump_test_certificate_section_value);
                                strbumptest += string.Format("<div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("DUE IN"));
                                strbumptest += string.Format("<div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(sensorSummary[sensorCount]["OverdueDueIn"])) + " </div>";
                                // RAE gets a second DUE IN from WarrantyDueIn, level with WARRANTY
                                // EXPIRES.
                                if (productType1 == rae)
                                {
                                    strbumptest += string.Format("<div class='{0} space_top'>{1}</div>", bump_test_certificate_section_heading, LanguageHelper.GetValue("DUE IN"));
                                    strbumptest += string.Format("<div class='{0}'>", bump_test_certificate_section_value) + LanguageHelper.GetValue(Convert.ToString(sensorSummary[sensorCount]["WarrantyDueIn"])) + " </div>";
                                }
                                strbumptest += " </div>";
                                strbumptest += "</div>";
                            }
                            strbumptest += "</div>";
                        }
                        // The alarm grid is written for every product type. A header row of five
                        // cells is separated by white borders, then one row per sensor follows.
                        if (alarmsetting == "True")
                        {
                            strbumptest += "<div class='full light_bg bump_test_certificate_grid'>";
                            strbumptest += string.Format("<div class='bump_test_certificate_grid_heading'>{0}</div>", LanguageHelper.GetValue("ALARM SETTINGS"));
                            strbumptest += "<div class='white_border'></div>";
                            strbumptest += string.Format("<div class='bump_test_certificate_grid_heading'>{0}</div>", LanguageHelper.GetValue("LOW"));
                            strbumptest += "<div class='white_border'></div>";
                            strbumptest += string.Format("<div class='bump_test_certificate_grid_heading'>{0}</div>", LanguageHelper.GetValue("HIGH"));
                            strbumptest += "<div class='white_border'></div>";
                            strbumptest += string.Format("<div class='bump_test_certificate_grid_heading'>{0}</div>", LanguageHelper.GetValue("STEL"));
                            strbumptest += "<div class='white_border'></div>";
                            strbumptest += string.Format("<div class='bump_test_certificate_grid_heading'>{0}</div>", LanguageHelper.GetValue("TWA"));
                            strbumptest += "</div>";
                            for (int SensorCount = 0; SensorCount < sensorSummary.Count; SensorCount++)
                            {
                                string _SensorName = Convert.ToString(sensorSummary[SensorCount]["SensorCommonInfo"]["SensorName"]);
                                // SensorSetPoint must parse for every sensor. The four value cells
                                // of the row are all derived from it.
                                JArray _SensorPointValue = JArray.Parse(Convert.ToString(sensorSummary[SensorCount]["SensorSetPoint"]));
                                string _TestResult = Convert.ToString(sensorSummary[SensorCount]["TestResult"]);
                                strbumptest += "<div class='full bump_test_certificate_grid_data'>";
                                // The first cell repeats the sensor label used elsewhere: the
                                // encoded name followed by the looked-up unit.
                                strbumptest += "<div class='bump_test_certificate_grid_data_value'>" + HttpUtility.HtmlEncode(Convert.ToString(sensorSummary[SensorCount]["SensorCommonInfo"]["SensorName"])) + " " + LanguageHelper.GetValue(Convert.ToString(sensorSummary[SensorCount]["SensorCommonInfo"]["UnitName"])) + "</div>";
                                strbumptest += "<div>";
                                strbumptest += "<div class='white_border'></div>";
                                // Each value cell is wrapped in its own div with a leading
                                // white_border, mirroring the header separators. The four
                                // checkAlarmreading codes fill the LOW, HIGH, STEL and TWA columns
                                // in header order.
                                strbumptest += "<div class='bump_test_certificate_grid_data_value'>" + checkAlarmreading(_SensorPointValue, "16031") + "</div>";
                                strbumptest += "</div>";
                                strbumptest += "<div>";
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += "<div class='bump_test_certificate_grid_data_value'>" + checkAlarmreading(_SensorPointValue, "16032") + "</div>";
                                strbumptest += "</div>";
                                strbumptest += "<div>";
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += "<div class='bump_test_certificate_grid_data_value'>" + checkAlarmreading(_SensorPointValue, "16035") + "</div>";
                                strbumptest += "</div>";
                                strbumptest += "<div>";
                                strbumptest += "<div class='white_border'></div>";
                                strbumptest += "<div class='bump_test_certificate_grid_data_value'>" + checkAlarmreading(_SensorPointValue, "16036") + "</div>";
                                strbumptest += "</div>";
                                strbumptest += " </div>";
                            }
                        }
                        strbumptest += "</body>";
                        strbumptest += "</html>";
                        // The finished markup is stored as a string under pdfBytes. It replaces
                        // any certificate stored earlier in this session. The response carries
                        // only the token and Path, not the markup.
                        Session["pdfBytes"] = strbumptest;
                        JObject tokenObj = new JObject();
                        JObject tokenVal = new JObject();
                        // A fresh guid is issued for the client's next request.
                        String nguid = System.Convert.ToString(Guid.NewGuid()); ;
                        // Removing the used guid means the same guid cannot pass the check at the
                        // top again. The new guid is stored under itself, matching the lookup done
                        // at the start.
                        Session.Remove(guid);
                        tokenObj.Add("ErrorCode", 0);
                        // The token value is echoed unchanged. It must keep equalling the session
                        // ID for the next call to pass.
                        tokenVal.Add("Token", csrftoken);
                        tokenVal.Add("guid", nguid);
                        Session[nguid] = nguid;
                        tokenObj.Add("Token", tokenVal);
                        // Path is set only on success. The inner-failure response below has no
                        // Path.
                        tokenObj.Add("Path", "Calibration_Certificate");
                        response = tokenObj;
                    }
                    catch (Exception e)
                    {
                        // The logger receives the method name and exception message. The guid is
                        // then rotated exactly as on success, so the client still gets a valid
                        // token pair with ErrorCode 1.
                        com.honeywell.usp.common.applicationlogger.ApplicationLogger.Instance.LogEntry(com.honeywell.usp.common.applicationlogger.LogLevel.ERROR, e, 0, "", "ExportPdfOfCalibration", @"E:\Builds\US-USBW-JOB1\WEB\src\Production\UspStandardWeb\Controllers\ApiControllers\ExportCsvPdfController.cs", 5470, "SAVE  PdfOfCalibration Exception: " + e.Message, "");
                        JObject resultobj = new JObject();
                        JObject tokenVal = new JObject();
                        String nguid = System.Convert.ToString(Guid.NewGuid()); ;
                        // Session["pdfBytes"] is not written on this path, so any certificate
                        // stored by an earlier call stays in session.
                        Session.Remove(guid);
                        tokenVal.Add("Token", csrftoken);
                        tokenVal.Add("guid", nguid);
                        Session[nguid] = nguid;
                        resultobj.Add("Token", tokenVal);
                        resultobj.Add("ErrorCode", 1);
                        response = resultobj;
                    }
                }
                else
                {
                    // A failed check returns null without rotating the guid. The session is left
                    // exactly as it was.
                    response = null;
                }
            }
            catch (Exception e)
            {
                // This catches failures from parsing, from the token checks, and from inside the
                // inner catch itself. No new token is issued here.
                com.honeywell.usp.common.applicationlogger.ApplicationLogger.Instance.LogEntry(com.honeywell.usp.common.applicationlogger.LogLevel.ERROR, e, 0, "", "ExportPdfOfCalibration", @"E:\Builds\US-USBW-JOB1\WEB\src\Production\UspStandardWeb\Controllers\ApiControllers\ExportCsvPdfController.cs", 5488, "ExportPdfOfCalibration Exception: " + e.Message, "");
                // The fixed object carries only the error code. A client that relies on the token
                // rotation has no new guid to continue with after this response.
                response = Newtonsoft.Json.Linq.JObject.Parse("{\"ErrorCode\":999999}");
            }
            return response;
        }
    }
}
