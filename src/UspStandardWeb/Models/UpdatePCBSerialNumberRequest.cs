/*
 * Identifies one device by serial number, product id, name, type and model, and carries a request
 * token and the new PCB serial number to apply.
 */
using System.Web;

namespace UspStandardWeb.Models
{
    /// <summary>
    /// Represents a UpdatePCBSerialNumberRequest class
    /// </summary>
    public class UpdatePCBSerialNumberRequest
    {
        public string Token { get; set; }

        public string SerialNumber { get; set; }

        public long ProductId { get; set; }

        public string ProductName { get; set; }

        public int ProductType { get; set; }

        public string ModelName { get; set; }

        public string UpdatedPCBSerialNumber { get; set; }
    }
       
}
