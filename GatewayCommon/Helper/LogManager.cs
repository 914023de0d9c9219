/*
 * Puts a thin static layer over log4net that tags each message with the calling method, and
 * archives old log files. Debug, Info, Error, Fatal and Warn share one pattern: get the logger for
 * the given type, read the caller's method name from the stack and append it to the message.
 * ZipAndDeleteOldLogFiles finds the log folder through the first log4net file appender. It packs
 * files last written before the current month into one zip per month, then deletes them.
 */
using log4net;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;

namespace GatewayCommon.Helper
{
    public class LogManager
    {
        /// <summary>
        /// Reads the debug level of the logger named after LogManager, not of any caller's type.
        /// </summary>
        public static bool IsDebugEnabled()
        {
            ILog log = log4net.LogManager.GetLogger(typeof(LogManager));
            return log.IsDebugEnabled;
        }
        public static void Debug(string logMessage, Type type, Exception ex = null)
        {
            ILog log = log4net.LogManager.GetLogger(type);
            // Frame 0 is this method, so frame 1 is its caller. A call from DMSHelper.GetToken
            // writes "End GetToken\t[GatewayCommon.Helper.DMSHelper.GetToken]". The class name
            // comes from the type argument and the method name from the stack, so the two differ
            // if a caller passes another type.
            System.Reflection.MethodBase methodInfo = new StackTrace().GetFrame(1).GetMethod();
            string callerName = type.FullName + "." + methodInfo.Name;
            log.Debug(logMessage + "\t[" + callerName + "]", ex);
        }

        public static void Info(string logMessage, Type type, Exception ex = null)
        {
            ILog log = log4net.LogManager.GetLogger(type);
            System.Reflection.MethodBase methodInfo = new StackTrace().GetFrame(1).GetMethod();
            string callerName = type.FullName + "." + methodInfo.Name;
            log.Info(logMessage + "\t[" + callerName + "]", ex);
        }

        public static void Error(string logMessage, Type type, Exception ex = null)
        {
            ILog log = log4net.LogManager.GetLogger(type);
            System.Reflection.MethodBase methodInfo = new StackTrace().GetFrame(1).GetMethod();
            string callerName = type.FullName + "." + methodInfo.Name;
            log.Error(logMessage + "\t[" + callerName + "]", ex);
        }

        public static void Fatal(string logMessage, Type type, Exception ex = null)
        {
            ILog log = log4net.LogManager.GetLogger(type);
            System.Reflection.MethodBase methodInfo = new StackTrace().GetFrame(1).GetMethod();
            string callerName = type.FullName + "." + methodInfo.Name;
            log.Fatal(logMessage + "\t[" + callerName + "]", ex);
        }

        public static void Warn(string logMessage, Type type, Exception ex = null)
        {
            ILog log = log4net.LogManager.GetLogger(type);
            System.Reflection.MethodBase methodInfo = new StackTrace().GetFrame(1).GetMethod();
            string callerName = type.FullName + "." + methodInfo.Name;
            log.Warn(logMessage + "\t[" + callerName + "]", ex);
        }

        /// <summary>
        /// Returns the folder of the first file appender that has a file set, or null when no such
        /// appender exists. It searches the entry assembly's repository, or this assembly's when
        /// there is no entry assembly.
        /// </summary>
        private static string GetLogDirectoryFromLog4Net()
        {
            foreach (log4net.Appender.IAppender appender in log4net.LogManager.GetRepository(Assembly.GetEntryAssembly() ?? typeof(LogManager).Assembly).GetAppenders())
                if (appender is log4net.Appender.FileAppender)
                {
                    string logFile = (appender as log4net.Appender.FileAppender).File;
                    if (!String.IsNullOrEmpty(logFile))
                        return System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(logFile));
                }

            return null;
        }

        public static void ZipAndDeleteOldLogFiles()
        {
            try
            {
                Info("ZipAndDeleteOldLogFiles", typeof(LogManager), null);
                string logDirectory = GetLogDirectoryFromLog4Net();
                // A null directory makes Path.Combine throw, which ends in the catch below.
                // CreateDirectory does nothing when Archive already exists.
                var archiveDir = Path.Combine(logDirectory, "Archive");
                Directory.CreateDirectory(archiveDir);

                var now = DateTime.Now;
                // The pattern *.log* also matches rolled names such as app.log.1. Only files last
                // written before the first day of the current month are kept, grouped by the year
                // and month of their last write, so current-month files stay in place.
                var query = from file in Directory.GetFiles(logDirectory, "*.log*")
                            let lastWrite = File.GetLastWriteTime(file)
                            where lastWrite < new DateTime(now.Year, now.Month, 1)
                            select new
                            {
                                FilePath = file,
                                LastWrite = lastWrite
                            }
                            into x
                            group x by new { x.LastWrite.Year, x.LastWrite.Month };

                foreach (var gp in query)
                {
                    // D2 pads the month, so month 3 gives logs-gateway-Y-03.zip. Update mode opens
                    // an existing archive or creates a new one, so later runs add to the same
                    // monthly zip.
                    string zipFileName = "logs-gateway-" + gp.Key.Year + "-" + gp.Key.Month.ToString("D2") + ".zip";
                    using (ZipArchive archive = ZipFile.Open(Path.Combine(archiveDir, zipFileName), ZipArchiveMode.Update))
                    {
                        foreach (var f in gp)
                        {
                            string fileName = Path.GetFileName(f.FilePath);
                            archive.CreateEntryFromFile(f.FilePath, fileName, System.IO.Compression.CompressionLevel.Optimal);
                            Info(fileName + " zip in " + zipFileName + ". File deleted", typeof(LogManager), null);
                        }
                    }
                    // The sources are deleted only once the archive is written and closed.
                    foreach (var f in gp)
                    {
                        File.Delete(f.FilePath);
                    }
                }
            }
            catch(Exception ex)
            {
                // Failures are logged at Info level and not rethrown, so the caller does not see
                // them.
                Info("Error ZipAndDeleteOldLogFiles", typeof(LogManager), ex);
            }
            
        }
    }
}
