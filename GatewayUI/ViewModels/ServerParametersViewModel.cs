/*
 * Backs the settings panel for one server kind, Capture or Portal, fixed at construction. It lists
 * the stored server configurations sorted by address and copies the selected one into bindable
 * fields, then validates and saves edits or deletes entries. Selecting an entry drives most of the
 * flow: the SelectedServerConfig setter fills the form, starts a connection check and, for
 * Capture, shows absorption-folder status. Saves and later status checks run on two
 * BackgroundWorkers that show the main window loader, while changes to the bound list and message
 * boxes go back through the dispatcher. Stored data lives in the shared
 * GatewayConfig.GatewayConfigInstance; successful saves and deletes write it through Save and
 * announce the change through the messenger.
 */
namespace GatewayUI.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;

    using GatewayCommon;
    using GatewayCommon.Configuration;
    using GatewayCommon.Helper;
    using GatewayCommon.Models.Gateway;
    using GatewayCommon.Resources;
    using GatewayCommon.Utility;

    using GatewayUI.Views.Windows;

    /// <summary>
    /// The server parameters view model.
    /// </summary>
    public class ServerParametersViewModel : GalaSoft.MvvmLight.ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>  
        /// Save configuration background worker
        /// </summary>  

        private readonly BackgroundWorker SaveConfigurationWorker = new BackgroundWorker();

        /// <summary>  
        /// Check configuration status background worker
        /// </summary> 

        private BackgroundWorker CheckConfigurationStatusWorker;

        /// <summary>  
        /// Absorption capture window object 
        /// </summary>

        private AbsorptionCaptureWindow _absorptionCaptureWindow;

        /// <summary>  
        /// Show save information message object 
        /// </summary>

        private ShowSaveInfoMsgPopUp _showSaveInfoMsgPopUp;

        /// <summary>  
        /// Is first load boolean 
        /// </summary> 

        private bool isFirstLoad;

        /// <summary>  
        /// The gateway view model 
        /// </summary>

        private GatewayViewModel gatewayVM;

        /// <summary>  
        /// Tooltip configuration to set in Add New Config button
        /// </summary> 

        private string _tooltipAddNewConfig;

        /// <summary>  
        /// True to show config name text box and false otherwise
        /// </summary> 

        private bool _isConfigNameVisible;

        /// <summary>  
        /// The Config name
        /// </summary> 

        private string configName;

        /// <summary>
        /// The import sleeping account
        /// </summary>
        private bool importSleepingAccounts;

        /// <summary>  
        /// The Server name
        /// </summary> 

        private string _serverName;

        /// <summary>  
        /// The port
        /// </summary> 

        private int? _port;

        /// <summary>  
        /// The user name (for login)
        /// </summary> 

        private string _userName;

        /// <summary>  
        /// The password text (for login)
        /// </summary> 

        private string _passwordPortal;

        /// <summary>  
        /// The protocol sent to ws
        /// </summary> 

        private string _selectedProtocol;

        /// <summary>
        /// Indicates if the server configuration is ok
        /// </summary>
        private Visibility isConfigurationOK = Visibility.Collapsed;

        /// <summary>
        /// Indicates if the server configuration is ko
        /// </summary>
        private Visibility isConfigurationKO;

        /// <summary>
        /// Indicates if the absorbtion is ok
        /// </summary>
        private Visibility _isAbsorptionOK = Visibility.Collapsed;

        /// <summary>
        /// Indicates if the absorbtion is ko
        /// </summary> 
        private Visibility _isAbsorptionKO = Visibility.Collapsed;

        /// <summary>
        /// Indicates if the server EDIT toggle button is enabled only if a server is selected
        /// </summary> 
        private bool _isEnabled;

        /// <summary>
        /// Indicates if the server DELETE toggle button is enabled only if a server is selected
        /// </summary>
        private bool _isDeleteEnabled;

        /// <summary>
        /// Indicates if the server absorbtion toggle button is enabled only if a server is selected and it's a capture
        /// </summary>
        private bool _isOpenAbsorptionWindowEnabled;

        /// <summary>  
        /// The current selected value (its for visibility of absorbtion button) 
        /// </summary>
        private Visibility _isAbsorptionVisible = Visibility.Visible;

        /// <summary>  
        /// The portal address error message visibility
        /// </summary> 

        private Visibility _portalAddressErrorMessageVisibility = Visibility.Collapsed;

        /// <summary>  
        /// The user name error message visibility
        /// </summary>
        private Visibility _usernameErrorMessageVisibility = Visibility.Collapsed;

        /// <summary>  
        /// The password error message visibility
        /// </summary>
        private Visibility _passwordErrorMessageVisibility = Visibility.Collapsed;

        /// <summary>  
        /// The port message visibility
        /// </summary>
        private Visibility _portErrorMessageVisibility = Visibility.Collapsed;

        /// <summary>  
        /// The begin of the tooltip configuration messsage
        /// </summary> 

        private string _tooltipConfigutation;

        /// <summary>
        /// Indicates the selected server config
        /// </summary>
        private ServerConfigLight _selectedServerConfig;

        /// <summary>
        /// All server configurations
        /// </summary>
        private ObservableCollection<ServerConfigLight> _serverConfigs = new ObservableCollection<ServerConfigLight>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerParametersViewModel"/> class.
        /// </summary>
        /// <param name="serverType">Server Type Capture or Portal sage</param>
        /// <param name="gwVM"> Gateway View Model </param>
        public ServerParametersViewModel(GatewayEnum.ServerType serverType, GatewayViewModel gwVM)
        {
            // The server type is set first and never changes afterwards; every later choice
            // between Capture and Portal behaviour reads it, including the check a few lines
            // below.
            _serverType = serverType;
            // Commands are created here so the view can bind to them as soon as the instance
            // exists; SaveConfiguration is typed on object and receives the command parameter, the
            // others take none.
            DoNothingCommand = new RelayCommand(Donothing);
            SaveConfiguration = new RelayCommand<object>(DoSaveConfiguration);
            AddNewConfiguration = new RelayCommand(DoAddNewConfiguration);
            DeleteConfiguration = new RelayCommand(DoDeleteConfiguration);
            OpenAbsorptionWindow = new RelayCommand(DoOpenAbsorptionWindow);
            ConfigNameVisibilityCommand = new RelayCommand(ConfigNameVisibility);

            // Kept for the life of this instance: loader visibility, the configuration lock flags
            // read by TooltipConfiguration, form fill and reset, and the main window used as
            // message box owner all come from it.
            gatewayVM = gwVM;

            // Portal entries have no absorption folders, so the absorption button is hidden for
            // that type only; Capture keeps the field's default of Visible.
            if (_serverType == GatewayEnum.ServerType.Portal)
            {
                IsAbsorptionVisible = Visibility.Collapsed;
                TooltipAddNewConfig = Resource.GatewayPortalMultiInstance_TooltipAddInstance;
            }
            else
            {
                TooltipAddNewConfig = Resource.GatewayCaptureMultiInstance_TooltipAddInstance;
            }

            // Register to notification messenger
            MessengerInstance.Register<NotificationMessage>(this, ExecuteNotifMsg);
            // Each handler is attached once here; a BackgroundWorker runs one job at a time, and
            // RunWorkerAsync on a busy worker throws InvalidOperationException.
            this.SaveConfigurationWorker.RunWorkerCompleted += this.SaveConfiguration_RunWorkerCompleted;
            this.SaveConfigurationWorker.DoWork += this.SaveConfiguration_DoWork;
            // This worker is used only for selections made after the first load; see
            // DisplaySelectedServerConnexionStatus for the synchronous first check.
            this.CheckConfigurationStatusWorker = new BackgroundWorker();
            this.CheckConfigurationStatusWorker.DoWork += this.CheckConfigurationStatusWorker_DoWork;
            this.CheckConfigurationStatusWorker.RunWorkerCompleted += this.CheckConfigurationStatusWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Gets or sets the server type information.
        /// </summary>
        private GatewayEnum.ServerType _serverType { get; set; }

        /// <summary>
        /// Gets or sets sets TooltipAddNewConfig.
        /// </summary>
        public string TooltipAddNewConfig
        {
            get
            {
                return _tooltipAddNewConfig;
            }

            set
            {
                if (this._tooltipAddNewConfig != value)
                {
                    this._tooltipAddNewConfig = value;
                }

                // The notification sits outside the comparison, so PropertyChanged is raised on
                // every assignment, even when the value is unchanged; several setters below follow
                // the same pattern.
                this.OnPropertyChanged("TooltipAddNewConfig");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether IsConfigName visible.
        /// </summary>
        public bool IsConfigNameVisible
        {
            get
            {
                // The name box counts as visible either when the flag is set or whenever a config
                // name is present. Example: flag false and ConfigName "Main" gives true, so
                // clearing the flag cannot hide a filled-in name.
                return _isConfigNameVisible || !string.IsNullOrEmpty(this.ConfigName);
            }

            set
            {
                // Only the backing flag is compared, so a change coming from ConfigName alone
                // raises nothing here; the SelectedServerConfig setter raises IsConfigNameVisible
                // explicitly for that reason.
                if (this._isConfigNameVisible != value)
                {
                    this._isConfigNameVisible = value;
                    this.OnPropertyChanged("IsConfigNameVisible");
                }
            }
        }

        /// <summary>
        /// Gets or sets the name for the configuration.
        /// </summary>
        public string ConfigName
        {
            get
            {
                return this.configName;
            }

            set
            {
                if (this.configName != value)
                {
                    this.configName = value;
                }

                // IsConfigNameVisible depends on this value but is not re-raised here, so the name
                // box only updates when something else raises it.
                this.OnPropertyChanged("ConfigName");
            }
        }

        /// <summary>
        /// Gets or sets the boolean value to import sleeping account for the instance.
        /// </summary>
        public bool ImportSleepingAccounts
        {
            get
            {
                return importSleepingAccounts;
            }

            set
            {
                // Read by GetServerConfigFromUI for Capture entries and compared by
                // IsConfigurationChanged, so toggling it alone makes an existing Capture entry
                // count as changed.
                if (this.importSleepingAccounts != value)
                {
                    this.importSleepingAccounts = value;
                }

                this.OnPropertyChanged("ImportSleepingAccounts");
            }
        }

        /// <summary>
        /// Gets or sets the reference portal address.
        /// </summary>
        public string ServerName
        {
            get
            {
                return _serverName;
            }

            set
            {
                if (this._serverName != value)
                {
                    this._serverName = value;
                }

                // This value becomes the entry's Address in GetServerConfigFromUI and is what the
                // list is sorted by.
                this.OnPropertyChanged("ServerName");
            }
        }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>

        public int? Port
        {
            get
            {
                return this._port;
            }

            set
            {
                // Null means no port was entered and ValidateServerParams rejects it; any integer
                // value passes, as no range is checked in this class.
                if (this._port != value)
                {
                    this._port = value;
                }

                this.OnPropertyChanged("Port");
            }
        }

        /// <summary>
        /// Gets or sets the user name. 
        /// </summary>
        public string UserName
        {
            get
            {
                return this._userName;
            }

            set
            {
                if (this._userName != value)
                {
                    this._userName = value;
                }

                this.OnPropertyChanged("UserName");
            }
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>

        public string PasswordPortal
        {
            get
            {
                return this._passwordPortal;
            }

            set
            {
                // Holds the plain text from the form; GetServerConfigFromUI copies it into the
                // config, and IsConfigurationChanged compares it with the decrypted stored
                // password.
                if (this._passwordPortal != value)
                {
                    this._passwordPortal = value;
                }

                this.OnPropertyChanged("PasswordPortal");
            }
        }

        /// <summary>
        /// Gets or sets the selected value combobox for HTTP/HTTPS
        /// </summary>
        public string SelectedProtocol
        {
            get
            {
                return this._selectedProtocol;
            }

            set
            {
                // Every assignment, even of the current value, overwrites Port with the protocol
                // default, so a port typed earlier is replaced whenever the protocol is set.
                this._selectedProtocol = value;

                // Only an exact match with the HTTP constant selects an HTTP port, the
                // Capture-specific default or the shared one for Portal; any other value,
                // including null, gives the HTTPS default.
                if (_selectedProtocol == GatewayConst.ProtocolHttp)
                {
                    this.Port = _serverType == GatewayEnum.ServerType.Capture ? GatewayConst.DefaultCapturePortHttp : GatewayConst.DefaultPortHttp;
                }
                else
                {
                    this.Port = GatewayConst.DefaultPortHttps;
                }

                this.OnPropertyChanged("SelectedProtocol");
            }
        }

        /// <summary>
        /// Gets or sets the message success portal config
        /// </summary>
        public Visibility IsConfigurationOK
        {
            get
            {
                return this.isConfigurationOK;
            }

            set
            {
                // Raised unconditionally; these status properties are assigned from the worker
                // threads in CheckServerConfigStatus and the save path as well as from the UI
                // thread.
                this.isConfigurationOK = value;
                this.OnPropertyChanged("IsConfigurationOK");
            }
        }

        /// <summary>
        ///  Gets or sets the message echec config
        /// </summary>
        public Visibility IsConfigurationKO
        {
            get
            {
                // The backing field has no initializer, so it starts as Visibility.Visible, the
                // enum's zero value, until a status check or ClearAllStatus assigns it.
                return this.isConfigurationKO;
            }

            set
            {
                this.isConfigurationKO = value;
                this.OnPropertyChanged("IsConfigurationKO");
            }
        }

        /// <summary>
        /// Gets or sets the message success absorption folder
        /// </summary>
        public Visibility IsAbsorptionOK
        {
            get
            {
                return this._isAbsorptionOK;
            }

            set
            {
                this._isAbsorptionOK = value;
                this.OnPropertyChanged("IsAbsorptionOK");
            }
        }

        /// <summary>
        ///  Gets or sets the message échec absorption folder
        /// </summary>
        public Visibility IsAbsorptionKO
        {
            get
            {
                return this._isAbsorptionKO;
            }

            set
            {
                this._isAbsorptionKO = value;
                this.OnPropertyChanged("IsAbsorptionKO");
            }
        }

        /// <summary>
        /// Gets or sets the portal address error message visibility property.
        /// </summary>
        public Visibility PortalAddressErrorMessageVisibility
        {
            get
            {
                return this._portalAddressErrorMessageVisibility;
            }

            set
            {
                // Assigning the current value is silent; the border thickness is raised together
                // with it because its getter is computed from this value.
                if (this._portalAddressErrorMessageVisibility != value)
                {
                    this._portalAddressErrorMessageVisibility = value;
                    this.OnPropertyChanged("PortalAddressErrorMessageVisibility");
                    this.OnPropertyChanged("PortalAddressErrorBorderThickness");
                }
            }
        }

        /// <summary>
        /// Gets the portal address box border thickness.
        /// </summary>
        public int PortalAddressErrorBorderThickness
        {
            get
            {
                // Gives 1 while the error text is visible and 0 otherwise, so the address box
                // shows a one-unit border only while the error is visible; the three thickness
                // getters below work the same way.
                return this.PortalAddressErrorMessageVisibility == Visibility.Visible ? 1 : 0;
            }
        }

        /// <summary>
        /// Gets or sets the user name error message visibility property.
        /// </summary>
        public Visibility UsernameErrorMessageVisibility
        {
            get
            {
                return this._usernameErrorMessageVisibility;
            }

            set
            {
                if (this._usernameErrorMessageVisibility != value)
                {
                    this._usernameErrorMessageVisibility = value;
                    this.OnPropertyChanged("UsernameErrorMessageVisibility");
                    this.OnPropertyChanged("UsernameErrorBorderThickness");
                }
            }
        }

        /// <summary>
        /// Gets the user name box border thinkness.
        /// </summary>
        public int UsernameErrorBorderThickness
        {
            get
            {
                return this.UsernameErrorMessageVisibility == Visibility.Visible ? 1 : 0;
            }
        }

        /// <summary>
        /// Gets or sets the password error message visibility property.
        /// </summary>
        public Visibility PasswordErrorMessageVisibility
        {
            get
            {
                return this._passwordErrorMessageVisibility;
            }

            set
            {
                if (this._passwordErrorMessageVisibility != value)
                {
                    this._passwordErrorMessageVisibility = value;
                    this.OnPropertyChanged("PasswordErrorMessageVisibility");
                    this.OnPropertyChanged("PasswordErrorBorderThickness");
                }
            }
        }

        /// <summary>
        /// Gets the password box thinckness.
        /// </summary>
        public int PasswordErrorBorderThickness
        {
            get
            {
                return this.PasswordErrorMessageVisibility == Visibility.Visible ? 1 : 0;
            }
        }

        /// <summary>
        /// Gets or sets the port error message visibility property.
        /// </summary>
        public Visibility PortErrorMessageVisibility
        {
            get
            {
                return this._portErrorMessageVisibility;
            }

            set
            {
                if (this._portErrorMessageVisibility != value)
                {
                    this._portErrorMessageVisibility = value;
                    this.OnPropertyChanged("PortErrorMessageVisibility");
                    this.OnPropertyChanged("PortErrorBorderThickness");
                }
            }
        }

        /// <summary>
        ///  Gets the port box thichness.
        /// </summary>
        public int PortErrorBorderThickness
        {
            get
            {
                return this.PortErrorMessageVisibility == Visibility.Visible ? 1 : 0;
            }
        }

        /// <summary>
        /// Gets or sets the is enabled button value.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return this._isEnabled;
            }

            set
            {
                // TooltipConfiguration is raised as well because its getter reads IsEnabled.
                this._isEnabled = value;
                this.OnPropertyChanged("IsEnabled");
                this.OnPropertyChanged("TooltipConfiguration");
            }
        }

        /// <summary>
        /// Gets or sets the is enabled button value.
        /// </summary>
        public bool IsDeleteEnabled
        {
            get
            {
                return this._isDeleteEnabled;
            }

            set
            {
                this._isDeleteEnabled = value;
                this.OnPropertyChanged("IsDeleteEnabled");
            }
        }

        /// <summary>
        /// Gets or sets the is open absorption window button value.
        /// </summary>
        public bool IsOpenAbsorptionWindowEnabled
        {
            get
            {
                return this._isOpenAbsorptionWindowEnabled;
            }

            set
            {
                this._isOpenAbsorptionWindowEnabled = value;
                this.OnPropertyChanged("IsOpenAbsorptionWindowEnabled");
            }
        }

        /// <summary>
        /// Gets or sets the is visible button value.
        /// </summary> 
        public Visibility IsAbsorptionVisible
        {
            get
            {
                return this._isAbsorptionVisible;
            }

            set
            {
                if (this._isAbsorptionVisible != value)
                {
                    this._isAbsorptionVisible = value;
                    this.OnPropertyChanged("IsAbsorptionVisible");
                }
            }
        }

        /// <summary>
        /// Gets or sets the tooltip configuration begin part.
        /// </summary>
        public string TooltipConfiguration
        {
            get
            {
                bool configurationLocked;
                // The lock flag comes from the gateway view model: ConfigurePortal for a Portal
                // instance, ConfigureCapture otherwise.
                if (_serverType == GatewayEnum.ServerType.Portal)
                {
                    configurationLocked = this.gatewayVM.ConfigurePortal;
                }
                else
                {
                    configurationLocked = this.gatewayVM.ConfigureCapture;
                }

                // Three outcomes: enabled gives an empty tooltip; disabled with the gateway flag
                // false gives the deactivated-configuration text; disabled with the flag true
                // leaves the backing field untouched and returns whatever was last stored.
                // Example: IsEnabled false, flag true, field last set to empty returns empty.
                if (IsEnabled)
                {
                    this._tooltipConfigutation = string.Empty;
                }
                else if (!configurationLocked)
                {
                    this._tooltipConfigutation = Resource.GatewayUI_DesactivatedConfigurationInfo;
                }

                return this._tooltipConfigutation;
            }

            set
            {
                this._tooltipConfigutation = value;
                this.OnPropertyChanged("TooltipConfiguration");
            }
        }

        /// <summary>
        /// Gets or sets ServerConfigs.
        /// </summary>
        public ObservableCollection<ServerConfigLight> ServerConfigs
        {
            get
            {
                return this._serverConfigs;
            }

            set
            {
                // A null assignment is ignored, so the property always holds a collection;
                // assigning a new instance raises ServerConfigs, which is how the re-sorted copy
                // from SetServerConfigsOrder reaches the view.
                if (this._serverConfigs != value && value != null)
                {
                    this._serverConfigs = value;
                    this.OnPropertyChanged("ServerConfigs");
                }
            }
        }

        /// <summary>
        /// Gets or sets SelectedPortalConfig.
        /// </summary>
        public ServerConfigLight SelectedServerConfig
        {
            get
            {
                return this._selectedServerConfig;
            }

            set
            {
                // Assigning the entry already selected does nothing at all, so no status recheck
                // or form refill happens.
                if (this._selectedServerConfig != value)
                {
                    this._selectedServerConfig = value;

                    // Null means no selection, as after DoAddNewConfiguration or deleting the last
                    // entry: the gateway view model clears the form, all status markers are
                    // hidden, and the delete and absorption buttons are disabled.
                    if (this.SelectedServerConfig == null)
                    {
                        gatewayVM.ResetServerConfigurationUI(this);

                        ClearAllStatus();

                        IsDeleteEnabled = false;
                        IsOpenAbsorptionWindowEnabled = false;
                    }
                    else
                    {
                        // The connection check starts before the form is filled; after the first
                        // load it runs on the worker, so DisplaySelectedConfig proceeds without
                        // waiting for it.
                        IsDeleteEnabled = true;
                        DisplaySelectedServerConnexionStatus();
                        DisplaySelectedConfig();

                        // Absorption status only applies to Capture entries, whose stored folder
                        // list is inspected.
                        if (_serverType == GatewayEnum.ServerType.Capture)
                        {
                            DisplayAbsorptionStatus();
                        }
                    }

                    this.OnPropertyChanged("SelectedServerConfig");
                    // Any selection change, including to null, clears the name box flag;
                    // DoAddNewConfiguration sets it back right after clearing the selection. The
                    // explicit raise follows because the setter stays silent when the flag was
                    // already false.
                    IsConfigNameVisible = false;
                    this.OnPropertyChanged("IsConfigNameVisible");
                }
            }
        }

        /// <summary>
        /// Gets or sets the do nothing command.
        /// </summary>
        public ICommand DoNothingCommand { get; set; }

        /// <summary>
        /// Gets or sets the search files command.
        /// </summary>
        public ICommand OpenAbsorptionWindow { get; set; }

        /// <summary>
        /// Gets or sets the add new config command.
        /// </summary>
        public ICommand AddNewConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the delete configuration command.
        /// </summary>
        public ICommand DeleteConfiguration { get; set; }

        /// <summary>
        /// Gets or sets the show/hide config name text box.
        /// </summary>
        public ICommand ConfigNameVisibilityCommand { get; private set; }

        /// <summary>  
        /// Add new configuration methode. 
        /// </summary>
        public void DoAddNewConfiguration()
        {
            // Clearing the selection runs the null branch of SelectedServerConfig, which resets
            // the form and statuses; the name box is shown afterwards because that setter clears
            // the flag.
            SelectedServerConfig = null;
            IsConfigNameVisible = true;

            // Validation markers left from a previous failed save are hidden so the empty form
            // starts without errors.
            this.PortalAddressErrorMessageVisibility = Visibility.Collapsed;
            this.PortErrorMessageVisibility = Visibility.Collapsed;
            this.UsernameErrorMessageVisibility = Visibility.Collapsed;
            this.PasswordErrorMessageVisibility = Visibility.Collapsed;
        }

        /// <summary>  
        /// Delete configuration methode. 
        /// </summary>
        public void DoDeleteConfiguration()
        {
            try
            {
                // With no entries or no selection the user only gets the not-found notice and
                // nothing is touched.
                if (ServerConfigs.Any() && SelectedServerConfig != null)
                {
                    // Nothing is changed unless the user answers Yes.
                    if (MessageBox.Show(Resource.GatewayUI_Configuration_DeleteConfigurationConfirmationQuestion, Resource.GatewayUI_Configuration_DeleteConfigurationConfirmation, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // A DeleteConfiguration action is recorded under the entry's Id before the
                        // stored data is removed; EditConfiguration records the same action before
                        // replacing an entry.
                        var gatewayAction = new GatewayAction(SelectedServerConfig.Id, GatewayEnum.AskedAction.DeleteConfiguration);
                        gatewayAction.Save(SelectedServerConfig.Id);

                        // The type-specific delete reads SelectedServerConfig.Id, so it must run
                        // while the selection still points at the entry being removed.
                        if (_serverType == GatewayEnum.ServerType.Capture)
                        {
                            DeleteCaptureConfig();
                        }
                        else
                        {
                            DeletePortalConfig();
                        }

                        // Removes only the bound list item; the stored config was removed by the
                        // helper above.
                        ServerConfigs.Remove(SelectedServerConfig);

                        // Re-sorting replaces the collection, then selecting the first entry runs
                        // the full selection flow, or the reset branch if the list is now empty.
                        // Example: addresses a, b, c with b deleted leaves a selected.
                        this.SetServerConfigsOrder();

                        SelectedServerConfig = ServerConfigs.FirstOrDefault();

                        // Tells messenger subscribers that the gateway configuration list changed.
                        MessengerInstance.Send(new NotificationMessage(GatewayConst.UpdateGatewayConfigList));
                    }
                }
                else
                {
                    MessageBox.Show(Resource.GatewayCapture_Configuration_NotFound, Resource.GatewayCapture_FolderConfiguration, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including from the confirmation box or file removal, is logged
                // and not shown to the user.
                LogManager.Error("An error occurred while Deleting configuration", GetType(), ex);
            }
        }

        /// <summary>
        /// Clean portal configuration delete
        /// </summary>
        public void DeletePortalConfig()
        {
            // Looks up the stored portal config by the selected Id; if none matches nothing is
            // removed or saved, but the details file deletion below still runs.
            var config = SelectedServerConfig.Id.GetPortalConfigById();

            if (config != null)
            {
                LogManager.Info($"Delete portal configuration with address : {config.Address} - Id : {config.Id}", GetType(), null);
                GatewayConfig.GatewayConfigInstance.PortalConfigs.Remove(config);
                // The shared configuration is written right after the removal.
                GatewayConfig.GatewayConfigInstance.Save();
                LogManager.Info($"Portal configuration deleted successfully ", GetType(), null);
            }

            // The details file is named after the Id plus the JSON extension inside the portal
            // details folder; it is deleted whether or not a stored config matched.
            GatewayUtility.DeleteFile(Path.Combine(GatewayConst.PortalDetailsFolder, SelectedServerConfig.Id + GatewayConst.jsonExtension));
        }

        /// <summary>
        /// Clean capture configuration delete
        /// </summary>
        public void DeleteCaptureConfig()
        {
            // Same sequence as DeletePortalConfig, against the capture list and the capture
            // details folder.
            var config = SelectedServerConfig.Id.GetCaptureConfigById();

            if (config != null)
            {
                LogManager.Info($"Delete capture configuration with address : {config.Address} - Id : {config.Id}", GetType(), null);
                GatewayConfig.GatewayConfigInstance.CaptureConfigs.Remove(config);
                GatewayConfig.GatewayConfigInstance.Save();
                LogManager.Info($"Capture configuration deleted successfully ", GetType(), null);
            }

            // Removed even when no stored capture config matched the Id.
            GatewayUtility.DeleteFile(Path.Combine(GatewayConst.CaptureDetailsFolder, SelectedServerConfig.Id + GatewayConst.jsonExtension));
        }

        /// <summary>
        /// Do nothing.
        /// </summary>
        private void Donothing()
        {
        }

        /// <summary>
        /// Change server connexion status
        /// </summary>
        private void DisplaySelectedServerConnexionStatus()
        {
            if (SelectedServerConfig != null)
            {
                // Right after a list load the check runs synchronously on the calling thread
                // without the loader, and the flag is cleared so later selections go through the
                // worker.
                if (this.isFirstLoad)
                {
                    CheckServerConfigStatus();
                    this.isFirstLoad = false;
                }
                else
                {
                    // The loader shown here is hidden by the worker's completed handler, or
                    // earlier by the catch in CheckServerConfigStatus.
                    gatewayVM.MainwindowLoaderVisibility = Visibility.Visible;
                    this.CheckConfigurationStatusWorker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Completed check config status worker
        /// </summary>
        /// <param name="sender">component sender</param>
        /// <param name="e">event info</param>
        private void CheckConfigurationStatusWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Hides the loader on the dispatcher at Background priority; it runs whether or not
            // the check succeeded.
            System.Windows.Application.Current.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new Action(
                    () =>
                    {
                        gatewayVM.MainwindowLoaderVisibility = Visibility.Collapsed;
                    }));
        }

        /// <summary>
        /// Check if server config is valid worker
        /// </summary>
        /// <param name="sender">component sender</param>
        /// <param name="e">event info</param>
        private void CheckConfigurationStatusWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread, so the status visibilities set inside are assigned off
            // the UI thread.
            CheckServerConfigStatus();
        }

        /// <summary>
        /// Check if server config is valid and by the way Token client
        /// </summary>
        private void CheckServerConfigStatus()
        {
            try
            {
                // Success means no exception: a token is fetched for the stored Capture config and
                // passed to UnRegister, and if both calls return the entry is marked OK.
                if (_serverType == GatewayEnum.ServerType.Capture && SelectedServerConfig != null)
                {
                    // The full stored config is looked up by Id because the list entry holds only
                    // id, name, address, login and password.
                    var selectedConfig = SelectedServerConfig.Id.GetCaptureConfigById();

                    string token = CaptureWsHelper.GetToken(selectedConfig, true);
                    CaptureHelper.UnRegister(selectedConfig, token, GatewayConfig.GatewayConfigInstance.ProxyConfig);

                    IsConfigurationKO = Visibility.Collapsed;

                    IsConfigurationOK = Visibility.Visible;
                }

                // For Portal, obtaining a token with the shared proxy settings is the whole check;
                // the returned value is not kept.
                if (_serverType == GatewayEnum.ServerType.Portal && SelectedServerConfig != null)
                {
                    var selectedConfig = SelectedServerConfig.Id.GetPortalConfigById();

                    DMSHelper.GetToken(selectedConfig, GatewayConfig.GatewayConfigInstance.ProxyConfig);

                    IsConfigurationKO = Visibility.Collapsed;

                    IsConfigurationOK = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                // Any exception from either branch ends here: the entry is marked KO and the
                // loader hidden at once, which also covers the synchronous first-load path where
                // no completed handler runs; the null-conditional reads keep logging from throwing
                // without a selection.
                LogManager.Error($"Error check configuration status - Server = {SelectedServerConfig?.Id} Address = {SelectedServerConfig?.Address} ", typeof(ServerParametersViewModel), ex);

                IsConfigurationKO = Visibility.Visible;

                IsConfigurationOK = Visibility.Collapsed;

                gatewayVM.MainwindowLoaderVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Fill  all capture configurations
        /// </summary>
        public void LoadCaptureConfigurations()
        {
            try
            {
                // Entries load only for a Capture instance with capture enabled and at least one
                // stored config; otherwise the form is prepared for a new entry instead.
                if (_serverType == GatewayEnum.ServerType.Capture && GatewayConfig.GatewayConfigInstance.CaptureConfigOn && GatewayConfig.GatewayConfigInstance.CaptureConfigs != null && GatewayConfig.GatewayConfigInstance.CaptureConfigs.Any())
                {
                    // A fresh collection replaces the old one, so entries from an earlier load are
                    // dropped before refilling.
                    ServerConfigs = new ObservableCollection<ServerConfigLight>();
                    // Sorted by address, the same order SetServerConfigsOrder keeps afterwards.
                    foreach (var captureConfig in GatewayConfig.GatewayConfigInstance.CaptureConfigs.OrderBy(x => x.Address))
                    {
                        ServerConfigs.Add(new ServerConfigLight(captureConfig.Id, captureConfig.ConfigName, captureConfig.Address, captureConfig.Login, captureConfig.Password));
                    }

                    // Must be set before the selection below so the first connection check runs
                    // synchronously rather than through the worker.
                    this.isFirstLoad = true;
                    SelectedServerConfig = ServerConfigs.FirstOrDefault();
                }
                else
                {
                    // Selecting HTTPS also sets Port to the HTTPS default through the
                    // SelectedProtocol setter.
                    SelectedProtocol = GatewayConst.ProtocolHttps;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with an empty message and not rethrown.
                LogManager.Error(string.Empty, GetType(), ex);
            }
        }

        /// <summary>
        /// Fill  all portal configurations
        /// </summary>
        public void LoadPortalConfigurations()
        {
            try
            {
                // Same loading rules as LoadCaptureConfigurations, but for a Portal instance with
                // portal enabled and stored portal configs.
                if (_serverType == GatewayEnum.ServerType.Portal && GatewayConfig.GatewayConfigInstance.PortalConfigOn && GatewayConfig.GatewayConfigInstance.PortalConfigs != null && GatewayConfig.GatewayConfigInstance.PortalConfigs.Any())
                {
                    ServerConfigs = new ObservableCollection<ServerConfigLight>();
                    foreach (var portalConfig in GatewayConfig.GatewayConfigInstance.PortalConfigs.OrderBy(x => x.Address))
                    {
                        ServerConfigs.Add(new ServerConfigLight(portalConfig.Id, portalConfig.ConfigName, portalConfig.Address, portalConfig.Login, portalConfig.Password));
                    }

                    this.isFirstLoad = true;
                    SelectedServerConfig = ServerConfigs.FirstOrDefault();
                }
                else
                {
                    SelectedProtocol = GatewayConst.ProtocolHttps;
                }
            }
            catch (Exception ex)
            {
                LogManager.Error(string.Empty, GetType(), ex);
            }
        }

        /// <summary>
        /// Gets or sets the save configuration command.
        /// </summary>
        public ICommand SaveConfiguration { get; set; }

        /// <summary>  
        /// Do Save configuration
        /// </summary>
        /// <param name="parameter"> command parameter</param>
        public void DoSaveConfiguration(object parameter)
        {
            try
            {
                // The loader is shown through the dispatcher before the worker starts; Invoke
                // waits until the UI thread has run it.
                System.Windows.Application.Current.Dispatcher.Invoke(
               System.Windows.Threading.DispatcherPriority.Background,
               new Action(
                   () =>
                       {
                           gatewayVM.MainwindowLoaderVisibility = Visibility.Visible;
                       }));

                // Validation and saving happen in SaveConfiguration_DoWork on a background thread;
                // this call returns immediately.
                this.SaveConfigurationWorker.RunWorkerAsync();
            }
            catch (Exception)
            {
                // Reached when the worker cannot start, for example while a previous save is still
                // running; the exception is not passed to the log, a connection error is shown
                // over the main window and the loader is hidden again.
                LogManager.Error("An error occurred while saving configuration", GetType(), null);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBox.Show(this.gatewayVM._mainWindow, string.Format(Resource.GatewayUI_ErrorConnectionServer, _serverType == GatewayEnum.ServerType.Portal ? Resource.GatewayUI_Portal : Resource.GatewayUI_Capture), Resource.GatewayUI_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }));
                gatewayVM.MainwindowLoaderVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Save configuration worker
        /// </summary>
        /// <param name="sender">component sender</param>
        /// <param name="e">event info</param>
        private void SaveConfiguration_DoWork(object sender, DoWorkEventArgs e)
        {
            // When validation fails the method just returns; the error markers set by
            // ValidateServerParams are the only feedback, and the completed handler still hides
            // the loader.
            try
            {
                // Check portal server field validations.
                if (this.ValidateServerParams())
                {
                    // Built only after validation, so address, port, user name and password are
                    // all present.
                    ServerConfig serverConfigFromUI = this.GetServerConfigFromUI();
                    if (_serverType == GatewayEnum.ServerType.Portal)
                    {
                        SavePortalConfiguration(serverConfigFromUI);
                    }
                    else
                    {
                        SaveCaptureConfiguration(serverConfigFromUI);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the token, unregister, API key or connection calls marks the
                // entry KO and disables the absorption button.
                IsConfigurationOK = Visibility.Collapsed;
                IsConfigurationKO = Visibility.Visible;
                IsOpenAbsorptionWindowEnabled = false;

                LogManager.Error("An error occurred while saving configuration", GetType(), ex);

                // Get error message
                string errorMessage = string.Format(Resource.GatewayUI_ErrorConnectionServer, _serverType == GatewayEnum.ServerType.Portal ? Resource.GatewayUI_Portal : Resource.GatewayUI_Capture);
                // The exception's own message replaces the generic connection error text whenever
                // it is present.
                if (ex.Message != null)
                {
                    errorMessage = ex.Message;
                }

                // The message box is shown on the UI thread, owned by the main window, because
                // this handler runs on the worker thread.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBox.Show(this.gatewayVM._mainWindow, errorMessage, Resource.GatewayUI_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }));
            }
        }

        /// <summary>
        /// Completed save configuration worker
        /// </summary>
        /// <param name="sender">component sender</param>
        /// <param name="e">event info</param>
        private void SaveConfiguration_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after DoWork whatever its outcome, so the loader shown by DoSaveConfiguration
            // is hidden here.
            System.Windows.Application.Current.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new Action(
                    () =>
                    {
                        gatewayVM.MainwindowLoaderVisibility = Visibility.Collapsed;
                    }));
        }

        /// <summary>
        /// Save portal configuration 
        /// </summary>
        /// <param name="serverConfigFromUI">Config on UI</param>
        private void SavePortalConfiguration(ServerConfig serverConfigFromUI)
        {
            // Get EWS Api key to check if portal configuration has changed
            if (this.SelectedServerConfig != null && IsConfigurationChanged(serverConfigFromUI, SelectedServerConfig.Id.GetPortalConfigById()))
            {
                // When an existing entry's name, address, login, password, port or
                // sleeping-account flag differs from the stored one, the API key is blanked before
                // a key is requested from DMSHelper below.
                serverConfigFromUI.ApiKey = string.Empty;
            }

            // The key is fetched with the shared proxy settings and stored on the form's config
            // through SetApiKeyAndEncryptIt before the connection test.
            serverConfigFromUI?.SetApiKeyAndEncryptIt(DMSHelper.GetApiKey(serverConfigFromUI, GatewayConfig.GatewayConfigInstance.ProxyConfig));

            // Check if server is reachable with entered configuration, and print message accordingly.
            if (DisplayServerConnectionValid(serverConfigFromUI))
            {
                // After a valid connection there are three outcomes: no selection adds a new
                // entry, a changed selection is edited, and an unchanged one is just marked OK.
                if (this.SelectedServerConfig == null)
                {
                    this.AddServerConfiguration(serverConfigFromUI);
                }
                else if (IsConfigurationChanged(serverConfigFromUI, SelectedServerConfig.Id.GetPortalConfigById()))
                {
                    this.EditConfiguration(serverConfigFromUI);
                }
                else
                {
                    this.IsConfigurationOK = Visibility.Visible;
                    this.IsConfigurationKO = Visibility.Collapsed;
                    this.IsDeleteEnabled = true;
                }

                // Save runs in all three outcomes, including when add or edit showed a duplicate
                // message and changed nothing.
                GatewayConfig.GatewayConfigInstance.Save();

                // A reload is requested, then subscribers are told the list changed.
                GatewayUtility.AskReloadConfig();

                // On envoie un filemessage dans le tab principal afin de recharger la liste des gateways
                MessengerInstance.Send(new NotificationMessage(GatewayConst.UpdateGatewayConfigList));
                // Copies the gateway id and sets the selected config index to 0; the Capture path
                // uses 1.
                gatewayVM.GatewayId = GatewayConfig.GatewayConfigInstance.GatewayId;
                gatewayVM.SelectedConfigIndex = 0;

                // Returning here skips the failure handling below.
                return;
            }

            // Reached only when the connection test returns false; the entry is marked KO and a
            // generic connection error is shown over the main window.
            LogManager.Error("An error occurred while saving portal configuration", GetType(), null);
            IsConfigurationOK = Visibility.Collapsed;
            IsConfigurationKO = Visibility.Visible;

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                MessageBox.Show(this.gatewayVM._mainWindow, string.Format(Resource.GatewayUI_ErrorConnectionServer, _serverType == GatewayEnum.ServerType.Portal ? Resource.GatewayUI_Portal : Resource.GatewayUI_Capture), Resource.GatewayUI_Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }));
        }

        /// <summary>
        /// Save capture configuration 
        /// </summary>
        /// <param name="serverConfigFromUI">Config on UI</param>
        private void SaveCaptureConfiguration(ServerConfig serverConfigFromUI)
        {
            // Null only for a server type that is neither Capture nor Portal, in which case
            // nothing is saved.
            if (serverConfigFromUI != null)
            {
                // Delete is disabled during the save; the add and unchanged paths enable it again.
                IsDeleteEnabled = false;

                // Get token. get generate and download.
                string token = CaptureWsHelper.GetToken(serverConfigFromUI, true);
                // An exception from the token or unregister call propagates to
                // SaveConfiguration_DoWork, which marks the entry KO and shows the message.
                CaptureHelper.UnRegister(serverConfigFromUI, token, GatewayConfig.GatewayConfigInstance.ProxyConfig);

                // Get EWS Api key to check if capture configuration has changed
                if (token != null)
                {
                    // The API key check runs only when a token was returned.
                    CaptureHelper.ValidateCaptureApiKey(serverConfigFromUI);
                }

                if (this.SelectedServerConfig == null)
                {
                    this.AddServerConfiguration(serverConfigFromUI);
                }
                else if (IsConfigurationChanged(serverConfigFromUI, SelectedServerConfig.Id.GetCaptureConfigById()))
                {
                    this.EditConfiguration(serverConfigFromUI);
                }
                else
                {
                    IsOpenAbsorptionWindowEnabled = true;
                    IsConfigurationOK = Visibility.Visible;
                    IsConfigurationKO = Visibility.Collapsed;
                    IsDeleteEnabled = true;
                }

                GatewayConfig.GatewayConfigInstance.Save();

                GatewayUtility.AskReloadConfig();

                MessengerInstance.Send(new NotificationMessage(GatewayConst.UpdateGatewayConfigList));
                gatewayVM.GatewayId = GatewayConfig.GatewayConfigInstance.GatewayId;
                // Index 1 here, against 0 in the portal path.
                gatewayVM.SelectedConfigIndex = 1;
            }
        }
        /// <summary>
        /// Configuration already exist
        /// </summary>
        /// <param name="serverConfigFromUI">server config from UI</param>
        /// <returns>configuration not added</returns>
        private bool ConfigurationAlreadyExist(ServerConfig serverConfigFromUI)
        {
            // A match needs another entry with the same name, address, login and password. Port and
            // protocol are not part of the match.
            return ServerConfigs.Any(x => x.ConfigName == this.ConfigName && x.Address == this.ServerName && x.Login == this.UserName && x.Password == serverConfigFromUI.Password && x.Id != SelectedServerConfig?.Id);
        }

        /// <summary>
        /// Server UI params validation
        /// </summary>
        /// <returns>UI params valid boolean</returns>
        private bool ValidateServerParams()
        {
            // Every check runs without stopping early, so all missing fields get their marker in
            // one pass. Address and user name reject null, empty and whitespace, the password only
            // null or empty, and the port needs any value. Example: ServerName of spaces and Port
            // null show both markers and return false.
            bool valid = true;

            // Check if portal address is missing
            if (string.IsNullOrWhiteSpace(this.ServerName))
            {
                this.PortalAddressErrorMessageVisibility = Visibility.Visible;
                valid = false;
            }
            else
            {
                this.PortalAddressErrorMessageVisibility = Visibility.Collapsed;
            }

            // Check if port is missing
            if (!this._port.HasValue)
            {
                this.PortErrorMessageVisibility = Visibility.Visible;
                valid = false;
            }
            else
            {
                this.PortErrorMessageVisibility = Visibility.Collapsed;
            }

            // Check if username is missing
            if (string.IsNullOrWhiteSpace(this._userName))
            {
                this.UsernameErrorMessageVisibility = Visibility.Visible;
                valid = false;
            }
            else
            {
                this.UsernameErrorMessageVisibility = Visibility.Collapsed;
            }

            // Check if password is missing
            if (string.IsNullOrEmpty(this._passwordPortal))
            {
                this.PasswordErrorMessageVisibility = Visibility.Visible;
                valid = false;
            }
            else
            {
                this.PasswordErrorMessageVisibility = Visibility.Collapsed;
            }

            return valid;
        }

        /// <summary>
        /// Get config from UI
        /// </summary>
        /// <returns>server config</returns>
        private ServerConfig GetServerConfigFromUI()
        {
            // Portal new configuration
            if (_serverType == GatewayEnum.ServerType.Portal && SelectedServerConfig == null)
            {
                // A new Portal entry takes the form values and the default timeout; UseSSL is true
                // unless the protocol is exactly the HTTP constant, and no Id is assigned here.
                return new PortalConfig
                {
                    ConfigName = ConfigName,
                    Address = ServerName,
                    Port = this.Port,
                    UseSSL = SelectedProtocol != GatewayConst.ProtocolHttp,
                    Login = UserName,
                    Password = _passwordPortal,
                    Timeout = GatewayConst.DefaultTimeout
                };
            }

            // Portal config edit
            if (_serverType == GatewayEnum.ServerType.Portal && SelectedServerConfig != null)
            {
                // Editing works on a clone of the stored portal config, overwriting only the
                // fields the form shows; the stored object itself is not changed here.
                ServerConfig portalConfig = SelectedServerConfig.Id.GetPortalConfigById().Clone() as ServerConfig;
                portalConfig.ConfigName = ConfigName;
                portalConfig.Address = ServerName;
                portalConfig.Port = this.Port;
                portalConfig.UseSSL = SelectedProtocol != GatewayConst.ProtocolHttp;
                portalConfig.Login = UserName;
                portalConfig.Password = _passwordPortal;
                return portalConfig;
            }

            // New capture config 
            if (_serverType == GatewayEnum.ServerType.Capture && SelectedServerConfig == null)
            {
                // A new Capture entry gets default timeout, DLL path and folder wait time, keeps
                // no success files, and takes the sleeping-accounts flag from the form.
                return new CaptureConfig
                {
                    ConfigName = ConfigName,
                    Address = ServerName,
                    Port = this.Port,
                    UseSSL = SelectedProtocol != GatewayConst.ProtocolHttp,
                    Login = UserName,
                    Password = _passwordPortal,
                    Timeout = GatewayConst.DefaultTimeout,
                    PathOM = GatewayConst.DefaultSageDLLPath,
                    ProcessFoldersWaitTime = GatewayConst.DefaultProcessFoldersWaitTime,
                    ImportSleepingAccounts = this.ImportSleepingAccounts,
                    KeepSuccessFiles = false
                };
            }

            // Edit existing capture config
            if (_serverType == GatewayEnum.ServerType.Capture && SelectedServerConfig != null)
            {
                // An edited Capture entry is rebuilt, not cloned: it keeps the selected Id and
                // copies timeout, DLL path, folders, wait time and kept-files flag from the stored
                // config, each through its own lookup by Id.
                return new CaptureConfig
                {
                    ConfigName = ConfigName,
                    Address = ServerName,
                    Port = this.Port,
                    UseSSL = SelectedProtocol != GatewayConst.ProtocolHttp,
                    Login = UserName,
                    Password = _passwordPortal,
                    Id = SelectedServerConfig.Id,
                    Timeout = SelectedServerConfig.Id.GetCaptureConfigById().Timeout,
                    PathOM = SelectedServerConfig.Id.GetCaptureConfigById().PathOM,
                    Folders = SelectedServerConfig.Id.GetCaptureConfigById().Folders,
                    ProcessFoldersWaitTime = SelectedServerConfig.Id.GetCaptureConfigById().ProcessFoldersWaitTime,
                    KeepSuccessFiles = SelectedServerConfig.Id.GetCaptureConfigById().KeepSuccessFiles,
                    ImportSleepingAccounts = this.ImportSleepingAccounts
                };
            }

            // Reached only for a server type that is neither Capture nor Portal.
            return null;
        }

        /// <summary>
        /// Add new config to server config instance
        /// </summary>
        /// <param name="serverConfig"> server config </param>
        private void SetServerConfigInstance(ServerConfig serverConfig)
        {
            // Called on the UI thread by AddServerConfiguration. The entry goes into both the
            // shared stored list and the bound list, the list is re-sorted, and the new item is
            // selected by Id, which runs the selection flow of status check, form fill and
            // absorption status.
            if (_serverType == GatewayEnum.ServerType.Capture)
            {
                CaptureConfig captureConfig = serverConfig as CaptureConfig;
                // When the stored capture list is null nothing is added or selected.
                if (GatewayConfig.GatewayConfigInstance.CaptureConfigs != null)
                {
                    GatewayConfig.GatewayConfigInstance.CaptureConfigs.Add(captureConfig);
                    this.ServerConfigs.Add(new ServerConfigLight(captureConfig.Id, captureConfig.ConfigName, captureConfig.Address, captureConfig.Login, captureConfig.Password));
                    this.SetServerConfigsOrder();
                    // First() picks the item just added; if several share that Id, the first in
                    // sort order wins.
                    this.SelectedServerConfig = this.ServerConfigs.Where(c => c.Id == captureConfig.Id).First();
                }
            }
            else
            {
                PortalConfig portalConfig = serverConfig as PortalConfig;
                if (GatewayConfig.GatewayConfigInstance.PortalConfigs != null)
                {
                    // Portal names are checked again just before adding; the Capture branch relies
                    // on the check already made in AddServerConfiguration.
                    if (!ConfigurationNameAlreadyExist(serverConfig))
                    {
                        GatewayConfig.GatewayConfigInstance.PortalConfigs.Add(portalConfig);
                        this.ServerConfigs.Add(new ServerConfigLight(portalConfig.Id, portalConfig.ConfigName, portalConfig.Address, portalConfig.Login, portalConfig.Password));
                        this.SetServerConfigsOrder();
                        this.SelectedServerConfig = this.ServerConfigs.Where(c => c.Id == portalConfig.Id).First();
                    }
                    else
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show(Resource.GatewayUI_ConfigurationNameAlreadyExist, Resource.GatewayCapture_FolderConfiguration, MessageBoxButton.OK, MessageBoxImage.Error);
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Sort the server configs
        /// </summary>
        private void SetServerConfigsOrder()
        {
            // OrderBy is stable and uses the default string comparer, so equal addresses keep
            // their relative order. Example: "b", "a", "b2" become "a", "b", "b2". Assigning
            // through the setter raises ServerConfigs for the new collection.
            this.ServerConfigs = new ObservableCollection<ServerConfigLight>(this.ServerConfigs.OrderBy(c => c.Address));
        }

        /// <summary>  
        /// Update current config Instance 
        /// </summary>
        /// <param name="serverType"> server type kind (Capture/Portal) </param>
        /// <param name="serverConfig"> server config </param>
        private void UpdateServerConfigInstance(GatewayEnum.ServerType serverType, ServerConfig serverConfig)
        {
            // The stored entry with the selected Id is removed and the edited object appended,
            // then the bound item is replaced, the list re-sorted and the new item selected by Id.
            if (serverType == GatewayEnum.ServerType.Capture)
            {
                if (GatewayConfig.GatewayConfigInstance.CaptureConfigs != null && this.SelectedServerConfig != null)
                {
                    CaptureConfig captureConfig = serverConfig as CaptureConfig;
                    // The old stored entry is found through the current selection's Id, read
                    // before the selection moves.
                    GatewayConfig.GatewayConfigInstance.CaptureConfigs.Remove(this.SelectedServerConfig.Id.GetCaptureConfigById());
                    GatewayConfig.GatewayConfigInstance.CaptureConfigs.Add(captureConfig);

                    // The old list item is matched by Id, not by reference.
                    var item = ServerConfigs.Where(x => x.Id == SelectedServerConfig.Id).FirstOrDefault();
                    if (item != null)
                    {
                        ServerConfigs.Remove(item);
                    }

                    this.ServerConfigs.Add(new ServerConfigLight(captureConfig.Id, captureConfig.ConfigName, captureConfig.Address, captureConfig.Login, captureConfig.Password));
                    this.SetServerConfigsOrder();
                    // For Capture the edited object carries the selected Id, so this selects the
                    // replacement item, and a new item instance reruns the selection flow.
                    this.SelectedServerConfig = this.ServerConfigs.Where(c => c.Id == captureConfig.Id).First();
                }
            }

            // Same replacement for Portal, using the Id carried by the edited portal object.
            if (serverType == GatewayEnum.ServerType.Portal)
            {
                if (GatewayConfig.GatewayConfigInstance.PortalConfigs != null && this.SelectedServerConfig != null)
                {
                    PortalConfig portalConfig = serverConfig as PortalConfig;
                    GatewayConfig.GatewayConfigInstance.PortalConfigs.Remove(this.SelectedServerConfig.Id.GetPortalConfigById());
                    GatewayConfig.GatewayConfigInstance.PortalConfigs.Add(portalConfig);

                    var item = ServerConfigs.Where(x => x.Id == SelectedServerConfig.Id).FirstOrDefault();
                    if (item != null)
                    {
                        ServerConfigs.Remove(item);
                    }

                    this.ServerConfigs.Add(new ServerConfigLight(portalConfig.Id, portalConfig.ConfigName, portalConfig.Address, portalConfig.Login, portalConfig.Password));
                    this.SetServerConfigsOrder();
                    this.SelectedServerConfig = this.ServerConfigs.Where(c => c.Id == portalConfig.Id).First();
                }
            }
        }

        /// <summary>
        /// Check portal connection to add config
        /// </summary>
        /// <param name="serverConfig"> server config</param> 
        /// <returns> connexion validity </returns>
        private bool DisplayServerConnectionValid(ServerConfig serverConfig)
        {
            // The result comes from GatewayConfig.IsPortalConnectionValid; the OK markers are set
            // before returning, and SavePortalConfiguration switches them to KO when the result is
            // false.
            var connected = GatewayConfig.IsPortalConnectionValid(serverConfig);

            // Indicate that server configuration is OK
            this.IsConfigurationOK = Visibility.Visible;
            this.IsConfigurationKO = Visibility.Collapsed;

            return connected;
        }

        /// <summary>
        /// Display selected config absorption status
        /// </summary>
        public void DisplayAbsorptionStatus()
        {
            try
            {
                if (SelectedServerConfig != null)
                {
                    var captureConfig = SelectedServerConfig.Id.GetCaptureConfigById();
                    // KO covers a missing stored config, a null folder list and an empty one.
                    // Example: zero folders shows KO and hides OK; two folders shows OK.
                    if (captureConfig == null || captureConfig.Folders == null || captureConfig.Folders.Count == 0)
                    {
                        IsAbsorptionKO = Visibility.Visible;
                        IsAbsorptionOK = Visibility.Collapsed;
                    }
                    else
                    {
                        IsAbsorptionOK = Visibility.Visible;
                        IsAbsorptionKO = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with an empty message and not rethrown.
                LogManager.Error(string.Empty, GetType(), ex);
            }
        }

        /// <summary>
        /// Configuration name already exist
        /// </summary>
        /// <param name="serverConfigFromUI">new config from UI</param>
        /// <returns>config name existance</returns>
        private bool ConfigurationNameAlreadyExist(ServerConfig serverConfigFromUI)
        {
            // A null or empty name never conflicts. Otherwise, any other entry with the same name
            // counts; the entry being edited is not compared with itself.
            return (!string.IsNullOrEmpty(serverConfigFromUI.ConfigName) && ServerConfigs.Any(x => x.ConfigName == serverConfigFromUI.ConfigName && x.Id != SelectedServerConfig?.Id));
        }

        /// <summary>
        /// Add server config in UI
        /// </summary>
        /// <param name="serverConfigFromUI"> server config from UI</param>
        private void AddServerConfiguration(ServerConfig serverConfigFromUI)
        {
            // Checks run in order: an entry matching name, address, login and password is refused
            // first, then a name clash with another entry; only when both pass is the entry added.
            if (ConfigurationAlreadyExist(serverConfigFromUI))
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBox.Show(Resource.GatewayUI_ConfigurationAlreadyExist, Resource.GatewayCapture_FolderConfiguration, MessageBoxButton.OK, MessageBoxImage.Error);
                }));
                // A refused duplicate is marked KO, with delete and absorption buttons disabled.
                IsDeleteEnabled = false;
                this.IsConfigurationOK = Visibility.Collapsed;
                this.IsConfigurationKO = Visibility.Visible;
                this.IsOpenAbsorptionWindowEnabled = false;
            }
            else if (!ConfigurationNameAlreadyExist(serverConfigFromUI))
            {
                // Adding changes the bound collection and selection, so it runs on the UI thread;
                // Invoke blocks the worker until it finishes.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    this.SetServerConfigInstance(serverConfigFromUI);
                }));
                // The save information popup is modal and shown only when the shared
                // ShowSaveInfoMsg setting is on; Invoke keeps the worker waiting until it closes.
                if (GatewayConfig.GatewayConfigInstance.ShowSaveInfoMsg)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        this.ShowEditPopUp();
                    }));
                }

                // Delete is enabled after a successful add; this assignment happens on the worker
                // thread.
                IsDeleteEnabled = true;
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBox.Show(Resource.GatewayUI_ConfigurationNameAlreadyExist, Resource.GatewayCapture_FolderConfiguration, MessageBoxButton.OK, MessageBoxImage.Error);
                }));
            }
        }

        /// <summary>
        /// Edit the configuration  
        /// </summary>
        /// <param name="serverConfigFromUI">the  server config from the UI </param>
        private void EditConfiguration(ServerConfig serverConfigFromUI)
        {
            // Same two checks as AddServerConfiguration; the edited entry is excluded from both by
            // its Id, so it is never compared with itself.
            if (!ConfigurationAlreadyExist(serverConfigFromUI))
            {
                if (!ConfigurationNameAlreadyExist(serverConfigFromUI))
                {
                    // The old Id gets a DeleteConfiguration action before the stored entry is
                    // replaced, as in DoDeleteConfiguration.
                    var gatewayAction = new GatewayAction(SelectedServerConfig.Id, GatewayEnum.AskedAction.DeleteConfiguration);
                    gatewayAction.Save(SelectedServerConfig.Id);

                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // Runs on the UI thread because the bound collection and selection change.
                        this.UpdateServerConfigInstance(this._serverType, serverConfigFromUI);
                    }));

                    if (GatewayConfig.GatewayConfigInstance.ShowSaveInfoMsg)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            this.ShowEditPopUp();
                        }));
                    }
                }
                else
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        MessageBox.Show(Resource.GatewayUI_ConfigurationNameAlreadyExist, Resource.GatewayCapture_FolderConfiguration, MessageBoxButton.OK, MessageBoxImage.Error);
                    }));
                }
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBox.Show(Resource.GatewayUI_ConfigurationAlreadyExist, Resource.GatewayCapture_FolderConfiguration, MessageBoxButton.OK, MessageBoxImage.Error);
                }));
                // As in AddServerConfiguration, a refused duplicate is marked KO with delete and
                // absorption buttons disabled.
                IsDeleteEnabled = false;
                this.IsConfigurationOK = Visibility.Collapsed;
                this.IsConfigurationKO = Visibility.Visible;
                this.IsOpenAbsorptionWindowEnabled = false;
            }
        }

        /// <summary>
        /// Display selected config
        /// </summary>
        public void DisplaySelectedConfig()
        {
            try
            {
                // Both stored lists are checked regardless of this instance's server type; the
                // form is filled only from a list that holds the selected Id.
                if (GatewayConfig.GatewayConfigInstance.CaptureConfigs != null && SelectedServerConfig != null && GatewayConfig.GatewayConfigInstance.CaptureConfigs.Any())
                {
                    if (GatewayConfig.GatewayConfigInstance.CaptureConfigs.Where(c => c.Id == SelectedServerConfig.Id).Any())
                    {
                        gatewayVM.FillServerConfigurationUI(this, SelectedServerConfig.Id.GetCaptureConfigById());
                    }

                    // These markers are cleared, and the absorption button enabled, whenever the
                    // capture list has entries and something is selected, whether or not the Id
                    // was found in it.
                    this.PortalAddressErrorMessageVisibility = Visibility.Collapsed;
                    this.PortErrorMessageVisibility = Visibility.Collapsed;
                    this.UsernameErrorMessageVisibility = Visibility.Collapsed;
                    this.PasswordErrorMessageVisibility = Visibility.Collapsed;
                    this.IsOpenAbsorptionWindowEnabled = true;
                }

                // Same lookup against the portal list; error markers are cleared here too, but the
                // absorption button is left as it is.
                if (GatewayConfig.GatewayConfigInstance.PortalConfigs != null && SelectedServerConfig != null && GatewayConfig.GatewayConfigInstance.PortalConfigs.Any())
                {
                    if (GatewayConfig.GatewayConfigInstance.PortalConfigs.Where(c => c.Id == SelectedServerConfig.Id).Any())
                    {
                        gatewayVM.FillServerConfigurationUI(this, SelectedServerConfig.Id.GetPortalConfigById());
                    }


                    this.PortalAddressErrorMessageVisibility = Visibility.Collapsed;
                    this.PortErrorMessageVisibility = Visibility.Collapsed;
                    this.UsernameErrorMessageVisibility = Visibility.Collapsed;
                    this.PasswordErrorMessageVisibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                LogManager.Error(string.Empty, GetType(), ex);
            }
        }

        /// <summary>
        /// Check if server config changes with other changes in UI
        /// </summary>
        /// <param name="newServerConfig">server config from api</param>
        /// <param name="oldServerConfig">server config from UI</param>
        /// <returns>true if the configuration has changed</returns>
        private bool IsConfigurationChanged(ServerConfig newServerConfig, ServerConfig oldServerConfig)
        {
            // True when any of these fields differ; the stored password is decrypted before
            // comparing with the form's plain text. For Portal both casts give null, so the last
            // term adds nothing. Example: stored Capture flag false, form true gives true; a null
            // port against 443 also counts as a change.
            return oldServerConfig.ConfigName != newServerConfig.ConfigName || oldServerConfig.Address != newServerConfig.Address || oldServerConfig.Login != newServerConfig.Login || oldServerConfig.Password.DecryptPassword() != newServerConfig.Password || oldServerConfig.Port != newServerConfig.Port
                || (oldServerConfig as CaptureConfig)?.ImportSleepingAccounts != (newServerConfig as CaptureConfig)?.ImportSleepingAccounts;
        }

        /// <summary>
        /// Clear all absorption and config status
        /// </summary>
        private void ClearAllStatus()
        {
            // Hides all four status markers; used when the selection is cleared.
            IsAbsorptionKO = Visibility.Collapsed;
            IsAbsorptionOK = Visibility.Collapsed;
            IsConfigurationOK = Visibility.Collapsed;
            IsConfigurationKO = Visibility.Collapsed;
        }

        /// <summary>
        /// Open absorption capture folder window
        /// </summary>
        private void DoOpenAbsorptionWindow()
        {
            // A new window is created only when none exists or the last one is no longer visible;
            // ShowDialog returns after the window closes, so a later call creates a new one.
            if (this._absorptionCaptureWindow == null || !this._absorptionCaptureWindow.IsVisible)
            {
                // The window receives the selected list entry, which is null when nothing is
                // selected.
                this._absorptionCaptureWindow = new AbsorptionCaptureWindow(this.SelectedServerConfig);
                this._absorptionCaptureWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Open pop up for save information message
        /// </summary>
        private void ShowEditPopUp()
        {
            // Same reuse rule as the absorption window; the modal popup blocks the caller until
            // closed.
            if (this._showSaveInfoMsgPopUp == null || !this._showSaveInfoMsgPopUp.IsVisible)
            {
                this._showSaveInfoMsgPopUp = new ShowSaveInfoMsgPopUp();
                this._showSaveInfoMsgPopUp.ShowDialog();
            }
        }

        /// <summary>
        /// Handle config name visibility
        /// </summary>
        private void ConfigNameVisibility()
        {
            // Toggles the computed value: with a config name filled in the getter reads true, so
            // the flag is set to false while the getter still returns true.
            this.IsConfigNameVisible = !this.IsConfigNameVisible;
        }

        /// <summary>
        /// Execute notify message
        /// </summary>
        /// <param name="notificationMessage">notification message content</param>
        public void ExecuteNotifMsg(NotificationMessage notificationMessage)
        {
            // Notification for changing Folder Configuration state
            if (notificationMessage.Notification == GatewayConst.UpdateFoldersConfigStatus && _serverType == GatewayEnum.ServerType.Capture)
            {
                // Only Capture instances react, and only to the folder-status notification; the
                // absorption markers are recomputed for the current selection.
                DisplayAbsorptionStatus();
            }
        }

        /// <summary>
        /// Property changed even handler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Property changed observer method
        /// </summary>
        /// <param name="propertyName">property name string</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Raised on whichever thread assigned the property. Because the class lists
            // INotifyPropertyChanged again, that interface's event maps to the PropertyChanged
            // event declared here, so this is the event bindings see.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
