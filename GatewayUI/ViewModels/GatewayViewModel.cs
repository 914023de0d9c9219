/*
 * Drives the main gateway window. It loads the shared gateway configuration into bindable
 * properties and handles the two server kinds, Portal and Capture, through paired parameter and
 * details view models. It writes user changes back to that configuration. Slow work runs on four
 * BackgroundWorkers: startup validation, switching a server kind on or off, saving preferences,
 * and clearing pending actions. Three of them show the main loader before or during their work and
 * hide it when they complete. A System.Timers.Timer polls status and messages while tab 0 is
 * shown, and the selected config index decides which server kind the polling, the hide-loader
 * button and the restart flow act on.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Timers;
using GatewayCommon;
using GatewayCommon.Configuration;
using GatewayCommon.Details;
using GatewayCommon.Helper;
using GatewayCommon.Resources;
using GatewayCommon.Utility;


namespace GatewayUI.ViewModels
{
    /// <summary>
    /// View model bound to MainWindow. It raises its own PropertyChanged event through
    /// OnPropertyChanged. Many setters also announce dependent computed properties, such as
    /// tooltips, tab flags and border thicknesses, so bindings re-read them after the backing value
    /// moves.
    /// </summary>
    public class GatewayViewModel : ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Owner window passed to MessageBox.Show so dialogs open over the main window. It is
        /// assigned in the constructor only after the commands and workers are wired, so an error
        /// raised before that point shows its box while this field is still null.
        /// </summary>
        public MainWindow _mainWindow;


        #region private Field
        /// <summary>
        /// Poll timer created and started by InitRefreshTimer. SelectedTabIndex starts it on tab 0
        /// and stops it on any other tab. No SynchronizingObject is set, so Elapsed fires on a
        /// thread-pool thread, which is why RefreshTimer_Elapsed pushes its UI work through the
        /// Dispatcher.
        /// </summary>
        public System.Timers.Timer _refreshTimer;


        /// <summary>
        /// Server kind that the refresh, hide-loader and tab-selection logic act on. Only the
        /// SelectedConfigIndex setter changes it: index 1 gives Capture and every other index gives
        /// Portal.
        /// </summary>
        private GatewayEnum.ServerType _serverType = GatewayEnum.ServerType.Portal;

        /// <summary>
        /// Whether each server kind is switched on. LoadConfiguration writes them from the stored
        /// config and the ConfigurePortal/ConfigureCapture setters write them from the UI.
        /// Tooltips, the refresh, on/off handling and validation all read them.
        /// </summary>
        private bool configurePortal;
        private bool configureCapture;
        /// <summary>
        /// Parameter view models for each kind. They must exist before LoadConfiguration runs,
        /// because it writes their IsEnabled flag through a chained assignment.
        /// </summary>
        private ServerParametersViewModel portalConfiguration;
        private ServerParametersViewModel captureConfiguration;
        private DetailsViewModel _captureDetails;
        private DetailsViewModel _portalDetails;
        /// <summary>
        /// Tab 0 is the status tab the timer refreshes. Tab 1 is where ValidateConfiguration sends
        /// the user when no kind is usable. Tabs 1 and 2 both trigger LoadConfigurationsStatus.
        /// </summary>
        private int _selectedTabIndex;
        private string gatewayId;
        private int selectedConfigIndex;
        private bool captureTabEnabled;
        private bool portalTabEnabled;
        private bool portalConfExpanded;
        private bool captureConfExpanded;
        /// <summary>
        /// One BackgroundWorker per job, each wired to its DoWork and RunWorkerCompleted handlers
        /// in the constructor. A BackgroundWorker runs one job at a time, and RunWorkerAsync throws
        /// InvalidOperationException while it is busy. DoOnOffPortal, DoOnOffCapture and
        /// DoSaveParametersPreferences catch that exception.
        /// </summary>
        private BackgroundWorker _onOffConfigWorker = new BackgroundWorker();
        private BackgroundWorker _HideLoaderWorker = new BackgroundWorker();
        private BackgroundWorker _validateConfiguration = new BackgroundWorker();
        private BackgroundWorker _savePreferencesWorker = new BackgroundWorker();
        /// <summary>
        /// Both loaders start hidden. MainwindowLoaderVisibility can collapse the details loader
        /// when the main loader is shown.
        /// </summary>
        private Visibility detailsLoaderVisibility = Visibility.Collapsed;
        private Visibility mainwindowLoaderVisibility = Visibility.Collapsed;
        /// <summary>
        /// Messages shown for the selected instance. The GatewayMessages setter replaces the whole
        /// collection rather than editing it in place.
        /// </summary>
        private ObservableCollection<GatewayMessage> _gatewayMessages = new ObservableCollection<GatewayMessage>();
        /// <summary>
        /// Proxy form state, filled from ProxyConfig by LoadConfiguration and turned back into a
        /// ProxyConfig by GetProxyConfig. The port is nullable so that an empty port field reaches
        /// ValidateProxyParams as null and is rejected there in manual mode.
        /// </summary>
        private bool _isProxyConfigurationEnabled;
        private string _proxyConfiguration;
        private int? _proxyport;
        private string _proxyAddress;
        private bool _isProxyAuthenticationEnabled;
        private string _proxyUserName;
        private string _passwordProxy;

        /// <summary>
        /// Error-label visibilities start Collapsed. Each has a matching ErrorBorderThickness
        /// property that becomes 1 while its label is Visible.
        /// </summary>
        private Visibility _proxyAddressMessageVisibility = Visibility.Collapsed;

        private Visibility _proxyPortMessageVisibility = Visibility.Collapsed;

        private Visibility _proxyUserNameMessageVisibility = Visibility.Collapsed;

        private Visibility _passwordProxyMessageVisibility = Visibility.Collapsed;
        /// <summary>
        /// Nullable so that an empty field reaches _savePreferences_DoWork as null, where it is
        /// rejected before anything is saved.
        /// </summary>
        private int? _maxMessageNumber;
        private Visibility _nbMaxMessagesErrorMessageVisibility = Visibility.Collapsed;
        /// <summary>
        /// One flag per language. InitCulture sets one from the stored culture, and NewCulture
        /// reads them back in a fixed order with French as the fallback.
        /// </summary>
        private bool isFrenchSelected;
        private bool isEnglishSelected;
        private bool isItalianSelected;
        private bool isGermanSelected;
        private bool isSpanishSelected;
        private bool isPortgueseSelected;
        /// <summary>
        /// Recomputed by the refresh and by LoadConfigurationsStatus from the on/off flags and each
        /// parameter view model's IsEnabled. TooltipPrefConfig depends on it.
        /// </summary>
        private bool _isPrefConfigEnabled;

        private bool isDebugMode;

        /// <summary>
        /// Service account form. The GatewayService getters blank these fields whenever
        /// isGatewayServiceAccountConfigured is false.
        /// </summary>
        private bool isGatewayServiceAccountConfigured;
        private string gatewayServiceDomain;
        private string gatewayServiceUser;
        private string gatewayServicePassword;
        private Visibility gatewayServiceUserMessageVisibility = Visibility.Collapsed;
        private Visibility gatewayServicePwdMessageVisibility = Visibility.Collapsed;
        /// <summary>
        /// True at start. It is cleared while _HideLoaderWorker runs and set again when that worker
        /// completes.
        /// </summary>
        private bool _isenableHideloaderbtn = true;

        #endregion

        #region .ctor

        /// <summary>
        /// Order matters here. Commands and worker handlers are wired first. The four child view
        /// models are created before LoadConfiguration writes into them. InitCulture runs once the
        /// config has been read. Any exception is logged and shown as a loading error, leaving
        /// whatever was set up before the failure in place, and startup validation is then never
        /// started.
        /// </summary>
        public GatewayViewModel(MainWindow mainWindow)
        {
            try
            {
                // The timer starts polling at once, so Elapsed can fire while the rest of the
                // constructor is still running. Its handler logs and swallows every exception it
                // meets.
                InitRefreshTimer();
                HideLoaderCommand = new RelayCommand(DoHideLoader, false);
                DoNothingCommand = new RelayCommand(Donothing);
                SaveParametersPreferences = new RelayCommand(DoSaveParametersPreferences, false);
                OnOffPortal = new RelayCommand(DoOnOffPortal, false);
                OnOffCapture = new RelayCommand(DoOnOffCapture, false);

                _HideLoaderWorker.RunWorkerCompleted += _HideLoaderWorker_RunWorkerCompleted;
                _HideLoaderWorker.DoWork += _HideLoaderWorker_DoWork;

                _onOffConfigWorker.RunWorkerCompleted += _onOffConfigWorker_RunWorkerCompleted;
                _onOffConfigWorker.DoWork += _onOffConfigWorker_DoWork;
                _validateConfiguration.RunWorkerCompleted += _onValidateconfiguration_RunWorkerCompleted;
                _validateConfiguration.DoWork += _onValidateconfiguration_DoWork;

                _savePreferencesWorker.RunWorkerCompleted += _savePreferences_RunWorkerCompleted;
                _savePreferencesWorker.DoWork += _savePreferences_DoWork;

                _mainWindow = mainWindow;

                // Parameter view models come first because LoadConfiguration sets their IsEnabled.
                // Each child is given this instance and its server kind.
                PortalConfiguration = new ServerParametersViewModel(GatewayEnum.ServerType.Portal, this);
                CaptureConfiguration = new ServerParametersViewModel(GatewayEnum.ServerType.Capture, this);
                CaptureDetails = new DetailsViewModel(GatewayEnum.ServerType.Capture, this);
                PortalDetails = new DetailsViewModel(GatewayEnum.ServerType.Portal, this);
                // Copies the shared GatewayConfig instance into the bindable properties. It
                // rethrows any error to the catch below.
                LoadConfiguration();
                // Picks the initial server kind. It chooses index 0 when Portal is on and has a
                // non-null config list, then index 1 under the same test for Capture. Otherwise it
                // stays at the default 0. Moving to index 1 also shows the details loader through
                // the SelectedConfigIndex setter.
                if (GatewayConfig.GatewayConfigInstance.PortalConfigs != null && GatewayConfig.GatewayConfigInstance.PortalConfigOn == true)
                {
                    SelectedConfigIndex = 0;
                }
                else if (GatewayConfig.GatewayConfigInstance.CaptureConfigs != null && GatewayConfig.GatewayConfigInstance.CaptureConfigOn == true)
                {
                    SelectedConfigIndex = 1;
                }
                // Must follow LoadConfiguration-era state. It reads UICulture straight from the
                // shared config to set one language flag.
                InitCulture();
                // load asynchro to not block mainwindow on loadBalancing                
                _validateConfiguration.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                LogManager.Error("An error occurred while loading information from configuration file", this.GetType(), ex);
                MessageBox.Show(_mainWindow, GatewayCommon.Resources.Resource.GatewayUI_ErrorLoadingConfiguration);
            }
        }
        #endregion

        #region binding
        /// <summary>
        /// Also announces PortalTabEnabled and PortalTabTooltip, because the tooltip text depends
        /// on this flag. PortalTabEnabled itself is recomputed only by the refresh timer.
        /// </summary>
        public bool ConfigurePortal
        {
            get { return configurePortal; }
            set
            {
                configurePortal = value;
                OnPropertyChanged("ConfigurePortal");
                OnPropertyChanged("PortalTabEnabled");
                OnPropertyChanged("PortalTabTooltip");
            }
        }
        /// <summary>
        /// Mirrors ConfigurePortal for Capture: it announces the Capture tab flag and tooltip along
        /// with itself.
        /// </summary>
        public bool ConfigureCapture
        {
            get => configureCapture;
            set
            {
                configureCapture = value;
                OnPropertyChanged("ConfigureCapture");
                OnPropertyChanged("CaptureTabEnabled");
                OnPropertyChanged("CaptureTabTooltip");
            }
        }
        public ServerParametersViewModel PortalConfiguration
        {
            get { return portalConfiguration; }
            set
            {
                portalConfiguration = value;
                OnPropertyChanged("PortalConfiguration");
            }
        }
        public ServerParametersViewModel CaptureConfiguration
        {
            get { return captureConfiguration; }
            set
            {
                captureConfiguration = value;
                OnPropertyChanged("CaptureConfiguration");
            }
        }
        public DetailsViewModel CaptureDetails
        {
            get { return _captureDetails; }
            set
            {
                _captureDetails = value;
                OnPropertyChanged("CaptureDetails");
            }
        }
        public DetailsViewModel PortalDetails
        {
            get { return _portalDetails; }
            set
            {
                _portalDetails = value;
                OnPropertyChanged("PortalDetails");
            }
        }
        /// <summary>
        /// Side effects run on every set, even to the same value. Tab 0 starts the refresh timer
        /// and any other index stops it. Tabs 1 and 2 read each kind's status once through
        /// LoadConfigurationsStatus, since no timer runs there.
        /// </summary>
        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                _selectedTabIndex = value;
                if (_selectedTabIndex == 0)
                {
                    _refreshTimer.Start();
                }
                else
                {
                    _refreshTimer.Stop();
                }
                if (_selectedTabIndex == 1 || _selectedTabIndex == 2)
                {
                    LoadConfigurationsStatus();
                }

                OnPropertyChanged("SelectedTabIndex");
            }
        }

        /// <summary>
        /// The getter returns the live collection that the view binds to.
        /// </summary>
        public ObservableCollection<GatewayMessage> GatewayMessages
        {
            get
            {
                return _gatewayMessages;
            }
            // The collection is replaced only when the last message differs. It is compared with
            // Equals against the current last message, or against a new blank GatewayMessage when
            // the current list is empty. A new list whose last entry equals the current one is
            // dropped, so a refresh bringing no new last message raises no change. The refresh
            // assigns an empty collection first, so that when this assignment is accepted, the
            // following comparison is made against the blank message instead.
            set
            {
                if (!(_gatewayMessages.LastOrDefault() ?? new GatewayMessage()).Equals(value.LastOrDefault()))
                {
                    _gatewayMessages = value;
                    OnPropertyChanged("GatewayMessages");
                }
            }
        }
        /// <summary>
        /// Raises a change even when the value is the same. The proxy, message-count and
        /// service-account setters below follow the same pattern.
        /// </summary>
        public string GatewayId
        {
            get { return gatewayId; }
            set
            {
                if (gatewayId != value)
                {
                    gatewayId = value;
                }
                OnPropertyChanged("GatewayId");
            }
        }
        /// <summary>
        /// Shows the details loader only when the index actually changes. The refresh code
        /// collapses the loader again once details are loaded. The server kind is re-derived on
        /// every set: 1 gives Capture, while 0 or any other value gives Portal.
        /// </summary>
        public int SelectedConfigIndex
        {
            get => selectedConfigIndex;
            set
            {
                if (selectedConfigIndex != value)
                {
                    DetailsLoaderVisibility = Visibility.Visible;
                }
                selectedConfigIndex = value;

                _serverType = (selectedConfigIndex == 1) ? GatewayEnum.ServerType.Capture : GatewayEnum.ServerType.Portal;
                OnPropertyChanged("SelectedConfigIndex");
            }
        }

        /// <summary>
        /// Set only by the refresh timer. It also announces the tooltip, whose text follows the
        /// same rule as this flag.
        /// </summary>
        public bool CaptureTabEnabled
        {
            get => captureTabEnabled;
            set
            {
                captureTabEnabled = value;
                OnPropertyChanged("CaptureTabEnabled");
                OnPropertyChanged("CaptureTabTooltip");
            }
        }

        public bool PortalTabEnabled
        {
            get => portalTabEnabled;
            set
            {
                portalTabEnabled = value;
                OnPropertyChanged("PortalTabEnabled");
                OnPropertyChanged("PortalTabTooltip");
            }
        }

        /// <summary>
        /// Returns the deactivated-tab text when the portal details have no configs (null or empty)
        /// or Portal is switched off, and an empty string otherwise. It reads PortalDetails without
        /// a null check, so it relies on the constructor having created it.
        /// </summary>
        public string PortalTabTooltip
        {
            get
            {
                if (PortalDetails.ServerConfigs == null ||
                    PortalDetails.ServerConfigs.Count() == 0 || !configurePortal)
                {
                    return Resource.GatewayUI_DesactivatedTabItemInfo;
                }
                else return string.Empty;
            }
        }
        /// <summary>
        /// Same rule as PortalTabTooltip, applied to the Capture details and the Capture on/off
        /// flag.
        /// </summary>
        public string CaptureTabTooltip
        {
            get
            {
                if (CaptureDetails.ServerConfigs == null ||
                    CaptureDetails.ServerConfigs.Count() == 0 || !configureCapture)
                {
                    return Resource.GatewayUI_DesactivatedTabItemInfo;
                }
                else return string.Empty;
            }
        }
        public Visibility DetailsLoaderVisibility
        {
            get
            {
                return detailsLoaderVisibility;
            }
            set
            {
                detailsLoaderVisibility = value;
                OnPropertyChanged("DetailsLoaderVisibility");
            }
        }

        /// <summary>
        /// Also announces HideloaderButtonVisibility. This is the only place that computed property
        /// is announced, so it re-evaluates whenever the main loader is shown or hidden.
        /// </summary>
        public Visibility MainwindowLoaderVisibility
        {
            get
            {
                return mainwindowLoaderVisibility;
            }
            set
            {
                // if line below deleted you will have an infinity loading is details loader visibility hided after SaveConfig
                // SaveConfig call this line won't be used in others cases since DetailsLoaderVisibility will be collapsed in LoadConfigurations
                if (DetailsLoaderVisibility == Visibility.Visible && value == Visibility.Visible) DetailsLoaderVisibility = Visibility.Collapsed;
                mainwindowLoaderVisibility = value;
                OnPropertyChanged("MainwindowLoaderVisibility");
                OnPropertyChanged("HideloaderButtonVisibility");
            }
        }

        /// <summary>
        /// Visible only on tab 0 when the selected kind's GatewayState is false. For example,
        /// Portal selected with PortalDetails.GatewayState false gives Visible, while the same
        /// state on tab 2 gives Collapsed. Because &amp;&amp; binds tighter than ||, each
        /// server-kind test is paired with its own state.
        /// </summary>
        public Visibility HideloaderButtonVisibility
        {
            get
            {
                if (SelectedTabIndex == 0 && (_serverType == GatewayEnum.ServerType.Portal && !PortalDetails.GatewayState || _serverType == GatewayEnum.ServerType.Capture && !CaptureDetails.GatewayState))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public bool PortalConfExpanded
        {
            get => portalConfExpanded;
            set
            {
                portalConfExpanded = value;
                OnPropertyChanged("PortalConfExpanded");
            }
        }
        public bool CaptureConfExpanded
        {
            get => captureConfExpanded;
            set
            {
                captureConfExpanded = value;
                OnPropertyChanged("CaptureConfExpanded");
            }
        }

        /// <summary>
        /// Also announces IsProxyUserNameAndPasswordEnabled, which depends on this flag.
        /// </summary>
        public bool IsProxyConfigurationEnabled
        {
            get => _isProxyConfigurationEnabled;
            set
            {
                if (_isProxyConfigurationEnabled != value)
                {
                    _isProxyConfigurationEnabled = value;
                }
                OnPropertyChanged("IsProxyConfigurationEnabled");
                OnPropertyChanged("IsProxyUserNameAndPasswordEnabled");
            }
        }
        /// <summary>
        /// Holds the displayed mode text. ValidateProxyParams and GetProxyConfig recognise the mode
        /// by comparing it with localised resource strings, so it must hold exactly one of those
        /// values.
        /// </summary>
        public string ProxyConfiguration
        {
            get => _proxyConfiguration;
            set
            {
                if (_proxyConfiguration != value)
                {
                    _proxyConfiguration = value;
                }
                OnPropertyChanged("ProxyConfiguration");
            }
        }

        public int? ProxyPort
        {
            get => _proxyport;
            set
            {
                if (_proxyport != value)
                {
                    _proxyport = value;
                }
                OnPropertyChanged("ProxyPort");
            }
        }

        public string ProxyAddress
        {
            get => _proxyAddress;
            set
            {
                if (_proxyAddress != value)
                {
                    _proxyAddress = value;
                }
                OnPropertyChanged("ProxyAddress");
            }
        }

        /// <summary>
        /// Also announces IsProxyUserNameAndPasswordEnabled, the other flag it depends on.
        /// </summary>
        public bool IsProxyAuthenticationEnabled
        {
            get => _isProxyAuthenticationEnabled;
            set
            {
                if (_isProxyAuthenticationEnabled != value)
                {
                    _isProxyAuthenticationEnabled = value;
                }
                OnPropertyChanged("IsProxyAuthenticationEnabled");
                OnPropertyChanged("IsProxyUserNameAndPasswordEnabled");

            }
        }
        /// <summary>
        /// True only when both flags are set. Authentication on with the proxy switched off gives
        /// false, so the credential fields stay disabled.
        /// </summary>
        public bool IsProxyUserNameAndPasswordEnabled
        {
            get => IsProxyAuthenticationEnabled && IsProxyConfigurationEnabled;
        }
        public string ProxyUserName
        {
            get => _proxyUserName;
            set
            {
                if (_proxyUserName != value)
                {
                    _proxyUserName = value;
                }
                OnPropertyChanged("ProxyUserName");
            }
        }
        public string PasswordProxy
        {
            get => _passwordProxy;
            set
            {
                if (_passwordProxy != value)
                {
                    _passwordProxy = value;
                }
                OnPropertyChanged("PasswordProxy");
            }
        }
        /// <summary>
        /// Events fire only on a real change. The setter also announces the border thickness
        /// derived from this visibility.
        /// </summary>
        public Visibility ProxyAddressMessageVisibility
        {
            get => _proxyAddressMessageVisibility;
            set
            {
                if (_proxyAddressMessageVisibility != value)
                {
                    _proxyAddressMessageVisibility = value;
                    OnPropertyChanged("ProxyAddressMessageVisibility");
                    OnPropertyChanged("ProxyAddressErrorBorderThickness");
                }
            }
        }
        /// <summary>
        /// 1 while the address error label is Visible and 0 otherwise, giving the field a border
        /// only while it is in error.
        /// </summary>
        public int ProxyAddressErrorBorderThickness
        {
            get => ProxyAddressMessageVisibility == Visibility.Visible ? 1 : 0;
        }
        public Visibility ProxyPortMessageVisibility
        {
            get => _proxyPortMessageVisibility;
            set
            {
                if (_proxyPortMessageVisibility != value)
                {
                    _proxyPortMessageVisibility = value;
                    OnPropertyChanged("ProxyPortMessageVisibility");
                    OnPropertyChanged("ProxyPortErrorBorderThickness");
                }
            }
        }
        public int ProxyPortErrorBorderThickness
        {
            get => ProxyPortMessageVisibility == Visibility.Visible ? 1 : 0;
        }
        public Visibility ProxyUserNameMessageVisibility
        {
            get => _proxyUserNameMessageVisibility;
            set
            {
                if (_proxyUserNameMessageVisibility != value)
                {
                    _proxyUserNameMessageVisibility = value;
                    OnPropertyChanged("ProxyUserNameMessageVisibility");
                    OnPropertyChanged("ProxyUserNameErrorBorderThickness");
                }
            }
        }
        public int ProxyUserNameErrorBorderThickness
        {
            get => ProxyUserNameMessageVisibility == Visibility.Visible ? 1 : 0;
        }
        public Visibility PasswordProxyMessageVisibility
        {
            get => _passwordProxyMessageVisibility;
            set
            {
                if (_passwordProxyMessageVisibility != value)
                {
                    _passwordProxyMessageVisibility = value;
                    OnPropertyChanged("PasswordProxyMessageVisibility");
                    OnPropertyChanged("PasswordProxyErrorBorderThickness");
                }
            }
        }
        public int PasswordProxyErrorBorderThickness
        {
            get => PasswordProxyMessageVisibility == Visibility.Visible ? 1 : 0;
        }
        /// <summary>
        /// Checks fields only in manual mode: the address must be non-empty and the port non-null,
        /// plus user name and password when authentication is on. Every label is set on each call,
        /// so a corrected field loses its label at the next save. Example: manual mode, address
        /// filled, port empty and authentication off gives false with only the port label shown.
        /// Automatic detection or a disabled proxy hides all four labels and returns true.
        /// </summary>
        private bool ValidateProxyParams()
        {
            bool validation = true;
            if (IsProxyConfigurationEnabled)
            {
                if (ProxyConfiguration == Resource.GatewayUI_ProxyConfigureManually)
                {
                    if (string.IsNullOrEmpty(ProxyAddress))
                    {
                        ProxyAddressMessageVisibility = Visibility.Visible;
                        validation = false;
                    }
                    else
                    {
                        ProxyAddressMessageVisibility = Visibility.Collapsed;
                    }

                    if (ProxyPort == null)
                    {
                        ProxyPortMessageVisibility = Visibility.Visible;
                        validation = false;
                    }
                    else
                    {
                        ProxyPortMessageVisibility = Visibility.Collapsed;
                    }

                    if (IsProxyAuthenticationEnabled)
                    {
                        if (string.IsNullOrEmpty(ProxyUserName))
                        {
                            ProxyUserNameMessageVisibility = Visibility.Visible;
                            validation = false;
                        }
                        else
                        {
                            ProxyUserNameMessageVisibility = Visibility.Collapsed;
                        }
                        if (string.IsNullOrEmpty(PasswordProxy))
                        {
                            PasswordProxyMessageVisibility = Visibility.Visible;
                            validation = false;
                        }
                        else
                        {
                            PasswordProxyMessageVisibility = Visibility.Collapsed;
                        }
                    }
                    else
                    {
                        ProxyUserNameMessageVisibility = Visibility.Collapsed;
                        PasswordProxyMessageVisibility = Visibility.Collapsed;
                    }

                }
                else
                {
                    ProxyAddressMessageVisibility = Visibility.Collapsed;
                    ProxyPortMessageVisibility = Visibility.Collapsed;
                    ProxyUserNameMessageVisibility = Visibility.Collapsed;
                    PasswordProxyMessageVisibility = Visibility.Collapsed;
                }
            }
            else
            {
                ProxyAddressMessageVisibility = Visibility.Collapsed;
                ProxyPortMessageVisibility = Visibility.Collapsed;
                ProxyUserNameMessageVisibility = Visibility.Collapsed;
                PasswordProxyMessageVisibility = Visibility.Collapsed;
            }

            return validation;
        }
        /// <summary>
        /// Tests the proxy by downloading GatewayConst.ProxyValidationAdress through a WebClient
        /// using the proxy built by DMSHelper.CreateProxy. Any exception, whether from building the
        /// proxy or from the request, ends in the failure box and false. The downloaded content is
        /// not examined.
        /// </summary>
        public bool IsProxyConnectionValid(ProxyConfig proxyConfig)
        {
            bool keepAlive = false;
            try
            {
                using WebClient webClient = new WebClient();
                webClient.Proxy = DMSHelper.CreateProxy(proxyConfig,out keepAlive);
                webClient.DownloadString(GatewayConst.ProxyValidationAdress);
            }
            catch (Exception)
            {
                // Runs from the save worker thread, so the box is marshalled to the UI thread with
                // the synchronous Dispatcher.Invoke, which waits until the user closes it.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(_mainWindow, Resource.GatewayUI_ProxyConnectFailure, Resource.GatewayUI_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                });
                return false;
            }
            return true;
        }
        public int? MaxMessageNumber
        {
            get => _maxMessageNumber;
            set
            {
                if (_maxMessageNumber != value)
                {
                    _maxMessageNumber = value;
                }
                OnPropertyChanged("MaxMessageNumber");
            }
        }
        /// <summary>
        /// Changes only on a real change. The assignment and the first notification share one line,
        /// and the border thickness is announced after them.
        /// </summary>
        public Visibility NbMaxMessageErrorMessageVisibility
        {
            get => _nbMaxMessagesErrorMessageVisibility;
            set
            {
                if (_nbMaxMessagesErrorMessageVisibility != value)
                {
                    _nbMaxMessagesErrorMessageVisibility = value; OnPropertyChanged("NbMaxMessageErrorMessageVisibility");
                    OnPropertyChanged("NbMaxMessageBorderThickness");
                }
            }
        }
        public int NbMaxMessageBorderThickness
        {
            get => NbMaxMessageErrorMessageVisibility == Visibility.Visible ? 1 : 0;
        }
        /// <summary>
        /// Formats the invalid-value text with GatewayConst.MaxGatewayMessages, the same upper
        /// bound _savePreferences_DoWork enforces.
        /// </summary>
        public string NbMaxMessageErrorMessage
        {
            get => string.Format(Resource.GatewayUI_InvalidValue, GatewayConst.MaxGatewayMessages);
        }
        /// <summary>
        /// The language setters do not clear one another. If several flags are true, NewCulture
        /// takes the first one in its own order.
        /// </summary>
        public bool IsFrenchSelected
        {
            get => isFrenchSelected;
            set
            {
                isFrenchSelected = value;
                OnPropertyChanged("IsFrenchSelected");
            }
        }
        public bool IsEnglishSelected
        {
            get => isEnglishSelected;
            set
            {
                isEnglishSelected = value;
                OnPropertyChanged("IsEnglishSelected");
            }
        }
        public bool IsItalianSelected
        {
            get => isItalianSelected;
            set
            {
                isItalianSelected = value;
                OnPropertyChanged("IsItalianSelected");
            }
        }
        public bool IsGermanSelected
        {
            get => isGermanSelected;
            set
            {
                isGermanSelected = value;
                OnPropertyChanged("IsGermanSelected");
            }
        }
        public bool IsSpanishSelected
        {
            get => isSpanishSelected;
            set
            {
                isSpanishSelected = value;
                OnPropertyChanged("IsSpanishSelected");
            }
        }
        public bool IsPortgueseSelected
        {
            get => isPortgueseSelected;
            set
            {
                isPortgueseSelected = value;
                OnPropertyChanged("IsPortgueseSelected");
            }
        }
        /// <summary>
        /// Also announces TooltipPrefConfig, whose text depends on this flag.
        /// </summary>
        public bool IsPrefConfigEnabled
        {
            get => _isPrefConfigEnabled;
            set
            {
                _isPrefConfigEnabled = value;
                OnPropertyChanged("IsPrefConfigEnabled");
                OnPropertyChanged("TooltipPrefConfig");
            }
        }

        public bool IsDebugMode
        {
            get => isDebugMode;
            set
            {
                isDebugMode = value;
                OnPropertyChanged("IsDebugMode");
            }
        }

        /// <summary>
        /// Gives the explanatory text only while preferences are disabled, and an empty string
        /// otherwise.
        /// </summary>
        public string TooltipPrefConfig
        {
            get
            {
                if (!IsPrefConfigEnabled)
                {
                    return Resource.GatewayUI_ConnectedConfigurationInfo;
                }
                else return string.Empty;
            }
        }

        /// <summary>
        /// Also announces the three account fields, so bindings re-read them. When the flag is off,
        /// they receive the blanked values from their getters.
        /// </summary>
        public bool IsGatewayServiceAccountConfigured
        {
            get { return isGatewayServiceAccountConfigured; }
            set
            {
                if (isGatewayServiceAccountConfigured != value)
                {
                    isGatewayServiceAccountConfigured = value;
                }
                OnPropertyChanged("IsGatewayServiceAccountConfigured");
                OnPropertyChanged("GatewayServiceDomain");
                OnPropertyChanged("GatewayServiceUser");
                OnPropertyChanged("GatewayServicePassword");
            }
        }
        /// <summary>
        /// The getter clears the stored domain whenever the account is not configured, so switching
        /// the flag off and reading the field loses what was typed. GatewayServiceUser and
        /// GatewayServicePassword behave the same way.
        /// </summary>
        public string GatewayServiceDomain
        {
            get
            {
                if (!IsGatewayServiceAccountConfigured)
                {
                    gatewayServiceDomain = string.Empty;
                }
                return gatewayServiceDomain;
            }
            set
            {
                if (gatewayServiceDomain != value)
                {
                    gatewayServiceDomain = value;
                }
                OnPropertyChanged("GatewayServiceDomain");
            }
        }

        public string GatewayServiceUser
        {
            get
            {
                if (!IsGatewayServiceAccountConfigured)
                {
                    gatewayServiceUser = string.Empty;
                }
                return gatewayServiceUser;
            }
            set
            {
                if (gatewayServiceUser != value)
                {
                    gatewayServiceUser = value;
                }
                OnPropertyChanged("GatewayServiceUser");
            }
        }

        public Visibility GatewayServiceUserMessageVisibility
        {
            get
            {
                return gatewayServiceUserMessageVisibility;
            }

            set
            {
                if (gatewayServiceUserMessageVisibility != value)
                {
                    gatewayServiceUserMessageVisibility = value;
                    OnPropertyChanged("GatewayServiceUserMessageVisibility");
                    OnPropertyChanged("GatewayServiceUserErrorBorderThickness");
                }
            }
        }
        /// <summary>
        /// 1 while the user-name error label is Visible, 0 otherwise.
        /// GatewayServicePwdErrorBorderThickness follows the same rule for the password label.
        /// </summary>
        public int GatewayServiceUserErrorBorderThickness
        {
            get => GatewayServiceUserMessageVisibility == Visibility.Visible ? 1 : 0;
        }

        public string GatewayServicePassword
        {
            get
            {
                if (!IsGatewayServiceAccountConfigured)
                {
                    gatewayServicePassword = string.Empty;
                }
                return gatewayServicePassword;
            }
            set
            {
                if (gatewayServicePassword != value)
                {
                    gatewayServicePassword = value;
                }
                OnPropertyChanged("GatewayServicePassword");
            }
        }

        public Visibility GatewayServicePwdMessageVisibility
        {
            get
            {
                return gatewayServicePwdMessageVisibility;
            }

            set
            {
                if (gatewayServicePwdMessageVisibility != value)
                {
                    gatewayServicePwdMessageVisibility = value;
                    OnPropertyChanged("GatewayServicePwdMessageVisibility");
                    OnPropertyChanged("GatewayServicePwdErrorBorderThickness");
                }
            }
        }
        public int GatewayServicePwdErrorBorderThickness
        {
            get => GatewayServicePwdMessageVisibility == Visibility.Visible ? 1 : 0;
        }
        #endregion
        #region Commands
        /// <summary>
        /// Bound to DoSaveParametersPreferences in the constructor.
        /// </summary>
        public ICommand SaveParametersPreferences { get; set; }
        /// <summary>
        /// Bound to Donothing, which returns at once, so a control bound to it does nothing when
        /// invoked.
        /// </summary>
        public ICommand DoNothingCommand { get; set; }
        private void Donothing()
        {
            return;
        }

        public bool IsenableHideloaderbtn
        {
            get { return _isenableHideloaderbtn; }
            set
            {
                if (_isenableHideloaderbtn != value)
                {
                    _isenableHideloaderbtn = value;
                    OnPropertyChanged("IsenableHideloaderbtn");
                }
            }
        }
        /// <summary>
        /// Bound to DoHideLoader in the constructor.
        /// </summary>
        public ICommand HideLoaderCommand { get; set; }
        /// <summary>
        /// Starts the hide-loader worker. IsenableHideloaderbtn is cleared inside DoWork, so the
        /// button turns disabled only once the worker thread has started.
        /// </summary>
        private void DoHideLoader()
        {
            _HideLoaderWorker.RunWorkerAsync();
        }
        /// <summary>
        /// Clears the asked-actions folder on the worker thread. A failure is logged and reported
        /// with the restart-service error text, and the box is shown without an owner window.
        /// </summary>
        private void _HideLoaderWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            IsenableHideloaderbtn = false;
            try
            {
                GatewayUtility.ClearAskedActionsFolder();
            }
            catch (Exception ex)
            {
                LogManager.Error("An error occurred while Restart Service", this.GetType(), ex);

                MessageBox.Show(Resource.GatewayUI_ErrorRestartService, GatewayCommon.Resources.Resource.GatewayUI_Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Sets the selected kind's gateway state to true whether or not clearing succeeded, which
        /// is a state for which HideloaderButtonVisibility returns Collapsed. It then re-enables
        /// the button.
        /// </summary>
        private void _HideLoaderWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (_serverType == GatewayEnum.ServerType.Portal) PortalDetails.GatewayState = true;
            if (_serverType == GatewayEnum.ServerType.Capture) CaptureDetails.GatewayState = true;

            IsenableHideloaderbtn = true;
        }
        /// <summary>
        /// Shows the main loader synchronously at Background dispatcher priority, then starts the
        /// save worker. _savePreferences_RunWorkerCompleted hides the loader again. If starting
        /// fails, for example because a save is still running, the loader is hidden here and the
        /// saving error is shown.
        /// </summary>
        public void DoSaveParametersPreferences()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => MainwindowLoaderVisibility = Visibility.Visible));
                _savePreferencesWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                MainwindowLoaderVisibility = Visibility.Collapsed;
                LogManager.Error("An error occurred while saving  Preferences configuration", this.GetType(), ex);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(_mainWindow, Resource.Gateway_ConfigurationSavingError, GatewayCommon.Resources.Resource.GatewayUI_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                });
            }
        }
        #endregion      

        #region methods

        /// <summary>
        /// Runs the save in a fixed order and stops at the first failure. The order is:
        /// message-count range, service account check and change, proxy check and live test, then
        /// change detection for culture, message count and debug mode. The service account and
        /// proxy are written into the shared config as soon as they pass, before the final Save.
        /// When nothing differs, nothing is saved and no message is shown.
        /// </summary>
        public void _savePreferences_DoWork(object sender, DoWorkEventArgs e)
        {
            bool isCultureChanged = false;
            bool isPrefConfigChanged = false;
            bool isProxyConfigChanged = false;
            bool isUserServiceAccountChanged = false;
            bool isDebugModeChanged = false;

            try
            {
                // Accepts 1 up to GatewayConst.MaxGatewayMessages inclusive. Null, zero, a
                // negative value, or anything above the bound shows the error label and ends the
                // save. A value equal to the bound passes.
                if (MaxMessageNumber == null || MaxMessageNumber < 1 || MaxMessageNumber > GatewayConst.MaxGatewayMessages)
                {
                    NbMaxMessageErrorMessageVisibility = Visibility.Visible;

                    return;
                }
                else
                {
                    NbMaxMessageErrorMessageVisibility = Visibility.Collapsed;
                }

                // Built before validation. It is null when the account is not configured, and that
                // null is what gets compared with the stored account.
                var serviceAccount = GetGatewayServiceAccount();
                if (ValidateGatewayServiceAccount())
                {
                    // The service is reconfigured only when CheckEqual reports that the entered
                    // account differs from the stored one. A return code of 0 counts as success,
                    // and only then is the stored account replaced. Any other code is logged and
                    // shown, and the save stops there.
                    if (!RemoteFolderParams.CheckEqual(GatewayConfig.GatewayConfigInstance.ServiceAccount, serviceAccount))
                    {
                        int retVal = GatewayUtility.ChangeServiceAccount(GatewayServiceDomain, GatewayServiceUser, GatewayServicePassword, GatewayConst.GatewayServiceName);
                        if (retVal == 0)
                        {
                            LogManager.Info("Service account informations changed successfully", this.GetType());
                            GatewayConfig.GatewayConfigInstance.ServiceAccount = serviceAccount;
                            isUserServiceAccountChanged = true;
                        }
                        else
                        {
                            LogManager.Error(string.Format("Failed to change Service account informations - returnCode = {0} - helpLink = https://docs.microsoft.com/fr-fr/windows/win32/cimwin32prov/startservice-method-in-class-win32-service?redirectedfrom=MSDN", retVal), this.GetType());
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                MessageBox.Show(_mainWindow, string.Format(Resource.GatewayUI_ErrorConfigureCaptureAccountService, GatewayConst.GatewayServiceName), Resource.GatewayUI_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                            });
                            return;
                        }
                    }
                }
                else
                {
                    return;
                }

                var proxyConfig = GetProxyConfig();
                // Only a proxy that differs from the stored one, or that has none stored, is
                // validated and tested live. An unchanged proxy skips both the field checks and the
                // network call.
                if (GatewayConfig.GatewayConfigInstance.ProxyConfig?.Equals(proxyConfig) != true)
                {
                    // Field checks run first, and the network test runs only when they pass
                    // because && short-circuits. A proxy that passes is stored in the shared
                    // config at once.
                    if (ValidateProxyParams() && IsProxyConnectionValid(proxyConfig))
                    {
                        GatewayConfig.GatewayConfigInstance.ProxyConfig = proxyConfig;
                        isProxyConfigChanged = true;
                    }
                    else
                    {
                        return;
                    }
                }

                // A config with no culture counts as French, the same default used by InitCulture
                // and NewCulture. So a missing value with French selected is not a change.
                var currentCulture = GatewayConfig.GatewayConfigInstance.UICulture ?? GatewayConst.LangFr;
                var newCulture = NewCulture;
                if (currentCulture != newCulture)
                {
                    isCultureChanged = true;
                }

                // Compares the nullable field with the stored int. Null never reaches this point
                // because the range check returned earlier.
                isPrefConfigChanged = MaxMessageNumber != GatewayConfig.GatewayConfigInstance.MaxGatewayMessages;

                isDebugModeChanged = IsDebugMode != GatewayConfig.GatewayConfigInstance.EnableDebugMode;

                // Any single change triggers a full write of culture, message count and debug
                // mode, together with the proxy and account already placed in the shared config.
                if (isCultureChanged || isPrefConfigChanged || (isProxyConfigChanged || isUserServiceAccountChanged || isDebugModeChanged))
                {
                    GatewayConfig.GatewayConfigInstance.UICulture = newCulture;
                    // MaxMessageNumber.Value cannot throw here, since the null case returned at
                    // the start.
                    GatewayConfig.GatewayConfigInstance.MaxGatewayMessages = MaxMessageNumber.Value;
                    GatewayConfig.GatewayConfigInstance.EnableDebugMode = isDebugMode;
                    GatewayConfig.GatewayConfigInstance.Save();
                    // When a kind is switched on, its service is restarted instead of the success
                    // box being shown. Only the kinds whose flag is on are restarted, and a
                    // restart failure is logged, shown and ends the save.
                    if (GatewayConfig.GatewayConfigInstance.PortalConfigOn || GatewayConfig.GatewayConfigInstance.CaptureConfigOn)
                    {
                        try
                        {
                            if (GatewayConfig.GatewayConfigInstance.PortalConfigOn)
                                PortalDetails.RestartService();
                            if (GatewayConfig.GatewayConfigInstance.CaptureConfigOn)
                                CaptureDetails.RestartService();
                            SelectedTabIndex = 0; //present gatewaymessage after restart service 
                            SelectServerTab(GatewayEnum.ServerType.Portal); // show first service detail

                        }
                        catch (Exception ex)
                        {
                            LogManager.Error("An error occurred while Restart Service After SaveConfig", this.GetType(), ex);
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                MessageBox.Show(_mainWindow, Resource.GatewayUI_ErrorRestartService, Resource.GatewayUI_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                            });
                            return;
                        }
                    }
                    else
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(_mainWindow, Resource.GatewayUI_ConfigurationSuccessufulySaved, Resource.GatewayUI_MessageBoxTitleInformation, MessageBoxButton.OK, MessageBoxImage.Information);
                        });
                    }

                    // A new culture needs a fresh process. After the user dismisses the modal box,
                    // Forms Application.Restart starts a new instance and the WPF application
                    // shuts down. This comes after the restart step or the success box.
                    if (isCultureChanged)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(_mainWindow, string.Format(Resource.GatewayUI_MessageRestartApplication,
                                GatewayConfig.GatewayConfigInstance.ProductName), Resource.GatewayUI_MessageBoxTitleInformation, MessageBoxButton.OK, MessageBoxImage.Information);

                            System.Windows.Forms.Application.Restart();
                            System.Windows.Application.Current.Shutdown();
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("An error occurred while saving  Preferences configuration", this.GetType(), ex);
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(_mainWindow, Resource.Gateway_ConfigurationSavingError, Resource.GatewayUI_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                });
            }
        }

        /// <summary>
        /// BackgroundWorker raises this after DoWork returns, including after its early returns, so
        /// every save path ends with the loader hidden.
        /// </summary>
        public void _savePreferences_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => MainwindowLoaderVisibility = Visibility.Collapsed));
        }
        /// <summary>
        /// Bound to DoOnOffPortal in the constructor.
        /// </summary>
        public ICommand OnOffPortal { get; set; }

        /// <summary>
        /// Passes Portal as the worker argument, which _onOffConfigWorker_DoWork casts back to
        /// GatewayEnum.ServerType. If the worker is still busy with a previous toggle,
        /// RunWorkerAsync throws and the catch shows the restart-service error.
        /// </summary>
        public void DoOnOffPortal()
        {
            try
            {
                _onOffConfigWorker.RunWorkerAsync(GatewayEnum.ServerType.Portal);
            }
            catch (Exception ex)
            {
                MessageBox.Show(_mainWindow, Resource.GatewayUI_ErrorRestartService, Resource.GatewayUI_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                LogManager.Error("", this.GetType(), ex);
            }
        }
        public ICommand OnOffCapture { get; set; }

        /// <summary>
        /// Same as DoOnOffPortal but for Capture. Both commands share one worker, so toggling one
        /// kind while the other is still being applied lands in the catch.
        /// </summary>
        public void DoOnOffCapture()
        {
            try
            {
                _onOffConfigWorker.RunWorkerAsync(GatewayEnum.ServerType.Capture);
            }
            catch (Exception ex)
            {
                MessageBox.Show(_mainWindow, Resource.GatewayUI_ErrorRestartService, GatewayCommon.Resources.Resource.GatewayUI_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                LogManager.Error("", this.GetType(), ex);
            }
        }
        /// <summary>
        /// RefreshTimer Running and detail update
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RefreshTimer_Elapsed(object sender, EventArgs e)
        {
            // Id of the config selected for the current kind. It stays empty when none is
            // selected, and an empty id skips the single-instance reload below.
            string idConfig = string.Empty;


            try
            {

                // If either kind lacks configs, both loaders are collapsed, so a missing list
                // never leaves a spinner showing.
                if ((CaptureDetails?.ServerConfigs == null || CaptureDetails?.ServerConfigs?.Count() == 0) || (PortalDetails?.ServerConfigs == null || PortalDetails?.ServerConfigs?.Count() == 0))
                {

                    MainwindowLoaderVisibility = Visibility.Collapsed;

                    DetailsLoaderVisibility = Visibility.Collapsed;
                }
                // pour activ ou desac le tabheader
                if (PortalDetails?.ServerConfigs == null || PortalDetails?.ServerConfigs?.Count() == 0 || !configurePortal)
                {
                    PortalTabEnabled = false;
                }
                else
                {
                    PortalTabEnabled = true;
                }

                if (CaptureDetails?.ServerConfigs == null || CaptureDetails?.ServerConfigs?.Count() == 0 || !configureCapture)
                {
                    CaptureTabEnabled = false;
                }
                else
                {
                    CaptureTabEnabled = true;
                }

                // A missing config list is reloaded on the UI thread. Dispatcher.Invoke waits for
                // the load before the tick continues.
                if (configurePortal && PortalDetails?.ServerConfigs == null || PortalDetails?.ServerConfigs?.Count() == 0)
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { PortalDetails.LoadConfigurations(); }));
                if (configureCapture && CaptureDetails?.ServerConfigs == null || CaptureDetails?.ServerConfigs?.Count() == 0)
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { CaptureDetails.LoadConfigurations(); }));



                // Records whether pending action files exist, for the kind now selected only. The
                // value is read once per tick.
                if (_serverType == GatewayEnum.ServerType.Capture)
                {
                    idConfig = CaptureDetails?.SelectedServerConfig?.Id;
                    CaptureDetails.HasAskedActions = GatewayUtility.ActionFilesExists;
                }
                if (_serverType == GatewayEnum.ServerType.Portal)
                {
                    idConfig = PortalDetails?.SelectedServerConfig?.Id;
                    PortalDetails.HasAskedActions = GatewayUtility.ActionFilesExists;
                }


                // The all-configurations entry is recognised by its address being equal to
                // Resource.Gateway_AllConfigs. It shows messages merged from every instance rather
                // than one instance's detail.
                if (_serverType == GatewayEnum.ServerType.Capture && CaptureDetails?.SelectedServerConfig?.Address == Resource.Gateway_AllConfigs)
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                    {


                        DetailsLoaderVisibility = Visibility.Visible;

                        // Assigning an empty collection first changes what the GatewayMessages
                        // setter compares the loaded list against, as described at that setter.
                        GatewayMessages = new ObservableCollection<GatewayMessage>();
                        GatewayMessages = GatewayDetails.GetAllInstanceMessages(_serverType);

                        DetailsLoaderVisibility = Visibility.Collapsed;
                    }));
                }
                else if (_serverType == GatewayEnum.ServerType.Portal && PortalDetails?.SelectedServerConfig?.Address == Resource.Gateway_AllConfigs)
                {
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                    {
                        DetailsLoaderVisibility = Visibility.Visible;

                        GatewayMessages = new ObservableCollection<GatewayMessage>();
                        GatewayMessages = GatewayDetails.GetAllInstanceMessages(_serverType);

                        DetailsLoaderVisibility = Visibility.Collapsed;
                    }));
                }
                else if ((_serverType == GatewayEnum.ServerType.Portal && !String.IsNullOrEmpty(idConfig)) || (_serverType == GatewayEnum.ServerType.Capture && !String.IsNullOrEmpty(idConfig)))
                {
                    // A specific config: its details are reloaded by id on the UI thread, then its
                    // state, error flag and messages are copied into the details view model of the
                    // selected kind.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                    {
                        DetailsLoaderVisibility = Visibility.Visible;
                        //get Detail of Service idConfig and messages
                        GatewayDetails.ReLoad(_serverType, idConfig);
                        bool serviceError = GatewayDetails.GetInstance(_serverType, idConfig).ServiceError;
                        // Status is forced to false when the instance reports a service error, or
                        // when it reports running while GatewayUtility.IsServiceRunning() is
                        // false. Otherwise it keeps the reported value. Example: reported true,
                        // service running, no error gives true. Reported true with the service
                        // stopped gives false.
                        bool gatewayStatus = (GatewayDetails.GetInstance(_serverType, idConfig).GatewayStatus && !GatewayUtility.IsServiceRunning() || serviceError) ? false : GatewayDetails.GetInstance(_serverType, idConfig).GatewayStatus;

                        if (_serverType == GatewayEnum.ServerType.Portal)
                        {
                            PortalDetails.ServiceError = serviceError;
                            PortalDetails.GatewayState = gatewayStatus;
                        }
                        else
                        {
                            CaptureDetails.ServiceError = serviceError;
                            CaptureDetails.GatewayState = gatewayStatus;
                        }
                        GatewayMessages = new ObservableCollection<GatewayMessage>();
                        GatewayMessages = GatewayDetails.GetInstance(_serverType, idConfig).GatewayMessages;

                        DetailsLoaderVisibility = Visibility.Collapsed;

                        // Preferences stay enabled when neither kind is switched on. Otherwise
                        // every switched-on kind must also have IsEnabled set on its parameter
                        // view model. Example: both on, Portal enabled and Capture not gives
                        // false. Only Portal on and enabled gives true.
                        if (!ConfigurePortal && !ConfigureCapture)
                        {
                            IsPrefConfigEnabled = true;
                        }
                        else
                        {
                            IsPrefConfigEnabled = ((ConfigurePortal && PortalConfiguration.IsEnabled) && (ConfigureCapture && CaptureConfiguration.IsEnabled))
                                || (!ConfigureCapture && ConfigurePortal && PortalConfiguration.IsEnabled)
                                || (!ConfigurePortal && ConfigureCapture) && CaptureConfiguration.IsEnabled;
                        }


                    }));
                }


            }
            catch (Exception ex)
            {
                LogManager.Error("Refresh exception", this.GetType(), ex);
            }
        }
        /// <summary>
        /// Reads the status of each kind's selected config from its details file, then recomputes
        /// IsPrefConfigEnabled with the same rule the refresh uses. It is called from
        /// SelectedTabIndex for tabs 1 and 2, where the timer is stopped.
        /// </summary>
        private void LoadConfigurationsStatus()
        {

            LoadDetailsByConfig(GatewayEnum.ServerType.Portal, PortalDetails.SelectedServerConfig?.Id);
            LoadDetailsByConfig(GatewayEnum.ServerType.Capture, CaptureDetails.SelectedServerConfig?.Id);
            if (!ConfigurePortal && !ConfigureCapture)
            {
                IsPrefConfigEnabled = true;
            }
            else
            {
                IsPrefConfigEnabled = ((ConfigurePortal && PortalConfiguration.IsEnabled) && (ConfigureCapture && CaptureConfiguration.IsEnabled))
                                    || (!ConfigureCapture && ConfigurePortal && PortalConfiguration.IsEnabled)
                                    || (!ConfigurePortal && ConfigureCapture) && CaptureConfiguration.IsEnabled;
            }
        }
        /// <summary>
        /// Builds the path from the kind's details folder plus the id plus
        /// GatewayConst.jsonExtension, and reads a status pair: Item1 is the gateway status and
        /// Item2 the service error flag. With a null or empty id, an empty path is passed to
        /// ReadConfigDetailsStatus. Exceptions are logged and leave the details as they were.
        /// </summary>
        private void LoadDetailsByConfig(GatewayEnum.ServerType serverType, string idConfig = null)
        {
            try
            {
                string detailCaptureFilePath = string.Empty;
                string detailPortalFilePath = string.Empty;
                if (serverType == GatewayEnum.ServerType.Capture && !String.IsNullOrEmpty(idConfig))
                    detailCaptureFilePath = Path.Combine(GatewayConst.CaptureDetailsFolder, idConfig + GatewayConst.jsonExtension);
                if (serverType == GatewayEnum.ServerType.Portal && !String.IsNullOrEmpty(idConfig))
                    detailPortalFilePath = Path.Combine(GatewayConst.PortalDetailsFolder, idConfig + GatewayConst.jsonExtension);

                var readConfigResult = (serverType == GatewayEnum.ServerType.Portal) ? GatewayUtility.ReadConfigDetailsStatus(detailPortalFilePath) : GatewayUtility.ReadConfigDetailsStatus(detailCaptureFilePath);

                var gatewayStatus = readConfigResult.Item1;
                // A file reporting running is overridden to false when IsServiceRunning() says the
                // service is down, matching the rule the refresh applies.
                if (gatewayStatus == true && !GatewayUtility.IsServiceRunning())
                {
                    gatewayStatus = false;
                }

                // update gateway details status
                if (serverType == GatewayEnum.ServerType.Portal)
                {
                    PortalDetails.ServiceError = readConfigResult.Item2;
                    PortalDetails.GatewayState = gatewayStatus;
                }
                else
                {
                    CaptureDetails.ServiceError = readConfigResult.Item2;
                    CaptureDetails.GatewayState = gatewayStatus;
                }

            }
            catch (Exception ex)
            {
                LogManager.Error(string.Empty, this.GetType(), ex);
            }
        }
        /// <summary>
        /// Copies every form field even when the proxy is disabled, and derives Type from the mode.
        /// Auto-detect or manual apply only while the proxy is enabled, and None applies otherwise.
        /// A disabled proxy therefore keeps its address and login in the saved config with Type
        /// None.
        /// </summary>
        private ProxyConfig GetProxyConfig()
        {
            var proxyConfig = new ProxyConfig
            {
                Address = ProxyAddress,
                Port = ProxyPort,
                Login = ProxyUserName,
                Password = _passwordProxy,
                Authentification = IsProxyAuthenticationEnabled
            };
            if (IsProxyConfigurationEnabled && ProxyConfiguration == Resource.GatewayUI_ProxyAutoDetect)
            {
                proxyConfig.Type = (int)GatewayEnum.ProxyType.AutomaticProxy;
            }
            else if (IsProxyConfigurationEnabled && ProxyConfiguration == Resource.GatewayUI_ProxyConfigureManually)
            {
                proxyConfig.Type = (int)GatewayEnum.ProxyType.ManualProxy;
            }
            else
            {
                proxyConfig.Type = (int)GatewayEnum.ProxyType.None;
            }
            return proxyConfig;
        }
        /// <summary>
        /// Returns null when the account is not configured. That null is compared against, and
        /// stored as, the service account during save.
        /// </summary>
        private RemoteFolderParams GetGatewayServiceAccount()
        {
            RemoteFolderParams serviceAccount = null;
            if (IsGatewayServiceAccountConfigured)
            {
                serviceAccount = new RemoteFolderParams
                {
                    Domain = GatewayServiceDomain,
                    Login = GatewayServiceUser,
                    Password = GatewayServicePassword
                };
            }
            return serviceAccount;
        }
        /// <summary>
        /// Upper-cases the stored culture before the switch, so only constants equal to that
        /// upper-case form match. A null culture, an unknown one, or an exception selects French,
        /// the same fallback NewCulture uses.
        /// </summary>
        private void InitCulture()
        {
            try
            {
                var culture = GatewayConfig.GatewayConfigInstance.UICulture != null ? GatewayConfig.GatewayConfigInstance.UICulture.ToUpper() : string.Empty;
                switch (culture)
                {
                    case GatewayConst.LangEn:
                        IsEnglishSelected = true;
                        break;
                    case GatewayConst.LangIt:
                        IsItalianSelected = true;
                        break;
                    case GatewayConst.LangDe:
                        IsGermanSelected = true;
                        break;
                    case GatewayConst.LangEs:
                        IsSpanishSelected = true;
                        break;
                    case GatewayConst.LangPt:
                        IsPortgueseSelected = true;
                        break;
                    default:
                        IsFrenchSelected = true;
                        break;
                }
            }
            catch (Exception ex)
            {
                IsFrenchSelected = true;
                LogManager.Error(string.Empty, this.GetType(), ex);
            }
        }
        /// <summary>
        /// Removing the handler before adding it keeps a single subscription on this timer. The
        /// interval comes from GatewayConst.RefreshInterval and, as System.Timers.Timer expects, is
        /// in milliseconds.
        /// </summary>
        private void InitRefreshTimer()
        {
            _refreshTimer = new System.Timers.Timer(GatewayConst.RefreshInterval);
            _refreshTimer.Elapsed -= RefreshTimer_Elapsed;
            _refreshTimer.Elapsed += RefreshTimer_Elapsed;
            _refreshTimer.Start();
        }
        /// <summary>
        /// Copies the shared config into bindable properties. Each chained assignment gives the
        /// expander flag, the on/off flag and the parameter view model's IsEnabled the same stored
        /// value. The catch only rethrows, so errors reach the constructor's handler.
        /// </summary>
        private void LoadConfiguration()
        {

            try
            {


                if (GatewayConfig.GatewayConfigInstance != null)
                {
                    if (GatewayConfig.GatewayConfigInstance.GatewayId != null)
                    {
                        GatewayId = GatewayConfig.GatewayConfigInstance.GatewayId;
                    }

                    PortalConfExpanded = ConfigurePortal = PortalConfiguration.IsEnabled = GatewayConfig.GatewayConfigInstance.PortalConfigOn;
                    CaptureConfExpanded = ConfigureCapture = CaptureConfiguration.IsEnabled = GatewayConfig.GatewayConfigInstance.CaptureConfigOn;

                    // The service account is loaded only when at least one Capture config exists.
                    // Otherwise the account fields keep their defaults.
                    if (GatewayConfig.GatewayConfigInstance.CaptureConfigs != null && GatewayConfig.GatewayConfigInstance.CaptureConfigs.Any())
                    {

                        if (GatewayConfig.GatewayConfigInstance.ServiceAccount != null)
                        {
                            IsGatewayServiceAccountConfigured = true;
                            GatewayServiceDomain = GatewayConfig.GatewayConfigInstance.ServiceAccount.Domain;
                            GatewayServiceUser = GatewayConfig.GatewayConfigInstance.ServiceAccount.Login;
                            GatewayServicePassword = GatewayConfig.GatewayConfigInstance.ServiceAccount.Password;
                        }
                        else
                        {
                            IsGatewayServiceAccountConfigured = false;
                        }
                    }
                    if (GatewayConfig.GatewayConfigInstance.ProxyConfig != null)
                    {
                        ProxyAddress = GatewayConfig.GatewayConfigInstance.ProxyConfig.Address;
                        ProxyPort = GatewayConfig.GatewayConfigInstance.ProxyConfig.Port;
                        ProxyUserName = GatewayConfig.GatewayConfigInstance.ProxyConfig.Login;

                        IsProxyAuthenticationEnabled = GatewayConfig.GatewayConfigInstance.ProxyConfig.Authentification;
                        // The proxy counts as enabled for any type other than None.
                        // ProxyConfiguration is set only for the automatic and manual types, so
                        // any other value keeps the previous text.
                        IsProxyConfigurationEnabled = GatewayConfig.GatewayConfigInstance.ProxyConfig.Type == (int)GatewayEnum.ProxyType.None ? false : true;

                        PasswordProxy = GatewayConfig.GatewayConfigInstance.ProxyConfig.Password;

                        if (GatewayConfig.GatewayConfigInstance.ProxyConfig.Type == (int)GatewayEnum.ProxyType.AutomaticProxy)
                        {
                            ProxyConfiguration = Resource.GatewayUI_ProxyAutoDetect;
                        }
                        else if (GatewayConfig.GatewayConfigInstance.ProxyConfig.Type == (int)GatewayEnum.ProxyType.ManualProxy)
                        {
                            ProxyConfiguration = Resource.GatewayUI_ProxyConfigureManually;
                        }

                    }
                    // The stored int goes into the nullable field, so the value shown always
                    // starts within what was last saved.
                    MaxMessageNumber = GatewayConfig.GatewayConfigInstance.MaxGatewayMessages;

                    IsDebugMode = GatewayConfig.GatewayConfigInstance.EnableDebugMode;

                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Copies a stored server config into a parameter form. UseSSL chooses HTTPS or HTTP, and
        /// ImportSleepingAccounts is read only from a CaptureConfig, being false for any other
        /// config type.
        /// </summary>
        public void FillServerConfigurationUI(ServerParametersViewModel serverConfiguration, ServerConfig serverConfig)
        {
            serverConfiguration.ConfigName = serverConfig.ConfigName;
            serverConfiguration.ServerName = serverConfig.Address;
            serverConfiguration.SelectedProtocol = serverConfig.UseSSL ? GatewayConst.ProtocolHttps : GatewayConst.ProtocolHttp;
            serverConfiguration.Port = serverConfig.Port;
            serverConfiguration.UserName = serverConfig.Login;
            serverConfiguration.PasswordPortal = serverConfig.Password;
            serverConfiguration.ImportSleepingAccounts = (serverConfig as CaptureConfig)?.ImportSleepingAccounts ?? false;
        }
        /// <summary>
        /// Clears the text fields and resets the protocol to HTTPS. Port and ImportSleepingAccounts
        /// keep their previous values.
        /// </summary>
        public void ResetServerConfigurationUI(ServerParametersViewModel serverConfiguration)
        {
            serverConfiguration.ConfigName = string.Empty;
            serverConfiguration.ServerName = string.Empty;
            serverConfiguration.UserName = string.Empty;
            serverConfiguration.PasswordPortal = string.Empty;
            serverConfiguration.SelectedProtocol = GatewayConst.ProtocolHttps;
        }
        /// <summary>
        /// Checks the flags in the order English, Italian, German, Spanish, Portuguese and returns
        /// the first one set. With none set it returns French.
        /// </summary>
        private string NewCulture
        {
            get
            {
                var newCulture = GatewayConst.LangFr;
                if (IsEnglishSelected) newCulture = GatewayConst.LangEn;
                else if (IsItalianSelected) newCulture = GatewayConst.LangIt;
                else if (IsGermanSelected) newCulture = GatewayConst.LangDe;
                else if (IsSpanishSelected) newCulture = GatewayConst.LangEs;
                else if (IsPortgueseSelected) newCulture = GatewayConst.LangPt;
                return newCulture;
            }
        }

        /// <summary>
        /// Runs on the validation worker. With neither kind switched on it moves to tab 1 and
        /// stops. Otherwise it loads each switched-on kind's configurations and falls back to tab 1
        /// when none are found. Setting tab 1 also stops the timer and loads status through
        /// SelectedTabIndex.
        /// </summary>
        public void ValidateConfiguration()
        {
            try
            {
                // nb: checkboxes are disabled by default unless gateway service instance exists
                if (!ConfigurePortal && !ConfigureCapture)
                {
                    SelectedTabIndex = 1;// send client to preferences tab to explain why is disabled other tabs
                    return;
                }

                if (ConfigurePortal && PortalConfiguration != null)
                {
                    PortalConfiguration.LoadPortalConfigurations();

                    // Tab 1 is chosen only when neither kind has configurations.
                    if (!CaptureConfiguration.ServerConfigs.Any() && !PortalConfiguration.ServerConfigs.Any()) //  all tabs are disabled because there is no exisiting service
                    {
                        SelectedTabIndex = 1;// send client to preferences tab to explain why is disabled other tabs
                    }
                }

                if (ConfigureCapture && CaptureConfiguration != null)
                {

                    // Capture loading runs on the UI thread, and Dispatcher.Invoke waits for it,
                    // so the count check below sees the loaded list.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        CaptureConfiguration.LoadCaptureConfigurations();
                    }
                    );

                    if (!CaptureConfiguration.ServerConfigs.Any())
                    {
                        SelectedTabIndex = 1;// send client to preferences tab to explain why is disabled other tabs
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("An error occurred while loading information from configuration file", this.GetType(), ex);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(_mainWindow, Resource.GatewayUI_ErrorLoadingConfiguration);
                });
            }
        }

        /// <summary>
        /// User name and password are required only when the account is configured, and the domain
        /// is not checked. Labels are reset on every call. Example: configured with a user but no
        /// password gives false, with only the password label shown.
        /// </summary>
        private bool ValidateGatewayServiceAccount()
        {
            bool validation = true;
            if (IsGatewayServiceAccountConfigured)
            {
                if (string.IsNullOrEmpty(GatewayServiceUser))
                {
                    GatewayServiceUserMessageVisibility = Visibility.Visible;
                    validation = false;
                }
                else
                {
                    GatewayServiceUserMessageVisibility = Visibility.Collapsed;
                }

                if (string.IsNullOrEmpty(GatewayServicePassword))
                {
                    GatewayServicePwdMessageVisibility = Visibility.Visible;
                    validation = false;
                }
                else
                {
                    GatewayServicePwdMessageVisibility = Visibility.Collapsed;
                }
            }
            else
            {
                GatewayServiceUserMessageVisibility = Visibility.Collapsed;
                GatewayServicePwdMessageVisibility = Visibility.Collapsed;
            }
            return validation;
        }

        /// <summary>
        /// Applies a toggle made through ConfigurePortal or ConfigureCapture. With both kinds off,
        /// the service is stopped before anything else. The flag is written to the shared config,
        /// persisted by key through SaveOnOffConfig, and mirrored into the expander. A kind
        /// switched on reloads its configurations on the UI thread before IsEnabled is set.
        /// AskReloadConfig then runs, and the tab moves to the toggled kind.
        /// </summary>
        private void _onOffConfigWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                MainwindowLoaderVisibility = Visibility.Visible;
                // The argument is the ServerType passed by DoOnOffPortal or DoOnOffCapture.
                var serverType = (GatewayEnum.ServerType)e.Argument;

                if (!ConfigurePortal && !ConfigureCapture)
                {
                    GatewayUtility.StopService();
                }

                switch (serverType)
                {
                    case GatewayEnum.ServerType.Portal:
                        GatewayConfig.GatewayConfigInstance.PortalConfigOn = PortalConfExpanded = ConfigurePortal;//servers online offline                                         
                        GatewayUtility.SaveOnOffConfig("PortalConfigOn", ConfigurePortal);
                        if (ConfigurePortal == true)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                PortalConfiguration.LoadPortalConfigurations();
                            }
                            );
                            PortalConfiguration.IsEnabled = true;
                        }
                        else
                        {
                            PortalConfiguration.IsEnabled = false;
                        }

                        break;
                    case GatewayEnum.ServerType.Capture:

                        GatewayConfig.GatewayConfigInstance.CaptureConfigOn = CaptureConfExpanded = ConfigureCapture;
                        GatewayUtility.SaveOnOffConfig("CaptureConfigOn", ConfigureCapture);


                        if (ConfigureCapture == true)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                CaptureConfiguration.LoadCaptureConfigurations();

                            }
                            );
                            CaptureConfiguration.IsEnabled = true;
                        }
                        else
                        {
                            CaptureConfiguration.IsEnabled = false;
                        }
                        break;
                }
                GatewayUtility.AskReloadConfig();
                SelectServerTab(serverType);
            }
            catch (Exception ex)
            {
                LogManager.Error("", this.GetType(), ex);
            }

        }



        /// <summary>
        /// With only one kind on, that kind is selected. With both on, the given kind is selected.
        /// With neither on, the index is unchanged. Example: both on with Capture gives index 1.
        /// </summary>
        private void SelectServerTab(GatewayEnum.ServerType serverType)
        {
            if (!ConfigureCapture && ConfigurePortal)
                SelectedConfigIndex = 0;
            if (ConfigureCapture && !ConfigurePortal)
                SelectedConfigIndex = 1;
            if (ConfigureCapture && ConfigurePortal)
                SelectedConfigIndex = serverType == GatewayEnum.ServerType.Portal ? 0 : 1;
        }

        /// <summary>
        /// Runs once DoWork returns, also after an exception caught there, so the loader never
        /// stays up after a toggle.
        /// </summary>
        private void _onOffConfigWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            MainwindowLoaderVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Shows the loader and validates. It then starts the stopped service when either kind has
        /// at least one configuration. Both ServerConfigs lists are read here without a null check.
        /// </summary>
        private void _onValidateconfiguration_DoWork(object sender, DoWorkEventArgs e)
        {
            MainwindowLoaderVisibility = Visibility.Visible;
            ValidateConfiguration();
            if (CaptureConfiguration.ServerConfigs.Any() || PortalConfiguration.ServerConfigs.Any())
            {
                GatewayUtility.StartStoppedService();
            }
        }

        /// <summary>
        /// Hides the main loader that the validation DoWork showed.
        /// </summary>
        private void _onValidateconfiguration_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            MainwindowLoaderVisibility = Visibility.Collapsed;
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name, and does nothing when there are no
        /// subscribers. Names are passed as strings, so renaming a property means updating its
        /// string here and in every setter that announces it as a dependent.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
