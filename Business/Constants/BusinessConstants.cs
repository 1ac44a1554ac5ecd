using System;

namespace Business.Constants
{
    /// <summary>
    /// Provides strings and other constant settings for the business layer
    /// </summary>
    public static class BusinessConstants
    {
        /// <summary>
        /// Gets the default node information
        /// </summary>
        public const string DefaultNodeInformation = "DORBETEC Demo Lakeside";

        /// <summary>
        /// Gets the default network name
        /// </summary>
        public const string DefaultNetworkName = "";

        /// <summary>
        /// Gets the default network password
        /// </summary>
        public const string DefaultNetworkPassword = "";

        /// <summary>
        /// Name to use for the scan worker thread so that it can be recognized by the connection status timeout
        /// </summary>
        public const String ScanWorkerName = "ScanWorker";
    }
}
