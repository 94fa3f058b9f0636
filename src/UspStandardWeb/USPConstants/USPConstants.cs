namespace UspStandardWeb.USPConstants
{
    /// <summary>
    /// Constants shared by the controllers. ProductType keeps the numbers the app service gives
    /// devices (Dock is the service's IDockDevice); Device_CategoryEnum keeps the device category
    /// numbers that Helper.ConvertToInventoryDetail lets through as a filter.
    /// </summary>
    public class USPConstants
    {
        public enum ProductType
        {
            BIO = 0,
            BW = 1,
            Dock = 2,
            RAE = 3,
            Ultra = 6
        }

        public enum Device_CategoryEnum
        {
            Pac = 4,
            hardHat = 5,
            Other = 7
        }

        public enum DeviceCategoryType
        {
            gasdetector = Device_CategoryEnum.Pac
        }

        public enum ProductNames
        {
            IDOX,
            MDII,
            IntellidoxForBWClip,
            IntellidoxForMicroClip,
            IntelliDoXForBWSolo,
            IntellidoxForBWClip4,
            IntelliDoXForBWUltra,
            IntellidoxForBWIcon
        }

        /// <summary>
        /// Error codes the controllers return; RequestSuccess is the service's 0.
        /// </summary>
        public enum MessageInfo
        {
            RequestSuccess = 0,
            RequestFailed = 1,
            InvalidConfigFile,
            ConfigurationFileOpenCloseFailed
        }

        /// <summary>
        /// BW model names with the spaces removed. A BW Clip keeps no datalog interval, so its
        /// interval is shown as NA.
        /// </summary>
        public static readonly string[] bwDeviceType = { "BWUltra", "BWSolo", "BWClip4", "BWClip" };

        /// <summary>
        /// The file extensions a generated custom report may have.
        /// </summary>
        public static readonly string[] SupportedReportTypes = { ".csv", ".pdf" };
    }
}
