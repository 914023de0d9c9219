namespace GatewayCommon.Resources {
    /// <summary>
    ///   Une classe de ressource fortement typée, destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, comme ResXFileCodeGenerator.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new GatewayResourceManager("GatewayCommon.Resources.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Gateway_AllConfigs {
            get {
                return ResourceManager.GetString("Gateway_AllConfigs", resourceCulture);
            }
        }
        
        public static string Gateway_CaptureHelper_DEFAULT_ERROR {
            get {
                return ResourceManager.GetString("Gateway_CaptureHelper_DEFAULT_ERROR", resourceCulture);
            }
        }
        
        public static string Gateway_CaptureHelper_INVALID_LICENCE {
            get {
                return ResourceManager.GetString("Gateway_CaptureHelper_INVALID_LICENCE", resourceCulture);
            }
        }
        
        public static string Gateway_CaptureHelper_INVALID_SESSION {
            get {
                return ResourceManager.GetString("Gateway_CaptureHelper_INVALID_SESSION", resourceCulture);
            }
        }
        
        public static string Gateway_CaptureHelper_TOO_MANY_CONNECTION {
            get {
                return ResourceManager.GetString("Gateway_CaptureHelper_TOO_MANY_CONNECTION", resourceCulture);
            }
        }
        
        public static string Gateway_ConfigurationSavingError {
            get {
                return ResourceManager.GetString("Gateway_ConfigurationSavingError", resourceCulture);
            }
        }
        
        public static string Gateway_DmsHelper_DISABLED_ACCOUNT {
            get {
                return ResourceManager.GetString("Gateway_DmsHelper_DISABLED_ACCOUNT", resourceCulture);
            }
        }
        
        public static string Gateway_DmsHelper_Error_ACCESS_DENIED_HTTP_EXCEPTION {
            get {
                return ResourceManager.GetString("Gateway_DmsHelper_Error_ACCESS_DENIED_HTTP_EXCEPTION", resourceCulture);
            }
        }
        
        public static string Gateway_DmsHelper_Error_DefaultError {
            get {
                return ResourceManager.GetString("Gateway_DmsHelper_Error_DefaultError", resourceCulture);
            }
        }
        
        public static string Gateway_DmsHelper_Error_INTERNAL_ERROR {
            get {
                return ResourceManager.GetString("Gateway_DmsHelper_Error_INTERNAL_ERROR", resourceCulture);
            }
        }
        
        public static string Gateway_DmsHelper_Error_INVALID_REQUEST_PARAMETER {
            get {
                return ResourceManager.GetString("Gateway_DmsHelper_Error_INVALID_REQUEST_PARAMETER", resourceCulture);
            }
        }
        
        public static string Gateway_DmsHelper_Error_MAX_SESSIONS_EXCEEDED {
            get {
                return ResourceManager.GetString("Gateway_DmsHelper_Error_MAX_SESSIONS_EXCEEDED", resourceCulture);
            }
        }
        
        public static string Gateway_DmsHelper_Error_MAX_USER_EXCEEDED {
            get {
                return ResourceManager.GetString("Gateway_DmsHelper_Error_MAX_USER_EXCEEDED", resourceCulture);
            }
        }
        
        public static string Gateway_DmsHelper_Error_PERMISSION_DENIED {
            get {
                return ResourceManager.GetString("Gateway_DmsHelper_Error_PERMISSION_DENIED", resourceCulture);
            }
        }
        
        public static string Gateway_DmsHelper_Error_PLUGIN_NOT_AVAILABLE {
            get {
                return ResourceManager.GetString("Gateway_DmsHelper_Error_PLUGIN_NOT_AVAILABLE", resourceCulture);
            }
        }
        
        public static string Gateway_DmsHelper_Error_RESOURCE_NOTFOUND {
            get {
                return ResourceManager.GetString("Gateway_DmsHelper_Error_RESOURCE_NOTFOUND", resourceCulture);
            }
        }
        
        public static string Gateway_DmsHelper_WebException_CONNECTFAILURE {
            get {
                return ResourceManager.GetString("Gateway_DmsHelper_WebException_CONNECTFAILURE", resourceCulture);
            }
        }
        
        public static string Gateway_EditConfigName {
            get {
                return ResourceManager.GetString("Gateway_EditConfigName", resourceCulture);
            }
        }
        
        public static string Gateway_EmptyApiKey {
            get {
                return ResourceManager.GetString("Gateway_EmptyApiKey", resourceCulture);
            }
        }
        
        public static string Gateway_ExecuteOpenConnectionError {
            get {
                return ResourceManager.GetString("Gateway_ExecuteOpenConnectionError", resourceCulture);
            }
        }
        
        public static string Gateway_ExecuteOperationError {
            get {
                return ResourceManager.GetString("Gateway_ExecuteOperationError", resourceCulture);
            }
        }
        
        public static string Gateway_ExecuteRequestError {
            get {
                return ResourceManager.GetString("Gateway_ExecuteRequestError", resourceCulture);
            }
        }
        
        public static string Gateway_FieldsMandatoryNotEntered {
            get {
                return ResourceManager.GetString("Gateway_FieldsMandatoryNotEntered", resourceCulture);
            }
        }
        
        public static string Gateway_FolderCapture_ErrorSendDocument {
            get {
                return ResourceManager.GetString("Gateway_FolderCapture_ErrorSendDocument", resourceCulture);
            }
        }
        
        public static string Gateway_invalidRequestmessage {
            get {
                return ResourceManager.GetString("Gateway_invalidRequestmessage", resourceCulture);
            }
        }
        
        public static string Gateway_Message_FileDownload_ResponseError {
            get {
                return ResourceManager.GetString("Gateway_Message_FileDownload_ResponseError", resourceCulture);
            }
        }
        
        public static string Gateway_Message_FileDownload_ResponseSuccess {
            get {
                return ResourceManager.GetString("Gateway_Message_FileDownload_ResponseSuccess", resourceCulture);
            }
        }
        
        public static string Gateway_MessageGatewayStarting {
            get {
                return ResourceManager.GetString("Gateway_MessageGatewayStarting", resourceCulture);
            }
        }
        
        public static string Gateway_MessageGatewayStoped {
            get {
                return ResourceManager.GetString("Gateway_MessageGatewayStoped", resourceCulture);
            }
        }
        
        public static string Gateway_MessageReceivedOperation {
            get {
                return ResourceManager.GetString("Gateway_MessageReceivedOperation", resourceCulture);
            }
        }
        
        public static string Gateway_MessageReceivedRequest {
            get {
                return ResourceManager.GetString("Gateway_MessageReceivedRequest", resourceCulture);
            }
        }
        
        public static string Gateway_MessageReconnectionHappened {
            get {
                return ResourceManager.GetString("Gateway_MessageReconnectionHappened", resourceCulture);
            }
        }
        
        public static string Gateway_MessageSageExport_Error {
            get {
                return ResourceManager.GetString("Gateway_MessageSageExport_Error", resourceCulture);
            }
        }
        
        public static string Gateway_MessageSageExport_ExportedAccount {
            get {
                return ResourceManager.GetString("Gateway_MessageSageExport_ExportedAccount", resourceCulture);
            }
        }
        
        public static string Gateway_MessageSageExport_FailedAccount {
            get {
                return ResourceManager.GetString("Gateway_MessageSageExport_FailedAccount", resourceCulture);
            }
        }
        
        public static string Gateway_MessageSageExport_Success {
            get {
                return ResourceManager.GetString("Gateway_MessageSageExport_Success", resourceCulture);
            }
        }
        
        public static string Gateway_MessageSageExport_TotalAccount {
            get {
                return ResourceManager.GetString("Gateway_MessageSageExport_TotalAccount", resourceCulture);
            }
        }
        
        public static string Gateway_MultiSelectComboBox_AllItem {
            get {
                return ResourceManager.GetString("Gateway_MultiSelectComboBox_AllItem", resourceCulture);
            }
        }
        
        public static string Gateway_NoApiKeyFound {
            get {
                return ResourceManager.GetString("Gateway_NoApiKeyFound", resourceCulture);
            }
        }
        
        public static string Gateway_PortalClientNotFound {
            get {
                return ResourceManager.GetString("Gateway_PortalClientNotFound", resourceCulture);
            }
        }
        
        public static string Gateway_PortalConfigName {
            get {
                return ResourceManager.GetString("Gateway_PortalConfigName", resourceCulture);
            }
        }
        
        public static string Gateway_ReconnectionMessage {
            get {
                return ResourceManager.GetString("Gateway_ReconnectionMessage", resourceCulture);
            }
        }
        
        public static string Gateway_RemoteFolderAccessError {
            get {
                return ResourceManager.GetString("Gateway_RemoteFolderAccessError", resourceCulture);
            }
        }
        
        public static string Gateway_RestMethods_Authenticate_Error_IncorrectPassword {
            get {
                return ResourceManager.GetString("Gateway_RestMethods_Authenticate_Error_IncorrectPassword", resourceCulture);
            }
        }
        
        public static string Gateway_SageOMDLLNotFound {
            get {
                return ResourceManager.GetString("Gateway_SageOMDLLNotFound", resourceCulture);
            }
        }
        
        public static string Gateway_SendError {
            get {
                return ResourceManager.GetString("Gateway_SendError", resourceCulture);
            }
        }
        
        public static string Gateway_SendResponse {
            get {
                return ResourceManager.GetString("Gateway_SendResponse", resourceCulture);
            }
        }
        
        public static string Gateway_ServiceNotRunning {
            get {
                return ResourceManager.GetString("Gateway_ServiceNotRunning", resourceCulture);
            }
        }
        
        public static string Gateway_TitleConfigurationPreferences {
            get {
                return ResourceManager.GetString("Gateway_TitleConfigurationPreferences", resourceCulture);
            }
        }
        
        public static string Gateway_WebException_ConnectFailure {
            get {
                return ResourceManager.GetString("Gateway_WebException_ConnectFailure", resourceCulture);
            }
        }
        
        public static string Gateway_WebException_NameResolutionFailure {
            get {
                return ResourceManager.GetString("Gateway_WebException_NameResolutionFailure", resourceCulture);
            }
        }
        
        public static string Gateway_WebException_Timeout {
            get {
                return ResourceManager.GetString("Gateway_WebException_Timeout", resourceCulture);
            }
        }
        
        public static string GatewayCapture_Configuration_MultiInstance {
            get {
                return ResourceManager.GetString("GatewayCapture_Configuration_MultiInstance", resourceCulture);
            }
        }
        
        public static string GatewayCapture_Configuration_NotFound {
            get {
                return ResourceManager.GetString("GatewayCapture_Configuration_NotFound", resourceCulture);
            }
        }
        
        public static string GatewayCapture_FolderConfiguration {
            get {
                return ResourceManager.GetString("GatewayCapture_FolderConfiguration", resourceCulture);
            }
        }
        
        public static string GatewayCapture_FolderConfiguration_Description {
            get {
                return ResourceManager.GetString("GatewayCapture_FolderConfiguration_Description", resourceCulture);
            }
        }
        
        public static string GatewayCapture_NetworkConfig {
            get {
                return ResourceManager.GetString("GatewayCapture_NetworkConfig", resourceCulture);
            }
        }
        
        public static string GatewayCapture_NetworkConfigDomain {
            get {
                return ResourceManager.GetString("GatewayCapture_NetworkConfigDomain", resourceCulture);
            }
        }
        
        public static string GatewayCapture_NetworkConfigPassword {
            get {
                return ResourceManager.GetString("GatewayCapture_NetworkConfigPassword", resourceCulture);
            }
        }
        
        public static string GatewayCapture_NetworkConfigUsername {
            get {
                return ResourceManager.GetString("GatewayCapture_NetworkConfigUsername", resourceCulture);
            }
        }
        
        public static string GatewayCapture_SelectFolder {
            get {
                return ResourceManager.GetString("GatewayCapture_SelectFolder", resourceCulture);
            }
        }
        
        public static string GatewayCapture_TooltipNetworkFolder {
            get {
                return ResourceManager.GetString("GatewayCapture_TooltipNetworkFolder", resourceCulture);
            }
        }
        
        public static string GatewayCaptureMultiInstance_TooltipAddInstance {
            get {
                return ResourceManager.GetString("GatewayCaptureMultiInstance_TooltipAddInstance", resourceCulture);
            }
        }
        
        public static string GatewayHistoricUI_Desplay_per_Page {
            get {
                return ResourceManager.GetString("GatewayHistoricUI_Desplay_per_Page", resourceCulture);
            }
        }
        
        public static string GatewayHistoricUI_HistoricError {
            get {
                return ResourceManager.GetString("GatewayHistoricUI_HistoricError", resourceCulture);
            }
        }
        
        public static string GatewayHistoricUI_HistoricMovingFileError {
            get {
                return ResourceManager.GetString("GatewayHistoricUI_HistoricMovingFileError", resourceCulture);
            }
        }
        
        public static string GatewayHistoricUI_HistoricMovingFileMessage {
            get {
                return ResourceManager.GetString("GatewayHistoricUI_HistoricMovingFileMessage", resourceCulture);
            }
        }
        
        public static string GatewayHistoricUI_HistoricMovingFilesError {
            get {
                return ResourceManager.GetString("GatewayHistoricUI_HistoricMovingFilesError", resourceCulture);
            }
        }
        
        public static string GatewayHistoricUI_HistoricMovingFilesMessage {
            get {
                return ResourceManager.GetString("GatewayHistoricUI_HistoricMovingFilesMessage", resourceCulture);
            }
        }
        
        public static string GatewayHistoricUI_HistoricNoFileTreatmentMessage {
            get {
                return ResourceManager.GetString("GatewayHistoricUI_HistoricNoFileTreatmentMessage", resourceCulture);
            }
        }
        
        public static string GatewayHistoricUI_ItemsPerPage {
            get {
                return ResourceManager.GetString("GatewayHistoricUI_ItemsPerPage", resourceCulture);
            }
        }
        
        public static string GatewayPortalMultiInstance_TooltipAddInstance {
            get {
                return ResourceManager.GetString("GatewayPortalMultiInstance_TooltipAddInstance", resourceCulture);
            }
        }
        
        public static string GatewayUI_About {
            get {
                return ResourceManager.GetString("GatewayUI_About", resourceCulture);
            }
        }
        
        public static string GatewayUI_Absorption_BuyerError {
            get {
                return ResourceManager.GetString("GatewayUI_Absorption_BuyerError", resourceCulture);
            }
        }
        
        public static string GatewayUI_Absorption_Capture_Info {
            get {
                return ResourceManager.GetString("GatewayUI_Absorption_Capture_Info", resourceCulture);
            }
        }
        
        public static string GatewayUI_Absorption_DeactivationSuccessConfig {
            get {
                return ResourceManager.GetString("GatewayUI_Absorption_DeactivationSuccessConfig", resourceCulture);
            }
        }
        
        public static string GatewayUI_Absorption_FolderError {
            get {
                return ResourceManager.GetString("GatewayUI_Absorption_FolderError", resourceCulture);
            }
        }
        
        public static string GatewayUI_Absorption_FolderNotFound {
            get {
                return ResourceManager.GetString("GatewayUI_Absorption_FolderNotFound", resourceCulture);
            }
        }
        
        public static string GatewayUI_Absorption_GetBuyersError {
            get {
                return ResourceManager.GetString("GatewayUI_Absorption_GetBuyersError", resourceCulture);
            }
        }
        
        public static string GatewayUI_Absorption_SuccessConfig {
            get {
                return ResourceManager.GetString("GatewayUI_Absorption_SuccessConfig", resourceCulture);
            }
        }
        
        public static string GatewayUI_AbsorptionCapture {
            get {
                return ResourceManager.GetString("GatewayUI_AbsorptionCapture", resourceCulture);
            }
        }
        
        public static string GatewayUI_AdvancedConfiguration {
            get {
                return ResourceManager.GetString("GatewayUI_AdvancedConfiguration", resourceCulture);
            }
        }
        
        public static string GatewayUI_Capture {
            get {
                return ResourceManager.GetString("GatewayUI_Capture", resourceCulture);
            }
        }
        
        public static string GatewayUI_CaptureConfig {
            get {
                return ResourceManager.GetString("GatewayUI_CaptureConfig", resourceCulture);
            }
        }
        
        public static string GatewayUI_CaptureServiceDomain {
            get {
                return ResourceManager.GetString("GatewayUI_CaptureServiceDomain", resourceCulture);
            }
        }
        
        public static string GatewayUI_CaptureServiceUser {
            get {
                return ResourceManager.GetString("GatewayUI_CaptureServiceUser", resourceCulture);
            }
        }
        
        public static string GatewayUI_Close_FolderConfiguration {
            get {
                return ResourceManager.GetString("GatewayUI_Close_FolderConfiguration", resourceCulture);
            }
        }
        
        public static string GatewayUI_ComboboxStatus_All {
            get {
                return ResourceManager.GetString("GatewayUI_ComboboxStatus_All", resourceCulture);
            }
        }
        
        public static string GatewayUI_ComboboxStatus_Error {
            get {
                return ResourceManager.GetString("GatewayUI_ComboboxStatus_Error", resourceCulture);
            }
        }
        
        public static string GatewayUI_ComboboxStatus_Success {
            get {
                return ResourceManager.GetString("GatewayUI_ComboboxStatus_Success", resourceCulture);
            }
        }
        
        public static string GatewayUI_ConfigDelete {
            get {
                return ResourceManager.GetString("GatewayUI_ConfigDelete", resourceCulture);
            }
        }
        
        public static string GatewayUI_ConfigSave {
            get {
                return ResourceManager.GetString("GatewayUI_ConfigSave", resourceCulture);
            }
        }
        
        public static string GatewayUI_Configuration_Absorption {
            get {
                return ResourceManager.GetString("GatewayUI_Configuration_Absorption", resourceCulture);
            }
        }
        
        public static string GatewayUI_Configuration_DeleteConfigurationConfirmation {
            get {
                return ResourceManager.GetString("GatewayUI_Configuration_DeleteConfigurationConfirmation", resourceCulture);
            }
        }
        
        public static string GatewayUI_Configuration_DeleteConfigurationConfirmationQuestion {
            get {
                return ResourceManager.GetString("GatewayUI_Configuration_DeleteConfigurationConfirmationQuestion", resourceCulture);
            }
        }
        
        public static string GatewayUI_ConfigurationAlreadyExist {
            get {
                return ResourceManager.GetString("GatewayUI_ConfigurationAlreadyExist", resourceCulture);
            }
        }
        
        public static string GatewayUI_ConfigurationNameAlreadyExist {
            get {
                return ResourceManager.GetString("GatewayUI_ConfigurationNameAlreadyExist", resourceCulture);
            }
        }
        
        public static string GatewayUI_Configurations {
            get {
                return ResourceManager.GetString("GatewayUI_Configurations", resourceCulture);
            }
        }
        
        public static string GatewayUI_ConfigurationSuccessufulySaved {
            get {
                return ResourceManager.GetString("GatewayUI_ConfigurationSuccessufulySaved", resourceCulture);
            }
        }
        
        public static string GatewayUI_ConfigureAccountService {
            get {
                return ResourceManager.GetString("GatewayUI_ConfigureAccountService", resourceCulture);
            }
        }
        
        public static string GatewayUI_ConfigureAccountServiceTooltip {
            get {
                return ResourceManager.GetString("GatewayUI_ConfigureAccountServiceTooltip", resourceCulture);
            }
        }
        
        public static string GatewayUI_ConfigureCaptureAccountService {
            get {
                return ResourceManager.GetString("GatewayUI_ConfigureCaptureAccountService", resourceCulture);
            }
        }
        
        public static string GatewayUI_ConnectAll {
            get {
                return ResourceManager.GetString("GatewayUI_ConnectAll", resourceCulture);
            }
        }
        
        public static string GatewayUI_ConnectAllTooltip {
            get {
                return ResourceManager.GetString("GatewayUI_ConnectAllTooltip", resourceCulture);
            }
        }
        
        public static string GatewayUI_ConnectedConfigurationInfo {
            get {
                return ResourceManager.GetString("GatewayUI_ConnectedConfigurationInfo", resourceCulture);
            }
        }
        
        public static string GatewayUI_ConnectedStatus {
            get {
                return ResourceManager.GetString("GatewayUI_ConnectedStatus", resourceCulture);
            }
        }
        
        public static string GatewayUI_CopyGatewayIdTooltip {
            get {
                return ResourceManager.GetString("GatewayUI_CopyGatewayIdTooltip", resourceCulture);
            }
        }
        
        public static string GatewayUI_DebugMode {
            get {
                return ResourceManager.GetString("GatewayUI_DebugMode", resourceCulture);
            }
        }
        
        public static string GatewayUI_DesactivatedConfigurationInfo {
            get {
                return ResourceManager.GetString("GatewayUI_DesactivatedConfigurationInfo", resourceCulture);
            }
        }
        
        public static string GatewayUI_DesactivatedTabItemInfo {
            get {
                return ResourceManager.GetString("GatewayUI_DesactivatedTabItemInfo", resourceCulture);
            }
        }
        
        public static string GatewayUI_Details_Title {
            get {
                return ResourceManager.GetString("GatewayUI_Details_Title", resourceCulture);
            }
        }
        
        public static string GatewayUI_DisconnectAll {
            get {
                return ResourceManager.GetString("GatewayUI_DisconnectAll", resourceCulture);
            }
        }
        
        public static string GatewayUI_DisconnectAllTooltip {
            get {
                return ResourceManager.GetString("GatewayUI_DisconnectAllTooltip", resourceCulture);
            }
        }
        
        public static string GatewayUI_Error {
            get {
                return ResourceManager.GetString("GatewayUI_Error", resourceCulture);
            }
        }
        
        public static string GatewayUI_ErrorConfigureCaptureAccountService {
            get {
                return ResourceManager.GetString("GatewayUI_ErrorConfigureCaptureAccountService", resourceCulture);
            }
        }
        
        public static string GatewayUI_ErrorConnectionServer {
            get {
                return ResourceManager.GetString("GatewayUI_ErrorConnectionServer", resourceCulture);
            }
        }
        
        public static string GatewayUI_ErrorFolderCommonBetween_Configurations {
            get {
                return ResourceManager.GetString("GatewayUI_ErrorFolderCommonBetween_Configurations", resourceCulture);
            }
        }
        
        public static string GatewayUI_ErrorLoadingConfiguration {
            get {
                return ResourceManager.GetString("GatewayUI_ErrorLoadingConfiguration", resourceCulture);
            }
        }
        
        public static string GatewayUI_ErrorRestartService {
            get {
                return ResourceManager.GetString("GatewayUI_ErrorRestartService", resourceCulture);
            }
        }
        
        public static string GatewayUI_FieldMandatory {
            get {
                return ResourceManager.GetString("GatewayUI_FieldMandatory", resourceCulture);
            }
        }
        
        public static string GatewayUI_GatewayID {
            get {
                return ResourceManager.GetString("GatewayUI_GatewayID", resourceCulture);
            }
        }
        
        public static string GatewayUI_GatewayState {
            get {
                return ResourceManager.GetString("GatewayUI_GatewayState", resourceCulture);
            }
        }
        
        public static string GatewayUI_HideLoaderToolTip {
            get {
                return ResourceManager.GetString("GatewayUI_HideLoaderToolTip", resourceCulture);
            }
        }
        
        public static string GatewayUI_Historique {
            get {
                return ResourceManager.GetString("GatewayUI_Historique", resourceCulture);
            }
        }
        
        public static string GatewayUI_InvalidValue {
            get {
                return ResourceManager.GetString("GatewayUI_InvalidValue", resourceCulture);
            }
        }
        
        public static string GatewayUI_labelAccountParametres {
            get {
                return ResourceManager.GetString("GatewayUI_labelAccountParametres", resourceCulture);
            }
        }
        
        public static string GatewayUI_labelCopyright {
            get {
                return ResourceManager.GetString("GatewayUI_labelCopyright", resourceCulture);
            }
        }
        
        public static string GatewayUI_labelGateway {
            get {
                return ResourceManager.GetString("GatewayUI_labelGateway", resourceCulture);
            }
        }
        
        public static string GatewayUI_LangDe {
            get {
                return ResourceManager.GetString("GatewayUI_LangDe", resourceCulture);
            }
        }
        
        public static string GatewayUI_LangEn {
            get {
                return ResourceManager.GetString("GatewayUI_LangEn", resourceCulture);
            }
        }
        
        public static string GatewayUI_LangEs {
            get {
                return ResourceManager.GetString("GatewayUI_LangEs", resourceCulture);
            }
        }
        
        public static string GatewayUI_LangFr {
            get {
                return ResourceManager.GetString("GatewayUI_LangFr", resourceCulture);
            }
        }
        
        public static string GatewayUI_LangIt {
            get {
                return ResourceManager.GetString("GatewayUI_LangIt", resourceCulture);
            }
        }
        
        public static string GatewayUI_LangPt {
            get {
                return ResourceManager.GetString("GatewayUI_LangPt", resourceCulture);
            }
        }
        
        public static string GatewayUI_Language {
            get {
                return ResourceManager.GetString("GatewayUI_Language", resourceCulture);
            }
        }
        
        public static string GatewayUI_MessageBoxTitleInformation {
            get {
                return ResourceManager.GetString("GatewayUI_MessageBoxTitleInformation", resourceCulture);
            }
        }
        
        public static string GatewayUI_MessageRestartApplication {
            get {
                return ResourceManager.GetString("GatewayUI_MessageRestartApplication", resourceCulture);
            }
        }
        
        public static string GatewayUI_No {
            get {
                return ResourceManager.GetString("GatewayUI_No", resourceCulture);
            }
        }
        
        public static string GatewayUI_NonConnectedStatus {
            get {
                return ResourceManager.GetString("GatewayUI_NonConnectedStatus", resourceCulture);
            }
        }
        
        public static string GatewayUI_PopUpEdit_DoNotShow {
            get {
                return ResourceManager.GetString("GatewayUI_PopUpEdit_DoNotShow", resourceCulture);
            }
        }
        
        public static string GatewayUI_PopUpEdit_Information {
            get {
                return ResourceManager.GetString("GatewayUI_PopUpEdit_Information", resourceCulture);
            }
        }
        
        public static string GatewayUI_PopUpEdit_Ok {
            get {
                return ResourceManager.GetString("GatewayUI_PopUpEdit_Ok", resourceCulture);
            }
        }
        
        public static string GatewayUI_Portal {
            get {
                return ResourceManager.GetString("GatewayUI_Portal", resourceCulture);
            }
        }
        
        public static string GatewayUI_PortalConfig {
            get {
                return ResourceManager.GetString("GatewayUI_PortalConfig", resourceCulture);
            }
        }
        
        public static string GatewayUI_PortalConfigPort {
            get {
                return ResourceManager.GetString("GatewayUI_PortalConfigPort", resourceCulture);
            }
        }
        
        public static string GatewayUI_PortalConfiguration {
            get {
                return ResourceManager.GetString("GatewayUI_PortalConfiguration", resourceCulture);
            }
        }
        
        public static string GatewayUI_PortalConfigureProxy {
            get {
                return ResourceManager.GetString("GatewayUI_PortalConfigureProxy", resourceCulture);
            }
        }
        
        public static string GatewayUI_PortalPassword {
            get {
                return ResourceManager.GetString("GatewayUI_PortalPassword", resourceCulture);
            }
        }
        
        public static string GatewayUI_PortalProxyAuthentication {
            get {
                return ResourceManager.GetString("GatewayUI_PortalProxyAuthentication", resourceCulture);
            }
        }
        
        public static string GatewayUI_PortalProxyConfiguration {
            get {
                return ResourceManager.GetString("GatewayUI_PortalProxyConfiguration", resourceCulture);
            }
        }
        
        public static string GatewayUI_PortalProxyLogin {
            get {
                return ResourceManager.GetString("GatewayUI_PortalProxyLogin", resourceCulture);
            }
        }
        
        public static string GatewayUI_PortalProxyPassword {
            get {
                return ResourceManager.GetString("GatewayUI_PortalProxyPassword", resourceCulture);
            }
        }
        
        public static string GatewayUI_PortalURLOrIP {
            get {
                return ResourceManager.GetString("GatewayUI_PortalURLOrIP", resourceCulture);
            }
        }
        
        public static string GatewayUI_PortalUsername {
            get {
                return ResourceManager.GetString("GatewayUI_PortalUsername", resourceCulture);
            }
        }
        
        public static string GatewayUI_PreferencesNbMessage {
            get {
                return ResourceManager.GetString("GatewayUI_PreferencesNbMessage", resourceCulture);
            }
        }
        
        public static string GatewayUI_ProxyAddress {
            get {
                return ResourceManager.GetString("GatewayUI_ProxyAddress", resourceCulture);
            }
        }
        
        public static string GatewayUI_ProxyAutoDetect {
            get {
                return ResourceManager.GetString("GatewayUI_ProxyAutoDetect", resourceCulture);
            }
        }
        
        public static string GatewayUI_ProxyConfigureManually {
            get {
                return ResourceManager.GetString("GatewayUI_ProxyConfigureManually", resourceCulture);
            }
        }
        
        public static string GatewayUI_ProxyConnectFailure {
            get {
                return ResourceManager.GetString("GatewayUI_ProxyConnectFailure", resourceCulture);
            }
        }
        
        public static string GatewayUI_RestarService {
            get {
                return ResourceManager.GetString("GatewayUI_RestarService", resourceCulture);
            }
        }
        
        public static string GatewayUI_ServerAddress {
            get {
                return ResourceManager.GetString("GatewayUI_ServerAddress", resourceCulture);
            }
        }
        
        public static string GatewayUI_StatusAbsorption {
            get {
                return ResourceManager.GetString("GatewayUI_StatusAbsorption", resourceCulture);
            }
        }
        
        public static string GatewayUI_StatusAbsorptionKO {
            get {
                return ResourceManager.GetString("GatewayUI_StatusAbsorptionKO", resourceCulture);
            }
        }
        
        public static string GatewayUI_StatusAbsorptionOK {
            get {
                return ResourceManager.GetString("GatewayUI_StatusAbsorptionOK", resourceCulture);
            }
        }
        
        public static string GatewayUI_StatusConfiguration {
            get {
                return ResourceManager.GetString("GatewayUI_StatusConfiguration", resourceCulture);
            }
        }
        
        public static string GatewayUI_StatusConfigurationKO {
            get {
                return ResourceManager.GetString("GatewayUI_StatusConfigurationKO", resourceCulture);
            }
        }
        
        public static string GatewayUI_StatusConfigurationOK {
            get {
                return ResourceManager.GetString("GatewayUI_StatusConfigurationOK", resourceCulture);
            }
        }
        
        public static string GatewayUI_StopService {
            get {
                return ResourceManager.GetString("GatewayUI_StopService", resourceCulture);
            }
        }
        
        public static string GatewayUI_WindowsFolder {
            get {
                return ResourceManager.GetString("GatewayUI_WindowsFolder", resourceCulture);
            }
        }
        
        public static string GatewayUI_Yes {
            get {
                return ResourceManager.GetString("GatewayUI_Yes", resourceCulture);
            }
        }
        
        public static string Gatewway_Exception_RequestMissingInformations {
            get {
                return ResourceManager.GetString("Gatewway_Exception_RequestMissingInformations", resourceCulture);
            }
        }
        
        public static string Gatewway_Exception_RequestUndefinedType {
            get {
                return ResourceManager.GetString("Gatewway_Exception_RequestUndefinedType", resourceCulture);
            }
        }
        
        public static string HistoricUI_CaptureBayers {
            get {
                return ResourceManager.GetString("HistoricUI_CaptureBayers", resourceCulture);
            }
        }
        
        public static string HistoricUI_Configuration {
            get {
                return ResourceManager.GetString("HistoricUI_Configuration", resourceCulture);
            }
        }
        
        public static string HistoricUI_Date {
            get {
                return ResourceManager.GetString("HistoricUI_Date", resourceCulture);
            }
        }
        
        public static string HistoricUI_DocumentPath {
            get {
                return ResourceManager.GetString("HistoricUI_DocumentPath", resourceCulture);
            }
        }
        
        public static string HistoricUI_Error {
            get {
                return ResourceManager.GetString("HistoricUI_Error", resourceCulture);
            }
        }
        
        public static string HistoricUI_FirstPage {
            get {
                return ResourceManager.GetString("HistoricUI_FirstPage", resourceCulture);
            }
        }
        
        public static string HistoricUI_HistoricTitle {
            get {
                return ResourceManager.GetString("HistoricUI_HistoricTitle", resourceCulture);
            }
        }
        
        public static string HistoricUI_LastPage {
            get {
                return ResourceManager.GetString("HistoricUI_LastPage", resourceCulture);
            }
        }
        
        public static string HistoricUI_NextPage {
            get {
                return ResourceManager.GetString("HistoricUI_NextPage", resourceCulture);
            }
        }
        
        public static string HistoricUI_PreviewsPage {
            get {
                return ResourceManager.GetString("HistoricUI_PreviewsPage", resourceCulture);
            }
        }
        
        public static string HistoricUI_ReadOnlyError {
            get {
                return ResourceManager.GetString("HistoricUI_ReadOnlyError", resourceCulture);
            }
        }
        
        public static string HistoricUI_Refresh {
            get {
                return ResourceManager.GetString("HistoricUI_Refresh", resourceCulture);
            }
        }
        
        public static string HistoricUI_ResendDocumentError {
            get {
                return ResourceManager.GetString("HistoricUI_ResendDocumentError", resourceCulture);
            }
        }
        
        public static string HistoricUI_Status {
            get {
                return ResourceManager.GetString("HistoricUI_Status", resourceCulture);
            }
        }
        
        public static string HistoricUI_traitement {
            get {
                return ResourceManager.GetString("HistoricUI_traitement", resourceCulture);
            }
        }
        
        public static string LoaderContent {
            get {
                return ResourceManager.GetString("LoaderContent", resourceCulture);
            }
        }
    }
}
