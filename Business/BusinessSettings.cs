namespace Business
{
    /// <summary>
    /// Provides settings for the business layer, such as timeout
    /// </summary>
    public static class BusinessSettings
    {
        /// <summary>
        /// Gets or sets the discovery listen timeout in minutes
        /// </summary>
        public static int Timeout = 1;

    }
}
