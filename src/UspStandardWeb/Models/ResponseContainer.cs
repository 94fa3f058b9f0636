namespace UspStandardWeb.Models
{
    /// <summary>
    /// A finished request's result kept in the session until the page clears it.
    /// </summary>
    public class ResponseContainer
    {
        public string RequestId { get; set; }
        public string ResponseData { get; set; }
    }
}
