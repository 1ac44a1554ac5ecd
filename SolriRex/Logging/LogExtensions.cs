using System;
using System.IO;
using log4net;
using log4net.Config;
using SolriRex.Helpers;

namespace SolriRex.Logging
{
    /// <summary>
    /// Sets up log4net from App.config, with the log files in a folder of the user's, and
    /// removes old log files.
    /// </summary>
    public class LogExtensions
    {
        /// <summary>
        /// Points the rolling file appender, whose file name in App.config begins with
        /// %property{LogFolder}, into the user's local application data, then configures log4net.
        /// </summary>
        public void ConfigureLogFileLocation()
        {
            string logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AssemblyInformation.ProductName, "Logs");
            GlobalContext.Properties["LogFolder"] = logFolder;
            XmlConfigurator.Configure();
        }

        /// <summary>
        /// Deletes the log files created more than the given number of days ago.
        /// </summary>
        /// <param name="days">Days to keep the logs</param>
        public void DeleteOldLogs(int days)
        {
            new LogFileCleanupTask().CleanUp(DateTime.Now.AddDays(-days));
        }
    }
}
