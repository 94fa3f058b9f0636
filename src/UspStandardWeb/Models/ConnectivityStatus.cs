namespace UspStandardWeb.Models
{
    /// <summary>
    /// Connectivity filter of the inventory list; ALL (both connected and disconnected) sends no filter.
    /// </summary>
    public class ConnectivityStatus
    {
        public const int ALL = 3;
    }
}
