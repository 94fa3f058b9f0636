/*
 * Carries a request token and one device's identity (serial number, product id, name, type and
 * model) for an exit-shipping-mode request. It holds data only.
 */
namespace UspStandardWeb.Models
{
    /// <summary>
    /// Represents a ExitShippingModeRequest class
    /// </summary>
    public class ExitShippingModeRequest
    {
        public string Token { get; set; }

        public string SerialNumber { get; set; }

        public long ProductId { get; set; }

        public string ProductName { get; set; }

        public int ProductType { get; set; }

        public string ModelName { get; set; }
    }
}
