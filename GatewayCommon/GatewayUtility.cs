using GatewayCommon.Configuration;
using GatewayCommon.Details;
using GatewayCommon.Helper;
using GatewayCommon.Models.Gateway;
using GatewayCommon.Resources;
using GatewayCommon.Utility;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using static GatewayCommon.Utility.GatewayEnum;

namespace GatewayCommon
{
    /// <summary>
    /// Shared helpers of the service, the UI and the installers: logging set-up, configuration
    /// files, passwords, asked actions and the Windows service.
    /// </summary>
    public static class GatewayUtility
    {
        /// <summary>
        /// Configures log4net from the log4net section of an exe config file. The path may use
        /// backslashes on any system. The debug mode of the configuration sets the root level to
        /// DEBUG; otherwise the file's level stays.
        /// </summary>
        public static void InitLog4net(string configFile)
        {
            FileInfo file = new FileInfo(configFile.Replace('\\', Path.DirectorySeparatorChar));
            var repository = log4net.LogManager.GetRepository(Assembly.GetEntryAssembly() ?? typeof(GatewayUtility).Assembly);
            log4net.Config.XmlConfigurator.Configure(repository, file);
            if (File.Exists(GatewayConst.ConfigFile) && new GatewayConfig().Load().EnableDebugMode)
            {
                ((log4net.Repository.Hierarchy.Hierarchy)repository).Root.Level = log4net.Core.Level.Debug;
            }
        }

        /// <summary>
        /// Copies the shipped default configuration when no configuration file exists yet.
        /// </summary>
        public static void CheckConfigurationFile()
        {
            if (!File.Exists(GatewayConst.ConfigFile) && File.Exists(GatewayConst.DefaultConfigFile))
            {
                Directory.CreateDirectory(GatewayConst.ConfigurationFolder);
                File.Copy(GatewayConst.DefaultConfigFile, GatewayConst.ConfigFile);
                LogManager.Info("Default configuration copied to " + GatewayConst.ConfigFile, typeof(GatewayUtility));
            }
        }

        /// <summary>
        /// Applies the configured culture (French when none is set, as in the UI) to the texts.
        /// </summary>
        public static void SetLanguage()
        {
            CultureInfo culture = new CultureInfo(GatewayConfig.GatewayConfigInstance?.UICulture ?? GatewayConst.LangFr);
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            Resource.Culture = culture;
        }

        /// <summary>
        /// Deletes what the capture folders keep under InProgress\...\Success when it is older than
        /// NbDaysKeepDocs days (a kept document sits in its own sub-folder).
        /// </summary>
        public static void DeleteSuccessDocuments()
        {
            DateTime limit = DateTime.Now.AddDays(-GatewayConfig.GatewayConfigInstance.NbDaysKeepDocs);
            foreach (var folder in GatewayConfig.GatewayConfigInstance.CaptureConfigs.SelectMany(c => c.Folders))
            {
                try
                {
                    string inProgress = Path.Combine(folder.Path, GatewayConst.InProgressFolder);
                    if (!Directory.Exists(inProgress))
                        continue;
                    foreach (string successFolder in Directory.GetDirectories(inProgress, GatewayConst.SuccessFolder, SearchOption.AllDirectories))
                        foreach (string entry in Directory.GetFileSystemEntries(successFolder).Where(e => Directory.GetLastWriteTime(e) < limit))
                        {
                            if (Directory.Exists(entry))
                                Directory.Delete(entry, true);
                            else
                                File.Delete(entry);
                            LogManager.Info("Success document deleted: " + entry, typeof(GatewayUtility));
                        }
                }
                catch (Exception ex)
                {
                    LogManager.Error("Error deleting success documents of " + folder.Path, typeof(GatewayUtility), ex);
                }
            }
        }

        public static string EncryptPassword(string password)
        {
            return string.IsNullOrEmpty(password) ? password : Convert.ToBase64String(Encryption.Encrypt(password, ""));
        }

        /// <summary>
        /// A value that is not an encrypted password (already decrypted in memory) comes back as
        /// it is.
        /// </summary>
        public static string DecryptPassword(this string password)
        {
            return Encryption.DecryptApiKey(password, "");
        }

        /// <summary>
        /// The live configuration object (callers change it), or null.
        /// </summary>
        public static CaptureConfig GetCaptureConfigById(this string id)
        {
            return GatewayConfig.GatewayConfigInstance.CaptureConfigs.FirstOrDefault(c => c.Id == id);
        }

        public static PortalConfig GetPortalConfigById(this string id)
        {
            return GatewayConfig.GatewayConfigInstance.PortalConfigs.FirstOrDefault(c => c.Id == id);
        }

        /// <summary>
        /// Deletes the file when it exists; IO errors reach the caller.
        /// </summary>
        public static void DeleteFile(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
                LogManager.Info("File deleted: " + path, typeof(GatewayUtility));
            }
        }

        /// <summary>
        /// Creates the target folder; an existing target file is not replaced (it throws).
        /// </summary>
        public static void CopyFile(string source, string target)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(source, target);
            LogManager.Info($"File copied: {source} to {target}", typeof(GatewayUtility));
        }

        /// <summary>
        /// Reads a document date written as SageConst.DateFormat. Anything else, a missing value
        /// included, throws, which rejects the entry.
        /// </summary>
        public static DateTime ParseToDate(string value, string requestId, string fieldName)
        {
            if (DateTime.TryParseExact(value, SageConst.DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                return date;
            LogManager.Error($"[{requestId}] - Invalid date {fieldName} : '{value}'", typeof(GatewayUtility));
            throw new FormatException($"Invalid date for {fieldName} : '{value}'");
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC, as local time.
        /// </summary>
        public static DateTime UnixTimeStampToDateTimeTooLong(long timestamp)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(timestamp).ToLocalTime();
        }

        /// <summary>
        /// Asks the running service to read the configuration again.
        /// </summary>
        public static void AskReloadConfig()
        {
            new GatewayAction(Path.GetFileNameWithoutExtension(GatewayConst.ReloadConfigAskedActionFile), AskedAction.ReloadConfig)
                .Save(Path.GetFileNameWithoutExtension(GatewayConst.ReloadConfigAskedActionFile));
        }

        /// <summary>
        /// True while asked actions wait for the service.
        /// </summary>
        public static bool ActionFilesExists
        {
            get
            {
                return Directory.Exists(GatewayConst.GatewayAskedActionsFolder) && Directory.GetFiles(GatewayConst.GatewayAskedActionsFolder, GatewayConst.JsonFilePattern).Any();
            }
        }

        public static void ClearAskedActionsFolder()
        {
            if (Directory.Exists(GatewayConst.GatewayAskedActionsFolder))
                foreach (string file in Directory.GetFiles(GatewayConst.GatewayAskedActionsFolder, GatewayConst.JsonFilePattern, SearchOption.AllDirectories))
                    File.Delete(file);
        }

        /// <summary>
        /// Item1 is the connection status and Item2 the service error flag of a details file
        /// (both false when the file is missing).
        /// </summary>
        public static Tuple<bool, bool> ReadConfigDetailsStatus(string detailsJsonPath)
        {
            GatewayDetails details = GatewayDetails.Load(detailsJsonPath);
            return Tuple.Create(details.GatewayStatus, details.ServiceError);
        }

        /// <summary>
        /// Writes one on/off flag, named as its GatewayConfig property, into the configuration
        /// file, leaving the file's other settings as they are.
        /// </summary>
        public static void SaveOnOffConfig(string propertyName, bool value)
        {
            GatewayConfig fileConfig = new GatewayConfig().Load();
            typeof(GatewayConfig).GetProperty(propertyName).SetValue(fileConfig, value);
            fileConfig.Save();
        }

        /// <summary>
        /// True when the folder exists and its content can be listed. On Windows a network folder
        /// is first connected with its credentials.
        /// </summary>
        public static bool CheckFolderAccess(string folderPath, bool useRemoteFolder, RemoteFolderParams credentials, out string errorText)
        {
            errorText = string.Empty;
            try
            {
                if (useRemoteFolder && credentials != null && Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    string user = string.IsNullOrEmpty(credentials.Domain) ? credentials.Login : credentials.Domain + "\\" + credentials.Login;
                    int result = WNetAddConnection2(new NetResource { RemoteName = folderPath }, credentials.Password, user, 0);
                    LogManager.Debug($"Connection to {folderPath} returned {result}", typeof(GatewayUtility));
                }

                if (!Directory.Exists(folderPath))
                {
                    errorText = Resource.GatewayUI_Absorption_FolderNotFound;
                    return false;
                }
                Directory.GetFileSystemEntries(folderPath);
                return true;
            }
            catch (Exception ex)
            {
                LogManager.Error("Folder not accessible: " + folderPath, typeof(GatewayUtility), ex);
                errorText = Resource.Gateway_RemoteFolderAccessError;
                return false;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class NetResource
        {
            public int Scope;
            public int Type = 1; // disk
            public int DisplayType;
            public int Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(NetResource netResource, string password, string userName, int flags);

        #region Windows service
        /// <summary>
        /// The installed service of that name, or null.
        /// </summary>
        public static ServiceController IsServiceInstalled(string serviceName)
        {
            return ServiceController.GetServices().FirstOrDefault(s => s.ServiceName == serviceName);
        }

        /// <summary>
        /// False as well when the service is not installed or cannot be queried.
        /// </summary>
        public static bool IsServiceRunning()
        {
            try
            {
                using (ServiceController service = new ServiceController(GatewayConst.GatewayServiceName))
                {
                    return service.Status == ServiceControllerStatus.Running;
                }
            }
            catch (Exception ex)
            {
                LogManager.Debug("Service status not available", typeof(GatewayUtility), ex);
                return false;
            }
        }

        public static void StartStoppedService()
        {
            using (ServiceController service = new ServiceController(GatewayConst.GatewayServiceName))
            {
                if (service.Status == ServiceControllerStatus.Stopped)
                {
                    LogManager.Info("Starting service " + GatewayConst.GatewayServiceName, typeof(GatewayUtility));
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(GatewayConst.ServiceTimeout));
                }
            }
        }

        public static void StopService()
        {
            using (ServiceController service = new ServiceController(GatewayConst.GatewayServiceName))
            {
                if (service.Status == ServiceControllerStatus.Running)
                {
                    LogManager.Info("Stopping service " + GatewayConst.GatewayServiceName, typeof(GatewayUtility));
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMilliseconds(GatewayConst.ServiceTimeout));
                }
            }
        }

        public static void RestartService()
        {
            StopService();
            StartStoppedService();
        }

        /// <summary>
        /// Sets the account the service runs under (WMI Win32_Service.Change); returns its return
        /// code, 0 on success. An account without domain is a local one.
        /// </summary>
        public static int ChangeServiceAccount(string domain, string user, string password, string serviceName)
        {
            string account = (string.IsNullOrEmpty(domain) ? "." : domain) + "\\" + user;
            using (ManagementObject service = new ManagementObject(new ManagementPath($"Win32_Service.Name='{serviceName}'")))
            {
                object[] parameters = { null, null, null, null, null, null, account, password, null, null, null };
                int result = Convert.ToInt32(service.InvokeMethod("Change", parameters));
                LogManager.Info($"Change service account {account} of {serviceName} returned {result}", typeof(GatewayUtility));
                return result;
            }
        }
        #endregion
    }
}
