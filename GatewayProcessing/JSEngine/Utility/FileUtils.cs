/*
 * Thin wrappers that pass script file calls straight to System.IO, so library exceptions reach the
 * script unchanged.
 */
using GatewayProcessing.JSEngine.Utility.WebServices;
using System.IO;
using System.Text;

namespace GatewayProcessing.JSEngine.Utility
{
    /// <summary>
    /// File operations behind JSE_File.
    /// </summary>
    internal static class FileUtils
    {
        /// <summary>
        /// Creates any missing parent folders and does nothing if the folder already exists.
        /// </summary>
        public static void createDirectory(string parentDirectory) => Directory.CreateDirectory(parentDirectory);

        public static string[] getDirectories(string directoryPath) => Directory.GetDirectories(directoryPath);

        /// <summary>
        /// Returns the full paths of the files directly in the folder, not those in subfolders.
        /// </summary>
        public static string[] getFiles(string directoryPath) => Directory.GetFiles(directoryPath);

        public static void deleteFile(string filename) => File.Delete(filename);

        /// <summary>
        /// Overwrites any existing file with the response bytes.
        /// </summary>
        public static void downloadResponseToFile(OBWebResponse wsResponse, string fileName) => File.WriteAllBytes(fileName, wsResponse.Content);

        /// <summary>
        /// Without an encoding, the text is written as UTF-8 with no byte order mark, replacing any
        /// existing content.
        /// </summary>
        public static void writeFile(string path, string content) => File.WriteAllText(path, content);

        public static void writeFile(string path, string content, Encoding encoding) => File.WriteAllText(path, content, encoding);

        /// <summary>
        /// The encoding is detected from a byte order mark, with UTF-8 otherwise.
        /// </summary>
        public static string readFile(string path) => File.ReadAllText(path);

        public static string readFile(string path, Encoding encoding) => File.ReadAllText(path, encoding);
    }
}
