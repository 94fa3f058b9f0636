/*
 * Exports device details and a maintenance log, sent as JSON, to a CSV file on the server, either
 * writing a new file or appending rows below what an earlier call wrote. Each request must pass a
 * session token check before any file work is done. After that check, every outcome hands back a
 * fresh one-time guid that the client must send on its next call, so a chained export can go on
 * across requests.
 */
using GemBox.Spreadsheet;
using Microsoft.AspNet.SignalR;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Web.UI;
using System.Globalization;
using com.honeywell.usp.common.applicationlogger;
using UspStandardWeb.USPConstants;

namespace UspStandardWeb.Controllers.ApiControllers
{
    public partial class ExportCsvPdfController : Controller
    {
        public JObject ExportCsvOfAllday(string data, string userLocale)
        {
            JObject _data = new JObject();
            try
            {
                // The culture is set first because the CSV save options below format values with
                // CurrentCulture. An unknown locale name throws here and falls to the outer catch,
                // which returns ErrorCode 999999.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(userLocale);
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(userLocale);
                _data = JObject.Parse(data);
                JObject _Token = JObject.Parse(Convert.ToString(_data["token"]));
                string _tokenGet = Convert.ToString(_Token["Token"]);
                string sessionGuidname = Convert.ToString(_Token["guid"]);
                // The client's "guid" is used as a session key, and the value stored under it must
                // equal the guid itself. This pairing is what the rotation at the end of the
                // method renews.
                string guidSession = (string)Session[sessionGuidname];
                // When the X-Csrf-Token header is absent, GetValues returns null and
                // FirstOrDefault throws, so such a request ends in the outer catch rather than the
                // null return.
                string sessionSessionHeaderAjax = Convert.ToString(Request.Headers.GetValues("X-Csrf-Token").FirstOrDefault());
                string sessionHeaderAjax = Convert.ToString(Session["SessionHeaderAjax"]);
                string session = System.Web.HttpContext.Current.Session.SessionID;
                int productTypeDetails = Convert.ToInt16(USPConstants.USPConstants.ProductType.BW);
                string callcount = Convert.ToString(_data["CallCount"]);
                // All four must hold: the token equals the current session ID, the guid is known
                // to the session, the request is Ajax, and the CSRF header matches the value
                // stored in the session. If any fails, the method returns null and issues no new
                // guid.
                if (_tokenGet == session && sessionGuidname == guidSession && this.Request.IsAjaxRequest() && sessionHeaderAjax == sessionSessionHeaderAjax)
                {
                    try
                    {
                        //For Device Details
                        JArray _DeviceDetailsArray = new JArray();
                        JArray _maintenancelogarray = new JArray();
                        // Convert.ToString yields an empty string for a missing key, so an absent
                        // section is skipped just like an empty one. Each array then holds zero or
                        // one object.
                        if (Convert.ToString(_data["AllInfoCsv"]) != "")
                        {
                            JObject _deviceDetailsResult = JObject.Parse(Convert.ToString(_data["AllInfoCsv"]));
                            _DeviceDetailsArray.Add(_deviceDetailsResult);
                        }
                        if (Convert.ToString(_data["AllLogCsv"]) != "")
                        {
                            JObject _maintenanceResult = JObject.Parse(Convert.ToString(_data["AllLogCsv"]));
                            _maintenancelogarray.Add(_maintenanceResult);
                        }
                      
                        string filePath = pathString + "_History.csv";
                        // With FileMode true, any earlier file is removed so this call starts
                        // clean.
                        if (Convert.ToBoolean(_data["FileMode"]))
                        {
                            if (System.IO.File.Exists(filePath))
                            {
                                System.IO.File.Delete(filePath);
                            }
                        }

                        GemBox.Spreadsheet.SpreadsheetInfo.SetLicense("XXXX-XXXX-XXXX-XXXX");
                         ExcelFile _excelFile = new ExcelFile();
                         ExcelWorksheet _worksheet = _excelFile.Worksheets.Add("Hello World");
                        // A "firstcall" or a true FileMode builds a new workbook from row 0. Any
                        // other call appends to the existing file.
                        if (callcount=="firstcall")
                        {
                            int startRow = 0;
                            createcsvfile(_DeviceDetailsArray, _maintenancelogarray, _worksheet, startRow,productTypeDetails);
                            // The directory is created just before saving, so the first save does
                            // not fail on a missing folder.
                            System.IO.Directory.CreateDirectory(pathString);
                            _excelFile.Save(filePath, new CsvSaveOptions(ListSeperatorByLocale()) { FormatProvider = System.Globalization.CultureInfo.CurrentCulture });
                        }
                        else
                        {
                            if(Convert.ToBoolean(_data["FileMode"]))
                            {
                                int startRow = 0;
                                createcsvfile(_DeviceDetailsArray, _maintenancelogarray, _worksheet, startRow, productTypeDetails);
                                System.IO.Directory.CreateDirectory(pathString);
                                _excelFile.Save(filePath, new CsvSaveOptions(ListSeperatorByLocale()) { FormatProvider = System.Globalization.CultureInfo.CurrentCulture });
                            }
                            else
                            {
                                // Appending needs the file from an earlier call. If it is missing,
                                // Load throws and the inner catch returns ErrorCode 1.
                                ExcelFile _excelFileappend = ExcelFile.Load(filePath, new CsvLoadOptions(ListSeperatorByLocale()));
                                _worksheet = _excelFileappend.Worksheets[0];
                                CellRange used = _worksheet.GetUsedCellRange(true);
                                // If the loaded sheet has no used cells, nothing is written and
                                // the file is saved back as it was.
                                if (used != null)
                                {
                                    int startrow = 0;
                                    startrow = used.FirstRowIndex;

                                    // The empty loop only moves startrow past the last used row.
                                    // For used rows 0 to 9 it stops at 10, and the increment below
                                    // makes it 11, so one blank row separates the new block from
                                    // the old one.
                                    for (; startrow <= used.LastRowIndex; startrow++)
                                    {
                                    }
                                    startrow++;
                                    int startRow = startrow;
                                    createcsvfile(_DeviceDetailsArray, _maintenancelogarray, _worksheet, startRow,productTypeDetails);

                                }

                                _excelFileappend.Save(filePath, new CsvSaveOptions(ListSeperatorByLocale()) { FormatProvider = System.Globalization.CultureInfo.CurrentCulture });
                            }                            
                        }                                                                        
                        JObject _tokenReturnjson = new JObject();
                        JObject _tokeninnerjson = new JObject();
                        string _tokenRandomnumberGuid = Convert.ToString(Guid.NewGuid());
                        // The old guid is dropped and a new one is stored under itself, so each
                        // guid is good for one request only.
                        Session.Remove(sessionGuidname);
                        _tokenReturnjson.Add("ErrorCode", 0);
                        _tokenReturnjson.Add("Path", filePath);
                        _tokeninnerjson.Add("Token", _tokenGet);
                        _tokeninnerjson.Add("guid", _tokenRandomnumberGuid);
                        Session[_tokenRandomnumberGuid] = _tokenRandomnumberGuid;
                        _tokenReturnjson.Add("Token", _tokeninnerjson);
                        // CallCount is echoed back so the client can tell which step of the
                        // chained export this reply answers.
                        _tokenReturnjson.Add("CallCount", callcount);
                        return _tokenReturnjson;
                    }
                    catch (Exception exception)
                    {
                        ApplicationLogger.Instance.LogEntry(LogLevel.Error, exception, 0, "", "ExportCsvOfAllday", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\ExportCsvPdfController.cs", 601, "Save ExportCsvOfAllday Exception: " + exception.Message, "");
                        JObject _tokenReturnjson = new JObject();
                        JObject _tokeninnerjson = new JObject();
                        // The guid is rotated even on failure, so the client can retry with the
                        // token in this reply.
                        string _tokenRandomnumberGuid = Convert.ToString(Guid.NewGuid());
                        Session.Remove(sessionGuidname);
                        _tokeninnerjson.Add("Token", _tokenGet);
                        _tokeninnerjson.Add("guid", _tokenRandomnumberGuid);
                        Session[_tokenRandomnumberGuid] = _tokenRandomnumberGuid;
                        _tokenReturnjson.Add("Token", _tokeninnerjson);
                        _tokenReturnjson.Add("ErrorCode", 1);
                        return _tokenReturnjson;
                    }
                }
                else
                {
                    return null;
                }
            }
            catch (Exception exception)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Error, exception, 0, "", "ExportCsvOfAllday", "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\Controllers\\ApiControllers\\ExportCsvPdfController.cs", 619, "ExportCsvOfAllday Exception: " + exception.Message, "");
                // Errors from parsing, culture setup or the token check land here. This reply
                // carries no token, so the client cannot chain another call from it.
                return JObject.Parse("{\"ErrorCode\":999999}");
            }
        }
    }
}
