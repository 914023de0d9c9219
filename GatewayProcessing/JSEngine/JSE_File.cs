using GatewayCommon.Helper;
using GatewayProcessing.JSEngine.Utility;
using GatewayProcessing.JSEngine.Utility.WebServices;
using System;
using System.Linq;
using System.Text;
using System.Threading;

namespace GatewayProcessing.JSEngine
{
    /// <summary>
    /// Wrappers over FileUtils. Only the overloads that take an encoding name add behaviour of
    /// their own: the name is resolved through convertEncoding first.
    /// </summary>
    internal class JSE_File
    {

        /// <summary>
        /// Creates the directory.
        /// </summary>
        /// <param name="parentDirectory">The parent directory.</param>
        public static void createDirectory(string parentDirectory)
        {
            FileUtils.createDirectory(parentDirectory);
        }

        /// <summary>
        /// Gets the directories.
        /// </summary>
        /// <param name="directoryPath">The directory path.</param>
        /// <returns>System.String[].</returns>
        public static string[] getDirectories(string directoryPath)
        {
            return FileUtils.getDirectories(directoryPath);
        }

        /// <summary>
        /// Gets the files.
        /// </summary>
        /// <param name="directoryPath">The directory path.</param>
        /// <returns>System.String[].</returns>
        public static string[] getFiles(string directoryPath)
        {
            return FileUtils.getFiles(directoryPath);
        }

        /// <summary>
        /// Deletes the file.
        /// </summary>
        /// <param name="filename">The filename.</param>
        public static void deleteFile(string filename)
        {
            FileUtils.deleteFile(filename);
        }

        /// <summary>
        /// Downloads the file.
        /// </summary>
        /// <param name="wsResponse">The ws response.</param>
        /// <param name="fileName">Name of the file.</param>
        public static void downloadFile(OBWebResponse wsResponse, string fileName)
        {
            FileUtils.downloadResponseToFile(wsResponse, fileName);
        }

        /// <summary>
        /// Writes the file.
        /// </summary>
        /// <param name="pPath">The p path.</param>
        /// <param name="pContent">Content of the p.</param>
        public static void writeFile(string pPath, string pContent)
        {
            FileUtils.writeFile(pPath, pContent);
        }

        /// <summary>
        /// Writes the file.
        /// </summary>
        /// <param name="pPath">The p path.</param>
        /// <param name="pContent">Content of the p.</param>
        /// <param name="pEncoding">The p encoding.</param>
        public static void writeFile(string pPath, string pContent, string pEncoding)
        {
            FileUtils.writeFile(pPath, pContent, convertEncoding(pEncoding, "WriteFile"));
        }

        /// <summary>
        /// Reads the file.
        /// </summary>
        /// <param name="pPath">The p path.</param>
        /// <returns>System.String.</returns>
        public static string readFile(string pPath)
        {
            return FileUtils.readFile(pPath);
        }

        /// <summary>
        /// Reads the file.
        /// </summary>
        /// <param name="pPath">The p path.</param>
        /// <param name="pEncoding">The p encoding.</param>
        /// <returns>System.String.</returns>
        public static string readFile(string pPath, string pEncoding)
        {
            return FileUtils.readFile(pPath, convertEncoding(pEncoding, "ReadFile"));
        }

        /// <summary>
        /// Adds a log message.
        /// </summary>
        /// <param name="pMessage">The p message.</param>
        public static void addLogMessage(string pMessage)
        {
            LogManager.Info(pMessage, typeof(OBJSEngine), null);
            // The message is also kept in OBJSEngine.logs under the calling thread's managed id,
            // so this must run on the thread that has an entry there.
            OBJSEngine.logs[Thread.CurrentThread.ManagedThreadId].Add(pMessage);
        }

        /// <summary>
        /// Resolves an encoding by name for the read and write overloads. An unknown or null name
        /// never makes the caller fail: it is logged and Encoding.Default is used instead, so
        /// content may be read or written in a different encoding than requested. pMethodName only
        /// labels the warning.
        /// </summary>
        private static Encoding convertEncoding(string pEncoding, string pMethodName)
        {
            Encoding vEncoding = null;
            try
            {
                vEncoding = Encoding.GetEncoding(pEncoding);

            }
            catch (Exception e)
            {
                // The warning lists every encoding name this runtime accepts, so a failing name
                // can be checked against it from the log alone.
                LogManager.Warn($"{pMethodName} with encode that can not be found. Default encoding has been used." +
                            $" Available encodings on this plateform are : {string.Join(";", Encoding.GetEncodings().ToList().Select(encod => { return encod.Name; }))}", typeof(OBJSEngine), e);
                vEncoding = Encoding.Default;
            }

            return vEncoding;
        }
    }
}
