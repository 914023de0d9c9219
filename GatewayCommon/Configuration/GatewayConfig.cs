/*
 * Holds the gateway's settings as an XML-serializable object and gives the whole process one
 * lazily built instance of it. The first access to GatewayConfigInstance reads
 * GatewayConst.ConfigFile and decrypts the stored passwords in memory. Save reverses this: it
 * encrypts in place, writes the file, then decrypts again. ReLoad swaps in a new lazy holder, so
 * the next access rereads the file. HandleServerConnectionWithRetry finds a portal or capture
 * entry by id in that shared instance and keeps retrying, with growing waits and a reload after
 * each failure, until it gets a token or an API key. IsPortalConnectionValid checks one server
 * entry against the portal using a shorter timeout.
 */
using GatewayCommon.Configuration.Capture;
using GatewayCommon.Helper;
using GatewayCommon.Utility;
using log4net.Repository.Hierarchy;
using OpenBeeApi.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Xml.Serialization;
using static GatewayCommon.Utility.GatewayEnum;

namespace GatewayCommon.Configuration
{
    public class GatewayConfig
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default thread-safe mode runs the factory once, even when the first
        /// accesses race. Load catches its own errors and falls back to defaults. ReLoad replaces
        /// this reference, but code that already holds the old instance keeps using it.
        /// </summary>
        private static Lazy<GatewayConfig> gatewayConfigInstance = new Lazy<GatewayConfig>(() => new GatewayConfig().Load());

        public string ProductName { get; set; } = "Northwind™ Gateway";

        public string GatewayId { get; set; }

        public bool PortalConfigOn { get; set; }

        /// <summary>
        /// Portal entries are matched by Id in HandleServerConnectionWithRetry. Their passwords are
        /// decrypted on load and encrypted on save, together with every other password field.
        /// </summary>
        public List<PortalConfig> PortalConfigs { get; set; }

        public CaptureConfig CaptureConfig { get; set; }

        /// <summary>
        /// Capture entries are matched by Id in HandleServerConnectionWithRetry. Each entry's
        /// password, and the remote-folder password of each folder with UseRemoteFolder set, is
        /// encrypted and decrypted with the rest.
        /// </summary>
        public List<CaptureConfig> CaptureConfigs { get; set; }

        //Capture config on 
        public bool CaptureConfigOn { get; set; } = true;
        
        //Make service account disponible 
        [XmlElement("ServiceAccount")]
        public RemoteFolderParams ServiceAccount { get; set; }

        /// <summary>
        /// Passed to DMSHelper with every token or key request, so proxy changes take effect on the
        /// next request after a reload.
        /// </summary>
        public ProxyConfig ProxyConfig { get; set; }

        /// <summary>
        /// These initializers run when XmlSerializer constructs the object, so each default stays
        /// in effect when the file omits that element.
        /// </summary>
        public int MaxGatewayMessages { get; set; } = GatewayConst.MaxGatewayMessages;

        public int MaxParallelTasks { get; set; } = GatewayConst.MaxParallelTasks;

        public int NbDaysKeepDocs { get; set; } = GatewayConst.DefaultNbDaysKeepDocs;

        public string UICulture { get; set; }

        public bool ShowSaveInfoMsg { get; set; } = true;

        public bool EnableDebugMode { get; set; }

        /// <summary>
        /// Any exception while the lazy value is created is swallowed here and becomes null, so
        /// callers must expect a null instance.
        /// </summary>
        public static GatewayConfig GatewayConfigInstance
        {
            get
            {
                try
                {
                    return gatewayConfigInstance.Value;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The lists and the proxy start out non-null, so the default instance that Load falls back
        /// to can be iterated and saved without null checks.
        /// </summary>
        public GatewayConfig()
        {
            CaptureConfigs = new List<CaptureConfig>();
            PortalConfigs = new List<PortalConfig>();
            ProxyConfig = new ProxyConfig();
        }

        /// <summary>
        /// Encrypts in place, writes, then decrypts again, also when the write throws.
        /// </summary>
        public void Save()
        {
            // Passwords are replaced by their encrypted form on this live object, so the
            // serializer writes ciphertext rather than plain text.
            EncryptPasswords();

            // An empty id is generated here and written with the rest of this configuration.
            if (string.IsNullOrEmpty(GatewayId))
            {
                // For example, machine SRV01 gets SRV01, the separator and a new GUID. Once saved,
                // the id is read back on load and never regenerated.
                GatewayId = Environment.MachineName + GatewayConst.UnderscoreSeparator + Guid.NewGuid().ToString();
            }

            try
            {
                ObjectXMLSerializer<GatewayConfig>.Save(this, GatewayConst.ConfigFile);
            }
            finally
            {
                // Runs even when the write throws, so the shared instance always goes back to
                // plain-text passwords. Without it, later token requests would send ciphertext.
                DecryptPasswords(this);
            }
        }

        /// <summary>
        /// Ignores the object it is called on and returns a new one read from the file. A missing
        /// file, bad XML or a failed decryption is logged and yields a default configuration, so no
        /// exception reaches the Lazy factory.
        /// </summary>
        public GatewayConfig Load()
        {
            GatewayConfig gatewayConfig = null;
            try
            {
                LogManager.Info("Start Loading configuration " + GatewayConst.ConfigFile, typeof(GatewayConfig));
                gatewayConfig = ObjectXMLSerializer<GatewayConfig>.Load(GatewayConst.ConfigFile);

                DecryptPasswords(gatewayConfig);
                LogManager.Info("End loading configuration " + GatewayConst.ConfigFile, typeof(GatewayConfig));
            }
            catch (Exception ex)
            {
                LogManager.Error("Error loading configuration " + GatewayConst.ConfigFile, typeof(GatewayConfig), ex);
                gatewayConfig = new GatewayConfig();
            }

            return gatewayConfig;
        }

        /// <summary>
        /// Works on the object passed in, while EncryptPasswords works on this. Load passes the
        /// freshly read object and Save passes this. Each field is guarded by the same conditions
        /// in both methods, which keeps them symmetric: a password is never encrypted twice or left
        /// encrypted.
        /// </summary>
        private void DecryptPasswords(GatewayConfig gatewayConfig)
        {
            if (gatewayConfig.PortalConfigs != null && gatewayConfig.PortalConfigs.Any())
            {
                foreach (var portalConfig in gatewayConfig.PortalConfigs)
                {
                    // Set to true here and to false in EncryptPasswords, so the flag follows
                    // whichever form the password fields currently hold.
                    portalConfig.GetAPIKeyDecrypted = true;
                    portalConfig.Password = GatewayUtility.DecryptPassword(portalConfig.Password);
                }
            }

            if (gatewayConfig.CaptureConfigs != null && gatewayConfig.CaptureConfigs.Any())
            {
                foreach (var captureConfig in gatewayConfig.CaptureConfigs)
                {
                    captureConfig.GetAPIKeyDecrypted = true;
                    captureConfig.Password = GatewayUtility.DecryptPassword(captureConfig.Password);

                    if (captureConfig.Folders != null)
                    {
                        foreach (Folder folder in captureConfig.Folders)
                        {
                            if (folder.UseRemoteFolder && folder.RemoteFolderParams != null)
                            {
                                folder.RemoteFolderParams.Password = GatewayUtility.DecryptPassword(folder.RemoteFolderParams.Password);
                            }
                        }
                    }
                }
            }

            if (gatewayConfig.ProxyConfig != null)
            {
                gatewayConfig.ProxyConfig.Password = GatewayUtility.DecryptPassword(gatewayConfig.ProxyConfig.Password);
            }

            if (gatewayConfig.ServiceAccount != null)
            {
                gatewayConfig.ServiceAccount.Password = GatewayUtility.DecryptPassword(gatewayConfig.ServiceAccount.Password);
            }
        }

        /// <summary>
        /// Changes this object in place. Every call must be followed by DecryptPasswords(this), as
        /// Save does in its finally block.
        /// </summary>
        private void EncryptPasswords()
        {
            if (PortalConfigs != null && PortalConfigs.Any())
            {
                foreach (var portalConfig in PortalConfigs)
                {
                    portalConfig.GetAPIKeyDecrypted = false;
                    portalConfig.Password = GatewayUtility.EncryptPassword(portalConfig.Password); 
                }
            }

            if (CaptureConfigs != null && CaptureConfigs.Any())
            {
                foreach (var captureConfig in CaptureConfigs)
                {
                    captureConfig.GetAPIKeyDecrypted = false;
                    captureConfig.Password = GatewayUtility.EncryptPassword(captureConfig.Password);

                    if (captureConfig.Folders != null)
                    {
                        foreach (Folder folder in captureConfig.Folders)
                        {
                            if (folder.UseRemoteFolder && folder.RemoteFolderParams != null)
                            {
                                folder.RemoteFolderParams.Password = GatewayUtility.EncryptPassword(folder.RemoteFolderParams.Password);
                            }
                        }
                    }
                }
            }

            if (ProxyConfig != null)
            {
                ProxyConfig.Password = GatewayUtility.EncryptPassword(ProxyConfig.Password);
            }

            if (ServiceAccount != null)
            {
                ServiceAccount.Password = GatewayUtility.EncryptPassword(ServiceAccount.Password);
            }
        }

        /// <summary>
        /// Reads nothing now; the file is read on the next access to GatewayConfigInstance. Entries
        /// already handed out from the old instance are not updated.
        /// </summary>
        public static void ReLoad()
        {
            gatewayConfigInstance = new Lazy<GatewayConfig>(() => (new GatewayConfig()).Load());
        }

        /// <summary>
        /// Leaves only by returning, so it can block the calling thread for as long as failures go
        /// on. The entry it returns belongs to the shared instance, so a token set on it is visible
        /// to every reader of that instance.
        /// </summary>
        public static ServerConfig HandleServerConnectionWithRetry(ServerType serverType, string idConfig = null)
        {
            int numAttempt = 0;
            CaptureConfig captureConfig = null;
            PortalConfig portalConfig = null;
            while (true)
            {
                LogManager.Info($"Num attempt Connection = {numAttempt + 1} - IdConfig = {idConfig}", typeof(GatewayConfig));
                // Incremented after logging, so the log counts from 1 and the wait schedule below
                // sees 1 on the first failure.
                numAttempt++;

                try
                {
                    if (serverType == ServerType.Portal)
                    {
                        // The instance is fetched again on every attempt, so after ReLoad the
                        // freshly read file is used. If no entry matches idConfig, the next line
                        // throws, and the catch treats that like any other failed attempt.
                        portalConfig = GatewayConfig.GatewayConfigInstance.PortalConfigs.Where(c => c.Id == idConfig).FirstOrDefault();
                        // Clearing first means that if GetToken throws, the shared entry is left
                        // without its earlier token.
                        portalConfig.Token = null;
                        portalConfig.Token = DMSHelper.GetToken(portalConfig, GatewayConfig.GatewayConfigInstance.ProxyConfig);
                        
                        if (string.IsNullOrEmpty(portalConfig?.Token))
                        {
                            throw new Exception("Error generating Portal token");
                        }
                        LogManager.Debug($"Portal Token generated - IdConfig = {idConfig}", typeof(GatewayConfig));

                        return portalConfig;
                    }
                    else
                    {
                        captureConfig = GatewayConfig.GatewayConfigInstance.CaptureConfigs.Where(c => c.Id == idConfig).FirstOrDefault();

                        // Success is judged only by ApiKey being non-empty afterwards.
                        CaptureHelper.ValidateCaptureApiKey(captureConfig);
                        
                        if (string.IsNullOrEmpty(captureConfig?.ApiKey))
                        {
                            throw new Exception("Error generating Capture apikey");
                        }
                        LogManager.Debug($"Capture API key validated - IdConfig = {idConfig}", typeof(GatewayConfig));

                        return captureConfig;
                    }
                }
                catch (Exception ex)
                {
                    // Failures 1 to 5 wait 10 seconds, 6 to 10 wait 60, 11 to 15 wait 600, and
                    // later ones 3600. For example, the seventh failure waits one minute.
                    int seconds = 10;
                    switch (numAttempt)
                    {
                        case 0:
                        case int n when (n >= 0 && n <= 5):
                            seconds = 10;
                            break;
                        case int n when (n > 5 && n <= 10):
                            seconds = 1 * 60;
                            break;
                        case int n when (n > 10 && n <= 15):
                            seconds = 10 * 60;
                            break;
                        default:
                            seconds = 60 * 60;
                            break;
                    }

                    LogManager.Error($"Error Connection - IdConfig = {idConfig}, wait {seconds} seconds before next attempt", typeof(GatewayConfig), ex);
                    // The largest wait, 3600 × 1000 = 3,600,000 milliseconds, fits in an int.
                    Thread.Sleep(seconds * 1000);

                    // Rereading the file between attempts picks up credentials edited while
                    // retrying.
                    GatewayConfig.ReLoad();
                }
            }
        }

        /// <summary>
        /// Returns false for a null entry or for any exception, which is logged. The entry's
        /// Timeout is changed in place for the duration of the check, so other users of the same
        /// object see the shorter value meanwhile.
        /// </summary>
        public static bool IsPortalConnectionValid(ServerConfig serverConfig)
        {
            bool valid = false;

            int timeout = 20000;
            // Falls back to 0 only for a null entry, and in that case nothing is restored.
            int oldTimeout = serverConfig?.Timeout ?? 0;
            try
            {
                if (serverConfig != null)
                {
                    //timeout to avoid to wait during 5 minutes when the Portal is not available
                    serverConfig.Timeout = timeout;

                    DMSHelper.ValidateApiKey(serverConfig, GatewayConfig.GatewayConfigInstance.ProxyConfig);
                    valid = true;
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("", typeof(GatewayConfig), ex);
            }
            finally
            {
                //resore old timeout
                if (serverConfig != null)
                {
                    // Restored in finally, so the shortened timeout does not outlive the check
                    // even when validation throws.
                    serverConfig.Timeout = oldTimeout;
                }
            }

            return valid;
        }
    }
}
