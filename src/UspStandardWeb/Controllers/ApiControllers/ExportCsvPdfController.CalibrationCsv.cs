/*
 * Builds a calibration certificate as a CSV file from one JSON request and returns the server path
 * of the saved file. ExportCsvOfCalibration first checks the posted session token, a one-time
 * guid, the X-Csrf-Token header and the AJAX flag. It then fills a single GemBox worksheet section
 * by section, moving one shared row cursor, rowOffset, down as each section enabled in
 * Filtercontent is written. The product type decides which labels and columns each section gets,
 * and the per-sensor sections read _SensorSummary together with each sensor's SensorRaw and
 * SensorSetPoint lists through naCheckPoint and checkAlarmreading. After saving, the used guid
 * leaves the session and a new one is returned, so each call needs the token from the previous
 * reply.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web.Mvc;
using com.honeywell.usp.common.applicationlogger;
using GemBox.Spreadsheet;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UspStandardWeb.BusinessLayers.Utility;
using UspStandardWeb.USPConstants;
using System.Threading;

namespace UspStandardWeb.Controllers.ApiControllers
{
    public partial class ExportCsvPdfController : Controller
    {
        /// <summary>
        /// Expects data to be a JSON object with token, productType, ExportCalCsvData,
        /// InstrumentTested and Filtercontent members. Returns a JObject with one of three error
        /// codes, or null. ErrorCode 0 comes with Path and a new Token on success. ErrorCode 1
        /// comes with a new Token when building or saving the sheet fails. ErrorCode 999999 comes
        /// with no Token when anything fails before or during the request checks. Null means a
        /// check did not pass. Only the ErrorCode 0 and ErrorCode 1 replies replace the session
        /// guid.
        /// </summary>
        public JObject ExportCsvOfCalibration(String data, string userLocale = null)
        {
            // Everything before the request checks sits in this outer try. Malformed JSON, a
            // missing ExportCalCsvData object, a productType that is not a number, a missing
            // X-Csrf-Token header or an unknown userLocale all end in the 999999 reply. None of
            // these touch the session, although the thread culture may already have been changed.
            try
            {
                // userLocale, when given, must name a culture. An unknown name throws here and the
                // outer catch returns 999999. Both cultures stay on this request thread, and the
                // save step formats numbers and dates with CurrentCulture.
                if (userLocale != null)
                {
                    Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(userLocale);
                    Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(userLocale);
                }
                // JObject.Parse needs data to be a JSON object at the top level. An array, a plain
                // value or an empty string throws, and the request is answered from the outer
                // catch.
                JObject msg = JObject.Parse(data);
                // token may arrive either as a nested object or as a string that holds JSON text.
                // Convert.ToString yields JSON text in both cases, and JObject.Parse reads it back
                // into an object. When token is absent, Convert.ToString returns an empty string,
                // and parsing that string throws.
                JObject token = JObject.Parse(System.Convert.ToString(msg["token"]));
                // Token is compared with the ASP.NET session id, and guid with the key that this
                // controller stored in the session on the previous reply. A member missing from
                // the token object becomes an empty string here, which then fails its comparison.
                string sessionToken = System.Convert.ToString(token["Token"]);
                string sessionGuid = System.Convert.ToString(token["guid"]);
                // Each issued guid is stored in the session under itself as key, so a valid guid
                // looks up its own value here. An unknown or already consumed guid gives null, and
                // the guid comparison below fails.
                string serverSessiionGuid = (string)Session[sessionGuid];
                // Request.Headers.GetValues returns null when the header is absent, and
                // FirstOrDefault then throws. A missing header therefore ends in the outer catch
                // rather than in the failed-check branch. When the header has several values, only
                // the first one is compared.
                string requestToken = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                // A missing SessionHeaderAjax entry becomes an empty string here, so it can only
                // match an empty header value.
                string serverSessiionToken = System.Convert.ToString(Session["SessionHeaderAjax"]);
                // The posted Token must equal this id, and the same id is sent back as Token in
                // both the success and the failure reply.
                String sessionId = System.Web.HttpContext.Current.Session.SessionID;
                // The three product type constants are turned into numbers so they can be compared
                // with the posted productType. A posted value that matches none of them skips
                // every branch that tests for a single product. It only takes the branches written
                // as "not BW", "not BIO" or as a final else.
                int BW = System.Convert.ToInt16(USPConstants.USPConstants.ProductType.BW);
                int RAE = System.Convert.ToInt16(USPConstants.USPConstants.ProductType.RAE);
                int BIO = System.Convert.ToInt16(USPConstants.USPConstants.ProductType.BIO);
                // Convert.ToInt16 yields 0 when productType is absent. It throws for text that is
                // not a number or for a value outside the Int16 range, and the request is then
                // answered with 999999.
                int productTypeValue = System.Convert.ToInt16(msg["productType"]);
                // DSEName is read only when Dockstation is a JSON object; a missing member, JSON
                // null or a string leaves it empty. It later chooses between the two BW
                // docking-station headings by lower-casing the name and searching for "microdock".
                // Indexing ExportCalCsvData throws here when that member is missing, which ends in
                // the outer catch.
                string DSEName = msg["ExportCalCsvData"]["Dockstation"] is JObject ? System.Convert.ToString(msg["ExportCalCsvData"]["Dockstation"]["ProductName"]) : "";

                // All four conditions must hold. The posted Token must equal the current session
                // id, and the posted guid must still be registered in the session. The request
                // must be marked as AJAX, and the X-Csrf-Token header must equal the token kept in
                // SessionHeaderAjax. If any one fails, the else branch returns null without
                // building a file or changing the session.
                if ((sessionToken == sessionId) && (sessionGuid == serverSessiionGuid) && Request.IsAjaxRequest() && (serverSessiionToken == requestToken))
                {
                    // From here on, any exception is logged and answered with ErrorCode 1.
                    // Examples are a missing _SensorSummary, a bottle without Gases, a sensor
                    // without SensorCommonInfo, or a failed save. The guid is still rotated in
                    // that case.
                    try
                    {
                        JObject csvData = new JObject();
                        // csvData is parsed again from the JSON text of ExportCalCsvData. Every
                        // section reads its values, flags and lists from this object.
                        csvData = JObject.Parse(System.Convert.ToString(msg["ExportCalCsvData"]));
                        // _SensorSummary must be present and must be an array, because
                        // JArray.Parse throws on an empty string or an object. Its Count sets the
                        // number of rows in every per-sensor section and the size of each jump in
                        // rowOffset between those sections.
                        JArray sensorSummary = JArray.Parse(System.Convert.ToString(csvData["_SensorSummary"]));
                        JObject instrumentTested = new JObject();
                        // InstrumentTested is a top-level member of the request, not part of
                        // ExportCalCsvData. It is parsed here even when the instrument section is
                        // switched off, so it must always be a JSON object.
                        instrumentTested = JObject.Parse(System.Convert.ToString(msg["InstrumentTested"]));
                        // Filtercontent holds the section switches read below. As with
                        // InstrumentTested, a missing member becomes an empty string, and
                        // JObject.Parse then throws, ending with ErrorCode 1.
                        JObject manageCalibrationCsv = JObject.Parse(System.Convert.ToString(msg["Filtercontent"]));
                        // The spreadsheet library license is set before the ExcelFile is created,
                        // as the library requires before any workbook work.
                        SpreadsheetInfo.SetLicense("YOUR-GEMBOX-LICENSE-KEY");
                        // One in-memory workbook is created per request. It is written to disk
                        // only at the save step near the end, so a failure in any section leaves
                        // no file behind.
                        ExcelFile ExF = new ExcelFile();
                        // Only this one worksheet is created. Every cell below is addressed
                        // through zero-based row and column indexes on it.
                        ExcelWorksheet ws = ExF.Worksheets.Add("BumpTest");
                        // Column widths are counted in 1/256 of a character, so 256 * 25 makes
                        // columns 0 to 49 each 25 characters wide. The widest rows below reach
                        // column 16.
                        for (int j = 0; j < 50; j++)
                            ws.Columns[j].Width = 256 * 25;
                        // rowOffset is the shared cursor for the whole sheet. Each section first
                        // moves it forward, then writes its heading on rowOffset and its data from
                        // rowOffset + 1 downward. A section's position therefore depends on every
                        // section written before it.
                        int rowOffset = 0;
                        // Each switch is later compared with the exact text "True".
                        // Convert.ToString renders a JSON true as "True", so either a boolean true
                        // or the string "True" turns a section on. The string "true", a missing
                        // member or any other value leaves the section off.
                        string summary = System.Convert.ToString(manageCalibrationCsv["Summary"]);
                        // The instrument switch, like the others read here, only selects a
                        // section. It does not change the cursor steps of the sections that come
                        // after it.
                        string instrument = System.Convert.ToString(manageCalibrationCsv["Instrument"]);
                        // The cradle switch is combined below with the Dockstation member. The two
                        // together choose between an all-NA cradle section and one filled from the
                        // docking station data.
                        string cradel = System.Convert.ToString(manageCalibrationCsv["ControllerCradel"]);
                        // The detailed-results switch only controls whether that section's cells
                        // are written. The three-row advance before it happens in every case.
                        string calibrationDetailResult = System.Convert.ToString(manageCalibrationCsv["CalibrationDetailResult"]);
                        string sensor = System.Convert.ToString(manageCalibrationCsv["Sensor"]);
                        string alarmsetting = System.Convert.ToString(manageCalibrationCsv["Alarmsettingchkbox"]);
                        // The detailed switch gates inlet, fresh air, zero, span and span2
                        // together. For BIO none of them run, whatever these flags say.
                        string detailed = System.Convert.ToString(manageCalibrationCsv["Detailed"]);
                        string inlet = System.Convert.ToString(manageCalibrationCsv["Inlet"]);
                        string fresh = System.Convert.ToString(manageCalibrationCsv["FreshairCalibration"]);
                        string zero = System.Convert.ToString(manageCalibrationCsv["ZeroCalibration"]);
                        string span = System.Convert.ToString(manageCalibrationCsv["SpanCalibration"]);
                        string span2 = System.Convert.ToString(manageCalibrationCsv["Span2"]);

                        // Row 0 stays blank, and the title line goes on row 1 with the generation
                        // date in column 3. rowOffset is still 0 here, so the first enabled
                        // section's heading lands at row 3, two rows below the title.
                        ws.Cells[(rowOffset + 1), 0].Value = LanguageHelper.GetValue("Calibration Certificate");

                        ws.Cells[rowOffset + 1, 2].Value = LanguageHelper.GetValue("CERTIFICATE GENERATED ON");

                        // currentDate is taken from the request as a ready string and passed
                        // through LanguageHelper.GetValue. Nothing here parses or formats it as a
                        // date.
                        ws.Cells[rowOffset + 1, 3].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["currentDate"]));
                        // Summary section: a heading on the new rowOffset, then one data row of
                        // alternating label and value cells from column 1. With summary as the
                        // first section, rowOffset becomes 3, so the heading is on row 3 and the
                        // pairs are on row 4. Which columns follow the test date depends on the
                        // product.
                        if (summary == "True")
                        {

                            rowOffset += 3;
                            ws.Cells[rowOffset, 0].Value = LanguageHelper.GetValue("CALIBRATION SUMMARY");
                            ws.Cells[rowOffset + 1, 1].Value = LanguageHelper.GetValue("CALIBRATION PERFORMED ON");
                            // The test date stays in column 2 for every product. The
                            // product-specific pairs start at column 3, and for an unmatched
                            // productType only this date is written.
                            ws.Cells[rowOffset + 1, 2].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["_TestDate"]));
                            if (productTypeValue == RAE)
                            {
                                // RAE writes fresh air, zero, span and span2 results from csvData,
                                // each after its label. The recommended action is fixed at NA, and
                                // the row ends at column 12.
                                ws.Cells[rowOffset + 1, 3].Value = LanguageHelper.GetValue("FRESH AIR CALIBRATION");
                                ws.Cells[rowOffset + 1, 4].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["_FreshAirTestResult"]));
                                ws.Cells[rowOffset + 1, 5].Value = LanguageHelper.GetValue("RECOMMENDED ACTION"); ;
                                ws.Cells[rowOffset + 1, 6].Value = LanguageHelper.GetValue("NA");
                                ws.Cells[rowOffset + 1, 7].Value = LanguageHelper.GetValue("ZERO CALIBRATION");
                                ws.Cells[rowOffset + 1, 8].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["_ZeroTestResult"]));
                                ws.Cells[rowOffset + 1, 9].Value = LanguageHelper.GetValue("SPAN CALIBRATION");
                                ws.Cells[rowOffset + 1, 10].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["_SpanTestResult"]));
                                ws.Cells[rowOffset + 1, 11].Value = LanguageHelper.GetValue("SPAN2 CALIBRATION");
                                ws.Cells[rowOffset + 1, 12].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["_SpanHTestResult"]));
                            }
                            else if (productTypeValue == BW)
                            {
                                // BW writes a fixed NA recommended action, then zero and span
                                // results. It follows these with four pairs whose values fall back
                                // to NA: hibernate mode, overall test result, CSA bump test and
                                // data log interval. The row ends at column 16.
                                ws.Cells[rowOffset + 1, 3].Value = LanguageHelper.GetValue("RECOMMENDED ACTION");
                                ws.Cells[rowOffset + 1, 4].Value = LanguageHelper.GetValue("NA");
                                ws.Cells[rowOffset + 1, 5].Value = LanguageHelper.GetValue("ZERO CALIBRATION");
                                ws.Cells[rowOffset + 1, 6].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["_ZeroTestResult"]));
                                ws.Cells[rowOffset + 1, 7].Value = LanguageHelper.GetValue("SPAN CALIBRATION");
                                ws.Cells[rowOffset + 1, 8].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["_SpanTestResult"]));
                                // The NA written first stays in place unless the value below
                                // replaces it, so the cell is never left empty.
                                ws.Cells[rowOffset + 1, 9].Value = LanguageHelper.GetValue("HIBERNATE MODE");
                                ws.Cells[rowOffset + 1, 10].Value = LanguageHelper.GetValue("NA");
                                // A missing or empty HibernateMode keeps the NA written just
                                // before. Convert.ToString turns a missing member into an empty
                                // string, so both cases take the same path.
                                if (System.Convert.ToString(csvData["HibernateMode"]) != "" && csvData["HibernateMode"] != null)
                                {
                                    ws.Cells[rowOffset + 1, 10].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["HibernateMode"]));
                                }
                                ws.Cells[rowOffset + 1, 11].Value = LanguageHelper.GetValue("OVERALL TEST RESULT");
                                // TestResult here is the instrument-level value in csvData, not a
                                // sensor's TestResult from _SensorSummary. A missing or empty
                                // value gives NA.
                                if (System.Convert.ToString(csvData["TestResult"]) != "" && csvData["TestResult"] != null)
                                {
                                    ws.Cells[rowOffset + 1, 12].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["TestResult"]));
                                }
                                else
                                {
                                    ws.Cells[rowOffset + 1, 12].Value = LanguageHelper.GetValue("NA");
                                }
                                ws.Cells[rowOffset + 1, 13].Value = LanguageHelper.GetValue("CSA BUMP TEST");
                                ws.Cells[rowOffset + 1, 14].Value = LanguageHelper.GetValue("NA");
                                // csaBumpTestResult is matched as text: "0" becomes NO and "1"
                                // becomes YES. A JSON integer 0 or 1 converts to the same text and
                                // matches too. Any other value, including a missing member, leaves
                                // the NA written before.
                                if (System.Convert.ToString(csvData["csaBumpTestResult"]).Equals("0"))
                                {
                                    ws.Cells[rowOffset + 1, 14].Value = LanguageHelper.GetValue("NO");
                                }
                                else if (System.Convert.ToString(csvData["csaBumpTestResult"]).Equals("1"))
                                {
                                    ws.Cells[rowOffset + 1, 14].Value = LanguageHelper.GetValue("YES");
                                }
                                ws.Cells[rowOffset + 1, 15].Value = LanguageHelper.GetValue("DATA LOG INTERVAL");
                                // DeviceDatalogInterval is written as received, with no unit
                                // added. A missing or empty value gives NA.
                                if (System.Convert.ToString(csvData["DeviceDatalogInterval"]) != "" && csvData["DeviceDatalogInterval"] != null)
                                {
                                    ws.Cells[rowOffset + 1, 16].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["DeviceDatalogInterval"]));
                                }
                                else
                                {
                                    ws.Cells[rowOffset + 1, 16].Value = LanguageHelper.GetValue("NA");
                                }

                            }
                            else if (productTypeValue == BIO)
                            {
                                // BIO has no fresh air or span2 pairs; its zero result is labelled
                                // as fresh air zero. The pairs are written out of column order,
                                // with span at 9 and 10 before the last gas date at 7 and 8, but
                                // the sheet layout is not affected. This branch has no NA
                                // fallbacks, so missing members reach LanguageHelper.GetValue as
                                // empty strings.
                                ws.Cells[rowOffset + 1, 3].Value = LanguageHelper.GetValue("ZERO CALIBRATION FRESH AIR");
                                ws.Cells[rowOffset + 1, 4].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["_ZeroTestResult"]));
                                ws.Cells[rowOffset + 1, 5].Value = LanguageHelper.GetValue("PLACED IN SERVICE DATE");
                                ws.Cells[rowOffset + 1, 6].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["PlacedInServiceDate"]));
                                ws.Cells[rowOffset + 1, 9].Value = LanguageHelper.GetValue("SPAN CALIBRATION");
                                ws.Cells[rowOffset + 1, 10].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["_SpanTestResult"]));
                                ws.Cells[rowOffset + 1, 7].Value = LanguageHelper.GetValue("LAST GAS CALIBRATION DATE");
                                ws.Cells[rowOffset + 1, 8].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["LastGasCalDate"]));
                                // Sensor response and max span are read from top-level csvData
                                // members. They fill columns 11 to 14, so the BIO summary row is
                                // two columns wider than RAE's.
                                ws.Cells[rowOffset + 1, 11].Value = LanguageHelper.GetValue("SENSOR RESPONSE");
                                ws.Cells[rowOffset + 1, 12].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["SensorResponse"]));
                                ws.Cells[rowOffset + 1, 13].Value = LanguageHelper.GetValue("MAX SPAN");
                                ws.Cells[rowOffset + 1, 14].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["MaxSpan"]));
                            }
                        }
                        // Instrument section: name, model, serial number and firmware of the
                        // tested instrument from InstrumentTested. For BW, the hardware version
                        // from csvData is added. This section has no NA fallbacks, so missing
                        // members go through as empty strings.
                        if (instrument == "True")
                        {
                            rowOffset += 3;
                            ws.Cells[rowOffset, 0].Value = LanguageHelper.GetValue("INSTRUMENT TESTED");
                            ws.Cells[rowOffset + 1, 1].Value = LanguageHelper.GetValue("PRODUCT NAME");
                            // The product name comes from SessionProductName in InstrumentTested.
                            // Model and serial number come from model_number and serial_number in
                            // the same object, not from csvData.
                            ws.Cells[rowOffset + 1, 2].Value = LanguageHelper.GetValue(System.Convert.ToString(instrumentTested["SessionProductName"]));
                            ws.Cells[rowOffset + 1, 3].Value = LanguageHelper.GetValue("MODEL NAME");
                            ws.Cells[rowOffset + 1, 4].Value = LanguageHelper.GetValue(System.Convert.ToString(instrumentTested["model_number"]));
                            ws.Cells[rowOffset + 1, 5].Value = LanguageHelper.GetValue("SERIAL NUMBER");
                            ws.Cells[rowOffset + 1, 6].Value = LanguageHelper.GetValue(System.Convert.ToString(instrumentTested["serial_number"]));
                            ws.Cells[rowOffset + 1, 7].Value = LanguageHelper.GetValue("FIRMWARE");
                            // Firmware text goes through GetCellDisplayValue after translation.
                            // The same wrapper is applied to every version value taken from the
                            // request: hardware, board and docking firmware. Names, serial numbers
                            // and the NA fallbacks are written without it.
                            ws.Cells[rowOffset + 1, 8].Value = GetCellDisplayValue(LanguageHelper.GetValue(System.Convert.ToString(instrumentTested["firmwareversion"])));
                            if (productTypeValue == BW)
                            {
                                ws.Cells[rowOffset + 1, 9].Value = LanguageHelper.GetValue("HARDWARE VERSION");
                                // HardwareVersion is read from csvData rather than from
                                // InstrumentTested, and only for BW. It extends the instrument row
                                // to column 10.
                                ws.Cells[rowOffset + 1, 10].Value = GetCellDisplayValue(LanguageHelper.GetValue(System.Convert.ToString(csvData["HardwareVersion"])));
                            }
                        }
                        // Cradle section without docking station data runs when the cradle switch
                        // is on and Dockstation is missing, null or empty text. Every value is NA.
                        // BW gets four board-version pairs on the same row, and other products get
                        // a second NA row one line lower. This section and the next one never both
                        // run, because their Dockstation tests are exact opposites.
                        if (cradel == "True" && (csvData["Dockstation"] == null || System.Convert.ToString(csvData["Dockstation"]) == ""))
                        {
                            // Like every section, the cradle heading goes three rows below the
                            // cursor. The cursor position here depends on whether summary and
                            // instrument ran.
                            rowOffset += 3;
                            if (productTypeValue == BW)
                            {
                                if(DSEName.ToLower().Contains("microdock"))
                                {
                                    ws.Cells[rowOffset, 0].Value = LanguageHelper.GetValue("MICRODOCK II AUTOMATIC TEST AND CALIBRATION SYSTEM");
                                }
                                else
                                {
                                    ws.Cells[rowOffset, 0].Value = LanguageHelper.GetValue("INTELLIDOX AUTOMATIC TEST AND CALIBRATION SYSTEM");
                                }
                            }
                            else if (productTypeValue == RAE)
                            {
                                ws.Cells[rowOffset, 0].Value = LanguageHelper.GetValue("AUTORAE 2 AUTOMATIC TEST AND CALIBRATION SYSTEM");
                            }
                            else
                            {
                                // Any product other than BW and RAE gets this heading, including
                                // BIO and an unmatched productType.
                                ws.Cells[rowOffset, 0].Value = LanguageHelper.GetValue("TOXIPRO IQ MANAGER AUTOMATIC TEST AND CALIBRATION SYSTEM");
                            }
                            ws.Cells[rowOffset + 1, 1].Value = LanguageHelper.GetValue("PRODUCT NAME");
                            ws.Cells[rowOffset + 1, 2].Value = LanguageHelper.GetValue("NA");
                            ws.Cells[rowOffset + 1, 3].Value = LanguageHelper.GetValue("MODEL NAME");
                            ws.Cells[rowOffset + 1, 4].Value = LanguageHelper.GetValue("NA");
                            ws.Cells[rowOffset + 1, 5].Value = LanguageHelper.GetValue("SERIAL NUMBER");
                            ws.Cells[rowOffset + 1, 6].Value = LanguageHelper.GetValue("NA");
                            ws.Cells[rowOffset + 1, 7].Value = LanguageHelper.GetValue("FIRMWARE");
                            ws.Cells[rowOffset + 1, 8].Value = LanguageHelper.GetValue("NA");

                            // The increment moves the shared cursor itself, so every later section
                            // starts one row lower for non-BW products. Example: the heading is on
                            // row 9, the first NA row on 10 and the second on 11, and rowOffset is
                            // 10 when the section ends.
                            if (productTypeValue != BW)
                            {
                                ++rowOffset;
                                ws.Cells[rowOffset + 1, 1].Value = LanguageHelper.GetValue("PRODUCT NAME");
                                ws.Cells[rowOffset + 1, 2].Value = LanguageHelper.GetValue("NA");
                                ws.Cells[rowOffset + 1, 3].Value = LanguageHelper.GetValue("MODEL NAME");
                                ws.Cells[rowOffset + 1, 4].Value = LanguageHelper.GetValue("NA");
                                ws.Cells[rowOffset + 1, 5].Value = LanguageHelper.GetValue("SERIAL NUMBER");
                                ws.Cells[rowOffset + 1, 6].Value = LanguageHelper.GetValue("NA");
                                ws.Cells[rowOffset + 1, 7].Value = LanguageHelper.GetValue("FIRMWARE");
                                ws.Cells[rowOffset + 1, 8].Value = LanguageHelper.GetValue("NA");
                            }
                            // Only BW reaches this branch. Its pairs go on the first data row,
                            // which then extends to column 16 with NA board versions.
                            if (productTypeValue == BW)
                            {
                                ws.Cells[rowOffset + 1, 9].Value = LanguageHelper.GetValue("MAIN BOARD VERSION");
                                ws.Cells[rowOffset + 1, 10].Value = LanguageHelper.GetValue("NA");
                                ws.Cells[rowOffset + 1, 11].Value = LanguageHelper.GetValue("UI BOARD VERSION");
                                ws.Cells[rowOffset + 1, 12].Value = LanguageHelper.GetValue("NA");
                                ws.Cells[rowOffset + 1, 13].Value = LanguageHelper.GetValue("ROUTER BOARD VERSION");
                                ws.Cells[rowOffset + 1, 14].Value = LanguageHelper.GetValue("NA");
                                ws.Cells[rowOffset + 1, 15].Value = LanguageHelper.GetValue("SENSOR BOARD VERSION");
                                ws.Cells[rowOffset + 1, 16].Value = LanguageHelper.GetValue("NA");
                            }
                        }
                        // Cradle section with docking station data. ProductName, ModelName and
                        // SerialNumber each fall back to NA when missing or empty. Dockstation
                        // must be an object here. A non-empty string passes the test but makes the
                        // member lookups throw, and the export ends with ErrorCode 1.
                        if (cradel == "True" && csvData["Dockstation"] != null && System.Convert.ToString(csvData["Dockstation"]) != "")
                        {
                            rowOffset += 3;
                            // The headings repeat the choice made in the section above, so the
                            // cradle title depends only on product type and DSEName. It does not
                            // depend on whether docking station data was sent.
                            if (productTypeValue == BW)
                            {
                                if (DSEName.ToLower().Contains("microdock"))
                                {
                                    ws.Cells[rowOffset, 0].Value = LanguageHelper.GetValue("MICRODOCK II AUTOMATIC TEST AND CALIBRATION SYSTEM");
                                }
                                else
                                {
                                    ws.Cells[rowOffset, 0].Value = LanguageHelper.GetValue("INTELLIDOX AUTOMATIC TEST AND CALIBRATION SYSTEM");
                                }
                            }
                            else if (productTypeValue == RAE)
                            {
                                ws.Cells[rowOffset, 0].Value = LanguageHelper.GetValue("AUTORAE 2 AUTOMATIC TEST AND CALIBRATION SYSTEM");
                            }
                            else
                            {
                                ws.Cells[rowOffset, 0].Value = LanguageHelper.GetValue("TOXIPRO IQ MANAGER AUTOMATIC TEST AND CALIBRATION SYSTEM");
                            }
                            // Each docking station value is tested for absence and for empty text
                            // before it replaces NA. A JSON null counts as empty, because it
                            // converts to an empty string.
                            ws.Cells[rowOffset + 1, 1].Value = LanguageHelper.GetValue("PRODUCT NAME");
                            if (csvData["Dockstation"]["ProductName"] == null || System.Convert.ToString(csvData["Dockstation"]["ProductName"]) == "")
                            {
                                ws.Cells[rowOffset + 1, 2].Value = LanguageHelper.GetValue("NA");
                            }
                            else
                            {
                                ws.Cells[rowOffset + 1, 2].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["Dockstation"]["ProductName"]));
                            }
                            ws.Cells[rowOffset + 1, 3].Value = LanguageHelper.GetValue("MODEL NAME");
                            if (csvData["Dockstation"]["ModelName"] == null || System.Convert.ToString(csvData["Dockstation"]["ModelName"]) == "")
                            {
                                ws.Cells[rowOffset + 1, 4].Value = LanguageHelper.GetValue("NA");
                            }
                            else
                            {
                                ws.Cells[rowOffset + 1, 4].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["Dockstation"]["ModelName"]));
                            }
                            ws.Cells[rowOffset + 1, 5].Value = LanguageHelper.GetValue("SERIAL NUMBER");
                            if (csvData["Dockstation"]["SerialNumber"] == null || System.Convert.ToString(csvData["Dockstation"]["SerialNumber"]) == "")
                            {
                                ws.Cells[rowOffset + 1, 6].Value = LanguageHelper.GetValue("NA");
                            }
                            else
                            {
                                ws.Cells[rowOffset + 1, 6].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["Dockstation"]["SerialNumber"]));
                            }
                            ws.Cells[rowOffset + 1, 7].Value = LanguageHelper.GetValue("FIRMWARE");
                            // The test looks at FirmwareVersion itself, but the value written is
                            // its FormattedVersion member. A FirmwareVersion object without
                            // FormattedVersion therefore writes an empty string. A plain-string
                            // FirmwareVersion passes the test and then throws on the member
                            // lookup.
                            if (csvData["Dockstation"]["FirmwareVersion"] != null && System.Convert.ToString(csvData["Dockstation"]["FirmwareVersion"]) != "")
                            {
                                ws.Cells[rowOffset + 1, 8].Value = GetCellDisplayValue(LanguageHelper.GetValue(System.Convert.ToString(csvData["Dockstation"]["FirmwareVersion"]["FormattedVersion"])));
                            }
                            else
                            {
                                ws.Cells[rowOffset + 1, 8].Value = LanguageHelper.GetValue("NA");
                            }
                            // BW board versions are top-level csvData members named MainBoard,
                            // UIBoard, RouterBoard and SensorBoard, not parts of Dockstation. Each
                            // falls back to NA when missing or empty. Non-empty values go through
                            // GetCellDisplayValue and fill columns 10 to 16.
                            if (productTypeValue == BW)
                            {
                                ws.Cells[rowOffset + 1, 9].Value = LanguageHelper.GetValue("MAIN BOARD VERSION");
                                if (csvData["MainBoard"] != null && System.Convert.ToString(csvData["MainBoard"]) != "")
                                {
                                    ws.Cells[rowOffset + 1, 10].Value = GetCellDisplayValue(LanguageHelper.GetValue(System.Convert.ToString(csvData["MainBoard"])));
                                }
                                else
                                {
                                    ws.Cells[rowOffset + 1, 10].Value = LanguageHelper.GetValue("NA");
                                }
                                ws.Cells[rowOffset + 1, 11].Value = LanguageHelper.GetValue("UI BOARD VERSION");
                                if (csvData["UIBoard"] != null && System.Convert.ToString(csvData["UIBoard"]) != "")
                                {
                                    ws.Cells[rowOffset + 1, 12].Value = GetCellDisplayValue(LanguageHelper.GetValue(System.Convert.ToString(csvData["UIBoard"])));
                                }
                                else
                                {
                                    ws.Cells[rowOffset + 1, 12].Value = LanguageHelper.GetValue("NA");
                                }
                                ws.Cells[rowOffset + 1, 13].Value = LanguageHelper.GetValue("ROUTER BOARD VERSION");
                                if (csvData["RouterBoard"] != null && System.Convert.ToString(csvData["RouterBoard"]) != "")
                                {
                                    ws.Cells[rowOffset + 1, 14].Value = GetCellDisplayValue(LanguageHelper.GetValue(System.Convert.ToString(csvData["RouterBoard"])));
                                }
                                else
                                {
                                    ws.Cells[rowOffset + 1, 14].Value = LanguageHelper.GetValue("NA");
                                }
                                ws.Cells[rowOffset + 1, 15].Value = LanguageHelper.GetValue("SENSOR BOARD VERSION");
                                if (csvData["SensorBoard"] != null && System.Convert.ToString(csvData["SensorBoard"]) != "")
                                {
                                    ws.Cells[rowOffset + 1, 16].Value = GetCellDisplayValue(LanguageHelper.GetValue(System.Convert.ToString(csvData["SensorBoard"])));
                                }
                                else
                                {
                                    ws.Cells[rowOffset + 1, 16].Value = LanguageHelper.GetValue("NA");
                                }
                            }
                            // RAE adds a second cradle row, one line down, from CradleInfo with
                            // the same NA fallbacks. CradleInfo must exist and be an object
                            // whenever RAE sends Dockstation data, because indexing a missing
                            // CradleInfo throws and ends the export with ErrorCode 1. The
                            // increment shifts every later section down one row.
                            if (productTypeValue == RAE)
                            {
                                ++rowOffset;
                                ws.Cells[rowOffset + 1, 1].Value = LanguageHelper.GetValue("PRODUCT NAME");
                                if (csvData["CradleInfo"]["ProductName"] == null || System.Convert.ToString(csvData["CradleInfo"]["ProductName"]) == "")
                                {
                                    ws.Cells[rowOffset + 1, 2].Value = LanguageHelper.GetValue("NA");
                                }
                                else
                                {
                                    ws.Cells[rowOffset + 1, 2].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["CradleInfo"]["ProductName"]));
                                }
                                ws.Cells[rowOffset + 1, 3].Value = LanguageHelper.GetValue("MODEL NAME");
                                if (csvData["CradleInfo"]["ModelName"] == null || System.Convert.ToString(csvData["CradleInfo"]["ModelName"]) == "")
                                {
                                    ws.Cells[rowOffset + 1, 4].Value = LanguageHelper.GetValue("NA");
                                }
                                else
                                {
                                    ws.Cells[rowOffset + 1, 4].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["CradleInfo"]["ModelName"]));
                                }
                                ws.Cells[rowOffset + 1, 5].Value = LanguageHelper.GetValue("SERIAL NUMBER");
                                if (csvData["CradleInfo"]["SerialNumber"] == null || System.Convert.ToString(csvData["CradleInfo"]["SerialNumber"]) == "")
                                {
                                    ws.Cells[rowOffset + 1, 6].Value = LanguageHelper.GetValue("NA");
                                }
                                else
                                {
                                    ws.Cells[rowOffset + 1, 6].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["CradleInfo"]["SerialNumber"]));
                                }
                                ws.Cells[rowOffset + 1, 7].Value = LanguageHelper.GetValue("FIRMWARE");
                                if (csvData["CradleInfo"]["FirmwareVersion"] != null && System.Convert.ToString(csvData["CradleInfo"]["FirmwareVersion"]) != "")
                                {
                                    // The FirmwareVersion rules of the docking station row apply
                                    // here as well. FormattedVersion is the value shown, and the
                                    // NA fallback depends only on the outer member.
                                    ws.Cells[rowOffset + 1, 8].Value = GetCellDisplayValue(LanguageHelper.GetValue(System.Convert.ToString(csvData["CradleInfo"]["FirmwareVersion"]["FormattedVersion"])));
                                }
                                else
                                {
                                    ws.Cells[rowOffset + 1, 8].Value = LanguageHelper.GetValue("NA");
                                }
                            }
                        }

                        // This advance always happens, so the detailed-results heading sits three
                        // rows below the last cursor position. When that section is off, the rows
                        // it would use are left blank. Example: with summary and instrument on and
                        // cradle off, rowOffset is 6 and becomes 9.
                        rowOffset += 3;
                        // Detailed results: BW shows audio, visual, IntelliFlash and vibrator
                        // results. Other products show only audible and visual alarm results,
                        // under different labels. A value becomes NA only when its member is
                        // absent. An empty string is passed to LanguageHelper.GetValue as it is.
                        if (calibrationDetailResult == "True")
                        {
                            // The heading and the single data row use rowOffset and rowOffset + 1
                            // without moving the cursor. The inlet block below works out its own
                            // start from the same rowOffset.
                            ws.Cells[rowOffset, 0].Value = LanguageHelper.GetValue("CALIBRATION DETAILED RESULTS");
                            if (productTypeValue == BW)
                            {
                                ws.Cells[rowOffset + 1, 1].Value = LanguageHelper.GetValue("AUDIO SENSORS");
                                if (csvData["_AudioSensorTestResult"] == null)
                                {
                                    ws.Cells[rowOffset + 1, 2].Value = LanguageHelper.GetValue("NA");
                                }
                                else
                                {
                                    ws.Cells[rowOffset + 1, 2].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["_AudioSensorTestResult"]));
                                }
                                ws.Cells[rowOffset + 1, 3].Value = LanguageHelper.GetValue("VISUAL SENSORS");
                                if (csvData["_VisualSensorTestResult"] == null)
                                {
                                    ws.Cells[rowOffset + 1, 4].Value = LanguageHelper.GetValue("NA");
                                }
                                else
                                {
                                    ws.Cells[rowOffset + 1, 4].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["_VisualSensorTestResult"]));
                                }
                                ws.Cells[rowOffset + 1, 5].Value = LanguageHelper.GetValue("INTELLIFLASH RESULT");
                                if (csvData["IntelliflashTestResult"] == null)
                                {
                                    ws.Cells[rowOffset + 1, 6].Value = LanguageHelper.GetValue("NA");
                                }
                                else
                                {
                                    ws.Cells[rowOffset + 1, 6].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["IntelliflashTestResult"]));
                                }
                                ws.Cells[rowOffset + 1, 7].Value = LanguageHelper.GetValue("VIBRATOR RESULT");
                                if (csvData["VibratorTestResult"] == null)
                                {
                                    ws.Cells[rowOffset + 1, 8].Value = LanguageHelper.GetValue("NA");
                                }
                                else
                                {
                                    ws.Cells[rowOffset + 1, 8].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["VibratorTestResult"]));
                                }
                            }
                            else
                            {
                                ws.Cells[rowOffset + 1, 1].Value = LanguageHelper.GetValue("AUDIBLE ALARM");
                                if (csvData["_AudioSensorTestResult"] == null)
                                {
                                    ws.Cells[rowOffset + 1, 2].Value = LanguageHelper.GetValue("NA");
                                }
                                else
                                {
                                    ws.Cells[rowOffset + 1, 2].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["_AudioSensorTestResult"]));
                                }
                                ws.Cells[rowOffset + 1, 3].Value = LanguageHelper.GetValue("VISUAL ALARM");
                                if (csvData["_VisualSensorTestResult"] == null)
                                {
                                    ws.Cells[rowOffset + 1, 4].Value = LanguageHelper.GetValue("NA");
                                }
                                else
                                {
                                    ws.Cells[rowOffset + 1, 4].Value = LanguageHelper.GetValue(System.Convert.ToString(csvData["_VisualSensorTestResult"]));
                                }
                            }
                        }
                        // The gas-step sections need both the detailed switch and a product other
                        // than BIO. When either is missing, the cursor stays where the detailed
                        // results left it. The sensor section then counts its position from there.
                        if (productTypeValue != BIO && detailed == "True")
                        {
                            if (inlet == "True")
                            {

                                // GasBottles must be an array; a missing member makes JArray.Parse
                                // throw and ends the export with ErrorCode 1. The headings of this
                                // block sit two rows below the cursor, for example row 11 when the
                                // cursor was at 9.
                                JArray inletArray = JArray.Parse(System.Convert.ToString(csvData["GasBottles"]));
                                rowOffset += 2;
                                // gasExtraRows counts the rows taken by each bottle's second and
                                // later gases for non-BW products, so the next bottle starts below
                                // them. BW leaves it at zero and moves rowOffset itself instead.
                                int gasExtraRows = 0;
                                // With no bottles, the headings go on rowOffset and a single NA
                                // row goes below them. BW gets gas and concentration columns.
                                // Other products get lot number and expiration date first, so
                                // their NA row reaches column 10.
                                if (inletArray.Count == 0)
                                {
                                    ws.Cells[rowOffset, 5].Value = LanguageHelper.GetValue("INLET INFORMATION");
                                    ws.Cells[rowOffset, 6].Value = LanguageHelper.GetValue("INLET");
                                    ws.Cells[rowOffset + 1, 6].Value = LanguageHelper.GetValue("NA");
                                    if (productTypeValue == BW)
                                    {
                                        ws.Cells[rowOffset, 7].Value = LanguageHelper.GetValue("GAS");
                                        ws.Cells[rowOffset + 1, 7].Value = LanguageHelper.GetValue("NA");
                                        ws.Cells[rowOffset, 8].Value = LanguageHelper.GetValue("GasConcentration");
                                        ws.Cells[rowOffset + 1, 8].Value = LanguageHelper.GetValue("NA");
                                    }
                                    else
                                    {

                                        ws.Cells[rowOffset, 7].Value = LanguageHelper.GetValue("LOT NO");
                                        ws.Cells[rowOffset + 1, 7].Value = LanguageHelper.GetValue("NA");

                                        ws.Cells[rowOffset, 8].Value = LanguageHelper.GetValue("EXPIRATION DATE");
                                        ws.Cells[rowOffset + 1, 8].Value = LanguageHelper.GetValue("NA");

                                        ws.Cells[rowOffset, 9].Value = LanguageHelper.GetValue("GAS");
                                        ws.Cells[rowOffset + 1, 9].Value = LanguageHelper.GetValue("NA");

                                        ws.Cells[rowOffset, 10].Value = LanguageHelper.GetValue("GasConcentration");
                                        ws.Cells[rowOffset + 1, 10].Value = LanguageHelper.GetValue("NA");
                                    }

                                }
                                else
                                {

                                    // Bottles are handled in array order. inletArray and
                                    // csvData["GasBottles"] hold the same data, so one index
                                    // selects the same bottle in both.
                                    for (int inletrow = 0; inletrow < inletArray.Count; inletrow++)
                                    {
                                        string uInlet = System.Convert.ToString(inletArray[inletrow]["UsedGasInlet"]);
                                        {
                                            // A bottle is written only when its UsedGasInlet is
                                            // empty or missing, or equals usedinlets. A skipped
                                            // bottle adds no rows inside the loop, but the cursor
                                            // step after the loop still counts it through
                                            // inletArray.Count.
                                            if (uInlet == usedinlets || uInlet == null || uInlet == "")
                                            {
                                                // The block heading is written at the current
                                                // rowOffset on every pass. For BW the cursor has
                                                // moved by the next pass, so each BW bottle block
                                                // gets its own copy of the heading.
                                                ws.Cells[rowOffset, 5].Value = LanguageHelper.GetValue("INLET INFORMATION"); ;
                                                ws.Cells[rowOffset + 1 + inletrow + gasExtraRows, 6].Value = inletArray[inletrow]["TestGasInlet"];
                                                if (productTypeValue == BW)
                                                {
                                                    // Gases is read by index from csvData rather than
                                                    // from inletArray; both hold the same list. A bottle
                                                    // without Gases makes the parse throw and ends the
                                                    // export with ErrorCode 1.
                                                    JArray gEval = JArray.Parse(System.Convert.ToString(csvData["GasBottles"][inletrow]["Gases"]));
                                                    // The INLET label and the bottle's inlet number
                                                    // share one cell on the first row under the heading.
                                                    // The gases below are listed from that same row.
                                                    ws.Cells[rowOffset + 1, 6].Value = LanguageHelper.GetValue("INLET") + " " + inletArray[inletrow]["TestGasInlet"];
                                                    for (int icount = 0; icount < gEval.Count; icount++)
                                                    {
                                                        ws.Cells[rowOffset, 7].Value = LanguageHelper.GetValue("GAS");
                                                        // Each gas name is joined with its unit by a space,
                                                        // one gas per row from rowOffset + 1. The
                                                        // concentration goes in the next column. The GAS and
                                                        // GasConcentration headings are rewritten on each
                                                        // pass but stay on rowOffset.
                                                        ws.Cells[rowOffset + 1 + icount, 7].Value = System.Convert.ToString(gEval[icount]["GasName"]) + " " + System.Convert.ToString(gEval[icount]["GasUnit"]);

                                                        ws.Cells[rowOffset, 8].Value = LanguageHelper.GetValue("GasConcentration");
                                                        ws.Cells[rowOffset + 1 + icount, 8].Value = LanguageHelper.GetValue(System.Convert.ToString(gEval[icount]["GasConcentration"]));
                                                    }
                                                    // Moving the cursor past the gases plus one row
                                                    // makes each BW bottle its own block. Example: at
                                                    // rowOffset 10 with three gases, the gases fill rows
                                                    // 11 to 13 and the cursor becomes 14. The next
                                                    // bottle's headings then go on row 14.
                                                    rowOffset = rowOffset + gEval.Count + 1;
                                                }
                                                else
                                                {
                                                    // For the other products the heading row stays
                                                    // fixed. Each bottle goes on the row after the previous
                                                    // bottle's last gas, and its gases are indexed down
                                                    // from that row.
                                                    ws.Cells[rowOffset, 6].Value = LanguageHelper.GetValue("INLET");
                                                    ws.Cells[rowOffset, 7].Value = LanguageHelper.GetValue("LOT NO");
                                                    // Lot number and expiration date go on the bottle's
                                                    // start row, which is the first row below the
                                                    // heading plus the bottle's index plus the extra
                                                    // rows of earlier bottles.
                                                    ws.Cells[rowOffset + 1 + inletrow + gasExtraRows, 7].Value = LanguageHelper.GetValue(System.Convert.ToString(inletArray[inletrow]["GasBottleLotNumber"]));

                                                    ws.Cells[rowOffset, 8].Value = LanguageHelper.GetValue("EXPIRATION DATE");
                                                    ws.Cells[rowOffset + 1 + inletrow + gasExtraRows, 8].Value = LanguageHelper.GetValue(System.Convert.ToString(inletArray[inletrow]["_GasBottleExpirationDate"]));

                                                    // An empty Gases array writes no gas cells and adds
                                                    // no extra rows. The bottle then takes exactly one
                                                    // row: the lot and date row.
                                                    JArray gEval = JArray.Parse(System.Convert.ToString(csvData["GasBottles"][inletrow]["Gases"]));
                                                    for (int igasCount = 0; igasCount < gEval.Count; igasCount++)
                                                    {
                                                        ws.Cells[rowOffset, 9].Value = LanguageHelper.GetValue("GAS");
                                                        // For non-BW products the unit is translated before
                                                        // it is joined with the gas name. Each gas of the
                                                        // bottle takes its own row, starting at the bottle's
                                                        // start row.
                                                        ws.Cells[rowOffset + 1 + inletrow + gasExtraRows + igasCount, 9].Value = System.Convert.ToString(gEval[igasCount]["GasName"]) + " " + LanguageHelper.GetValue(System.Convert.ToString(gEval[igasCount]["GasUnit"]));

                                                        ws.Cells[rowOffset, 10].Value = LanguageHelper.GetValue("GasConcentration");
                                                        ws.Cells[rowOffset + 1 + inletrow + gasExtraRows + igasCount, 10].Value = LanguageHelper.GetValue(System.Convert.ToString(gEval[igasCount]["GasConcentration"]));
                                                    }
                                                    // Only gases after the first add rows, because the
                                                    // first gas shares the bottle's own row. Example:
                                                    // bottles with 3 and then 1 gas at rowOffset R. The
                                                    // first bottle fills R + 1 to R + 3 and gasExtraRows
                                                    // becomes 2. The second bottle starts at R + 1 + 1 +
                                                    // 2 = R + 4.
                                                    gasExtraRows += Math.Max(gEval.Count - 1, 0);
                                                }
                                            }
                                        }
                                    }
                                }
                                // The cursor then skips one row per bottle, plus any extra non-BW
                                // gas rows, plus two. Example: BW with two bottles of two gases
                                // each, starting at row 10, leaves the loop at 16 and continues at
                                // 16 + 2 + 2 = 20.
                                rowOffset = rowOffset + inletArray.Count + gasExtraRows + 2;
                            }
                            // calibration is shared by every per-sensor block below and reset for
                            // each sensor. It starts from naCheckPoint's result for the block's
                            // data type and becomes true once a matching entry is written. While
                            // it is false, the filler loop may add one NA row for the sensor.
                            var calibration = false;
                            // Fresh air results exist only for RAE. Without inlets the cursor first
                            // moves two rows, below the detailed results; otherwise its heading
                            // goes on the current rowOffset. The zero section advances past it.
                            if (fresh == "True" && productTypeValue == RAE)
                            {
                                if (inlet != "True")
                                    rowOffset += 2;
                                // There is one row per sensor, in _SensorSummary order, at
                                // rowOffset + 1 + index. The heading and column labels are
                                // rewritten to the same cells on every pass. Example: rowOffset 20
                                // with three sensors gives data rows 21 to 23.
                                for (int frah = 0; frah < sensorSummary.Count; frah++)  // For Fresh Air
                                {
                                    calibration = false;
                                    ws.Cells[rowOffset, 0].Value = LanguageHelper.GetValue("FRESH AIR CALIBRATION RESULTS");
                                    ws.Cells[rowOffset, 1].Value = LanguageHelper.GetValue("SENSORS ENABLED"); ;
                                    // SensorCommonInfo must be present, or the member lookup on
                                    // null throws and ends the export with ErrorCode 1. The sensor
                                    // name and unit are joined by a space.
                                    ws.Cells[rowOffset + 1 + frah, 1].Value = System.Convert.ToString(sensorSummary[frah]["SensorCommonInfo"]["SensorName"]) + " " + System.Convert.ToString(sensorSummary[frah]["SensorCommonInfo"]["UnitName"]);
                                    // SensorRaw must be an array for every sensor. Each entry is
                                    // one reading, tagged by SensorTestDataType, and each step's
                                    // block picks its own type from the list.
                                    JArray frahSensorArray = JArray.Parse(System.Convert.ToString(sensorSummary[frah]["SensorRaw"]));
                                    // Entries with SensorTestDataType "1" are the fresh air
                                    // readings, written on the sensor's own row, so sensor 1 goes
                                    // on rowOffset + 2 whatever its entry's index.
                                    calibration = naCheckPoint(frahSensorArray, "1"); //For Fresh Air
                                    for (int frahSen = 0; frahSen < frahSensorArray.Count; frahSen++)
                                    {
                                        // Every matching entry writes to the same sensor row. When
                                        // a sensor has several type "1" entries, the values of the
                                        // last one remain.
                                        if (System.Convert.ToString(frahSensorArray[frahSen]["SensorTestDataType"]) == "1")
                                        {
                                            ws.Cells[rowOffset, 2].Value = LanguageHelper.GetValue("GAS INLET");
                                            // Gas inlet, result and concentration fall back to NA
                                            // only when the member is absent. A present but empty
                                            // value is passed to LanguageHelper.GetValue.
                                            if (frahSensorArray[frahSen]["TestGasInlet"] != null)
                                            {
                                                ws.Cells[rowOffset + 1 + frah, 2].Value = LanguageHelper.GetValue(System.Convert.ToString(frahSensorArray[frahSen]["TestGasInlet"]));
                                            }
                                            else
                                            {
                                                ws.Cells[rowOffset + 1 + frah, 2].Value = LanguageHelper.GetValue("NA");
                                            }
                                            ws.Cells[rowOffset, 3].Value = LanguageHelper.GetValue("RESULT");
                                            if (frahSensorArray[frahSen]["_SensorTestResult"] != null)
                                            {
                                                ws.Cells[rowOffset + 1 + frah, 3].Value = LanguageHelper.GetValue(System.Convert.ToString(frahSensorArray[frahSen]["_SensorTestResult"]));
                                            }
                                            else
                                            {
                                                ws.Cells[rowOffset + 1 + frah, 3].Value = LanguageHelper.GetValue("NA");
                                            }
                                            ws.Cells[rowOffset, 4].Value = LanguageHelper.GetValue("CONCENTRATION");
                                            if (frahSensorArray[frahSen]["GasConcentration"] != null)
                                            {
                                                ws.Cells[rowOffset + 1 + frah, 4].Value = LanguageHelper.GetValue(System.Convert.ToString(frahSensorArray[frahSen]["GasConcentration"]));
                                            }
                                            else
                                            {
                                                ws.Cells[rowOffset + 1 + frah, 4].Value = LanguageHelper.GetValue("NA");
                                            }
                                            ws.Cells[rowOffset, 5].Value = LanguageHelper.GetValue("BEFORE CALIBRATION");
                                            ws.Cells[rowOffset + 1 + frah, 5].Value = LanguageHelper.GetValue("NA");
                                            // Before and after readings start as NA and are
                                            // replaced only by non-empty text. Convert.ToString
                                            // turns a missing reading into an empty string, so
                                            // missing and empty readings both keep NA.
                                            string _beforecalibration = System.Convert.ToString(frahSensorArray[frahSen]["BeforeTestReading"]);
                                            if (_beforecalibration != null && _beforecalibration != "")
                                            {
                                                ws.Cells[rowOffset + 1 + frah, 5].Value = LanguageHelper.GetValue(_beforecalibration);
                                            }
                                            ws.Cells[rowOffset, 6].Value = LanguageHelper.GetValue("AFTER CALIBRATION");
                                            ws.Cells[rowOffset + 1 + frah, 6].Value = LanguageHelper.GetValue("NA");
                                            string _aftercalibration = System.Convert.ToString(frahSensorArray[frahSen]["AfterTestReading"]);
                                            if (_aftercalibration != null && _aftercalibration != "")
                                            {
                                                ws.Cells[rowOffset + 1 + frah, 6].Value = LanguageHelper.GetValue(_aftercalibration);
                                            }
                                            calibration = true;
                                        }
                                    }
                                    // Filler rule: when no type "1" entry was written, one NA row
                                    // is placed on the sensor's row. Setting calibration then
                                    // stops any further filler rows for this sensor.
                                    for (int frahSen = 0; frahSen < frahSensorArray.Count; frahSen++) // For fresh Air N/A Results
                                    {
                                        if (System.Convert.ToString(frahSensorArray[frahSen]["SensorTestDataType"]) != "1")
                                        {
                                            if (!calibration)
                                            {
                                                ws.Cells[rowOffset, 2].Value = LanguageHelper.GetValue("GAS INLET");
                                                ws.Cells[rowOffset + 1 + frah, 2].Value = LanguageHelper.GetValue("NA");
                                                ws.Cells[rowOffset, 3].Value = LanguageHelper.GetValue("RESULT");
                                                ws.Cells[rowOffset + 1 + frah, 3].Value = LanguageHelper.GetValue("NA");
                                                ws.Cells[rowOffset, 4].Value = LanguageHelper.GetValue("CONCENTRATION");
                                                ws.Cells[rowOffset + 1 + frah, 4].Value = LanguageHelper.GetValue("NA");
                                                ws.Cells[rowOffset, 5].Value = LanguageHelper.GetValue("BEFORE CALIBRATION");
                                                ws.Cells[rowOffset + 1 + frah, 5].Value = LanguageHelper.GetValue("NA");
                                                ws.Cells[rowOffset, 6].Value = LanguageHelper.GetValue("AFTER CALIBRATION");
                                                ws.Cells[rowOffset + 1 + frah, 6].Value = LanguageHelper.GetValue("NA");
                                                calibration = true;
                                            }
                                        }
                                    }
                                    // A sensor with an empty SensorRaw gets its NA row here,
                                    // because neither loop above runs for it. This step does not
                                    // depend on calibration.
                                    if (frahSensorArray.Count == 0) // For fresh Air N/A Results
                                    {
                                        ws.Cells[rowOffset, 2].Value = LanguageHelper.GetValue("GAS INLET");
                                        ws.Cells[rowOffset + 1 + frah, 2].Value = LanguageHelper.GetValue("NA");
                                        ws.Cells[rowOffset, 3].Value = LanguageHelper.GetValue("RESULT");
                                        ws.Cells[rowOffset + 1 + frah, 3].Value = LanguageHelper.GetValue("NA");
                                        ws.Cells[rowOffset, 4].Value = LanguageHelper.GetValue("CONCENTRATION");
                                        ws.Cells[rowOffset + 1 + frah, 4].Value = LanguageHelper.GetValue("NA");
                                        ws.Cells[rowOffset, 5].Value = LanguageHelper.GetValue("BEFORE CALIBRATION");
                                        ws.Cells[rowOffset + 1 + frah, 5].Value = LanguageHelper.GetValue("NA");
                                        ws.Cells[rowOffset, 6].Value = LanguageHelper.GetValue("AFTER CALIBRATION");
                                        ws.Cells[rowOffset + 1 + frah, 6].Value = LanguageHelper.GetValue("NA");
                                        calibration = true;
                                    }
                                }
                            }
                            // The zero block advances by the sensor count plus three from wherever
                            // the cursor is, whether or not fresh air rows were written. Example:
                            // fresh air at rowOffset 20 with three sensors used rows 20 to 23, so
                            // the zero heading lands on row 26 after two blank rows.
                            if (zero == "True")
                            {
                                rowOffset = rowOffset + sensorSummary.Count + 3;
                                for (int zero1 = 0; zero1 < sensorSummary.Count; zero1++)
                                {
                                    calibration = false;
                                    ws.Cells[rowOffset, 0].Value = (productTypeValue != BIO) ? "ZERO CALIBRATION RESULTS" : "ZERO CALIBRATION (FRESH AIR) RESULTS";
                                    ws.Cells[rowOffset, 1].Value = LanguageHelper.GetValue("SENSORS ENABLED"); ;
                                    // The unit is translated here before it is joined with the
                                    // sensor name, and the result is written on the sensor's row
                                    // under SENSORS ENABLED.
                                    ws.Cells[rowOffset + 1 + zero1, 1].Value = System.Convert.ToString(sensorSummary[zero1]["SensorCommonInfo"]["SensorName"]) + " " + LanguageHelper.GetValue((System.Convert.ToString(sensorSummary[zero1]["SensorCommonInfo"]["UnitName"])));
                                    // SensorSetPoint must be an array for every sensor when zero
                                    // is on, because it is parsed before the product test. This
                                    // holds even for products that never read it.
                                    JArray zeroSetPoint = JArray.Parse(System.Convert.ToString(sensorSummary[zero1]["SensorSetPoint"]));
                                    JArray zeroSensorArray = JArray.Parse(System.Convert.ToString(sensorSummary[zero1]["SensorRaw"]));
                                    // Zero readings are the SensorRaw entries of type "3", written
                                    // on the sensor's own row, with the same filler rule as fresh air.
                                    calibration = naCheckPoint(zeroSensorArray, "3"); //For Zero
                                    for (int zeroSen = 0; zeroSen < zeroSensorArray.Count; zeroSen++)
                                    {
                                        if (System.Convert.ToString(zeroSensorArray[zeroSen]["SensorTestDataType"]) == "3")
                                        {
                                            ws.Cells[rowOffset, 2].Value = LanguageHelper.GetValue("GAS INLET");
                                            if (zeroSensorArray[zeroSen]["TestGasInlet"] != null)
                                            {
                                                ws.Cells[rowOffset + 1 + zero1, 2].Value = zeroSensorArray[zeroSen]["TestGasInlet"];
                                            }
                                            else
                                            {
                                                ws.Cells[rowOffset + 1 + zero1, 2].Value = LanguageHelper.GetValue("NA");
                                            }
                                            ws.Cells[rowOffset, 3].Value = LanguageHelper.GetValue("RESULT");
                                            if (zeroSensorArray[zeroSen]["_SensorTestResult"] != null)
                                            {
                                                ws.Cells[rowOffset + 1 + zero1, 3].Value = LanguageHelper.GetValue(System.Convert.ToString(zeroSensorArray[zeroSen]["_SensorTestResult"]));
                                            }
                                            else
                                            {
                                                ws.Cells[rowOffset + 1 + zero1, 3].Value = LanguageHelper.GetValue("NA");
                                            }
                                            ws.Cells[rowOffset, 4].Value = LanguageHelper.GetValue("CONCENTRATION");
                                            if (zeroSensorArray[zeroSen]["GasConcentration"] != null)
                                            {
                                                ws.Cells[rowOffset + 1 + zero1, 4].Value = LanguageHelper.GetValue(System.Convert.ToString(zeroSensorArray[zeroSen]["GasConcentration"]));
                                            }
                                            else
                                            {
                                                ws.Cells[rowOffset + 1 + zero1, 4].Value = LanguageHelper.GetValue("NA");
                                            }
                                            // Non-BW products show before and after readings in
                                            // columns 5 and 6. BW instead shows two set point
                                            // values from checkAlarmreading and the after reading
                                            // in column 7.
                                            if (productTypeValue != BW)
                                            {
                                                ws.Cells[rowOffset, 5].Value = LanguageHelper.GetValue("BEFORE CALIBRATION");
                                                ws.Cells[rowOffset + 1 + zero1, 5].Value = LanguageHelper.GetValue("NA");
                                                string _beforecalibration = System.Convert.ToString(zeroSensorArray[zeroSen]["BeforeTestReading"]);
                                                if (_beforecalibration != null && _beforecalibration != "")
                                                {
                                                    ws.Cells[rowOffset + 1 + zero1, 5].Value = LanguageHelper.GetValue(_beforecalibration);
                                                }
                                                ws.Cells[rowOffset, 6].Value = LanguageHelper.GetValue("AFTER CALIBRATION");
                                                ws.Cells[rowOffset + 1 + zero1, 6].Value = LanguageHelper.GetValue("NA");
                                                string _aftercalibration = System.Convert.ToString(zeroSensorArray[zeroSen]["AfterTestReading"]);
                                                if (_aftercalibration != null && _aftercalibration != "")
                                                {
                                                    ws.Cells[rowOffset + 1 + zero1, 6].Value = LanguageHelper.GetValue(_aftercalibration);
                                                }
                                            }
                                            else
                                            {
                                                ws.Cells[rowOffset, 5].Value = LanguageHelper.GetValue("LOWER TEST");
                                                // checkAlarmreading is called only with a non-empty
                                                // set point list; an empty list gives NA. The code
                                                // string passed chooses which set point value is
                                                // read. The same pair of codes fills the LOWER TEST
                                                // and HIGHER TEST columns in both the zero and span
                                                // blocks.
                                                if (zeroSetPoint.Count > 0)
                                                {
                                                    ws.Cells[rowOffset + 1 + zero1, 5].Value = checkAlarmreading(zeroSetPoint, "20103");
                                                }
                                                else
                                                {
                                                    ws.Cells[rowOffset + 1 + zero1, 5].Value = LanguageHelper.GetValue("NA");
                                                }

                                                ws.Cells[rowOffset, 6].Value = LanguageHelper.GetValue("HIGHER TEST");
                                                if (zeroSetPoint.Count > 0)
                                                {
                                                    ws.Cells[rowOffset + 1 + zero1, 6].Value = checkAlarmreading(zeroSetPoint, "20104");
                                                }
                                                else
                                                {
                                                    ws.Cells[rowOffset + 1 + zero1, 6].Value = LanguageHelper.GetValue("NA");
                                                }
                                                ws.Cells[rowOffset, 7].Value = LanguageHelper.GetValue("AFTER CALIBRATION");
                                                ws.Cells[rowOffset + 1 + zero1, 7].Value = LanguageHelper.GetValue("NA");
                                                // BW shows only the after reading, with NA kept when
                                                // AfterTestReading is missing or empty. No before
                                                // reading is written for BW.
                                                string _aftercalibration = System.Convert.ToString(zeroSensorArray[zeroSen]["AfterTestReading"]);
                                                if (_aftercalibration != null && _aftercalibration != "")
                                                {
                                                    ws.Cells[rowOffset + 1 + zero1, 7].Value = LanguageHelper.GetValue(_aftercalibration);
                                                }
                                            }
                                            calibration = true;

                                        }
                                    }
                                    // The filler works as in fresh air with type "3" as the match.
                                    // For BW the filler row still fills the set point columns from
                                    // SensorSetPoint. It also takes AfterTestReading from the
                                    // first non-type "3" entry it meets while calibration is
                                    // false.
                                    for (int zeroSen = 0; zeroSen < zeroSensorArray.Count; zeroSen++)// For Zero N/A Results
                                    {
                                        if (System.Convert.ToString(zeroSensorArray[zeroSen]["SensorTestDataType"]) != "3")
                                        {
                                            if (!calibration)
                                            {
                                                ws.Cells[rowOffset, 2].Value = LanguageHelper.GetValue("GAS INLET");
                                                ws.Cells[rowOffset + 1 + zero1, 2].Value = LanguageHelper.GetValue("NA");
                                                ws.Cells[rowOffset, 3].Value = LanguageHelper.GetValue("RESULT");
                                                ws.Cells[rowOffset + 1 + zero1, 3].Value = LanguageHelper.GetValue("NA");
                                                ws.Cells[rowOffset, 4].Value = LanguageHelper.GetValue("CONCENTRATION");
                                                ws.Cells[rowOffset + 1 + zero1, 4].Value = LanguageHelper.GetValue("NA");
                                                if (productTypeValue != BW)
                                                {
                                                    ws.Cells[rowOffset, 5].Value = LanguageHelper.GetValue("BEFORE CALIBRATION");
                                                    ws.Cells[rowOffset + 1 + zero1, 5].Value = LanguageHelper.GetValue("NA");
                                                    ws.Cells[rowOffset, 6].Value = LanguageHelper.GetValue("AFTER CALIBRATION");
                                                    ws.Cells[rowOffset + 1 + zero1, 6].Value = LanguageHelper.GetValue("NA");
                                                }
                                                else
                                                {
                                                    ws.Cells[rowOffset, 5].Value = LanguageHelper.GetValue("LOWER TEST");
                                                    if (zeroSetPoint.Count > 0)
                                                    {
                                                        ws.Cells[rowOffset + 1 + zero1, 5].Value = checkAlarmreading(zeroSetPoint, "20103");
                                                    }
                                                    else
                                                    {
                                                        ws.Cells[rowOffset + 1 + zero1, 5].Value = LanguageHelper.GetValue("NA");
                                                    }

                                                    ws.Cells[rowOffset, 6].Value = LanguageHelper.GetValue("HIGHER TEST");
                                                    if (zeroSetPoint.Count > 0)
                                                    {
                                                        ws.Cells[rowOffset + 1 + zero1, 6].Value = checkAlarmreading(zeroSetPoint, "20104");
                                                    }
                                                    else
                                                    {
                                                        ws.Cells[rowOffset + 1 + zero1, 6].Value = LanguageHelper.GetValue("NA");
                                                    }
                                                    ws.Cells[rowOffset, 7].Value = LanguageHelper.GetValue("AFTER CALIBRATION");
                                                    ws.Cells[rowOffset + 1 + zero1, 7].Value = LanguageHelper.GetValue("NA");
                                                    string _aftercalibration = System.Convert.ToString(zeroSensorArray[zeroSen]["AfterTestReading"]);
                                                    if (_aftercalibration != null && _aftercalibration != "")
                                                    {
                                                        ws.Cells[rowOffset + 1 + zero1, 7].Value = LanguageHelper.GetValue(_aftercalibration);
                                                    }
                                                }
                                                calibration = true;

                                            }
                                        }
                                    }
                                    // With an empty SensorRaw, BW still gets its two set point
                                    // columns, because they come from SensorSetPoint and not from
                                    // readings. The after reading stays NA.
                                    if (zeroSensorArray.Count == 0)// For Zero N/A Results
                                    {
                                        ws.Cells[rowOffset, 2].Value = LanguageHelper.GetValue("GAS INLET");
                                        ws.Cells[rowOffset + 1 + zero1, 2].Value = LanguageHelper.GetValue("NA");
                                        ws.Cells[rowOffset, 3].Value = LanguageHelper.GetValue("RESULT");
                                        ws.Cells[rowOffset + 1 + zero1, 3].Value = LanguageHelper.GetValue("NA");
                                        ws.Cells[rowOffset, 4].Value = LanguageHelper.GetValue("CONCENTRATION");
                                        ws.Cells[rowOffset + 1 + zero1, 4].Value = LanguageHelper.GetValue("NA");
                                        if (productTypeValue != BW)
                                        {
                                            ws.Cells[rowOffset, 5].Value = LanguageHelper.GetValue("BEFORE CALIBRATION");
                                            ws.Cells[rowOffset + 1 + zero1, 5].Value = LanguageHelper.GetValue("NA");
                                            ws.Cells[rowOffset, 6].Value = LanguageHelper.GetValue("AFTER CALIBRATION");
                                            ws.Cells[rowOffset + 1 + zero1, 6].Value = LanguageHelper.GetValue("NA");
                                        }
                                        else
                                        {
                                            ws.Cells[rowOffset, 5].Value = LanguageHelper.GetValue("LOWER TEST");
                                            if (zeroSetPoint.Count > 0)
                                            {
                                                ws.Cells[rowOffset + 1 + zero1, 5].Value = checkAlarmreading(zeroSetPoint, "20103");
                                            }
                                            else
                                            {
                                                ws.Cells[rowOffset + 1 + zero1, 5].Value = LanguageHelper.GetValue("NA");
                                            }

                                            ws.Cells[rowOffset, 6].Value = LanguageHelper.GetValue("HIGHER TEST");
                                            if (zeroSetPoint.Count > 0)
                                            {
                                                ws.Cells[rowOffset + 1 + zero1, 6].Value = checkAlarmreading(zeroSetPoint, "20104");
                                            }
                                            else
                                            {
                                                ws.Cells[rowOffset + 1 + zero1, 6].Value = LanguageHelper.GetValue("NA");
                                            }
                                            ws.Cells[rowOffset, 7].Value = LanguageHelper.GetValue("AFTER CALIBRATION");
                                            ws.Cells[rowOffset + 1 + zero1, 7].Value = LanguageHelper.GetValue("NA");
                                        }
                                        calibration = true;
                                    }

                                }
                            }
                            // Span advances like zero, by the sensor count plus three from the
                            // current cursor, and fills rows from entries of SensorTestDataType
                            // "2". Example: if zero used rowOffset 26 with three sensors, span
                            // starts at 32.
                            if (span == "True")
                            {
                                rowOffset = rowOffset + sensorSummary.Count + 3;
                                for (int span1 = 0; span1 < sensorSummary.Count; span1++)
                                {
                                    calibration = false;
                                    ws.Cells[rowOffset, 0].Value = LanguageHelper.GetValue("SPAN CALIBRATION RESULTS");
                                    ws.Cells[rowOffset, 1].Value = LanguageHelper.GetValue("SENSORS ENABLED");
                                    ws.Cells[rowOffset + 1 + span1, 1].Value = System.Convert.ToString(sensorSummary[span1]["SensorCommonInfo"]["SensorName"]) + " " + System.Convert.ToString(sensorSummary[span1]["SensorCommonInfo"]["UnitName"]);
                                    JArray spanSensorArray = JArray.Parse(System.Convert.ToString(sensorSummary[span1]["SensorRaw"]));
                                    // This is the sensor's own SensorSetPoint list, parsed under
                                    // the name zeroSetPoint. It feeds BW's LOWER TEST and HIGHER
                                    // TEST columns in this block.
                                    JArray zeroSetPoint = JArray.Parse(System.Convert.ToString(sensorSummary[span1]["SensorSetPoint"]));
                                    calibration = naCheckPoint(spanSensorArray, "2");
                                    for (int spanSen = 0; spanSen < spanSensorArray.Count; spanSen++)
                                    {
                                        if (System.Convert.ToString(spanSensorArray[spanSen]["SensorTestDataType"]) == "2")
                                        {
                                            ws.Cells[rowOffset, 2].Value = LanguageHelper.GetValue("GAS INLET");
                                            if (spanSensorArray[spanSen]["TestGasInlet"] != null)
                                            {
                                                ws.Cells[rowOffset + 1 + span1, 2].Value = LanguageHelper.GetValue(System.Convert.ToString(spanSensorArray[spanSen]["TestGasInlet"]));
                                            }
                                            else
                                            {
                                                ws.Cells[rowOffset + 1 + span1, 2].Value = LanguageHelper.GetValue("NA");
                                            }
                                            // The concentration is written before the product
                                            // test. Column 4 therefore has the same meaning for
                                            // every product, while column 3 and the columns from 5
                                            // onward differ.
                                            ws.Cells[rowOffset, 4].Value = LanguageHelper.GetValue("CONCENTRATION");
                                            if (spanSensorArray[spanSen]["GasConcentration"] != null)
                                            {
                                                ws.Cells[rowOffset + 1 + span1, 4].Value = LanguageHelper.GetValue(System.Convert.ToString(spanSensorArray[spanSen]["GasConcentration"]));
                                            }
                                            else
                                            {
                                                ws.Cells[rowOffset + 1 + span1, 4].Value = LanguageHelper.GetValue("NA");
                                            }
                                            if (productTypeValue != BW)
                                            {
                                                ws.Cells[rowOffset, 3].Value = LanguageHelper.GetValue("RESULT");
                                                if (spanSensorArray[spanSen]["_SensorTestResult"] != null)
                                                {
                                                    ws.Cells[rowOffset + 1 + span1, 3].Value = LanguageHelper.GetValue(System.Convert.ToString(spanSensorArray[spanSen]["_SensorTestResult"]));
                                                }
                                                else
                                                {
                                                    ws.Cells[rowOffset + 1 + span1, 3].Value = LanguageHelper.GetValue("NA");
                                                }
                                                ws.Cells[rowOffset, 5].Value = LanguageHelper.GetValue("BEFORE CALIBRATION");
                                                ws.Cells[rowOffset + 1 + span1, 5].Value = LanguageHelper.GetValue("NA");
                                                string _beforecalibration = System.Convert.ToString(spanSensorArray[spanSen]["BeforeTestReading"]);
                                                if (_beforecalibration != null && _beforecalibration != "")
                                                {
                                                    ws.Cells[rowOffset + 1 + span1, 5].Value = LanguageHelper.GetValue(_beforecalibration);
                                                }
                                                ws.Cells[rowOffset, 6].Value = LanguageHelper.GetValue("AFTER CALIBRATION");
                                                ws.Cells[rowOffset + 1 + span1, 6].Value = LanguageHelper.GetValue("NA");
                                                string _aftercalibration = System.Convert.ToString(spanSensorArray[spanSen]["AfterTestReading"]);
                                                if (_aftercalibration != null && _aftercalibration != "")
                                                {
                                                    ws.Cells[rowOffset + 1 + span1, 6].Value = LanguageHelper.GetValue(_aftercalibration);
                                                }
                                            }
                                            else
                                            {
                                                // For BW, the RESULT column comes from the sensor's
                                                // own TestResult in _SensorSummary, not from the
                                                // reading entry. A BW sensor shows the same result
                                                // whatever its type "2" entry holds.
                                                ws.Cells[rowOffset, 3].Value = LanguageHelper.GetValue("RESULT");
                                                if (sensorSummary[span1]["TestResult"] != null)
                                                {
                                                    ws.Cells[rowOffset + 1 + span1, 3].Value = LanguageHelper.GetValue(System.Convert.ToString(sensorSummary[span1]["TestResult"]));
                                                }
                                                else
                                                {
                                                    ws.Cells[rowOffset + 1 + span1, 3].Value = LanguageHelper.GetValue("NA");
                                                }
                                                ws.Cells[rowOffset, 5].Value = LanguageHelper.GetValue("LOWER TEST");
                                                if (zeroSetPoint.Count > 0)
                                                {
                                                    ws.Cells[rowOffset + 1 + span1, 5].Value = checkAlarmreading(zeroSetPoint, "20103");
                                                }
                                                else
                                                {
                                                    ws.Cells[rowOffset + 1 + span1, 5].Value = LanguageHelper.GetValue("NA");
                                                }

                                                ws.Cells[rowOffset, 6].Value = LanguageHelper.GetValue("HIGHER TEST");
                                                if (zeroSetPoint.Count > 0)
                                                {
                                                    ws.Cells[rowOffset + 1 + span1, 6].Value = checkAlarmreading(zeroSetPoint, "20104");
                                                }
                                                else
                                                {
                                                    ws.Cells[rowOffset + 1 + span1, 6].Value = LanguageHelper.GetValue("NA");
                                                }
                                                ws.Cells[rowOffset, 7].Value = LanguageHelper.GetValue("AFTER CALIBRATION");
                                                ws.Cells[rowOffset + 1 + span1, 7].Value = LanguageHelper.GetValue("NA");
                                                string _aftercalibration = System.Convert.ToString(spanSensorArray[spanSen]["AfterTestReading"]);
                                                if (_aftercalibration != null && _aftercalibration != "")
                                                {
                                                    ws.Cells[rowOffset + 1 + span1, 7].Value = LanguageHelper.GetValue(_aftercalibration);
                                                }
                                            }
                                            calibration = true;
                                        }
                                    }
                                    // In the span filler, non-BW products write NA as the result.
                                    // BW still shows the sensor's TestResult and its set point
                                    // values, because those do not depend on the readings.
                                    for (int spanSen = 0; spanSen < spanSensorArray.Count; spanSen++)
                                    {
                                        if (System.Convert.ToString(spanSensorArray[spanSen]["SensorTestDataType"]) != "2")
                                        {
                                            if (!calibration)
                                            {
                                                ws.Cells[rowOffset, 2].Value = LanguageHelper.GetValue("GAS INLET");
                                                ws.Cells[rowOffset + 1 + span1, 2].Value = LanguageHelper.GetValue("NA");
                                                ws.Cells[rowOffset, 3].Value = LanguageHelper.GetValue("RESULT");
                                                ws.Cells[rowOffset, 4].Value = LanguageHelper.GetValue("CONCENTRATION");
                                                ws.Cells[rowOffset + 1 + span1, 4].Value = LanguageHelper.GetValue("NA");
                                                if (productTypeValue != BW)
                                                {
                                                    ws.Cells[rowOffset + 1 + span1, 3].Value = LanguageHelper.GetValue("NA");
                                                    ws.Cells[rowOffset, 5].Value = LanguageHelper.GetValue("BEFORE CALIBRATION");
                                                    ws.Cells[rowOffset + 1 + span1, 5].Value = LanguageHelper.GetValue("NA");
                                                    ws.Cells[rowOffset, 6].Value = LanguageHelper.GetValue("AFTER CALIBRATION");
                                                    ws.Cells[rowOffset + 1 + span1, 6].Value = LanguageHelper.GetValue("NA");
                                                }
                                                else
                                                {
                                                    if (sensorSummary[span1]["TestResult"] != null)
                                                    {
                                                        ws.Cells[rowOffset + 1 + span1, 3].Value = LanguageHelper.GetValue(System.Convert.ToString(sensorSummary[span1]["TestResult"]));
                                                    }
                                                    else
                                                    {
                                                        ws.Cells[rowOffset + 1 + span1, 3].Value = LanguageHelper.GetValue("NA");
                                                    }
                                                    ws.Cells[rowOffset, 5].Value = LanguageHelper.GetValue("LOWER TEST");
                                                    if (zeroSetPoint.Count > 0)
                                                    {
                                                        ws.Cells[rowOffset + 1 + span1, 5].Value = checkAlarmreading(zeroSetPoint, "20103");
                                                    }
                                                    else
                                                    {
                                                        ws.Cells[rowOffset + 1 + span1, 5].Value = LanguageHelper.GetValue("NA");
                                                    }

                                                    ws.Cells[rowOffset, 6].Value = LanguageHelper.GetValue("HIGHER TEST");
                                                    if (zeroSetPoint.Count > 0)
                                                    {
                                                        ws.Cells[rowOffset + 1 + span1, 6].Value = checkAlarmreading(zeroSetPoint, "20104");
                                                    }
                                                    else
                                                    {
                                                        ws.Cells[rowOffset + 1 + span1, 6].Value = LanguageHelper.GetValue("NA");
                                                    }
                                                    ws.Cells[rowOffset, 7].Value = LanguageHelper.GetValue("AFTER CALIBRATION");
                                                    ws.Cells[rowOffset + 1 + span1, 7].Value = LanguageHelper.GetValue("NA");
                                                }
                                                calibration = true;
                                            }
                                        }
                                    }
                                    // An empty SensorRaw gets the same layout as the filler row.
                                    // BW again keeps TestResult and the set point columns, and
                                    // only the after reading stays NA.
                                    if (spanSensorArray.Count == 0)
                                    {
                                        ws.Cells[rowOffset, 2].Value = LanguageHelper.GetValue("GAS INLET");
                                        ws.Cells[rowOffset + 1 + span1, 2].Value = LanguageHelper.GetValue("NA");
                                        ws.Cells[rowOffset, 3].Value = LanguageHelper.GetValue("RESULT");
                                        ws.Cells[rowOffset, 4].Value = LanguageHelper.GetValue("CONCENTRATION");
                                        ws.Cells[rowOffset + 1 + span1, 4].Value = LanguageHelper.GetValue("NA");
                                        if (productTypeValue != BW)
                                        {
                                            ws.Cells[rowOffset + 1 + span1, 3].Value = LanguageHelper.GetValue("NA");
                                            ws.Cells[rowOffset, 5].Value = LanguageHelper.GetValue("BEFORE CALIBRATION");
                                            ws.Cells[rowOffset + 1 + span1, 5].Value = LanguageHelper.GetValue("NA");
                                            ws.Cells[rowOffset, 6].Value = LanguageHelper.GetValue("AFTER CALIBRATION");
                                            ws.Cells[rowOffset + 1 + span1, 6].Value = LanguageHelper.GetValue("NA");
                                        }
                                        else
                                        {
                                            if (sensorSummary[span1]["TestResult"] != null)
                                            {
                                                ws.Cells[rowOffset + 1 + span1, 3].Value = LanguageHelper.GetValue(System.Convert.ToString(sensorSummary[span1]["TestResult"]));
                                            }
                                            else
                                            {
                                                ws.Cells[rowOffset + 1 + span1, 3].Value = LanguageHelper.GetValue("NA");
                                            }
                                            ws.Cells[rowOffset, 5].Value = LanguageHelper.GetValue("LOWER TEST");
                                            if (zeroSetPoint.Count > 0)
                                            {
                                                ws.Cells[rowOffset + 1 + span1, 5].Value = checkAlarmreading(zeroSetPoint, "20103");
                                            }
                                            else
                                            {
                                                ws.Cells[rowOffset + 1 + span1, 5].Value = LanguageHelper.GetValue("NA");
                                            }

                                            ws.Cells[rowOffset, 6].Value = LanguageHelper.GetValue("HIGHER TEST");
                                            if (zeroSetPoint.Count > 0)
                                            {
                                                ws.Cells[rowOffset + 1 + span1, 6].Value = checkAlarmreading(zeroSetPoint, "20104");
                                            }
                                            else
                                            {
                                                ws.Cells[rowOffset + 1 + span1, 6].Value = LanguageHelper.GetValue("NA");
                                            }
                                            ws.Cells[rowOffset, 7].Value = LanguageHelper.GetValue("AFTER CALIBRATION");
                                            ws.Cells[rowOffset + 1 + span1, 7].Value = LanguageHelper.GetValue("NA");
                                        }
                                        calibration = true;
                                    }
                                }
                            }
                            // Span 2 runs only for RAE and uses entries of type "4". It has the
                            // same before and after columns and NA fallbacks as fresh air. The
                            // cursor moves by the sensor count plus three, as for zero and span.
                            if (span2 == "True" && productTypeValue == RAE)
                            {
                                rowOffset = rowOffset + sensorSummary.Count + 3;
                                for (int span2h = 0; span2h < sensorSummary.Count; span2h++) // For span2
                                {
                                    calibration = false;
                                    ws.Cells[rowOffset, 0].Value = LanguageHelper.GetValue("SPAN 2 CALIBRATION RESULTS"); ;
                                    ws.Cells[rowOffset, 1].Value = LanguageHelper.GetValue("SENSORS ENABLED");
                                    ws.Cells[rowOffset + 1 + span2h, 1].Value = System.Convert.ToString(sensorSummary[span2h]["SensorCommonInfo"]["SensorName"]) + " " + System.Convert.ToString(sensorSummary[span2h]["SensorCommonInfo"]["UnitName"]);
                                    JArray span2SensorArray = JArray.Parse(System.Convert.ToString(sensorSummary[span2h]["SensorRaw"]));
                                    // naCheckPoint gets the span2 type "4" here. Its result,
                                    // together with any type "4" entry written below, decides
                                    // whether the filler loop adds an NA row.
                                    calibration = naCheckPoint(span2SensorArray, "4");
                                    for (int span2Sen = 0; span2Sen < span2SensorArray.Count; span2Sen++)
                                    {
                                        if (System.Convert.ToString(span2SensorArray[span2Sen]["SensorTestDataType"]) == "4")
                                        {
                                            ws.Cells[rowOffset, 2].Value = LanguageHelper.GetValue("GAS INLET");
                                            if (span2SensorArray[span2Sen]["TestGasInlet"] != null)
                                            {
                                                ws.Cells[rowOffset + 1 + span2h, 2].Value = LanguageHelper.GetValue(System.Convert.ToString(span2SensorArray[span2Sen]["TestGasInlet"]));
                                            }
                                            else
                                            {
                                                ws.Cells[rowOffset + 1 + span2h, 2].Value = LanguageHelper.GetValue("NA");
                                            }
                                            ws.Cells[rowOffset, 3].Value = LanguageHelper.GetValue("RESULT");
                                            if (span2SensorArray[span2Sen]["_SensorTestResult"] != null)
                                            {
                                                ws.Cells[rowOffset + 1 + span2h, 3].Value = LanguageHelper.GetValue(System.Convert.ToString(span2SensorArray[span2Sen]["_SensorTestResult"]));
                                            }
                                            else
                                            {
                                                ws.Cells[rowOffset + 1 + span2h, 3].Value = LanguageHelper.GetValue("NA");
                                            }
                                            ws.Cells[rowOffset, 4].Value = LanguageHelper.GetValue("CONCENTRATION");
                                            if (span2SensorArray[span2Sen]["GasConcentration"] != null)
                                            {
                                                ws.Cells[rowOffset + 1 + span2h, 4].Value = LanguageHelper.GetValue(System.Convert.ToString(span2SensorArray[span2Sen]["GasConcentration"]));
                                            }
                                            else
                                            {
                                                ws.Cells[rowOffset + 1 + span2h, 4].Value = LanguageHelper.GetValue("NA");
                                            }
                                            ws.Cells[rowOffset, 5].Value = LanguageHelper.GetValue("BEFORE CALIBRATION");
                                            ws.Cells[rowOffset + 1 + span2h, 5].Value = LanguageHelper.GetValue("NA");
                                            string _beforecalibration = System.Convert.ToString(span2SensorArray[span2Sen]["BeforeTestReading"]);
                                            if (_beforecalibration != null && _beforecalibration != "")
                                            {
                                                ws.Cells[rowOffset + 1 + span2h, 5].Value = LanguageHelper.GetValue(_beforecalibration);
                                            }
                                            ws.Cells[rowOffset, 6].Value = LanguageHelper.GetValue("AFTER CALIBRATION");
                                            ws.Cells[rowOffset + 1 + span2h, 6].Value = LanguageHelper.GetValue("NA");
                                            string _aftercalibration = System.Convert.ToString(span2SensorArray[span2Sen]["AfterTestReading"]);
                                            if (_aftercalibration != null && _aftercalibration != "")
                                            {
                                                ws.Cells[rowOffset + 1 + span2h, 6].Value = LanguageHelper.GetValue(_aftercalibration);
                                            }
                                            calibration = true;
                                        }
                                    }
                                    for (int span2Sen = 0; span2Sen < span2SensorArray.Count; span2Sen++) // For span2 N/A Results
                                    {
                                        if (System.Convert.ToString(span2SensorArray[span2Sen]["SensorTestDataType"]) != "4")
                                        {
                                            if (!calibration)
                                            {
                                                ws.Cells[rowOffset, 2].Value = LanguageHelper.GetValue("GAS INLET");
                                                ws.Cells[rowOffset + 1 + span2h, 2].Value = LanguageHelper.GetValue("NA");
                                                ws.Cells[rowOffset, 3].Value = LanguageHelper.GetValue("RESULT");
                                                ws.Cells[rowOffset + 1 + span2h, 3].Value = LanguageHelper.GetValue("NA");
                                                ws.Cells[rowOffset, 4].Value = LanguageHelper.GetValue("CONCENTRATION");
                                                ws.Cells[rowOffset + 1 + span2h, 4].Value = LanguageHelper.GetValue("NA");
                                                ws.Cells[rowOffset, 5].Value = LanguageHelper.GetValue("BEFORE CALIBRATION");
                                                ws.Cells[rowOffset + 1 + span2h, 5].Value = LanguageHelper.GetValue("NA");
                                                ws.Cells[rowOffset, 6].Value = LanguageHelper.GetValue("AFTER CALIBRATION");
                                                ws.Cells[rowOffset + 1 + span2h, 6].Value = LanguageHelper.GetValue("NA");
                                                calibration = true;
                                            }
                                        }
                                    }
                                    if (span2SensorArray.Count == 0) // For span2 N/A Results
                                    {
                                        ws.Cells[rowOffset, 2].Value = LanguageHelper.GetValue("GAS INLET");
                                        ws.Cells[rowOffset + 1 + span2h, 2].Value = LanguageHelper.GetValue("NA");
                                        ws.Cells[rowOffset, 3].Value = LanguageHelper.GetValue("RESULT");
                                        ws.Cells[rowOffset + 1 + span2h, 3].Value = LanguageHelper.GetValue("NA");
                                        ws.Cells[rowOffset, 4].Value = LanguageHelper.GetValue("CONCENTRATION");
                                        ws.Cells[rowOffset + 1 + span2h, 4].Value = LanguageHelper.GetValue("NA");
                                        ws.Cells[rowOffset, 5].Value = LanguageHelper.GetValue("BEFORE CALIBRATION");
                                        ws.Cells[rowOffset + 1 + span2h, 5].Value = LanguageHelper.GetValue("NA");
                                        ws.Cells[rowOffset, 6].Value = LanguageHelper.GetValue("AFTER CALIBRATION");
                                        ws.Cells[rowOffset + 1 + span2h, 6].Value = LanguageHelper.GetValue("NA");
                                        calibration = true;
                                    }
                                }
                            }
                        }
                        // Sensor information runs whenever its switch is on, for every product
                        // including BIO. It advances by the sensor count plus three. Example: if
                        // span2 started at row 38 with three sensors, this heading lands on row
                        // 44.
                        if (sensor == "True")
                        {
                            rowOffset = rowOffset + sensorSummary.Count + 3;
                            for (int sensorinfo = 0; sensorinfo < sensorSummary.Count; sensorinfo++)
                            {
                                // SensorSetPoint is parsed for every sensor even though only BW
                                // reads it here, so it must be an array for every product when
                                // this section is on.
                                JArray sensorSetPoint = JArray.Parse(System.Convert.ToString(sensorSummary[sensorinfo]["SensorSetPoint"]));
                                ws.Cells[rowOffset, 0].Value = LanguageHelper.GetValue("SENSOR INFORMATION");
                                ws.Cells[rowOffset, 1].Value = LanguageHelper.GetValue("SENSOR INSTALLED");
                                ws.Cells[rowOffset + 1 + sensorinfo, 1].Value = System.Convert.ToString(sensorSummary[sensorinfo]["SensorCommonInfo"]["SensorName"]) + " " + LanguageHelper.GetValue(System.Convert.ToString(sensorSummary[sensorinfo]["SensorCommonInfo"]["UnitName"]));
                                ws.Cells[rowOffset, 2].Value = LanguageHelper.GetValue("STATUS");
                                ws.Cells[rowOffset + 1 + sensorinfo, 2].Value = LanguageHelper.GetValue("NA");
                                string _status = System.Convert.ToString(sensorSummary[sensorinfo]["EnabledFlag"]);
                                // EnabledFlag replaces NA unless it is empty or the literal text
                                // "null".
                                if (_status != "" && _status != "null")
                                {
                                    ws.Cells[rowOffset + 1 + sensorinfo, 2].Value = LanguageHelper.GetValue(_status);
                                }

                                ws.Cells[rowOffset, 3].Value = LanguageHelper.GetValue("RESULT");
                                // TestResult and _OverdueDate are assigned as JSON tokens rather
                                // than strings, and are not translated. The DUE IN value is
                                // converted to text first.
                                ws.Cells[rowOffset + 1 + sensorinfo, 3].Value = sensorSummary[sensorinfo]["TestResult"];
                                ws.Cells[rowOffset, 4].Value = LanguageHelper.GetValue("NEXT CALIBRATION DUE");
                                ws.Cells[rowOffset + 1 + sensorinfo, 4].Value = sensorSummary[sensorinfo]["_OverdueDate"];
                                ws.Cells[rowOffset, 5].Value = LanguageHelper.GetValue("DUE IN");
                                ws.Cells[rowOffset + 1 + sensorinfo, 5].Value = System.Convert.ToString(sensorSummary[sensorinfo]["OverdueDueIn"]);
                                // Non-BW products show warranty expiry and its due-in value. BW
                                // shows two period values that checkAlarmreading reads from the
                                // set point list.
                                if (productTypeValue != BW)
                                {
                                    ws.Cells[rowOffset, 6].Value = LanguageHelper.GetValue("WARRANTY EXPIRES");
                                    ws.Cells[rowOffset + 1 + sensorinfo, 6].Value = LanguageHelper.GetValue(System.Convert.ToString(sensorSummary[sensorinfo]["_WarrantyExpiryDate"]));
                                    ws.Cells[rowOffset, 7].Value = LanguageHelper.GetValue("DUE IN");
                                    ws.Cells[rowOffset + 1 + sensorinfo, 7].Value = LanguageHelper.GetValue(System.Convert.ToString(sensorSummary[sensorinfo]["WarrantyDueIn"]));
                                }
                                else
                                {
                                    ws.Cells[rowOffset, 6].Value = LanguageHelper.GetValue("STEL PERIOD");
                                    // BW skips the set point lookup when the sensor's TestResult
                                    // is exactly "N/A" and writes NA in both columns. The TWA
                                    // PERIOD heading is written in both branches, so it appears
                                    // either way.
                                    if (System.Convert.ToString(sensorSummary[sensorinfo]["TestResult"]) != "N/A")
                                    {
                                        ws.Cells[rowOffset + 1 + sensorinfo, 6].Value = checkAlarmreading(sensorSetPoint, "31331");
                                        ws.Cells[rowOffset, 7].Value = LanguageHelper.GetValue("TWA PERIOD");
                                        ws.Cells[rowOffset + 1 + sensorinfo, 7].Value = checkAlarmreading(sensorSetPoint, "31332");
                                    }
                                    else
                                    {
                                        ws.Cells[rowOffset + 1 + sensorinfo, 6].Value = LanguageHelper.GetValue("NA");
                                        ws.Cells[rowOffset, 7].Value = LanguageHelper.GetValue("TWA PERIOD");
                                        ws.Cells[rowOffset + 1 + sensorinfo, 7].Value = LanguageHelper.GetValue("NA");
                                    }
                                }

                            }
                        }
                        // Alarm settings: the cursor advances by the sensor count plus two, one
                        // less than the other sections, and the heading goes in column 1 rather
                        // than 0. Each sensor row gets four set point values from
                        // checkAlarmreading under LOW, HIGH, STEL and TWA.
                        if (alarmsetting == "True")
                        {
                            rowOffset = rowOffset + sensorSummary.Count + 2;
                            for (int alarm = 0; alarm < sensorSummary.Count; alarm++)
                            {
                                ws.Cells[rowOffset, 1].Value = LanguageHelper.GetValue("ALARM SETTINGS");
                                // The sensor name and translated unit go in the same column as the
                                // heading, on the rows below it. The labels LOW to TWA share the
                                // heading row.
                                ws.Cells[rowOffset + 1 + alarm, 1].Value = System.Convert.ToString(sensorSummary[alarm]["SensorCommonInfo"]["SensorName"]) + " " + LanguageHelper.GetValue(System.Convert.ToString(sensorSummary[alarm]["SensorCommonInfo"]["UnitName"]));
                                ws.Cells[rowOffset, 2].Value = LanguageHelper.GetValue("LOW");
                                ws.Cells[rowOffset, 3].Value = LanguageHelper.GetValue("HIGH");
                                ws.Cells[rowOffset, 4].Value = LanguageHelper.GetValue("STEL");
                                ws.Cells[rowOffset, 5].Value = LanguageHelper.GetValue("TWA");
                                JArray sensorsetpoint = JArray.Parse(System.Convert.ToString(sensorSummary[alarm]["SensorSetPoint"]));
                                ws.Cells[rowOffset + 1 + alarm, 2].Value = checkAlarmreading(sensorsetpoint, "16031");
                                ws.Cells[rowOffset + 1 + alarm, 3].Value = checkAlarmreading(sensorsetpoint, "16032");
                                ws.Cells[rowOffset + 1 + alarm, 4].Value = checkAlarmreading(sensorsetpoint, "16035");
                                ws.Cells[rowOffset + 1 + alarm, 5].Value = checkAlarmreading(sensorsetpoint, "16036");
                            }
                        }
                        // CreateDirectory does nothing when the directory already exists. The CSV
                        // path is pathString with _Calibration.csv added directly to it, and that
                        // full path goes back to the client as Path.
                        Directory.CreateDirectory(pathString);
                        var Pathx = pathString + "_Calibration.csv";
                        // ListSeperatorByLocale chooses the CSV separator type passed to the save
                        // options, alongside the current-culture format provider.
                        CsvType culture = ListSeperatorByLocale();
                        ExF.Save(Pathx, new GemBox.Spreadsheet.CsvSaveOptions(culture) { FormatProvider = CultureInfo.CurrentCulture });

                        JObject filePath = new JObject();
                        JObject localToken = new JObject();
                        // A new guid replaces the one just used. The old key is removed from the
                        // session and the new one is stored under itself, which is what the guid
                        // check looks up on the next call.
                        string guid = System.Convert.ToString(Guid.NewGuid());
                        Session.Remove(sessionGuid);
                        // The reply carries ErrorCode 0, the saved file path and a Token object.
                        // That object holds the same Token and guid members that the next request
                        // is expected to send.
                        filePath.Add("ErrorCode", 0);
                        filePath.Add("Path", Pathx);
                        localToken.Add("Token", sessionId);
                        localToken.Add("guid", guid);
                        Session[guid] = guid;
                        filePath.Add("Token", localToken);
                        return filePath;
                    }
                    catch (Exception ex)
                    {
                        // A failure after the request checks is logged first. The guid is then
                        // rotated just as on success, so the client receives ErrorCode 1 and a
                        // usable token but no Path.
                        ApplicationLogger.Instance.LogEntry(LogLevel.Error, ex, 0, "", "ExportCsvOfCalibration", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\ExportCsvPdfController.cs", 2788, "Save CsvOfCalibration CSV Exception: " + ex.Message, "");

                        JObject jsonFailure = new JObject();
                        JObject localToken = new JObject();
                        string guid = System.Convert.ToString(Guid.NewGuid());
                        Session.Remove(sessionGuid);
                        localToken.Add("Token", sessionId);
                        localToken.Add("guid", guid);
                        Session[guid] = guid;
                        jsonFailure.Add("Token", localToken);
                        jsonFailure.Add("ErrorCode", 1);
                        return jsonFailure;
                    }

                }
                else
                {
                    // A failed check returns null and changes nothing in the session. The posted
                    // guid stays registered and still passes the guid check in a later call.
                    return null;
                }

            }
            catch (Exception e)
            {
                // A failure before or during the checks is logged and answered with ErrorCode
                // 999999, including parsing errors and a bad userLocale. The reply has no Token
                // and the session guid is left as it was.
                ApplicationLogger.Instance.LogEntry(LogLevel.Error, e, 0, "", "ExportCsvOfCalibration", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\ExportCsvPdfController.cs", 2806, "ExportCsvOfCalibration Exception: " + e.Message, "");
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }
    }
}
