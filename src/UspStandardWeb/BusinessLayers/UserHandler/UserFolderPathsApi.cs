/*
 * Reads and writes one user's folder preferences through ApiPost.SendMessage. Both methods take a
 * Guid from the caller and pass it on with the message, unlike most request helpers beside it,
 * which call the overload without one. Each method returns the reply as a JObject, or null when
 * the reply is null or when an exception was caught and logged at Critical level.
 */
using com.honeywell.usp.common.applicationlogger;
using com.honeywell.usp.message.operations.database;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;
using UspStandardWeb.Models;
using UspStandardWeb.UIModels;
using WebApplication.Utilities;

namespace UspStandardWeb.BusinessLayers.UserHandler
{
    public class UserFolderPathsApi
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Only UserId is taken from the header, and it becomes UserName in
        /// GetUserFolderPreferences. A null header throws inside the try and ends in a logged null
        /// result.
        /// </summary>
        public JObject GetUserFolderPaths(GetUserFolderPathsHeader getUserFolderPathsHeader, Guid guid)
        {

            try
            {
                var response = ApiPost.SendMessage<GetUserFolderPreferences, GetUserFolderPreferencesResponse>(new GetUserFolderPreferences
                {
                    UserName = getUserFolderPathsHeader.UserId
                }, guid);
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Critical, ex, 0, "", nameof(GetUserFolderPaths),
         "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\UserHandler\\UserFolderPathsApi.cs"
              , 34,"GetUserFolderPaths Exception: " + ex.Message);

            }
            return null;
        }
        /// <summary>
        /// Copies the UI header into a SetUserFolderPreferences message and sends it with the
        /// caller's Guid.
        /// </summary>
        public JObject SetUserFolderPaths(SaveUserFolderPathsHeader saveUserFolderPathsHeader, Guid guid)
        {
         
            try
            {
                SetUserFolderPreferences setUserFolderPreferences = new SetUserFolderPreferences();
                setUserFolderPreferences.UserName = saveUserFolderPathsHeader.UserId;
                // When FolderPaths is null, the message's FolderPaths is never assigned and the
                // request still goes out with only UserName set. How a missing block is treated is
                // then up to the receiver.
                if (saveUserFolderPathsHeader.FolderPaths != null)
                {
                    // Each of the seventeen paths is copied by hand from the UI model to
                    // FolderPreferences. A path added to either type has to be added here too, or
                    // it is left out of the saved preferences.
                    setUserFolderPreferences.FolderPaths = new FolderPreferences()
                    {
                        DownloadGAMicro5 = saveUserFolderPathsHeader.FolderPaths.DownloadGAMicro5,
                        LoadIdox = saveUserFolderPathsHeader.FolderPaths.LoadIdox,
                        LoadDock = saveUserFolderPathsHeader.FolderPaths.LoadDock,
                        SaveFileIdox = saveUserFolderPathsHeader.FolderPaths.SaveFileIdox,
                        SaveFileDock = saveUserFolderPathsHeader.FolderPaths.SaveFileDock,
                        Migration = saveUserFolderPathsHeader.FolderPaths.Migration,
                        ExportReport = saveUserFolderPathsHeader.FolderPaths.ExportReport,
                        ExportCertificate = saveUserFolderPathsHeader.FolderPaths.ExportCertificate,
                        ExportDatalog = saveUserFolderPathsHeader.FolderPaths.ExportDatalog,
                        BulkUserImport = saveUserFolderPathsHeader.FolderPaths.BulkUserImport,
                        BulkUserExport = saveUserFolderPathsHeader.FolderPaths.BulkUserExport,
                        DataLogExport = saveUserFolderPathsHeader.FolderPaths.DataLogExport,
                        ReportTemplateUpload = saveUserFolderPathsHeader.FolderPaths.ReportTemplateUpload,
                        SaveReportSchedule = saveUserFolderPathsHeader.FolderPaths.SaveReportSchedule,
                        UpdateFirmware = saveUserFolderPathsHeader.FolderPaths.UpdateFirmware,
                        ExportResults = saveUserFolderPathsHeader.FolderPaths.ExportResults,
                        ExportEventLog = saveUserFolderPathsHeader.FolderPaths.ExportEventLog
                    };
                }
                // The reply is typed as SetUserFolderPreferencesResponse and converted to a
                // JObject the same way as in GetUserFolderPaths.
                var response = ApiPost.SendMessage<SetUserFolderPreferences, SetUserFolderPreferencesResponse>(setUserFolderPreferences, guid);
                if (response != null)
                    return JObject.Parse(JsonConvert.SerializeObject(response));
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.LogEntry(LogLevel.Critical, ex, 0, "", nameof(SetUserFolderPaths),
         "E:\\Builds\\US-USBW-JOB1\\WEB\\src\\Production\\UspStandardWeb\\BusinessLayers\\UserHandler\\UserFolderPathsApi.cs"
              , 79,"SetUserFolderPaths Exception: " + ex.Message);
            }
            return null;
        }
    }
}
