namespace UspStandardWeb.BusinessLayers.DeviceHandler
{
    /// <summary>
    /// Numbers that SetIntelliDocxConfig compares dock configurations with.
    /// </summary>
    public class DataTypeEnum
    {
        /// <summary>
        /// A dock's DeviceCategory: one bay, or several.
        /// </summary>
        public enum DockStationCategory
        {
            Singlebay = 1,
            MultiBays = 2
        }

        /// <summary>
        /// IntelliDoX field ids. ZeroID marks a SettingsData entry that carries a sensorConfigArray
        /// instead of a value.
        /// </summary>
        public enum IntelliDoxFieldIdEnum
        {
            ZeroID = 0,
            DiscDate = 40001,
            DiscName = 40002,
            FileType = 40003,
            CompensateBariometric = 31811,
            IntellisampalarmCrique = 31812,
            Samplingtime = 31813,
            BumptestTime = 31814
        }
    }
}
