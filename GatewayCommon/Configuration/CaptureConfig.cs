/*
 * Defines XML-serializable server connection settings, capture and portal variants that extend
 * them, and a light summary type. ServerConfig keeps the API key in its stored form and decrypts
 * it only when first read, caching the result until a new key is assigned. GetAPIKeyDecrypted
 * chooses which form the getter returns, so serializing with it set to false writes the stored
 * form. Clone makes a shallow copy, so reference members are shared between copies.
 */
using GatewayCommon.Configuration.Capture;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace GatewayCommon.Configuration
{
    public class ServerConfig : ICloneable
    {
        /// <summary>
        /// Timeout en mili seconde vers le serveurs.
        /// </summary>
        public const int DefaultTimeout = 100000;
        /// <summary>
        /// Stored form of the key, as read from or written to configuration.
        /// </summary>
        private string _apiKey;
        /// <summary>
        /// Cache of the decrypted key; empty means it has not been decrypted yet.
        /// </summary>
        private string _apiKeyDecrypted;

        public string ConfigName { get; set; }
        public string Address { get; set; }
        public int? Port { get; set; }

        public bool UseSSL { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public int Timeout { get; set; } = DefaultTimeout;

        public bool HttpWebRequestKeepAlive { get; set; }

        /// <summary>
        /// Kept out of XML so the choice of key form is never persisted.
        /// </summary>
        [XmlIgnore]
        public bool GetAPIKeyDecrypted = true;
        public string ApiKey
        {
            get
            {
                string apiKeyToReturn = string.Empty;

                // Decrypts only when nothing is cached and a stored key exists, so an empty stored
                // key skips decryption and returns empty in both modes.
                if (string.IsNullOrEmpty(this._apiKeyDecrypted) && !string.IsNullOrEmpty(this._apiKey))
                {
                    this._apiKeyDecrypted = GatewayCommon.Utility.Encryption.Decrypt(this._apiKey, "");
                }

                if (this.GetAPIKeyDecrypted)
                {
                    apiKeyToReturn = this._apiKeyDecrypted;
                }
                else
                {
                    apiKeyToReturn = this._apiKey;
                }

                return apiKeyToReturn;
            }
            set
            {
                this._apiKey = value;
                // Clearing the cache makes the next read decrypt the newly assigned value.
                this._apiKeyDecrypted = string.Empty;
            }
        }

        /// <summary>
        /// Runtime-only value that is never written to XML.
        /// </summary>
        [XmlIgnore]
        public string Token { get; set; }

        public ServerConfig()
        {
            this.ConfigName = string.Empty;
            this.Address = string.Empty;
            this.UseSSL = false;
            this.Login = string.Empty;
            this.Password = string.Empty;
            this.ApiKey = string.Empty;
        }

        /// <summary>
        /// Encrypts the plain key and stores it as Base64 text, then clears the cache so the getter
        /// decrypts the new value on its next read.
        /// </summary>
        public void SetApiKeyAndEncryptIt(string apiKey)
        {
            this._apiKey = Convert.ToBase64String(GatewayCommon.Utility.Encryption.Encrypt(apiKey, "ENCRYPTION_KEY_PLACEHOLDER"));
            this._apiKeyDecrypted = string.Empty;
        }

        /// <summary>
        /// MemberwiseClone copies fields shallowly: the cached decrypted key and Token are copied,
        /// while Folders and RemoteFolderParams stay shared with the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    public class PortalConfig : ServerConfig
    {
        /// <summary>
        /// Each new instance gets a fresh GUID, which deserialization overwrites when the XML
        /// contains an Id.
        /// </summary>
        public string Id { get; set; } = System.Guid.NewGuid().ToString();
        public bool On { get; set; } = false;

        public PortalConfig() : base() { }
    }

    /// <summary>
    /// Configuratioon pour le service de capture
    /// </summary>
    public class CaptureConfig : ServerConfig
    {
        public string Id { get; set; } = System.Guid.NewGuid().ToString();
        public string PathOM { get; set; } = GatewayConst.DefaultSageDLLPath;
        public bool On { get; set; } = false;
        public bool ImportSleepingAccounts { get; set; } = false;
        public bool KeepSuccessFiles { get; set; } = false;

        public List<GatewayCommon.Configuration.Capture.Folder> Folders { get; set; } = new List<GatewayCommon.Configuration.Capture.Folder>();
        public int ProcessFoldersWaitTime { get; set; } = GatewayConst.DefaultProcessFoldersWaitTime;
        public RemoteFolderParams ServiceAccount {get;set;} = null;
        public CaptureConfig() : base() { }
    }

    public class ServerConfigLight
    {
        public string Id { get; set; } = null;
        public string ConfigName { get; set; } = null;
        public string Address { get; set; } = null;
        public string Login { get; set; } = null;
        public string Password { get; set; } = null;

        public bool? Status { get; set; } = null;

        public ServerConfigLight()
        { }

        /// <summary>
        /// Status is not set here and stays null.
        /// </summary>
        public ServerConfigLight(string id, string configName, string address, string login = null, string password = null)
        {
            this.Id = id;
            this.ConfigName = configName;
            this.Address = address;
            this.Login = login;
            this.Password = password;
        }
    }
}
