/*
 * Holds the gateway's shared settings: service and process names, timeouts, retry and batch
 * limits, UI color names, language codes, default ports, folder names and URI templates. Literal
 * values are const; the paths are static fields built once at type initialization from the folder
 * of the assembly holding this class. Static initializers run in textual order, so each derived
 * path must stay below the fields it combines. Since these static fields are not readonly,
 * assigning one later does not update the paths already built from it.
 */
namespace GatewayCommon
{
    using System.IO;
    using System.Reflection;

    public class GatewayConst
    {
        // portal file
        private const string portalJsonFile = "PortalDetails.json";

        public const int DefaultNbDaysKeepDocs = 7;
        public const string GatewayServiceName = "OBGatewayService";
        public const string ServiceDescription = "Gateway Service";
        /// <summary>
        /// The leading backslash makes this a rooted relative path, which Path.Combine would return
        /// on its own, so it has to be appended to a folder by string concatenation.
        /// </summary>
        public const string GatewayServiceConfigFile = "\\GatewayService.exe.config";
        public const string GatewayUIConfigFile = "\\GatewayUI.exe.config";
        public const string OpenbeeApplicationName = "Hivedoc™ Gateway";
        public const string KMApplicationName = "Kestrel Gateway";
        public const string TorviniaApplicationName = "Tamarind Gateway";
        public const string GatewayProcessName = "GatewayUI";
        public const int ServiceTimeout = 30000;
        public const int RefreshInterval = 1000;
        public const int ErrorReconnectTimeout = 30;
        public const string SuccessColor = "Green";
        public const string ErrColor = "Red";
        public const string DefaultColor = "Black";
        public const string EndOfFile = "#EOF";
        public const int MaxTryTimesReadFile = 100;
        /// <summary>
        /// HH gives a 24-hour clock, and MM is the month while mm is the minutes.
        /// </summary>
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// jsonExtension is the suffix for names and comparisons, while JsonFilePattern is the
        /// wildcard form for directory searches.
        /// </summary>
        public const string jsonExtension = ".json";
        public const string JsonFilePattern = "*.json";
        public const string LangFr = "FR-FR";
        public const string LangEn = "EN-GB";
        public const string LangIt = "IT-IT";
        public const string LangDe = "DE-DE";
        public const string LangEs = "ES-ES";
        public const string LangPt = "PT-PT";
        public const string ProtocolHttp = "http";
        public const string ProtocolHttps = "https";
        /// <summary>
        /// HTTP defaults differ for the gateway and for Capture, and HTTPS uses the standard port
        /// 443.
        /// </summary>
        public const int DefaultPortHttp = 8000;
        public const int DefaultCapturePortHttp = 8090;
        public const int DefaultPortHttps = 443;
        public const long DefaultScriptTimeout = 60000L;
        public const string KeepAliveRequest = "keepalive";
        public const string FromCaptureRequest = "capture";
        public const string DefaultSageDLLPath = "C:\\Program Files (x86)\\Common Files\\Sage\\Objets métiers\\objets100c.dll";
        public const string SageOM_V5 = "5.00";
        public const string SageOM_V7 = "7.00";
        public const string SageOM_V72 = "7.20";
        public const string SageOM_V8 = "8.00";
        public const string SageOM_V9 = "9.00";
        public const string SageOM_V10 = "10.00";
        public const string SageOM_V11 = "11.00";
        public const string SageOM_V12 = "12.00";
        public const string SuccessFolder = "Success";
        public const string ErrorFolder = "Error";
        public const string UpdateFoldersConfigStatus = "UpdateFoldersConfigStatus";
        public const string UpdateGatewayConfigList = "UpdateGatewayConfigList";
        public const int StatusAllValue = 2;
        public const string PortalType = "portal";
        public const string CaptureType = "capture";
        public const string GatewaySourceProduct = "GATEWAY";

        /// <summary>
        /// A static string rather than a const, so it is read at runtime and sent with each
        /// document upload as the checksum algorithm name.
        /// </summary>
        public static string ChecksumAlgo = "SHA-256";
        public static string ApiKeyExpirationDate = "2208988861000";
        /// <summary>
        /// GetExecutingAssembly is the assembly that contains this class, so BinFolder is that
        /// library's folder, which need not be the launching executable's folder.
        /// </summary>
        public static string BinFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// The parent of BinFolder with a trailing backslash; for example, a BinFolder of
        /// ...\App\bin gives ...\App\ as BaseFolder.
        /// </summary>
        public static string BaseFolder = Path.GetDirectoryName(BinFolder) + "\\";
        public static string ConfigFileName = "OBGateway.config";
        public static string ConfigurationFolderName = "Configuration";
        public static string ConfigurationFolder = Path.Combine(BaseFolder, ConfigurationFolderName);
        /// <summary>
        /// Built from ConfigurationFolder and ConfigFileName, so both must stay declared above it.
        /// </summary>
        public static string ConfigFile = Path.Combine(ConfigurationFolder, ConfigFileName);
        public static string DefaultConfigurationFolder = Path.Combine(BaseFolder, "Default Config");
        public static string DefaultConfigFile = Path.Combine(DefaultConfigurationFolder, ConfigFileName);
        public static string MAEFileName = "BIJOU.MAE";
        public static string DefaultMAEFileName = Path.Combine(DefaultConfigurationFolder, MAEFileName);

        public static string GatewayDetailsFolder = Path.Combine(BaseFolder, "GatewayDetails");
        public static string CaptureDetailsFolder = Path.Combine(GatewayDetailsFolder, "CaptureDetails");
        public static string PortalDetailsFolder = Path.Combine(GatewayDetailsFolder, "PortalDetails");
        /// <summary>
        /// The portal details file sits directly in GatewayDetailsFolder, beside
        /// PortalDetailsFolder rather than inside it.
        /// </summary>
        public static string PortalDetailsFile = Path.Combine(GatewayDetailsFolder, portalJsonFile);


        public static string GatewayAskedActionsFolder = Path.Combine(BaseFolder, "GatewayAskedActions");
        public static string GatewayAskedActionsTempFolder = Path.Combine(GatewayAskedActionsFolder, "Temp");
        public static string ReloadConfigAskedActionFile = Path.Combine(GatewayAskedActionsFolder, "ReloadConfig.json");

        /// <summary>
        /// A format template: {0} is the host, {1} the sender id and {2} the token.
        /// </summary>
        public static string GatewayPortalUri = "wss://{0}/sqlConnector/?sender_id={1}&sender_type=gateway&token={2}";

        public static string GatewayPortalUriTest = "ws://localhost:55262/Portal";

        /// <summary>
        /// {0} is ws or wss, then host, port, sender id, token and version; GatewayCaptureApiKeyUri
        /// below is the same except that it sends api_key instead of token.
        /// </summary>
        public static string GatewayCaptureUri = "{0}://{1}:{2}/ws/websocket?sender_id={3}&token={4}&version={5}";

        public static string GatewayCaptureApiKeyUri = "{0}://{1}:{2}/ws/websocket?sender_id={3}&api_key={4}&version={5}";

        /// <summary>
        /// Plain and TLS WebSocket schemes, meant for slot {0} of the Capture URI templates.
        /// </summary>
        public static string wsProtocol = "ws";
        public static string wssProtocol = "wss";

        public static int DefaultProcessFoldersWaitTime = 5000;

        public static int DefaultTimeout = 100000;

        public static int MaxGatewayMessages = 500;

        public static int MaxParallelTasks = 30;

        public static int MaxResultLength = 500;

        public static string ProxyValidationAdress = "https://www.hivedoc.example";

        public static string OpenbeeLink = "https://www.hivedoc.example";

        public static string OpenbeeLinkLabel = "www.hivedoc.example";

        public static string UnderscoreSeparator = "_";

        public static string InProgressFolder = "InProgress";

        /// <summary>
        /// Folder for the history database, under BaseFolder like the other paths.
        /// </summary>
        public static string DatabaseFolder = Path.Combine(BaseFolder, "HistoricDB");
    }
}
