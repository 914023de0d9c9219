/*
 * Holds the settings of one capture folder: its local path, the remote folder parameters, and the
 * buyer ids tied to it, which XML serialization writes as Id elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GatewayCommon.Configuration.Capture
{
    public class Folder
    {
        public string Path { get; set; }

        public bool UseRemoteFolder { get; set; }

        public RemoteFolderParams RemoteFolderParams { get; set; }

        [XmlArrayItem("Id")]
        public List<string> Buyers { get; set; }

        public Folder()
        {
            this.Path = string.Empty;
            this.UseRemoteFolder = false;
            this.RemoteFolderParams = null;
            this.Buyers = new List<string>();
        }
    }
}
