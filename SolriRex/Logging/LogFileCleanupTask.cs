using System;
using System.IO;
using System.Linq;
using log4net;
using log4net.Repository.Hierarchy;
using System.Diagnostics.CodeAnalysis;

namespace SolriRex.Logging
{
    /// <summary>
    /// Helper class to delete log files older than a specified date
    /// </summary>
    public class LogFileCleanupTask
    {
        #region Constructors

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LogFileCleanupTask"/> class.
        /// </summary>
        public LogFileCleanupTask()
        {

        }
        #endregion
        #endregion

        #region Methods

        #region Public Methods

        /// <summary>
        /// Cleans up.
        /// </summary>
        /// <param name="date">The date.</param>
        public void CleanUp(DateTime date)
        {
            // These stay empty when there is no rolling file appender, and in that case nothing is
            // deleted.
            string logPath = string.Empty;
            string logPrefix = string.Empty;

            // Need to get a logger repository to get to our file log appender
            var loggerRepository = LogManager.GetAllRepositories().Single();
            // Exact type match, so a subclass of RollingFileAppender is not found.
            var rollingFileAppender = loggerRepository.GetAppenders().FirstOrDefault(x => x.GetType() == typeof(log4net.Appender.RollingFileAppender)) as log4net.Appender.RollingFileAppender;

            // Only clean up if the file logging appender was configured.
            if (rollingFileAppender != null)
            {
                logPath = Path.GetDirectoryName(rollingFileAppender.File);
                // Log file prefix is derived by the file name without the starting date appended to it 
                logPrefix = Path.GetFileName(rollingFileAppender.File).Split(new char[] { '-' } )[0];

                CleanUp(logPath, logPrefix, date);
            }

        }

        /// <summary>
        /// Cleans up.
        /// </summary>
        /// <param name="logDirectory">The log directory.</param>
        /// <param name="logPrefix">The log prefix.</param>
        /// <param name="date">The date.</param>
        public void CleanUp(string logDirectory, string logPrefix, DateTime date)
        {
            // Basic check of the specified parameters
            if (String.IsNullOrWhiteSpace(logDirectory))
            {
                throw new ArgumentException("logDirectory is missing");
            }

            if (string.IsNullOrWhiteSpace(logPrefix))
            {
                throw new ArgumentException("logPrefix is missing");
            }

            // If the log directory does not exist then there's nothing to clean and we're done
            var directoryInfo = new DirectoryInfo(logDirectory);
            if (!directoryInfo.Exists)
            {
                return;
            }

            // If there are no files to clean then we're done
            var fileInfos = directoryInfo.GetFiles(string.Format("{0}*.*", logPrefix));

            if (fileInfos.Length == 0)
            {
                return;
            }

            // Delete all log files with filenames starting with the specified log prefix that A) Do not have the same name as the log prefix
            // and that B) are older than the specified date
            foreach (var fileInfo in fileInfos)
            {
                // Matching is case-insensitive, so the file named exactly like the prefix (the
                // active log) is kept. Age is judged by creation time, not by the last write.
                if (string.Compare(fileInfo.Name, logPrefix, true) != 0 && fileInfo.CreationTime < date)
                {
                    // An exception from a locked or protected file stops the loop and leaves the
                    // remaining files undeleted.
                    fileInfo.Delete();
                }
            }
        }
        #endregion
        #endregion
    }
}
