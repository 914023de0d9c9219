using System.IO;
using System.Xml.Serialization;

namespace GatewayCommon.Helper
{
    /// <summary>
    /// Reads and writes an object as a UTF-8 XML file. Load of a missing file throws.
    /// </summary>
    public static class ObjectXMLSerializer<T> where T : class
    {
        public static T Load(string path)
        {
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        /// <summary>
        /// Creates the folder when needed and replaces any existing file.
        /// </summary>
        public static void Save(T obj, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (StreamWriter writer = new StreamWriter(path, false, new System.Text.UTF8Encoding(false)))
            {
                new XmlSerializer(typeof(T)).Serialize(writer, obj);
            }
        }
    }
}
