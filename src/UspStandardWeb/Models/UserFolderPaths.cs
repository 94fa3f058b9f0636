/*
 * Payloads for reading and saving a user's folder paths. The get request sends a token and user
 * id. The save request also sends a FolderPaths object holding one path string per operation, such
 * as firmware update, report export and bulk user import or export.
 */
namespace UspStandardWeb.Models
{
    /// <summary>
    /// Represents a GetUserFolderPathsHeader class
    /// </summary>
    public class GetUserFolderPathsHeader
    {
        public string Token { get; set; }

        public string UserId { get; set; }
    }

    /// <summary>
    /// Represents a SaveUserFolderPathsHeader class
    /// </summary>
    public class SaveUserFolderPathsHeader
    {
        public string Token { get; set; }

        public string UserId { get; set; }

        /// <summary>
        /// Null when omitted, since the nested object isn't created by default.
        /// </summary>
        public FolderPaths FolderPaths { get; set; }
    }

    /// <summary>
    /// Represents a FolderPaths class
    /// </summary>
    public class FolderPaths
    {
        public string DownloadGAMicro5 { get; set; }

        public string LoadIdox { get; set; }

        public string LoadDock { get; set; }

        public string SaveFileIdox { get; set; }

        public string SaveFileDock { get; set; }

        public string Migration { get; set; }

        public string ExportReport { get; set; }

        public string ExportCertificate { get; set; }

        /// <summary>
        /// ExportDatalog and DataLogExport are separate properties, so each keeps its own path.
        /// </summary>
        public string ExportDatalog { get; set; }

        public string BulkUserImport { get; set; }

        public string BulkUserExport { get; set; }

        public string DataLogExport { get; set; }

        public string ReportTemplateUpload { get; set; }

        public string SaveReportSchedule { get; set; }

        public string UpdateFirmware { get; set; }

        public string ExportResults { get; set; }

        public string ExportEventLog { get; set; }
    }
}
