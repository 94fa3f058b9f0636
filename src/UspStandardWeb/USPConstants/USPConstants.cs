namespace UspStandardWeb.USPConstants
{
    public class USPConstants
    {
        /// <summary>
        /// Product families as the app service numbers them in DeviceCommonInfo.ProductType.
        /// </summary>
        public enum ProductType
        {
            BIO = com.honeywell.usp.message.models.common.ProductType.BIO,
            BW = com.honeywell.usp.message.models.common.ProductType.BW,
            RAE = com.honeywell.usp.message.models.common.ProductType.RAE
        }

        /// <summary>
        /// BW model names with the spaces removed. A BW Clip keeps no datalog interval, so its
        /// interval is shown as NA.
        /// </summary>
        public static readonly string[] bwDeviceType = { "BWUltra", "BWSolo", "BWClip4", "BWClip" };
    }
}
