namespace IxdalinAnalyticsServiceCommunicationDefinitions
{
    /// <summary>
    /// What the service and the plugin's overview panel agree on for the status pipe.
    /// </summary>
    public static class CommonStrings
    {
        /// <summary>
        /// The named pipe on which the service publishes its status.
        /// </summary>
        public const string NamedPipeName = "IxdalinAnalyticsServiceStatus";

        /// <summary>
        /// The first tab-separated field of every status line.
        /// </summary>
        public const string KeepAliveMessages = "IxdalinAnalyticsServiceAlive";

        /// <summary>
        /// The service's status timer interval, in milliseconds.
        /// </summary>
        public const int UpdateTimerStatus = 1000;
    }
}
