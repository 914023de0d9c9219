/*
 * Backs a details panel for one gateway server type, Capture or Portal. It lists that type's
 * server configurations from the shared GatewayConfig instance, lets the user start or stop the
 * selected configuration or all of them, and opens a history window. A start or stop request sets
 * each affected configuration's On flag and saves the config file; if the gateway service is not
 * running it is started on a background worker, and otherwise a GatewayAction is saved for each
 * configuration Id. GatewayState is not set anywhere in this class. Each time it is set, its value
 * is compared with a snapshot taken when the button was pressed, and that comparison decides when
 * the start/stop button is re-enabled and when the loader on the owning GatewayViewModel is shown.
 * The list is built in the constructor and rebuilt whenever an UpdateGatewayConfigList
 * notification arrives through the MVVM Light messenger.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GatewayCommon;
using GatewayCommon.Configuration;
using GatewayCommon.Helper;
using GatewayCommon.Models.Gateway;
using GatewayCommon.Resources;
using GatewayCommon.Utility;
using GatewayUI.Views;
using Historic = GatewayUI.Views.Historic;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace GatewayUI.ViewModels
{
    /// <summary>
    /// One instance serves one server type, fixed at construction. The GatewayState and
    /// HasAskedActions setters dereference the GatewayViewModel passed in, so that reference must
    /// not be null.
    /// </summary>
    public class DetailsViewModel : ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing store for ServerType. The constructor assigns it directly, so no ServerType
        /// notification is raised at construction. IsOneConfigEnabled, LoadConfigurations and both
        /// status methods branch on it.
        /// </summary>
        private GatewayEnum.ServerType _serverType { get; set; }

        public GatewayEnum.ServerType ServerType
        {
            get => _serverType;
            set
            {
                if (_serverType != value)
                {
                    _serverType = value;
                    OnPropertyChanged("ServerType");
                }
            }
        }

        /// <summary>
        /// Created on the first StartService call and then reused.
        /// </summary>
        private BackgroundWorker startServiceBackgroundWorker;
        /// <summary>
        /// Starts true, so the start/stop button is enabled at first. It goes false after a
        /// start/stop or restart request, and back to true when the GatewayState setter sees an
        /// outcome or an error path runs.
        /// </summary>
        private bool _isenablebtnRestartservice = true;
        /// <summary>
        /// Set after a successful connect-all or disconnect-all. While it is true, the GatewayState
        /// setter leaves the loader alone. Clearing HasAskedActions resets it.
        /// </summary>
        private bool isConnectDisconnectAllPressed = false;
        /// <summary>
        /// Kept so DisplayHistoric does not open a second history window while one is visible.
        /// </summary>
        private Historic historicWindow;
        /// <summary>
        /// Owner view model whose MainwindowLoaderVisibility this class shows and hides.
        /// </summary>
        private GatewayViewModel gatewayVM;

        private bool _gatewayState;
        public bool GatewayState
        {
            get => _gatewayState;
            set
            {
                if (_gatewayState != value)
                {
                    _gatewayState = value;
                }
                // These notifications are raised on every set, even when the value is unchanged,
                // so the status text, button label and dependent bindings refresh on each update.
                OnPropertyChanged("GatewayState");
                OnPropertyChanged("GatewayStatesString");
                OnPropertyChanged("RestartServiceContent");
                OnPropertyChanged("IsServicestarted");
                OnPropertyChanged("HasAskedActions");

                // CurrentGatewayState holds the state captured when start/stop or restart was
                // requested. The button is released when the reported state differs from that
                // snapshot, or when the button is disabled and either ServiceError is set or the
                // service is running. Because of short-circuiting, IsServiceRunning is only
                // queried while the button is disabled. Example: Start is pressed while
                // disconnected, so false is stored; a later update with true differs, so the
                // button is re-enabled and the snapshot becomes true.
                if (_gatewayState != CurrentGatewayState || (!IsenablebtnRestartservice && ServiceError) || (!IsenablebtnRestartservice && GatewayUtility.IsServiceRunning()))
                {
                    IsenablebtnRestartservice = true;
                    CurrentGatewayState = _gatewayState;
                    // The loader stays visible while a connect-all/disconnect-all or an asked
                    // action is still pending.
                    if (!isConnectDisconnectAllPressed && !HasAskedActions)
                    {
                        gatewayVM.MainwindowLoaderVisibility = Visibility.Collapsed;
                    }
                }
                else if (!isConnectDisconnectAllPressed && !IsenablebtnRestartservice) // si restartservice a été cliqué
                {
                    // The state equals the snapshot and the button is still disabled, so the
                    // requested start or stop has not shown up yet and the loader is kept visible.
                    // Example: Start is pressed while disconnected, then another false arrives
                    // with no error while the service is not running.
                    gatewayVM.MainwindowLoaderVisibility = Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// Snapshot of GatewayState taken by DoStartStopService and RestartService. The
        /// GatewayState setter replaces it when it releases the button.
        /// </summary>
        private bool CurrentGatewayState;

        /// <summary>
        /// Derived from GatewayState on each read; the GatewayState setter announces the change.
        /// </summary>
        public string GatewayStatesString => GatewayState ? Resource.GatewayUI_ConnectedStatus
                                                          : Resource.GatewayUI_NonConnectedStatus;

        /// <summary>
        /// The label reads Stop while connected and restart otherwise. This matches
        /// DoStartStopService, which sends Stop when GatewayState is true and Start when it is
        /// false.
        /// </summary>
        public string RestartServiceContent => GatewayState ? Resource.GatewayUI_StopService
                                                            : Resource.GatewayUI_RestarService;

        /// <summary>
        /// Enabled state of the start/stop button. It notifies only on an actual change, so the
        /// repeated false assignments in the request paths raise at most one event.
        /// </summary>
        public bool IsenablebtnRestartservice
        {
            get => _isenablebtnRestartservice;
            set
            {
                if (_isenablebtnRestartservice != value)
                {
                    _isenablebtnRestartservice = value;
                    OnPropertyChanged("IsenablebtnRestartservice");
                }
            }
        }

        // Booléen permettant de savoir le service a été démarré ou pas
        public bool IsServicestarted => !GatewayState;

        private ObservableCollection<ServerConfigLight> _serverConfigs = new ObservableCollection<ServerConfigLight>();

        // Liste des configurations existantes
        public ObservableCollection<ServerConfigLight> ServerConfigs
        {
            get => _serverConfigs;
            set
            {
                // A null or identical collection is ignored, so this setter cannot clear the list
                // to null.
                if (_serverConfigs != value && value != null)
                {
                    _serverConfigs = value;
                    OnPropertyChanged("ServerConfigs");
                }
            }
        }

        private ServerConfigLight _selectedServerConfig;

        // Configuration selectionnée
        public ServerConfigLight SelectedServerConfig
        {
            get => _selectedServerConfig;
            set
            {
                // Reference comparison: assigning the instance that is already selected does
                // nothing.
                if (_selectedServerConfig != value)
                {
                    _selectedServerConfig = value;
                    // The all-configurations entry is recognised by its Address matching the
                    // resource text. Selecting it hides the single gateway state and shows the
                    // connect-all and disconnect-all buttons. Any other selection, including null,
                    // does the reverse.
                    if (SelectedServerConfig?.Address == Resource.Gateway_AllConfigs)
                    {
                        GatewayStateVisibility = Visibility.Collapsed;
                        ConnectAllVisibility = Visibility.Visible;
                        DisonnectAllVisibility = Visibility.Visible;
                    }
                    else
                    {
                        GatewayStateVisibility = Visibility.Visible;
                        ConnectAllVisibility = Visibility.Collapsed;
                        DisonnectAllVisibility = Visibility.Collapsed;
                    }
                    OnPropertyChanged("SelectedServerConfig");
                    // IsOneConfigEnabled depends on the selection, so it is announced here too.
                    OnPropertyChanged("IsOneConfigEnabled");
                }
            }
        }
        bool  _isOneConfigEnabled;
        public bool IsOneConfigEnabled
        {
            get
            {
                // Recomputed on every read. Portal is always enabled. Capture is enabled only when
                // the selection has a non-empty Id, so no selection or an entry with an empty Id
                // disables it. Any other server type gives false.
                _isOneConfigEnabled = (_serverType == GatewayEnum.ServerType.Portal ||
                     (_serverType == GatewayEnum.ServerType.Capture && !string.IsNullOrEmpty(SelectedServerConfig?.Id))) ? true : false;
                return _isOneConfigEnabled;
            }
            set
            {
                _isOneConfigEnabled = value;
                OnPropertyChanged("IsOneConfigEnabled");
            }
        }
        
        private bool _isConnectDisconnectAllEnabled;
        public bool IsConnectDisconnectAllEnabled
        {
            get => _isConnectDisconnectAllEnabled;
            set
            {
                _isConnectDisconnectAllEnabled = value;
                OnPropertyChanged("IsConnectDisconnectAllEnabled");
            }
        }

        private bool _hasAskedActions = false;
        public bool HasAskedActions
        {
            get => _hasAskedActions;
            set
            {
                // Notifies and moves the loader only on an actual change. Clearing it also clears
                // isConnectDisconnectAllPressed and hides the loader; setting it shows the loader.
                if (_hasAskedActions != value)
                {
                    _hasAskedActions = value;
                    if (!_hasAskedActions)
                    {
                        isConnectDisconnectAllPressed = false;
                        gatewayVM.MainwindowLoaderVisibility = Visibility.Collapsed;
                    }
                    else gatewayVM.MainwindowLoaderVisibility = Visibility.Visible;

                    OnPropertyChanged("HasAskedActions");
                }
            }
        }

        /// <summary>
        /// The three visibility properties start collapsed and are switched together by the
        /// SelectedServerConfig setter. Their setters notify on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        private Visibility _gatewayStateVisibility = Visibility.Collapsed;
        public Visibility GatewayStateVisibility
        {
            get
            {
                return _gatewayStateVisibility;
            }
            set
            {
                _gatewayStateVisibility = value;
                OnPropertyChanged("GatewayStateVisibility");
            }
        }

        private Visibility _connectAllVisibility = Visibility.Collapsed;
        public Visibility ConnectAllVisibility
        {
            get
            {
                return _connectAllVisibility;
            }
            set
            {
                _connectAllVisibility = value;
                OnPropertyChanged("ConnectAllVisibility");
            }
        }

        private Visibility _disonnectAllVisibility = Visibility.Collapsed;
        public Visibility DisonnectAllVisibility
        {
            get
            {
                return _disonnectAllVisibility;
            }
            set
            {
                _disonnectAllVisibility = value;
                OnPropertyChanged("DisonnectAllVisibility");
            }
        }

        private ICommand historicCommand;
        /// <summary>
        /// Commands are created first. _serverType is then set before LoadConfigurations, because
        /// that method branches on it. The messenger subscription comes last and routes later
        /// config-list updates to ExecuteNotifMsg.
        /// </summary>
        public DetailsViewModel(GatewayEnum.ServerType serverType, GatewayViewModel gwVM)
        {
            // creation des commandes executées sur les boutons
            DoNothingCommand = new RelayCommand(Donothing);
            // CanStartStopService always returns true, so this command never reports itself as
            // unavailable.
            StartStopServiceCommand = new RelayCommand(DoStartStopService, CanStartStopService);
            ConnectAllCommand = new RelayCommand(DoConnectAllConfigs);
            DisconnectAllCommand = new RelayCommand(DoDisonnectAllConfigs);
            HistoricCommand = new RelayCommand(DisplayHistoric);

            //creation du type de server (CAPTURE/PORTAL)
            _serverType = serverType;

            gatewayVM = gwVM;
            LoadConfigurations();

            // abonnement aux notifications
            MessengerInstance.Register<NotificationMessage>(this, ExecuteNotifMsg);
        }

        public ICommand DoNothingCommand
        {
            get;
            set;
        }

        // action vide éxécutée par DoNothingCommand
        private void Donothing()
        {
            //nothing to do
        }

        public ICommand StartStopServiceCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Read by the GatewayState setter so it can release the button after a failed request.
        /// Only code in this assembly can set it.
        /// </summary>
        public bool ServiceError
        {
            get;
            internal set;
        }
        public bool CanStartStopService()
        {
            // commande toujours activée (autorisée)
            return true;
        }

        public void DoStartStopService()
        {
            // actions éxécutées quand on click sur le bouton Start/Stop Service
            try
            {
                // The snapshot must be taken before the request, so the GatewayState setter can
                // tell when the state actually changes.
                CurrentGatewayState = GatewayState;
                // Disconnected sends Start; connected sends Stop.
                if (!GatewayState)
                {
                    SetConfigurationStatus(GatewayEnum.AskedAction.Start);
                }
                else
                {
                    SetConfigurationStatus(GatewayEnum.AskedAction.Stop);
                }
                // The button is disabled only after SetConfigurationStatus returns. If that method
                // throws, the catch below re-enables the button, logs the error and shows an error
                // box.
                IsenablebtnRestartservice = false;
            }
            catch (Exception ex)
            {
                IsenablebtnRestartservice = true;
                LogManager.Error("An error occurred while Restart Service After SaveConfig", this.GetType(), ex);
                MessageBox.Show(Resource.GatewayUI_ErrorRestartService, Resource.GatewayUI_Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        public ICommand ConnectAllCommand
        {
            get;
            set;
        }

        public void DoConnectAllConfigs()
        {
            SetAllConfigurationsStatus(GatewayEnum.AskedAction.Start);
        }

        public ICommand DisconnectAllCommand
        {
            get;
            set;
        }

        // action éxécutée sur le bouton DisconnectAll
        public void DoDisonnectAllConfigs()
        {
            SetAllConfigurationsStatus(GatewayEnum.AskedAction.Stop);
        }
        public ICommand HistoricCommand
        {
            get => historicCommand;
            set => historicCommand = value;
        }

        public void DisplayHistoric()
        {
            // A closed or hidden window is replaced by a new one. While a window is visible,
            // another click does nothing.
            if (historicWindow == null || !historicWindow.IsVisible)
            {
                historicWindow = new Historic()
                {
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
                // Show is non-modal, so the panel stays usable while the history window is open.
                historicWindow.Show();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            // Raises the event declared in this class with the given property name. Nothing
            // happens when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Runs on the BackgroundWorker's thread, so starting the service does not block the UI
        /// thread. No completion handler is attached, so this class never reads the result.
        /// </summary>
        private void StartService_DoWork(object sender, DoWorkEventArgs e)
        {
            GatewayUtility.StartStoppedService();
        }

        private void SetConfigurationStatus(GatewayEnum.AskedAction askedAction)
        {
            // Start maps to On = true; any other action, such as Stop, maps to false.
            var switchOnOff = false;
            try
            {
                if (askedAction == GatewayEnum.AskedAction.Start)
                {
                    switchOnOff = true;
                }
                //changement de l'etat de la config server en fonction de son type
                if (_serverType == GatewayEnum.ServerType.Capture)
                {
                    // A null selection throws here, and the catch below logs it and rethrows it to
                    // DoStartStopService. If no config matches the Id, the flags are left as they
                    // are, but the file is still saved and the action still sent.
                    CaptureConfig config = GatewayUtility.GetCaptureConfigById(SelectedServerConfig.Id);
                    if (config != null)
                    {
                        config.On = switchOnOff;
                    }
                }
                // Same lookup as the Capture branch, but against the portal configurations.
                if (_serverType == GatewayEnum.ServerType.Portal)
                {
                    PortalConfig config = GatewayUtility.GetPortalConfigById(SelectedServerConfig.Id);
                    if (config != null)
                    {
                        config.On = switchOnOff;
                    }
                }

                //sauvegarde du changement de l'état de la config
                GatewayConfig.GatewayConfigInstance.Save();

                // démarrage du service
                if (!GatewayUtility.IsServiceRunning()) //start service
                {
                    // When the service was not running, the only follow-up is a background start;
                    // no GatewayAction is written for this Id.
                    StartService();
                }
                else // mis à jour de l'état de config au niveau du service
                {
                    // With the service already running, the request is saved as a GatewayAction
                    // keyed by the selected Id.
                    new GatewayAction(SelectedServerConfig.Id, askedAction).Save(SelectedServerConfig.Id);
                }
            }
            catch (Exception ex)
            {
                LogManager.Error($"An error occured on SetConfigurationStatus => {askedAction} - IdConnection = {SelectedServerConfig?.Id}", this.GetType(), ex);
                // Rethrown so DoStartStopService can re-enable the button and show the error.
                throw;
            }
        }

        /// <summary>
        /// Mis a jour de l'etat de toutes les configurations au niveau du fichier de config si le service n'est pas demarré 
        /// Mis a jour de l'etat de toutes les configurations au niveau du service si le service est demarré 
        /// </summary>
        /// <param name="askedAction"></param>
        private void SetAllConfigurationsStatus(GatewayEnum.AskedAction askedAction)
        {
            // Unlike SetConfigurationStatus, this method logs failures and swallows them. It also
            // clears isConnectDisconnectAllPressed so the GatewayState setter manages the loader
            // again.
            try
            {
                //verification du demarrage ou non du service
                var isServiceStarted = GatewayUtility.IsServiceRunning();
                // The running check is made once before the loop, so every config in one call is
                // handled the same way. Any non-Capture type takes the Portal branch.
                if (_serverType == GatewayEnum.ServerType.Capture)
                {
                    foreach (CaptureConfig config in GatewayConfig.GatewayConfigInstance.CaptureConfigs)
                    {
                        // Example: DisconnectAll with three capture configs and the service
                        // running sets On = false on each and saves three Stop actions, one per
                        // Id.
                        config.On = askedAction == GatewayEnum.AskedAction.Start ? true : false;
                        if (isServiceStarted)
                        {
                            new GatewayAction(config.Id, askedAction).Save(config.Id);
                        }
                            
                    }
                }
                else
                {
                    foreach (PortalConfig config in GatewayConfig.GatewayConfigInstance.PortalConfigs)
                    {
                        config.On = askedAction == GatewayEnum.AskedAction.Start ? true : false;
                        if (isServiceStarted)
                        {
                            new GatewayAction(config.Id, askedAction).Save(config.Id);
                        }                           
                    }
                }
                //sauvegarde du changement de l'état de la config
                GatewayConfig.GatewayConfigInstance.Save();

                // démarrage du service si le service n'est pas démarré 
                if (!isServiceStarted)
                {
                    // The service is started only after the config file has been saved with the
                    // new flags.
                    StartService();
                }
                // Reached only when nothing above threw. It keeps the GatewayState setter from
                // hiding the loader until HasAskedActions goes from true to false.
                isConnectDisconnectAllPressed = true;
            }
            catch (Exception ex)
            {
                LogManager.Error($"An error occured on SetAllConfigurationsStatus => {askedAction}", this.GetType(), ex);
                isConnectDisconnectAllPressed = false;
            }
        }

        private void StartService()
        {
            // Creating the worker lazily keeps a single worker with a single DoWork subscription.
            if (startServiceBackgroundWorker == null)
            {
                startServiceBackgroundWorker = new BackgroundWorker();
                startServiceBackgroundWorker.DoWork += StartService_DoWork;
            }
            // RunWorkerAsync throws InvalidOperationException if the worker is still busy. That
            // exception reaches the catch block of SetConfigurationStatus or
            // SetAllConfigurationsStatus.
            startServiceBackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Unlike StartService, this restart runs synchronously on the calling thread.
        /// </summary>
        public void RestartService()
        {
            try
            {
                IsenablebtnRestartservice = false;
                // Snapshot for the GatewayState setter's change check, as in DoStartStopService.
                CurrentGatewayState = GatewayState;
                // arrêt puis démarrage du service
                GatewayUtility.RestartService();
                // The button stays disabled on success. Only the GatewayState setter or the catch
                // below re-enables it.
                IsenablebtnRestartservice = false;
            }
            catch (Exception ex)
            {
                IsenablebtnRestartservice = true;
                LogManager.Error("An error occurred while Restart Service After SaveConfig", this.GetType(), ex);
                // Dispatcher.Invoke shows the message box on the UI thread, so this method can be
                // called from a worker thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(Resource.GatewayUI_ErrorRestartService, Resource.GatewayUI_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                });

            }
        }
        
        public void LoadConfigurations()
        {
            // ServerConfigs is rebuilt only for the matching server type, and only when that
            // type's On flag is set and its list is non-null. Otherwise the current items and
            // selection stay as they are.
            try
            {
                // creation de la liste des configurations
                // dans le cas ou la configuration est de type CAPTURE
                if ((_serverType == GatewayEnum.ServerType.Capture && GatewayConfig.GatewayConfigInstance.CaptureConfigOn) 
                    && GatewayConfig.GatewayConfigInstance.CaptureConfigs != null)
                {
                    ServerConfigs.Clear();
                    // An empty list leaves ServerConfigs empty and disables
                    // connect-all/disconnect-all. The previous SelectedServerConfig is not
                    // cleared.
                    if (GatewayConfig.GatewayConfigInstance.CaptureConfigs.Any())
                    {
                        //Ajout pour l'élément "Toutes les configurations"
                        ServerConfigs.Add(new ServerConfigLight(string.Empty, string.Empty, Resource.Gateway_AllConfigs));
                        // Configs are sorted by Address and placed after the all entry, then index
                        // 1 is selected. Example: addresses B and A give [all entry, A, B], and A
                        // is selected.
                        foreach (CaptureConfig config in GatewayConfig.GatewayConfigInstance.CaptureConfigs.OrderBy(c => c.Address))
                        {
                            // mapping objet métier => objet vue
                            ServerConfigs.Add(
                                new ServerConfigLight(
                                    config.Id,
                                    config.ConfigName,
                                    config.Address,
                                    config.Login,
                                    config.Password
                                )
                            );
                        }
                        // on selectionne par défaut la première configuration qui suit "Toutes les configurations"
                        SelectedServerConfig = ServerConfigs[1];

                        // Enabled only when at least one real configuration was listed.
                        IsConnectDisconnectAllEnabled = true;
                    }
                    else
                    {
                        IsConnectDisconnectAllEnabled = false;
                    }
                }

                // dans le cas ou la configuration est de type PORTAL
                if ((_serverType == GatewayEnum.ServerType.Portal && GatewayConfig.GatewayConfigInstance.PortalConfigOn)
                    && GatewayConfig.GatewayConfigInstance.PortalConfigs != null)
                {
                    // Same rebuild as the Capture branch, for portal configurations. Both blocks
                    // cannot run in one call, because each requires a different server type.
                    ServerConfigs.Clear();
                    if (GatewayConfig.GatewayConfigInstance.PortalConfigs.Any())
                    {
                        //Ajout pour l'élément "Toutes les configurations"
                        ServerConfigs.Add(new ServerConfigLight(string.Empty, string.Empty, Resource.Gateway_AllConfigs));
                        foreach (PortalConfig config in GatewayConfig.GatewayConfigInstance.PortalConfigs.OrderBy(c => c.Address))
                        {
                            // mapping objet métier => objet vue
                            ServerConfigs.Add(
                                new ServerConfigLight(
                                    config.Id,
                                    config.ConfigName,
                                    config.Address,
                                    config.Login,
                                    config.Password
                                )
                            );
                        }
                        // on selectionne par défaut la première configuration qui suit "Toutes les configurations"
                        SelectedServerConfig = ServerConfigs[1];

                        IsConnectDisconnectAllEnabled = true;
                    }
                    else
                    {
                        IsConnectDisconnectAllEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged with an empty message and swallowed, so a failing reload may
                // leave the list partly rebuilt.
                LogManager.Error("", this.GetType(), ex);
            }
        }
        public void ExecuteNotifMsg(NotificationMessage notificationMessage)
        {
            // Any other notification is ignored.
            if (notificationMessage.Notification == GatewayConst.UpdateGatewayConfigList)
            {
                // The rebuild runs on the UI thread because it changes the bound
                // ObservableCollection and the selection. Invoke blocks the sender until the
                // rebuild finishes.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    LoadConfigurations();
                });
            }
        }
    }
}
