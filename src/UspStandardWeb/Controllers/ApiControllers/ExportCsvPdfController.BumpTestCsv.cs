/*
 * Turns a posted bump test result, sent as JSON from the browser, into a CSV certificate saved on
 * the server. The request is first checked against the session id, a one-time guid stored in the
 * session and an Ajax CSRF header, and a failed check returns null. Once the checks pass, switches
 * in Filtercontent decide which blocks of rows are written to a single worksheet. A shared row
 * cursor moves forward per section, and the product type chooses between the BW, RAE, BIO and
 * other layouts. The sheet is saved as CSV under the thread culture, and the response carries an
 * error code, the file path on success, and a newly issued guid that the client must send on its
 * next call.
 */
using com.honeywell.usp.common.applicationlogger;
using GemBox.Spreadsheet;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NReco.PdfGenerator;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web.Mvc;
using UspStandardWeb.BusinessLayers.Utility;
using UspStandardWeb.USPConstants;
using UspStandardWeb.Utilities;
using static GemBox.Spreadsheet.ExcelFile;
using static UspStandardWeb.USPConstants.USPConstants;

namespace UspStandardWeb.Controllers.ApiControllers
{
    /// <summary>
    ///  Controller for Export PDF & CSV
    /// </summary>
    public partial class ExportCsvPdfController : Controller
    {
        /// <summary>Export CSV of bump test</summary>
        /// <param name="data"></param>
        /// <returns> JObject </returns>
        [HttpPost]
        public JObject ExportCsvOfBumpTest(string data, string userLocale = null)
        {
            // data must be a JSON object with token (itself a JSON string holding Token and guid),
            // productType, ExportBumpCsvData, InstrumentTested and Filtercontent.
            JObject csvData = null;
            // Two try levels split the failures. This outer one catches everything up to and
            // including the token and header checks and answers with a fixed code. The inner one
            // is entered only after every check passes, catches failures while the sheet is built
            // and saved, and still hands back a fresh guid.
            try
            {
                // userLocale defaults to null, and a call without a locale keeps the thread's
                // culture. The culture set here is also read at save time through
                // CultureInfo.CurrentCulture, so it has to be set before the file is written.
                if (userLocale != null)
                {
                    // CultureInfo's constructor throws CultureNotFoundException for a name it does
                    // not recognise. A bad userLocale therefore fails here, before the token
                    // checks run, and the request ends in the outer catch with no guid consumed.
                    Thread.CurrentThread.CurrentCulture = new CultureInfo(userLocale);
                    // The UI culture is set from the same name as the formatting culture, so any
                    // later code on this thread that reads either culture sees the same locale for
                    // the rest of the request.
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(userLocale);
                }
                // JObject.Parse throws when data is null, empty, or JSON that is not an object,
                // such as an array, and that failure goes to the outer catch. Every later read of
                // csvData depends on this parse succeeding.
                csvData = JObject.Parse(data);
                // The token field holds JSON text, not an object, so it is parsed a second time.
                JObject jtoken = JObject.Parse(Convert.ToString(csvData["token"]));
                // Token is later compared with the ASP.NET session id. A missing key makes
                // jtoken["Token"] null, and Convert.ToString of null gives an empty string, which
                // can never equal a session id, so the request ends with the null response.
                var token = Convert.ToString(jtoken["Token"]);
                // The guid is used three ways: as the session key read next, as the value that
                // entry must hold, and as the key removed once the export has run, whether it
                // succeeded or failed.
                var clientToken = Convert.ToString(jtoken["guid"]);
                // The session entry for a client guid stores that same guid (see the rotation
                // below). A guid this session never issued, or one already removed, looks up null
                // and fails the check on the next line.
                var csrfguid = (string)Session[clientToken];
                // GetValues returns null when the header is missing, and FirstOrDefault on null
                // throws. A request without X-Csrf-Token therefore reaches the outer catch
                // (999999) rather than returning null.
                string AuthHeaderAjax = Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault();
                // SessionHeaderAjax is a session value compared below with the X-Csrf-Token
                // header. Convert.ToString turns a missing entry into an empty string instead of
                // null.
                string sessionCsrfToken = Convert.ToString(Session["SessionHeaderAjax"]);
                // The session id is read through HttpContext.Current. This is the same session the
                // controller's Session property uses, so the token the client sends must be the id
                // of its own current session.
                var sessionId = System.Web.HttpContext.Current.Session.SessionID;
                // productType holds the BW value. Every later comparison against it selects the BW
                // layout, not a general product check.
                var productType = Convert.ToInt16(ProductType.BW);
                // The RAE value is used only in the dock section, where it picks that product's
                // dock title and adds the cradle row read from CradleInfo.
                var productTypeRAE = Convert.ToInt16(ProductType.RAE);
                // The BIO value picks the calibration columns of the summary row and excludes the
                // gas inlet block. selectedProduct, read next, is compared with all three values.
                // A productType text that Convert.ToInt16 cannot convert throws to the outer
                // catch.
                var productTypeBIO = Convert.ToInt16(ProductType.BIO);
                // Convert.ToInt16 of a missing token gives 0, which picks whichever branches a
                // product value of 0 falls into.
                int selectedProduct = Convert.ToInt16(csvData["productType"]);
                // Read before any token check. If ExportBumpCsvData is missing, this line throws
                // and the outer catch answers. When there is no Dockstation the name is empty,
                // which never contains "microdock".
                string assignedDockName = csvData["ExportBumpCsvData"]["Dockstation"] is JObject ? Convert.ToString(csvData["ExportBumpCsvData"]["Dockstation"]["ProductName"]) : "";
                // Both conditions must hold. An unknown guid gives csrfguid null, and comparing a
                // string with null is simply false. A stale or unknown guid therefore falls
                // through to the null return rather than throwing.
                if (token == sessionId && clientToken == csrfguid)
                {
                    // IsAjaxRequest looks for X-Requested-With equal to XMLHttpRequest, so an
                    // ordinary form post fails here. The CSRF header must equal the session value
                    // exactly, because == on strings is an ordinal, case-sensitive comparison.
                    if (Request.IsAjaxRequest() && sessionCsrfToken == AuthHeaderAjax)
                    {
                        // Everything inside this try runs only after both checks have passed. That
                        // is why only this catch and the success path remove the client's guid and
                        // issue a new one.
                        try
                        {
                            JObject exportCsvData = new JObject();
                            // Convert.ToString turns the token into JSON text, which is parsed
                            // into a separate JObject. A missing key gives "", and
                            // JObject.Parse("") throws into the inner catch (ErrorCode 1).
                            exportCsvData = JObject.Parse(Convert.ToString(csvData["ExportBumpCsvData"]));
                            JObject instrumentTested = new JObject();
                            // InstrumentTested and Filtercontent are parsed whether or not their
                            // sections are enabled, so both must always be present.
                            instrumentTested = JObject.Parse(Convert.ToString(csvData["InstrumentTested"]));
                            // Filtercontent holds the section switches read below. A key it lacks
                            // converts to an empty string, which is not True, so a missing switch
                            // simply turns its section off instead of failing the export.
                            JObject FilterContent = JObject.Parse(Convert.ToString(csvData["Filtercontent"]));
                            // The license is registered before the ExcelFile is constructed,
                            // because GemBox.Spreadsheet expects SetLicense to run before any of
                            // its objects are used.
                            SpreadsheetInfo.SetLicense("YOUR-GEMBOX-LICENSE-KEY");
                            // The workbook lives only in memory until the save near the end. An
                            // exception anywhere before then leaves no CSV written by this call.
                            ExcelFile excel = new ExcelFile();
                            // exportFile is filled in only just before the save, and the same text
                            // is returned as Path in the success response.
                            var exportFile = "";
                            // All content goes on this one sheet, and with a single sheet the CSV
                            // save writes exactly these cells. Cells[row, column] indexes are
                            // zero-based, so column 0 is the first CSV field of a line.
                            var BumpTestSheet = excel.Worksheets.Add("BumpTest");
                            // Summary and the seven switches after it are kept as text, and each
                            // is tested against True later. Detailed and Inlet are used only
                            // together, to gate the gas inlet block.
                            var Summary = Convert.ToString(FilterContent["Summary"]);
                            var Instrument = Convert.ToString(FilterContent["Instrument"]);
                            var ControllerCradel = Convert.ToString(FilterContent["ControllerCradel"]);
                            var CalibrationDetailResult = Convert.ToString(FilterContent["CalibrationDetailResult"]);
                            // Sensor and Alarmsettingchkbox both walk the same sensordata array
                            // parsed just below, but each section advances row by its own amount.
                            var Sensor = Convert.ToString(FilterContent["Sensor"]);
                            var Alarmsettingchkbox = Convert.ToString(FilterContent["Alarmsettingchkbox"]);
                            var Detailed = Convert.ToString(FilterContent["Detailed"]);
                            var Inlet = Convert.ToString(FilterContent["Inlet"]);
                            // _SensorSummary must be a JSON array even when both sensor sections
                            // are off, because it is parsed here without a condition.
                            JArray sensordata = JArray.Parse(Convert.ToString(exportCsvData["_SensorSummary"]));
                            // row is the single cursor every section shares. Each section advances
                            // it, writes relative to it, and leaves it for the next one.
                            // Reordering or removing an advance shifts every section after it.
                            int row = 0;
                            // The title row is row 1. row itself stays 0, so the first section's
                            // += 3 lands on row 3.
                            BumpTestSheet.Cells[row + 1, 0].Value = LanguageHelper.GetValue("Bump Test Certificate");
                            // The title row pairs a generated-on label in column 2 with
                            // currentDate in column 3. The date text is passed through
                            // LanguageHelper.GetValue exactly as the labels are.
                            BumpTestSheet.Cells[row + 1, 2].Value = LanguageHelper.GetValue("CERTIFICATE GENERATED ON");
                            BumpTestSheet.Cells[row + 1, 3].Value = LanguageHelper.GetValue(Convert.ToString(exportCsvData["currentDate"]));
                            // Section flags count as on only when Convert.ToString yields exactly
                            // "True": a JSON boolean true, or the string "True". A lowercase
                            // "true" string leaves the section off.
                            if (Summary == "True")
                            {
                                // Each section moves row forward by 3, writes its heading at row
                                // and its values at row + 1. With the title on row 1, enabling
                                // Summary and Instrument puts the Summary heading on row 3 (values
                                // on 4) and the Instrument heading on row 6 (values on 7).
                                row = row + 3;
                                // Every section follows the same layout. Its heading goes in
                                // column 0 on row, then label and value pairs go on row + 1 from
                                // column 1: each label in an odd column and its value in the next
                                // even one.
                                BumpTestSheet.Cells[row, 0].Value = LanguageHelper.GetValue("BUMP TEST SUMMARY");
                                BumpTestSheet.Cells[row + 1, 1].Value = LanguageHelper.GetValue("BUMP TEST PERFORMED ON");
                                // _TestDate is stored as the raw JToken rather than through
                                // Convert.ToString and LanguageHelper, unlike its neighbours in
                                // this row.
                                BumpTestSheet.Cells[row + 1, 2].Value = exportCsvData["_TestDate"];
                                BumpTestSheet.Cells[row + 1, 3].Value = LanguageHelper.GetValue("BUMP TEST RESULT");
                                // TestResult is passed through LanguageHelper.GetValue like the
                                // labels. For BW the same field also fills the overall result in
                                // column 10.
                                BumpTestSheet.Cells[row + 1, 4].Value = LanguageHelper.GetValue(Convert.ToString(exportCsvData["TestResult"]));
                                BumpTestSheet.Cells[row + 1, 5].Value = LanguageHelper.GetValue("RECOMMENDED ACTION");
                                // Recommended action has no input field in the request, so column
                                // 6 always holds the NA lookup.
                                BumpTestSheet.Cells[row + 1, 6].Value = LanguageHelper.GetValue("NA");
                                // BW fills columns 7 to 14 with hibernate, overall result, CSA
                                // bump and data log pairs. BIO fills columns 7 to 18 with
                                // calibration and service fields. Any other product stops at
                                // column 6.
                                if (selectedProduct == productType)
                                {
                                    BumpTestSheet.Cells[row + 1, 7].Value = LanguageHelper.GetValue("HIBERNATE MODE");
                                    BumpTestSheet.Cells[row + 1, 8].Value = LanguageHelper.GetValue("NA");
                                    // An absent or empty HibernateMode keeps the NA written just
                                    // above it.
                                    if (Convert.ToString(exportCsvData["HibernateMode"]) != "" && exportCsvData["HibernateMode"] != null)
                                    {
                                        BumpTestSheet.Cells[row + 1, 8].Value = LanguageHelper.GetValue(Convert.ToString(exportCsvData["HibernateMode"]));
                                    }
                                    BumpTestSheet.Cells[row + 1, 9].Value = LanguageHelper.GetValue("OVERALL TEST RESULT");
                                    BumpTestSheet.Cells[row + 1, 10].Value = LanguageHelper.GetValue("NA");
                                    // The overall result uses the same NA-then-overwrite pattern
                                    // as HibernateMode: NA is written first and replaced only when
                                    // the field has non-empty text.
                                    if (Convert.ToString(exportCsvData["TestResult"]) != "" && exportCsvData["TestResult"] != null)
                                    {
                                        BumpTestSheet.Cells[row + 1, 10].Value = LanguageHelper.GetValue(Convert.ToString(exportCsvData["TestResult"]));
                                    }
                                    BumpTestSheet.Cells[row + 1, 11].Value = LanguageHelper.GetValue("CSA BUMP TEST");
                                    BumpTestSheet.Cells[row + 1, 12].Value = LanguageHelper.GetValue("NA");
                                    // "0" shows NO and "1" shows YES. Any other value, including a
                                    // missing one, keeps NA.
                                    if (Convert.ToString(exportCsvData["csaBumpTestResult"]).Equals("0"))
                                    {
                                        BumpTestSheet.Cells[row + 1, 12].Value = LanguageHelper.GetValue("NO");
                                    }
                                    else if (Convert.ToString(exportCsvData["csaBumpTestResult"]).Equals("1"))
                                    {
                                        BumpTestSheet.Cells[row + 1, 12].Value = LanguageHelper.GetValue("YES");
                                    }
                                    // The data log interval again writes NA first and replaces it
                                    // only with non-empty text, so columns 7 to 14 are always
                                    // filled for BW.
                                    BumpTestSheet.Cells[row + 1, 13].Value = LanguageHelper.GetValue("DATA LOG INTERVAL");
                                    BumpTestSheet.Cells[row + 1, 14].Value = LanguageHelper.GetValue("NA");
                                    if (Convert.ToString(exportCsvData["DeviceDatalogInterval"]) != "" && exportCsvData["DeviceDatalogInterval"] != null)
                                    {
                                        BumpTestSheet.Cells[row + 1, 14].Value = LanguageHelper.GetValue(Convert.ToString(exportCsvData["DeviceDatalogInterval"]));
                                    }
                                }
                                else if (selectedProduct == productTypeBIO)
                                {
                                    // The BIO pairs have no NA fallback. Each field's text, which
                                    // is empty when the key is missing, is handed straight to
                                    // LanguageHelper.GetValue.
                                    BumpTestSheet.Cells[row + 1, 7].Value = LanguageHelper.GetValue("ZERO CALIBRATION FRESH AIR");
                                    BumpTestSheet.Cells[row + 1, 8].Value = LanguageHelper.GetValue(Convert.ToString(exportCsvData["_ZeroTestResult"]));
                                    BumpTestSheet.Cells[row + 1, 9].Value = LanguageHelper.GetValue("PLACED IN SERVICE DATE");
                                    BumpTestSheet.Cells[row + 1, 10].Value = LanguageHelper.GetValue(Convert.ToString(exportCsvData["PlacedInServiceDate"]));
                                    BumpTestSheet.Cells[row + 1, 11].Value = LanguageHelper.GetValue("SPAN CALIBRATION");
                                    BumpTestSheet.Cells[row + 1, 12].Value = LanguageHelper.GetValue(Convert.ToString(exportCsvData["_SpanTestResult"]));
                                    BumpTestSheet.Cells[row + 1, 13].Value = LanguageHelper.GetValue("LAST GAS CALIBRATION DATE");
                                    BumpTestSheet.Cells[row + 1, 14].Value = LanguageHelper.GetValue(Convert.ToString(exportCsvData["LastGasCalDate"]));
                                    BumpTestSheet.Cells[row + 1, 15].Value = LanguageHelper.GetValue("SENSOR RESPONSE");
                                    BumpTestSheet.Cells[row + 1, 16].Value = LanguageHelper.GetValue(Convert.ToString(exportCsvData["SensorResponse"]));
                                    BumpTestSheet.Cells[row + 1, 17].Value = LanguageHelper.GetValue("MAX SPAN");
                                    BumpTestSheet.Cells[row + 1, 18].Value = LanguageHelper.GetValue(Convert.ToString(exportCsvData["MaxSpan"]));
                                }
                            }
                            // Instrument details come from the separate InstrumentTested object,
                            // except the BW hardware version, which is read from
                            // ExportBumpCsvData. None of these values has an NA fallback.
                            if (Instrument == "True")
                            {
                                row = row + 3;
                                BumpTestSheet.Cells[row, 0].Value = LanguageHelper.GetValue("INSTRUMENT TESTED");
                                BumpTestSheet.Cells[row + 1, 1].Value = LanguageHelper.GetValue("PRODUCT NAME");
                                // SessionProductName comes from InstrumentTested and is only
                                // translated, with no check for a missing or empty value.
                                BumpTestSheet.Cells[row + 1, 2].Value = LanguageHelper.GetValue(Convert.ToString(instrumentTested["SessionProductName"]));
                                BumpTestSheet.Cells[row + 1, 3].Value = LanguageHelper.GetValue("MODEL NAME");
                                // Model, firmware and hardware version values are translated and
                                // then passed through GetCellDisplayValue, while product name and
                                // serial number are only translated. The dock, board and cradle
                                // version cells below use the same wrapping.
                                BumpTestSheet.Cells[row + 1, 4].Value = GetCellDisplayValue(LanguageHelper.GetValue(Convert.ToString(instrumentTested["model_number"])));
                                BumpTestSheet.Cells[row + 1, 5].Value = LanguageHelper.GetValue("SERIAL NUMBER");
                                BumpTestSheet.Cells[row + 1, 6].Value = LanguageHelper.GetValue(Convert.ToString(instrumentTested["serial_number"]));
                                BumpTestSheet.Cells[row + 1, 7].Value = LanguageHelper.GetValue("FIRMWARE");
                                BumpTestSheet.Cells[row + 1, 8].Value = GetCellDisplayValue(LanguageHelper.GetValue(Convert.ToString(instrumentTested["firmwareversion"])));
                                // Only BW adds the hardware version pair in columns 9 and 10.
                                // Other products end this row at column 8.
                                if (selectedProduct == productType)
                                {
                                    BumpTestSheet.Cells[row + 1, 9].Value = LanguageHelper.GetValue("HARDWARE VERSION");
                                    BumpTestSheet.Cells[row + 1, 10].Value = GetCellDisplayValue(LanguageHelper.GetValue(Convert.ToString(exportCsvData["HardwareVersion"])));
                                }
                            }
                            // This block and the one at the next dock check cannot both run. Here
                            // there is no Dockstation, so the dock rows are placeholders filled
                            // with NA.
                            if (ControllerCradel == "True")
                            {
                                // A Dockstation that is null or an empty string both count as no
                                // dock.
                                if (exportCsvData["Dockstation"] == null || Convert.ToString(exportCsvData["Dockstation"]) == "")
                                {
                                    // row advances before the title is chosen, so the dock heading
                                    // lands three rows below wherever the last section left the
                                    // cursor, even when Summary and Instrument were both off.
                                    row = row + 3;
                                    // With no Dockstation, assignedDockName was set to an empty
                                    // string at the top. The name test below is therefore always
                                    // false here, and BW always gets the second title.
                                    if (selectedProduct == productType)
                                    {
                                        // Case-insensitive match on the dock product name picks
                                        // the title.
                                        if (assignedDockName.ToLower().Contains("microdock"))
                                        {
                                            BumpTestSheet.Cells[row, 0].Value = LanguageHelper.GetValue("MICRODOCK II AUTOMATIC TEST AND CALIBRATION SYSTEM");
                                        }
                                        else
                                        {
                                            BumpTestSheet.Cells[row, 0].Value = LanguageHelper.GetValue("INTELLIDOX AUTOMATIC TEST AND CALIBRATION SYSTEM");
                                        }
                                    }
                                    else if (selectedProduct == productTypeRAE)
                                    {
                                        BumpTestSheet.Cells[row, 0].Value = LanguageHelper.GetValue("AUTORAE 2 AUTOMATIC TEST AND CALIBRATION SYSTEM");
                                    }
                                    else
                                    {
                                        // Any product other than BW and RAE, BIO included, gets
                                        // this final title.
                                        BumpTestSheet.Cells[row, 0].Value = LanguageHelper.GetValue("TOXIPRO IQ MANAGER AUTOMATIC TEST AND CALIBRATION SYSTEM");
                                    }
                                    BumpTestSheet.Cells[row + 1, 1].Value = LanguageHelper.GetValue("PRODUCT NAME");
                                    BumpTestSheet.Cells[row + 1, 2].Value = LanguageHelper.GetValue("NA");
                                    BumpTestSheet.Cells[row + 1, 3].Value = LanguageHelper.GetValue("MODEL NAME");
                                    BumpTestSheet.Cells[row + 1, 4].Value = LanguageHelper.GetValue("NA");
                                    BumpTestSheet.Cells[row + 1, 5].Value = LanguageHelper.GetValue("SERIAL NUMBER");
                                    BumpTestSheet.Cells[row + 1, 6].Value = LanguageHelper.GetValue("NA");
                                    BumpTestSheet.Cells[row + 1, 7].Value = LanguageHelper.GetValue("FIRMWARE");
                                    // This FIRMWARE placeholder is the plain text NA, written
                                    // without the LanguageHelper lookup the other placeholders go
                                    // through.
                                    BumpTestSheet.Cells[row + 1, 8].Value = "NA";
                                    // Non-BW products get a second NA row for the cradle, one row
                                    // below the dock row. BW keeps a single row and adds
                                    // board-version columns to it.
                                    if (selectedProduct != productType)
                                    {
                                        // row moves by one so the cradle placeholders land on the
                                        // line directly under the dock placeholders. Every later
                                        // section for a non-BW product therefore starts one line
                                        // lower than for BW.
                                        row = row + 1;
                                        BumpTestSheet.Cells[row + 1, 1].Value = LanguageHelper.GetValue("PRODUCT NAME");
                                        BumpTestSheet.Cells[row + 1, 2].Value = LanguageHelper.GetValue("NA");
                                        BumpTestSheet.Cells[row + 1, 3].Value = LanguageHelper.GetValue("MODEL NAME");
                                        BumpTestSheet.Cells[row + 1, 4].Value = LanguageHelper.GetValue("NA");
                                        BumpTestSheet.Cells[row + 1, 5].Value = LanguageHelper.GetValue("SERIAL NUMBER");
                                        BumpTestSheet.Cells[row + 1, 6].Value = LanguageHelper.GetValue("NA");
                                        BumpTestSheet.Cells[row + 1, 7].Value = LanguageHelper.GetValue("FIRMWARE");
                                        BumpTestSheet.Cells[row + 1, 8].Value = LanguageHelper.GetValue("NA");
                                    }
                                    // For BW, four board-version pairs extend the single dock line
                                    // through columns 9 to 16, all NA because there is no dock
                                    // data to read.
                                    if (selectedProduct == productType)
                                    {
                                        BumpTestSheet.Cells[row + 1, 9].Value = LanguageHelper.GetValue("MAIN BOARD VERSION");
                                        BumpTestSheet.Cells[row + 1, 10].Value = LanguageHelper.GetValue("NA");
                                        BumpTestSheet.Cells[row + 1, 11].Value = LanguageHelper.GetValue("UI BOARD VERSION");
                                        BumpTestSheet.Cells[row + 1, 12].Value = LanguageHelper.GetValue("NA");
                                        BumpTestSheet.Cells[row + 1, 13].Value = LanguageHelper.GetValue("ROUTER BOARD VERSION");
                                        BumpTestSheet.Cells[row + 1, 14].Value = LanguageHelper.GetValue("NA");
                                        BumpTestSheet.Cells[row + 1, 15].Value = LanguageHelper.GetValue("SENSOR BOARD VERSION");
                                        BumpTestSheet.Cells[row + 1, 16].Value = LanguageHelper.GetValue("NA");
                                    }
                                }
                            }
                            // A Dockstation is present, so the dock rows are filled from it. Any
                            // empty field falls back to NA.
                            if (ControllerCradel == "True" && exportCsvData["Dockstation"] != null && Convert.ToString(exportCsvData["Dockstation"]) != "")
                            {
                                row = row + 3;
                                // The title rules match the placeholder block, but here
                                // Dockstation is an object, so assignedDockName holds its
                                // ProductName and BW can take either title. A name containing the
                                // match text in any letter case picks the first one.
                                if (selectedProduct == productType)
                                {
                                    if (assignedDockName.ToLower().Contains("microdock"))
                                    {
                                        BumpTestSheet.Cells[row, 0].Value = LanguageHelper.GetValue("MICRODOCK II AUTOMATIC TEST AND CALIBRATION SYSTEM");
                                    }
                                    else
                                    {
                                        BumpTestSheet.Cells[row, 0].Value = LanguageHelper.GetValue("INTELLIDOX AUTOMATIC TEST AND CALIBRATION SYSTEM");
                                    }
                                }
                                else if (selectedProduct == productTypeRAE)
                                {
                                    BumpTestSheet.Cells[row, 0].Value = LanguageHelper.GetValue("AUTORAE 2 AUTOMATIC TEST AND CALIBRATION SYSTEM");
                                }
                                else
                                {
                                    BumpTestSheet.Cells[row, 0].Value = LanguageHelper.GetValue("TOXIPRO IQ MANAGER AUTOMATIC TEST AND CALIBRATION SYSTEM");
                                }
                                BumpTestSheet.Cells[row + 1, 1].Value = LanguageHelper.GetValue("PRODUCT NAME");
                                // Each dock field shows NA when its key is missing or its text is
                                // empty, and otherwise shows the translated text. The same check
                                // repeats for model, serial number and firmware.
                                if (exportCsvData["Dockstation"]["ProductName"] == null || Convert.ToString(exportCsvData["Dockstation"]["ProductName"]) == "")
                                {
                                    BumpTestSheet.Cells[row + 1, 2].Value = LanguageHelper.GetValue("NA");
                                }
                                else
                                {
                                    BumpTestSheet.Cells[row + 1, 2].Value = LanguageHelper.GetValue(Convert.ToString(exportCsvData["Dockstation"]["ProductName"]));
                                }
                                BumpTestSheet.Cells[row + 1, 3].Value = LanguageHelper.GetValue("MODEL NAME");
                                if (exportCsvData["Dockstation"]["ModelName"] == null || Convert.ToString(exportCsvData["Dockstation"]["ModelName"]) == "")
                                {
                                    BumpTestSheet.Cells[row + 1, 4].Value = LanguageHelper.GetValue("NA");
                                }
                                else
                                {
                                    BumpTestSheet.Cells[row + 1, 4].Value = LanguageHelper.GetValue(Convert.ToString(exportCsvData["Dockstation"]["ModelName"]));
                                }
                                BumpTestSheet.Cells[row + 1, 5].Value = LanguageHelper.GetValue("SERIAL NUMBER");
                                if (exportCsvData["Dockstation"]["SerialNumber"] == null || Convert.ToString(exportCsvData["Dockstation"]["SerialNumber"]) == "")
                                {
                                    BumpTestSheet.Cells[row + 1, 6].Value = LanguageHelper.GetValue("NA");
                                }
                                else
                                {
                                    BumpTestSheet.Cells[row + 1, 6].Value = LanguageHelper.GetValue(Convert.ToString(exportCsvData["Dockstation"]["SerialNumber"]));
                                }
                                BumpTestSheet.Cells[row + 1, 7].Value = LanguageHelper.GetValue("FIRMWARE");
                                // FirmwareVersion is tested first, and FormattedVersion is read
                                // only if it has text. If FirmwareVersion is present but is a
                                // plain value instead of an object, indexing it throws and the
                                // inner catch returns ErrorCode 1.
                                if (exportCsvData["Dockstation"]["FirmwareVersion"] != null && Convert.ToString(exportCsvData["Dockstation"]["FirmwareVersion"]) != "")
                                {
                                    // FirmwareVersion is an object here, and only its
                                    // FormattedVersion member is shown.
                                    BumpTestSheet.Cells[row + 1, 8].Value = GetCellDisplayValue(LanguageHelper.GetValue(Convert.ToString(exportCsvData["Dockstation"]["FirmwareVersion"]["FormattedVersion"])));
                                }
                                else
                                {
                                    BumpTestSheet.Cells[row + 1, 8].Value = LanguageHelper.GetValue("NA");
                                }
                                // BW adds four board-version pairs on the dock line in columns 9
                                // to 16. Their values come from top-level ExportBumpCsvData
                                // fields, not from Dockstation, and each falls back to NA when
                                // missing or empty.
                                if (selectedProduct == productType)
                                {
                                    BumpTestSheet.Cells[row + 1, 9].Value = LanguageHelper.GetValue("MAIN BOARD VERSION");
                                    // Each board field is checked for a missing key and then for
                                    // empty text before GetCellDisplayValue is applied. The NA
                                    // branches skip that wrapping.
                                    if (exportCsvData["MainBoard"] != null && Convert.ToString(exportCsvData["MainBoard"]) != "")
                                    {
                                        BumpTestSheet.Cells[row + 1, 10].Value = GetCellDisplayValue(LanguageHelper.GetValue(Convert.ToString(exportCsvData["MainBoard"])));
                                    }
                                    else
                                    {
                                        BumpTestSheet.Cells[row + 1, 10].Value = LanguageHelper.GetValue("NA");
                                    }
                                    BumpTestSheet.Cells[row + 1, 11].Value = LanguageHelper.GetValue("UI BOARD VERSION");
                                    if (exportCsvData["UIBoard"] != null && Convert.ToString(exportCsvData["UIBoard"]) != "")
                                    {
                                        BumpTestSheet.Cells[row + 1, 12].Value = GetCellDisplayValue(LanguageHelper.GetValue(Convert.ToString(exportCsvData["UIBoard"])));
                                    }
                                    else
                                    {
                                        BumpTestSheet.Cells[row + 1, 12].Value = LanguageHelper.GetValue("NA");
                                    }
                                    BumpTestSheet.Cells[row + 1, 13].Value = LanguageHelper.GetValue("ROUTER BOARD VERSION");
                                    if (exportCsvData["RouterBoard"] != null && Convert.ToString(exportCsvData["RouterBoard"]) != "")
                                    {
                                        BumpTestSheet.Cells[row + 1, 14].Value = GetCellDisplayValue(LanguageHelper.GetValue(Convert.ToString(exportCsvData["RouterBoard"])));
                                    }
                                    else
                                    {
                                        BumpTestSheet.Cells[row + 1, 14].Value = LanguageHelper.GetValue("NA");
                                    }
                                    BumpTestSheet.Cells[row + 1, 15].Value = LanguageHelper.GetValue("SENSOR BOARD VERSION");
                                    if (exportCsvData["SensorBoard"] != null && Convert.ToString(exportCsvData["SensorBoard"]) != "")
                                    {
                                        BumpTestSheet.Cells[row + 1, 16].Value = GetCellDisplayValue(LanguageHelper.GetValue(Convert.ToString(exportCsvData["SensorBoard"])));
                                    }
                                    else
                                    {
                                        BumpTestSheet.Cells[row + 1, 16].Value = LanguageHelper.GetValue("NA");
                                    }
                                }
                                // RAE adds a cradle row from CradleInfo. CradleInfo must be
                                // present for RAE with a dock, otherwise indexing it throws and
                                // the inner catch returns ErrorCode 1.
                                if (selectedProduct == productTypeRAE)
                                {
                                    // row advances by one so the cradle line sits directly under
                                    // the dock line, matching the placeholder block. Later
                                    // sections for RAE then start one line lower.
                                    row = row + 1;
                                    BumpTestSheet.Cells[row + 1, 1].Value = LanguageHelper.GetValue("PRODUCT NAME");
                                    if (exportCsvData["CradleInfo"]["ProductName"] == null || Convert.ToString(exportCsvData["CradleInfo"]["ProductName"]) == "")
                                    {
                                        BumpTestSheet.Cells[row + 1, 2].Value = LanguageHelper.GetValue("NA");
                                    }
                                    else
                                    {
                                        BumpTestSheet.Cells[row + 1, 2].Value = LanguageHelper.GetValue(Convert.ToString(exportCsvData["CradleInfo"]["ProductName"]));
                                    }
                                    BumpTestSheet.Cells[row + 1, 3].Value = LanguageHelper.GetValue("MODEL NAME");
                                    if (exportCsvData["CradleInfo"]["ModelName"] == null || Convert.ToString(exportCsvData["CradleInfo"]["ModelName"]) == "")
                                    {
                                        BumpTestSheet.Cells[row + 1, 4].Value = LanguageHelper.GetValue("NA");
                                    }
                                    else
                                    {
                                        BumpTestSheet.Cells[row + 1, 4].Value = LanguageHelper.GetValue(Convert.ToString(exportCsvData["CradleInfo"]["ModelName"]));
                                    }
                                    BumpTestSheet.Cells[row + 1, 5].Value = LanguageHelper.GetValue("SERIAL NUMBER");
                                    if (exportCsvData["CradleInfo"]["SerialNumber"] == null || Convert.ToString(exportCsvData["CradleInfo"]["SerialNumber"]) == "")
                                    {
                                        BumpTestSheet.Cells[row + 1, 6].Value = LanguageHelper.GetValue("NA");
                                    }
                                    else
                                    {
                                        BumpTestSheet.Cells[row + 1, 6].Value = LanguageHelper.GetValue(Convert.ToString(exportCsvData["CradleInfo"]["SerialNumber"]));
                                    }
                                    BumpTestSheet.Cells[row + 1, 7].Value = LanguageHelper.GetValue("FIRMWARE");
                                    // Cradle firmware uses the same rule as dock firmware:
                                    // FormattedVersion is read only when FirmwareVersion is
                                    // present and has text, and an empty or missing value shows
                                    // NA.
                                    if (exportCsvData["CradleInfo"]["FirmwareVersion"] != null && Convert.ToString(exportCsvData["CradleInfo"]["FirmwareVersion"]) != "")
                                    {
                                        BumpTestSheet.Cells[row + 1, 8].Value = GetCellDisplayValue(LanguageHelper.GetValue(Convert.ToString(exportCsvData["CradleInfo"]["FirmwareVersion"]["FormattedVersion"])));
                                    }
                                    else
                                    {
                                        BumpTestSheet.Cells[row + 1, 8].Value = LanguageHelper.GetValue("NA");
                                    }
                                }
                            }
                            // This advance happens whether or not the detailed-results section is
                            // written, so the rows after it keep the same offset either way.
                            row = row + 3;
                            if (CalibrationDetailResult == "True")
                            {
                                // BW and the other products share columns 1 to 8 here but differ
                                // in labels and in conversion. BW translates all four results,
                                // while the other layout writes the audio and visual results as
                                // raw tokens.
                                BumpTestSheet.Cells[row, 0].Value = LanguageHelper.GetValue("BUMP TEST DETAILED RESULTS");
                                if (selectedProduct == productType)
                                {
                                    // The BW labels name audio and visual sensors. The non-BW
                                    // branch below labels the same two fields as alarms.
                                    BumpTestSheet.Cells[row + 1, 1].Value = LanguageHelper.GetValue("AUDIO SENSORS");
                                    // Only a missing key shows NA in this section. A present but
                                    // empty value is written as it is rather than replaced, unlike
                                    // the dock fields, which also treat empty text as NA.
                                    if (exportCsvData["_AudioSensorTestResult"] == null)
                                    {
                                        BumpTestSheet.Cells[row + 1, 2].Value = LanguageHelper.GetValue("NA");
                                    }
                                    else
                                    {
                                        BumpTestSheet.Cells[row + 1, 2].Value = LanguageHelper.GetValue(Convert.ToString(exportCsvData["_AudioSensorTestResult"]));
                                    }
                                    BumpTestSheet.Cells[row + 1, 3].Value = LanguageHelper.GetValue("VISUAL SENSORS");
                                    if (exportCsvData["_VisualSensorTestResult"] == null)
                                    {
                                        BumpTestSheet.Cells[row + 1, 4].Value = LanguageHelper.GetValue("NA");
                                    }
                                    else
                                    {
                                        BumpTestSheet.Cells[row + 1, 4].Value = LanguageHelper.GetValue(Convert.ToString(exportCsvData["_VisualSensorTestResult"]));
                                    }
                                    BumpTestSheet.Cells[row + 1, 5].Value = LanguageHelper.GetValue("INTELLIFLASH RESULT");
                                    if (exportCsvData["IntelliflashTestResult"] == null)
                                    {
                                        BumpTestSheet.Cells[row + 1, 6].Value = LanguageHelper.GetValue("NA");
                                    }
                                    else
                                    {
                                        BumpTestSheet.Cells[row + 1, 6].Value = LanguageHelper.GetValue(Convert.ToString(exportCsvData["IntelliflashTestResult"]));
                                    }
                                    BumpTestSheet.Cells[row + 1, 7].Value = LanguageHelper.GetValue("VIBRATOR RESULT");
                                    if (exportCsvData["VibratorTestResult"] == null)
                                    {
                                        BumpTestSheet.Cells[row + 1, 8].Value = LanguageHelper.GetValue("NA");
                                    }
                                    else
                                    {
                                        BumpTestSheet.Cells[row + 1, 8].Value = LanguageHelper.GetValue(Convert.ToString(exportCsvData["VibratorTestResult"]));
                                    }
                                }
                                else
                                {
                                    BumpTestSheet.Cells[row + 1, 1].Value = LanguageHelper.GetValue("AUDIBLE ALARM");
                                    if (exportCsvData["_AudioSensorTestResult"] == null)
                                    {
                                        BumpTestSheet.Cells[row + 1, 2].Value = LanguageHelper.GetValue("NA");
                                    }
                                    else
                                    {
                                        // Audio and visual results are assigned as raw JTokens for
                                        // non-BW products, so they skip both Convert.ToString and
                                        // the LanguageHelper lookup.
                                        BumpTestSheet.Cells[row + 1, 2].Value = exportCsvData["_AudioSensorTestResult"];
                                    }
                                    BumpTestSheet.Cells[row + 1, 3].Value = LanguageHelper.GetValue("VISUAL ALARM");
                                    if (exportCsvData["_VisualSensorTestResult"] == null)
                                    {
                                        BumpTestSheet.Cells[row + 1, 4].Value = LanguageHelper.GetValue("NA");
                                    }
                                    else
                                    {
                                        BumpTestSheet.Cells[row + 1, 4].Value = exportCsvData["_VisualSensorTestResult"];
                                    }
                                    BumpTestSheet.Cells[row + 1, 5].Value = LanguageHelper.GetValue("INTELLIFLASH RESULT");
                                    if (exportCsvData["IntelliflashTestResult"] == null)
                                    {
                                        BumpTestSheet.Cells[row + 1, 6].Value = LanguageHelper.GetValue("NA");
                                    }
                                    else
                                    {
                                        // Intelliflash for non-BW products is translated and
                                        // passed through GetCellDisplayValue, while the vibrator
                                        // result next to it is only translated.
                                        BumpTestSheet.Cells[row + 1, 6].Value = GetCellDisplayValue(LanguageHelper.GetValue(Convert.ToString(exportCsvData["IntelliflashTestResult"])));
                                    }
                                    BumpTestSheet.Cells[row + 1, 7].Value = LanguageHelper.GetValue("VIBRATOR RESULT");
                                    if (exportCsvData["VibratorTestResult"] == null)
                                    {
                                        BumpTestSheet.Cells[row + 1, 8].Value = LanguageHelper.GetValue("NA");
                                    }
                                    else
                                    {
                                        BumpTestSheet.Cells[row + 1, 8].Value = LanguageHelper.GetValue(Convert.ToString(exportCsvData["VibratorTestResult"]));
                                    }
                                }
                            }

                            // Gas inlet rows are written only for non-BIO products, and only when
                            // both the Detailed and the Inlet flags are on.
                            if (selectedProduct != productTypeBIO)
                            {
                                // The two switches are tested together. Detailed alone or Inlet
                                // alone writes no inlet rows and leaves row untouched.
                                if (Detailed == "True" && Inlet == "True")
                                {
                                    // GasBottles must be a JSON array. A missing key gives "", and
                                    // the parse throws into the inner catch.
                                    JArray BottleData = JArray.Parse(Convert.ToString(exportCsvData["GasBottles"]));
                                    // gasRows collects the extra lines taken by non-BW bottles
                                    // with more than one gas, pushing each later bottle down by
                                    // that many lines. BW bottles never add to it.
                                    int gasRows = 0;
                                    // The inlet header goes two lines below the detailed-results
                                    // heading, right under its values. With the heading on row 12
                                    // and its values on 13, the inlet header lands on 14.
                                    row += 2;                                   
                                    // With no bottles, a single header row plus an NA row is still
                                    // written, so the certificate shows the inlet section as
                                    // empty. Non-BW layouts add lot and expiration columns.
                                    if (BottleData.Count == 0)
                                    {
                                        // With no bottles, the header labels go on row and NA goes
                                        // on row + 1: the section label in column 5 and the inlet
                                        // in column 6.
                                        BumpTestSheet.Cells[row, 5].Value = LanguageHelper.GetValue("INLET INFORMATION");
                                        BumpTestSheet.Cells[row, 6].Value = LanguageHelper.GetValue("INLET"); 
                                        BumpTestSheet.Cells[row +1, 6].Value = LanguageHelper.GetValue("NA");
                                        // Non-BW places inlet, lot, expiration, gas and
                                        // concentration in columns 6 to 10. BW places inlet, gas
                                        // and concentration in columns 6 to 8.
                                        if (selectedProduct != productType)
                                        {
                                            BumpTestSheet.Cells[row, 7].Value = LanguageHelper.GetValue("LOT NO");
                                            BumpTestSheet.Cells[row +1, 7].Value = LanguageHelper.GetValue("NA");
                                            BumpTestSheet.Cells[row, 8].Value = LanguageHelper.GetValue("EXPIRATION DATE");
                                            BumpTestSheet.Cells[row + 1, 8].Value = LanguageHelper.GetValue("NA");
                                            BumpTestSheet.Cells[row, 9].Value = LanguageHelper.GetValue("GAS");
                                            BumpTestSheet.Cells[row+1, 9].Value = LanguageHelper.GetValue("NA");
                                            BumpTestSheet.Cells[row, 10].Value = LanguageHelper.GetValue("GasConcentration");
                                            BumpTestSheet.Cells[row+1, 10].Value = LanguageHelper.GetValue("NA");
                                        }
                                        else
                                        {
                                            BumpTestSheet.Cells[row, 7].Value = LanguageHelper.GetValue("GAS");
                                            BumpTestSheet.Cells[row +1, 7].Value = LanguageHelper.GetValue("NA");
                                            BumpTestSheet.Cells[row, 8].Value = LanguageHelper.GetValue("GasConcentration");
                                            BumpTestSheet.Cells[row +1, 8].Value = LanguageHelper.GetValue("NA");
                                        }
                                    }
                                    else
                                    {
                                        // Bottles are visited in array order. The header labels
                                        // are written again for each bottle that passes the inlet
                                        // test, leaving the same text in the header cells each
                                        // time.
                                        for (int gb = 0; gb < BottleData.Count; gb++)
                                        {
                                            //Adding gas inlet headers once only
                                            var usedInlet = Convert.ToString(BottleData[gb]["UsedGasInlet"]);
                                            // Only bottles whose UsedGasInlet matches usedinlets,
                                            // or is empty, are written. Rows for other bottles are
                                            // left blank because the row index uses gb.
                                            if (usedInlet == usedinlets || usedInlet == null || usedInlet == "")
                                            {
                                                // The section label goes on the header line in
                                                // column 5. In the BW layout that header line is the
                                                // moving cursor, so the label is repeated once for
                                                // each bottle.
                                                BumpTestSheet.Cells[row, 5].Value = LanguageHelper.GetValue("INLET INFORMATION");
                                                // Bottle 0 goes on row + 1, and each later bottle
                                                // on the row after the previous bottle's last gas.
                                                BumpTestSheet.Cells[row + 1 + gb + gasRows, 6].Value = BottleData[gb]["TestGasInlet"];
                                                // Non-BW example: with row at 14, a first bottle
                                                // with 2 gases puts its inlet on 15 and its gases on
                                                // 15 and 16, and gasRows becomes 1. The second
                                                // bottle then starts at 14 + 1 + 1 + 1 = 17.
                                                if (selectedProduct != productType)
                                                {
                                                    BumpTestSheet.Cells[row, 6].Value = LanguageHelper.GetValue("INLET");
                                                    BumpTestSheet.Cells[row, 7].Value = LanguageHelper.GetValue("LOT NO");
                                                    BumpTestSheet.Cells[row + 1 + gb + gasRows, 7].Value = LanguageHelper.GetValue(Convert.ToString(BottleData[gb]["GasBottleLotNumber"]));
                                                    BumpTestSheet.Cells[row, 8].Value = LanguageHelper.GetValue("EXPIRATION DATE");
                                                    BumpTestSheet.Cells[row + 1 + gb + gasRows, 8].Value = LanguageHelper.GetValue(Convert.ToString(BottleData[gb]["_GasBottleExpirationDate"]));
                                                    // Gases is read back from exportCsvData by index. It
                                                    // names the same bottle as BottleData[gb] because
                                                    // both come from the same GasBottles array. A bottle
                                                    // without a Gases array throws on this parse.
                                                    JArray GasNameData = JArray.Parse(Convert.ToString(exportCsvData["GasBottles"][gb]["Gases"]));
                                                    for (int gn = 0; gn < GasNameData.Count; gn++)
                                                    {
                                                        BumpTestSheet.Cells[row, 9].Value = LanguageHelper.GetValue("GAS");
                                                        // Name and unit are joined with a space before the
                                                        // lookup. A bottle with no gases writes no GAS
                                                        // header and no gas lines, but its inlet, lot and
                                                        // expiration still appear.
                                                        BumpTestSheet.Cells[row + 1 + gb + gasRows + gn, 9].Value = LanguageHelper.GetValue(Convert.ToString(GasNameData[gn]["GasName"] + " " + GasNameData[gn]["GasUnit"]));
                                                        BumpTestSheet.Cells[row, 10].Value = LanguageHelper.GetValue("GasConcentration");
                                                        BumpTestSheet.Cells[row + 1 + gb + gasRows + gn, 10].Value = LanguageHelper.GetValue(Convert.ToString(GasNameData[gn]["GasConcentration"]));

                                                    }

                                                    // Math.Max keeps a bottle with zero gases from
                                                    // lowering gasRows, since that bottle still takes
                                                    // its one inlet line through gb.
                                                    gasRows += Math.Max(GasNameData.Count - 1, 0);
                                                }
                                                else
                                                {
                                                    // In the BW layout the cursor row itself moves per
                                                    // bottle instead of being offset by gb and gasRows.
                                                    // Each bottle's inlet and gases therefore start at
                                                    // row + 1 of the current cursor.
                                                    JArray GasNameData = JArray.Parse(Convert.ToString(exportCsvData["GasBottles"][gb]["Gases"]));

                                                    // In the BW layout the first row below the header
                                                    // holds "INLET" joined to the inlet value.
                                                    BumpTestSheet.Cells[row + 1, 6].Value = LanguageHelper.GetValue("INLET") + " " + LanguageHelper.GetValue(Convert.ToString(BottleData[gb]["TestGasInlet"]));
                                                    for (int gn = 0; gn < GasNameData.Count; gn++)
                                                    {
                                                        // After the first bottle, the cursor is the line
                                                        // just after the previous bottle's last gas. Each
                                                        // later bottle writes its GAS and GasConcentration
                                                        // headers on that line.
                                                        BumpTestSheet.Cells[row, 7].Value = LanguageHelper.GetValue("GAS");
                                                        BumpTestSheet.Cells[row + 1 + gn, 7].Value = LanguageHelper.GetValue(Convert.ToString(GasNameData[gn]["GasName"] + " " + GasNameData[gn]["GasUnit"]));
                                                        BumpTestSheet.Cells[row, 8].Value = LanguageHelper.GetValue("GasConcentration");
                                                        BumpTestSheet.Cells[row + 1 + gn, 8].Value = LanguageHelper.GetValue(Convert.ToString(GasNameData[gn]["GasConcentration"]));
                                                    }
                                                    // In the BW layout each bottle consumes its gas
                                                    // count plus one row. For example, starting at row
                                                    // 20, a bottle with 3 gases writes gases on rows 21
                                                    // to 23, and the next bottle starts at row 24.
                                                    row = row + GasNameData.Count + 1;
                                                }
                                            }
                                        }
                                    }
                                    // After all bottles, row moves by the bottle count, the
                                    // extra gas rows and 2 more, leaving a gap before the sensor
                                    // section.
                                    row = row + BottleData.Count + gasRows + 2;

                                }
                            }
                            // sensordata was parsed near the top from _SensorSummary. This section
                            // and the alarm section walk the same array in the same order and line
                            // up sensor by sensor.
                            if (Sensor == "True")
                            {
                                // Starting at row 30 with 2 sensors, the header lands on row 35
                                // and the sensors on rows 36 and 37.
                                row = row + sensordata.Count + 3;
                                // The header lands on the advanced row and sensor sd on row + 1 +
                                // sd, so the sensors occupy consecutive lines under one header.
                                for (int sd = 0; sd < sensordata.Count; sd++)
                                {
                                    // Header labels are rewritten on each pass. With no sensors
                                    // the loop body never runs, so no heading appears, even though
                                    // row has already advanced by 3.
                                    BumpTestSheet.Cells[row, 0].Value = LanguageHelper.GetValue("SENSOR INFORMATION");
                                    BumpTestSheet.Cells[row, 1].Value = LanguageHelper.GetValue("SENSOR INSTALLED");
                                    // Name and unit are joined with a space and left untranslated.
                                    // A sensor without SensorCommonInfo makes this index throw,
                                    // and the inner catch returns ErrorCode 1.
                                    BumpTestSheet.Cells[row + 1 + sd, 1].Value = Convert.ToString(sensordata[sd]["SensorCommonInfo"]["SensorName"]) + " " + Convert.ToString(sensordata[sd]["SensorCommonInfo"]["UnitName"]);

                                    // setpointresult is parsed for every sensor but read only in
                                    // the BW branch below. A sensor whose SensorSetPoint is not a
                                    // JSON array therefore fails here for every product.
                                    JArray setpointresult = JArray.Parse(Convert.ToString(sensordata[sd]["SensorSetPoint"]));

                                    BumpTestSheet.Cells[row, 2].Value = LanguageHelper.GetValue("STATUS");
                                    BumpTestSheet.Cells[row + 1 + sd, 2].Value = LanguageHelper.GetValue("NA");

                                    var enabledflag = Convert.ToString(sensordata[sd]["EnabledFlag"]);
                                    // An empty flag, or the literal text "null", keeps the NA
                                    // already written.
                                    if (enabledflag != "" && enabledflag != "null")
                                    {
                                        BumpTestSheet.Cells[row + 1 + sd, 2].Value = LanguageHelper.GetValue(enabledflag);
                                    }

                                    BumpTestSheet.Cells[row, 3].Value = LanguageHelper.GetValue("RESULT");
                                    // TestResult is translated, while OverdueDueIn is written as
                                    // plain text. Neither has an NA fallback.
                                    BumpTestSheet.Cells[row + 1 + sd, 3].Value = LanguageHelper.GetValue(Convert.ToString(sensordata[sd]["TestResult"]));
                                    BumpTestSheet.Cells[row, 4].Value = LanguageHelper.GetValue("DUE IN");
                                    BumpTestSheet.Cells[row + 1 + sd, 4].Value = Convert.ToString(sensordata[sd]["OverdueDueIn"]);
                                    // Only BW fills the STEL and TWA period columns 5 and 6. Other
                                    // products leave them empty, and column 7 holds the next due
                                    // date for all products.
                                    if (selectedProduct == productType)
                                    {
                                        BumpTestSheet.Cells[row, 5].Value = LanguageHelper.GetValue("STEL PERIOD");
                                        // STEL and TWA periods are looked up only when TestResult
                                        // is not exactly "N/A". Otherwise both cells show NA.
                                        if (Convert.ToString(sensordata[sd]["TestResult"]) != "N/A")
                                        {
                                            // The setpoint key string is passed through unchanged
                                            // to checkAlarmreading.
                                            BumpTestSheet.Cells[row + 1 + sd, 5].Value = LanguageHelper.GetValue(Convert.ToString(checkAlarmreading(setpointresult, "31331")));
                                            // The TWA PERIOD header is written in both branches,
                                            // while STEL PERIOD was written once before the test,
                                            // so both headers appear whichever branch runs.
                                            BumpTestSheet.Cells[row, 6].Value = LanguageHelper.GetValue("TWA PERIOD");
                                            BumpTestSheet.Cells[row + 1 + sd, 6].Value = LanguageHelper.GetValue(Convert.ToString(checkAlarmreading(setpointresult, "31332")));
                                        }
                                        else
                                        {
                                            // Only a TestResult of exactly N/A takes this branch.
                                            // A different spelling or letter case goes to the
                                            // lookup branch instead.
                                            BumpTestSheet.Cells[row + 1 + sd, 5].Value = LanguageHelper.GetValue("NA");
                                            BumpTestSheet.Cells[row, 6].Value = LanguageHelper.GetValue("TWA PERIOD");
                                            BumpTestSheet.Cells[row + 1 + sd, 6].Value = LanguageHelper.GetValue("NA");
                                        }
                                    }

                                    BumpTestSheet.Cells[row, 7].Value = LanguageHelper.GetValue("NEXT BUMP TEST DUE");
                                    // _OverdueDate is passed through LanguageHelper.GetValue with
                                    // no NA fallback, like TestResult above.
                                    BumpTestSheet.Cells[row + 1 + sd, 7].Value = LanguageHelper.GetValue(Convert.ToString(sensordata[sd]["_OverdueDate"]));

                                }
                            }
                            // Runs independently of the Sensor switch. With Sensor off, row still
                            // moves by the sensor count plus 2 from wherever the inlet block or
                            // earlier sections left it.
                            if (Alarmsettingchkbox == "True")
                            {
                                // Following the example above, the sensor header on row 35 with 2
                                // sensors puts the alarm header on row 39 and the values on rows
                                // 40 and 41, with row 38 left blank.
                                row = row + sensordata.Count + 2;

                                // Values for sensor sd go on row + 1 + sd, one line per sensor
                                // under the single header line.
                                for (int sd = 0; sd < sensordata.Count; sd++)
                                {
                                    // Alarm settings start at column 1, with no heading in column
                                    // 0. The unit goes through LanguageHelper here while the name
                                    // does not. In the sensor section neither did.
                                    BumpTestSheet.Cells[row, 1].Value = LanguageHelper.GetValue("ALARM SETTINGS");
                                    BumpTestSheet.Cells[row + 1 + sd, 1].Value = Convert.ToString(sensordata[sd]["SensorCommonInfo"]["SensorName"]) + " " + LanguageHelper.GetValue(Convert.ToString(sensordata[sd]["SensorCommonInfo"]["UnitName"]));
                                    BumpTestSheet.Cells[row, 2].Value = LanguageHelper.GetValue("LOW");
                                    BumpTestSheet.Cells[row, 3].Value = LanguageHelper.GetValue("HIGH");
                                    BumpTestSheet.Cells[row, 4].Value = LanguageHelper.GetValue("STEL");
                                    BumpTestSheet.Cells[row, 5].Value = LanguageHelper.GetValue("TWA");

                                    // SensorSetPoint must be a JSON array for every sensor. Each
                                    // of the four keys fills its LOW, HIGH, STEL or TWA column.
                                    JArray setpoints = JArray.Parse(Convert.ToString(sensordata[sd]["SensorSetPoint"]));
                                    // checkAlarmreading gets the whole setpoint array and a key,
                                    // and its result is stored as returned. It gets none of the
                                    // Convert.ToString and LanguageHelper wrapping used for the BW
                                    // period cells.
                                    BumpTestSheet.Cells[row + 1 + sd, 2].Value = checkAlarmreading(setpoints, "16031");
                                    BumpTestSheet.Cells[row + 1 + sd, 3].Value = checkAlarmreading(setpoints, "16032");
                                    BumpTestSheet.Cells[row + 1 + sd, 4].Value = checkAlarmreading(setpoints, "16035");
                                    BumpTestSheet.Cells[row + 1 + sd, 5].Value = checkAlarmreading(setpoints, "16036");
                                }
                            }
                            // CreateDirectory creates any missing parent folders and does nothing
                            // when the folder already exists, so repeated exports do not fail
                            // here.
                            Directory.CreateDirectory(pathString);
                            // The file path is pathString with _BumpTest.csv appended directly,
                            // with no separator inserted. The save that follows takes its field
                            // separator from ListSeperatorByLocale, called after the thread
                            // culture was set.
                            exportFile = pathString + "_BumpTest.csv";
                            // FormatProvider is the culture set from userLocale, so numbers and
                            // dates in the CSV follow the user's locale.
                            excel.Save(exportFile, new CsvSaveOptions(ListSeperatorByLocale())
                            {
                                FormatProvider = CultureInfo.CurrentCulture

                            });
                            // csvPath is the response, and jtokenpath is nested inside it under
                            // Token, with the same Token and guid keys the request's token text
                            // carried.
                            JObject csvPath = new JObject();
                            JObject jtokenpath = new JObject();
                            // A new random guid is issued for each export. Once the old one is
                            // removed, a replay of the same request finds null in the session and
                            // receives the null response.
                            var clientTokenGuid = Convert.ToString(Guid.NewGuid());
                            // Rotates the one-time guid. The old entry is removed and a fresh guid
                            // is stored under itself, so the lookup at the top of the method
                            // matches on the next request. Token echoes the session id back
                            // unchanged.
                            Session.Remove(clientToken);
                            // ErrorCode 0 signals success, and Path is the full path of the saved
                            // CSV.
                            csvPath.Add("ErrorCode", 0);
                            csvPath.Add("Path", exportFile);
                            jtokenpath.Add("Token", token);
                            jtokenpath.Add("guid", clientTokenGuid);
                            Session[clientTokenGuid] = clientTokenGuid;
                            csvPath.Add("Token", jtokenpath);
                            return csvPath;
                        }
                        catch (Exception ex)
                        {
                            // The inner catch covers everything after the checks have passed and
                            // returns ErrorCode 1 with a fresh token.
                            ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "ExportCsvOfBumpTest", "ExportCsvPdfController.cs", 1561, "Save bumptest CSV Exception: " + ex.Message);
                            // The error response has no Path key, so the client tells success from
                            // failure by ErrorCode. ErrorCode 0 and 1 both come with a new guid,
                            // and 999999 does not.
                            JObject exportCsvErrorMessage = new JObject();
                            JObject jtokenErrorpath = new JObject();
                            // The error path rotates the guid too. Because the old guid has
                            // already been removed from the session, the client has to send this
                            // new one to try again.
                            var clientTokenGuid = Convert.ToString(Guid.NewGuid());
                            // Removing the old guid mirrors the success path.
                            // HttpSessionState.Remove does nothing for a key that is not present.
                            Session.Remove(clientToken);
                            jtokenErrorpath.Add("Token", token);
                            jtokenErrorpath.Add("guid", clientTokenGuid);
                            Session[clientTokenGuid] = clientTokenGuid;
                            exportCsvErrorMessage.Add("Token", jtokenErrorpath);
                            exportCsvErrorMessage.Add("ErrorCode", 1);
                            return exportCsvErrorMessage;
                        }
                    }
                }
                // Reached when the session id, the client guid, the Ajax check or the CSRF header
                // does not match. The response is null, and the client's guid stays in the session
                // because it was not used.
                return null;
            }
            catch (Exception ex)
            {
                // For failures before the inner try, the client's guid was never removed, so the
                // same guid stays valid for another attempt. The response carries only ErrorCode,
                // with no Token object.
                ApplicationLogger.Instance.LogEntry(LogLevel.ERROR, ex, 0, "", "ExportCsvOfBumpTest", "ExportCsvPdfController.cs", 1579, "ExportCsvOfBumpTest Exception: " + ex.Message);
                // Failures before the inner try end here: a bad locale, unparsable data, a missing
                // header, or a missing ExportBumpCsvData. No new guid is issued in this case.
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }

        
    }
}
