namespace CrossProduct.Common
{
    /// <summary>
    /// The one settings object of the HL7 interface.
    /// </summary>
    public class ApplicationSettings
    {
        private static ApplicationSettings Instance;

        private ApplicationSettings() { }

        /// <summary>
        /// Turns the event log lines on; off until set.
        /// </summary>
        public bool LogEvents { get; set; }

        public static ApplicationSettings appSettings()
        {
            if (Instance == null)
            {
                Instance = new ApplicationSettings();
            }
            return Instance;
        }
    }
}
