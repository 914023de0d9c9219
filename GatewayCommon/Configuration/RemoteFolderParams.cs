/*
 * Stores a domain, login and password for a remote folder, used per capture folder and as the
 * service account. GatewayConfig encrypts and decrypts Password in place.
 */
using GatewayCommon.Configuration.Capture;
using System.Xml.Serialization;

namespace GatewayCommon.Configuration
{
    public class RemoteFolderParams
    {
        public string Domain { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public RemoteFolderParams()
        {
            Domain = string.Empty;
            Login   = string.Empty;
            Password   = string.Empty;
        }

        /// <summary>
        /// Two nulls count as equal and one null as different. Otherwise the three fields are
        /// compared with case-sensitive string equality, so "CORP" and "corp" differ.
        /// </summary>
        public static bool CheckEqual(RemoteFolderParams oldRemoteFolderParams, RemoteFolderParams newRemoteFolderParams)
        {
            if(oldRemoteFolderParams == null && newRemoteFolderParams == null)
            {
                return true;
            }
            else if(oldRemoteFolderParams == null || newRemoteFolderParams == null)
            {
                return false;
            }

            if (oldRemoteFolderParams.Domain == newRemoteFolderParams?.Domain &&
                oldRemoteFolderParams.Login == newRemoteFolderParams?.Login &&
                oldRemoteFolderParams.Password == newRemoteFolderParams?.Password)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
