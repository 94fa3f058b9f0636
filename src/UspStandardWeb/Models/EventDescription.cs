namespace UspStandardWeb.Models
{
    /// <summary>
    /// Represents a EventDescription class
    /// </summary>
    public class EventDescription
    {
        /// <summary>
        /// All three fields are free text, and no event type values are fixed here.
        /// </summary>
        public string EventType { get; set; }

        public string SensorName { get; set; }

        public string SensorResponse { get; set; }
    }
}
