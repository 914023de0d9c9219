/*
 * Lets a user edit the shared folders attached to one capture configuration, each with optional
 * network credentials and a set of buyers, and writes the result back to the gateway
 * configuration. The constructor starts a background worker that fetches the capture's buyers into
 * the static BuyerList. Only when that worker finishes does LoadConfig turn the saved folders into
 * FolderConfiguration rows, and each row copies BuyerList into its own AllBuyers as it is
 * constructed. The rows live in the static FolderConfigurations collection, which the rows' own
 * add and delete commands also change. Saving first checks every row for a unique path, folder
 * access and a non-empty buyer choice, and writes nothing unless all rows pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using System.Windows.Forms;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GatewayCommon.Configuration;
using GatewayCommon.Configuration.Capture;
using GatewayCommon.Models.Capture;
using System.Collections.ObjectModel;
using GatewayCommon;
using GatewayCommon.Helper;

namespace GatewayUI.ViewModels
{
    /// <summary>
    /// Edits the capture chosen by the ServerConfigLight passed to the constructor. Every lookup
    /// into GatewayConfig matches on its Id, while its Address only feeds CurrentInstance.
    /// </summary>
    public class AbsorptionCaptureViewModel : ViewModelBase, INotifyPropertyChanged
    {
        private ServerConfigLight _selectedCapture;

        /// <summary>
        /// Shared by every instance and assigned on the worker thread in GetBuyers_DoWork.
        /// FolderConfiguration reads it only in its constructor, so a row built before the worker
        /// finishes gets no buyers.
        /// </summary>
        public static List<BuyerLight> BuyerList = new List<BuyerLight>();

        /// <summary>
        /// Runs GetBuyers_DoWork off the UI thread, and its completion handler is where the rows
        /// are built.
        /// </summary>
        private BackgroundWorker buyersWorker = new BackgroundWorker();

        private Visibility _absorptionLoaderVisibility = Visibility.Collapsed;

        private string _currentInstance = string.Empty;

        /// <summary>
        /// One editable folder row: a path, optional network credentials, the buyers that can be
        /// picked and those picked, plus the validation flags and messages that
        /// SharedFoldersValidation sets.
        /// </summary>
        public class FolderConfiguration : ViewModelBase, INotifyPropertyChanged
        {
            private string folderPath;

            private bool connectToNetworkFolder;

            private string networkConfigDomain;

            private string networkConfigUsername;

            private string networkConfigPassword;

            /// <summary>
            /// Keyed by buyer name with the buyer's Id as the value. SelectedBuyers has the same
            /// shape, and saving writes the values, not the keys.
            /// </summary>
            private Dictionary<string, object> buyers = new Dictionary<string, object>();

            private Dictionary<string, object> selectedBuyers = new Dictionary<string, object>();

            private string tooltipSelectedBuyers;

            private string errorMessageForFolder = string.Empty;

            private string errorMessageForBuyer = string.Empty;

            /// <summary>
            /// A plain field, so changing it raises no PropertyChanged. SharedFoldersValidation
            /// sets it and DoButtonSaveConfiguration reads it straight afterwards.
            /// </summary>
            public bool IsFolderValid = true;

            private bool isBuyersConfigValid = true;

            private Visibility networkConfigVisibility = Visibility.Collapsed;

            private Visibility errorMessageForBuyerVisibility = Visibility.Collapsed;

            private Visibility errorMessageForFolderVisibility = Visibility.Collapsed;

            /// <summary>
            /// FillAllBuyers reads the static BuyerList at this moment only, so buyers fetched
            /// later never reach a row that already exists.
            /// </summary>
            public FolderConfiguration()
            {
                ButtonBrowseCommand = new RelayCommand<object>(DoButtonBrowse, false);
                ButtonConfigureNetworkFolder = new RelayCommand(DoButtonConfigureNetworkFolder, false);
                ButtonAddSharedFolderCommand = new RelayCommand<object>(DoAddSharedFolder, false);
                ButtonDeleteSharedFolderCommand = new RelayCommand<object>(DoDeleteSharedFolder, false);
                FillAllBuyers();
            }


            public string FolderPath
            {
                get => folderPath;
                set
                {
                    if (folderPath != value)
                    {
                        folderPath = value;
                        OnPropertyChanged("FolderPath");
                    }
                }
            }

            /// <summary>
            /// Saved as UseRemoteFolder and passed to CheckFolderAccess together with the
            /// credentials below.
            /// </summary>
            public bool ConnectToNetworkFolder
            {
                get => connectToNetworkFolder;
                set
                {
                    if (connectToNetworkFolder != value)
                    {
                        connectToNetworkFolder = value;
                        OnPropertyChanged("ConnectToNetworkFolder");
                    }
                }
            }

            public string NetworkConfigDomain
            {
                get => networkConfigDomain;
                set
                {
                    if (networkConfigDomain != value)
                    {
                        networkConfigDomain = value;
                        OnPropertyChanged("NetworkConfigDomain");
                    }
                }
            }

            public string NetworkConfigUsername
            {
                get => networkConfigUsername;
                set
                {
                    if (networkConfigUsername != value)
                    {
                        networkConfigUsername = value;
                        OnPropertyChanged("NetworkConfigUsername");
                    }
                }
            }

            /// <summary>
            /// Copied into a RemoteFolderParams both for validation and for saving.
            /// </summary>
            public string NetworkConfigPassword
            {
                get => networkConfigPassword;
                set
                {
                    if (networkConfigPassword != value)
                    {
                        networkConfigPassword = value;
                        OnPropertyChanged("NetworkConfigPassword");
                    }
                }
            }

            /// <summary>
            /// The setter replaces the dictionary and always raises, even for the same instance.
            /// Adding to the existing dictionary, as FillAllBuyers does, raises nothing.
            /// </summary>
            public Dictionary<string, object> AllBuyers
            {
                get => buyers;
                set
                {
                    buyers = value;
                    OnPropertyChanged("AllBuyers");
                }
            }

            public Dictionary<string, object> SelectedBuyers
            {
                get => selectedBuyers;
                set
                {
                    selectedBuyers = value;
                    OnPropertyChanged("SelectedBuyers");
                }
            }

            public string ErrorMessageForFolder
            {
                get => errorMessageForFolder;
                set
                {
                    if (errorMessageForFolder != value)
                    {
                        errorMessageForFolder = value;
                        OnPropertyChanged("ErrorMessageForFolder");
                    }
                }
            }

            public string ErrorMessageForBuyer
            {
                get => errorMessageForBuyer;
                set
                {
                    if (errorMessageForBuyer != value)
                    {
                        errorMessageForBuyer = value;
                        OnPropertyChanged("ErrorMessageForBuyer");
                    }
                }
            }

            /// <summary>
            /// Unlike IsFolderValid this is a property that notifies. ValidateBuyers sets it.
            /// </summary>
            public bool IsBuyersConfigValid
            {
                get => isBuyersConfigValid;
                set
                {
                    if (isBuyersConfigValid != value)
                    {
                        isBuyersConfigValid = value;
                        OnPropertyChanged("IsBuyersConfigValid");
                    }
                }
            }

            public Visibility NetworkConfigVisibility
            {
                get => networkConfigVisibility;
                set
                {
                    if (networkConfigVisibility != value)
                    {
                        networkConfigVisibility = value;
                        OnPropertyChanged("NetworkConfigVisibility");
                    }
                }
            }

            public Visibility ErrorMessageForBuyerVisibility
            {
                get => errorMessageForBuyerVisibility;
                set
                {
                    if (errorMessageForBuyerVisibility != value)
                    {
                        errorMessageForBuyerVisibility = value;
                        OnPropertyChanged("ErrorMessageForBuyerVisibility");
                    }
                }
            }

            public Visibility ErrorMessageForFolderVisibility
            {
                get => errorMessageForFolderVisibility;
                set
                {
                    if (errorMessageForFolderVisibility != value)
                    {
                        errorMessageForFolderVisibility = value;
                        OnPropertyChanged("ErrorMessageForFolderVisibility");
                    }
                }
            }

            /// <summary>
            /// The getter rebuilds the text from the keys of SelectedBuyers on every read, so the
            /// names North and South give "North South " with a trailing space. When SelectedBuyers
            /// is null, it returns whatever was last stored. A value set here is replaced on the
            /// next read unless SelectedBuyers is null, but the setter also raises SelectedBuyers.
            /// </summary>
            public string TooltipSelectedBuyers
            {
                get
                {
                    if (SelectedBuyers != null)
                    {
                        tooltipSelectedBuyers = string.Empty;
                        foreach (var buyer in SelectedBuyers)
                        {
                            tooltipSelectedBuyers = tooltipSelectedBuyers + buyer.Key.ToString() + " ";
                        }
                    }

                    return tooltipSelectedBuyers;
                }
                set
                {
                    tooltipSelectedBuyers = value;
                    OnPropertyChanged("TooltipSelectedBuyers");
                    OnPropertyChanged("SelectedBuyers");
                }
            }

            public ICommand ButtonConfigureNetworkFolder { get; set; }

            public ICommand ButtonBrowseCommand { get; set; }

            public ICommand ButtonDeleteSharedFolderCommand { get; set; }

            public ICommand ButtonAddSharedFolderCommand { get; set; }

            /// <summary>
            /// Toggles the credential panel. Only Collapsed shows it; any other value, Hidden
            /// included, collapses it.
            /// </summary>
            private void DoButtonConfigureNetworkFolder()
            {
                if (NetworkConfigVisibility == Visibility.Collapsed)
                {
                    NetworkConfigVisibility = Visibility.Visible;
                    return;
                }

                NetworkConfigVisibility = Visibility.Collapsed;
            }

            /// <summary>
            /// Leaves FolderPath unchanged when the dialog is cancelled or returns a blank path.
            /// </summary>
            private void DoButtonBrowse(object obj)
            {
                using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
                {
                    if (folderBrowserDialog.ShowDialog() == DialogResult.OK && !string.IsNullOrWhiteSpace(folderBrowserDialog.SelectedPath))
                    {
                        FolderPath = folderBrowserDialog.SelectedPath;
                    }
                }
            }
            /// <summary>
            /// Adds a blank row to the static FolderConfigurations, which is the collection created
            /// by the most recently constructed AbsorptionCaptureViewModel. The new row's buyers
            /// come from BuyerList as it is now.
            /// </summary>
            private void DoAddSharedFolder(object obj)
            {
                FolderConfigurations.Add(new FolderConfiguration());
            }

            /// <summary>
            /// Expects the row itself as the command parameter. Anything else becomes null through
            /// the as cast, and Remove then removes nothing.
            /// </summary>
            private void DoDeleteSharedFolder(object obj)
            {
                FolderConfigurations.Remove(obj as FolderConfiguration);
            }

            /// <summary>
            /// Hides the base class event. Because the class lists INotifyPropertyChanged again,
            /// that interface maps to this event, so bindings subscribe here and the
            /// OnPropertyChanged below is what notifies them.
            /// </summary>
            public new event PropertyChangedEventHandler PropertyChanged;

            protected new void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// Copies BuyerList into AllBuyers as name to Id. Dictionary.Add throws
            /// ArgumentException if two buyers share a name, and that exception leaves the
            /// constructor.
            /// </summary>
            private void FillAllBuyers()
            {
                if (BuyerList?.Count != 0)
                {
                    foreach (BuyerLight buyerData in BuyerList)
                    {
                        AllBuyers.Add(buyerData.Name, buyerData.Id);
                    }
                }
            }
        }

        /// <summary>
        /// Static, and replaced by each view model's constructor. The rows' add and delete
        /// commands, validation and saving all work on this one collection.
        /// </summary>
        public static ObservableCollection<FolderConfiguration> FolderConfigurations { get; set; }

        /// <summary>
        /// Set Visible in GetBuyers and Collapsed at the end of GetBuyers_RunWorkerCompleted. The
        /// setter raises even when the value is unchanged.
        /// </summary>
        public Visibility AbsorptionLoaderVisibility
        {
            get => _absorptionLoaderVisibility;
            set
            {
                _absorptionLoaderVisibility = value;
                OnPropertyChanged("AbsorptionLoaderVisibility");
            }
        }

        /// <summary>
        /// Set once, from the selected capture's Address, in the constructor.
        /// </summary>
        public string CurrentInstance
        {
            get => _currentInstance;
            set
            {
                if (_currentInstance != value)
                {
                    _currentInstance = value;
                    OnPropertyChanged("CurrentInstance");
                }
            }
        }


        public ICommand ButtonSaveConfiguration { get; set; }

        /// <summary>
        /// The collection must exist before the worker completes. GetBuyers returns at once, so the
        /// rows only appear later, in GetBuyers_RunWorkerCompleted.
        /// </summary>
        public AbsorptionCaptureViewModel(ServerConfigLight SelectedCaptureConfig)
        {
            FolderConfigurations = new ObservableCollection<FolderConfiguration>();
            _selectedCapture = SelectedCaptureConfig;

            buyersWorker.DoWork += GetBuyers_DoWork;
            buyersWorker.RunWorkerCompleted += GetBuyers_RunWorkerCompleted;

            GetBuyers();
            CurrentInstance = SelectedCaptureConfig.Address;

            ButtonSaveConfiguration = new RelayCommand<Window>(DoButtonSaveConfiguration, false);
        }

        /// <summary>
        /// Shadows the base event in the same way as in FolderConfiguration, so CurrentInstance and
        /// AbsorptionLoaderVisibility notify through it.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        protected new void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Dispatcher.Invoke runs synchronously, so the loader is visible before the worker starts.
        /// RunWorkerAsync throws if the worker is busy; only the constructor calls this method.
        /// </summary>
        private void GetBuyers()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                           new Action(() =>
                           {
                               AbsorptionLoaderVisibility = Visibility.Visible;
                           }));

            buyersWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Validation runs first and sets each row's flags, then both All checks must pass. With no
        /// rows, All is true, so an empty Folders list is saved and the deactivation message is
        /// shown. On any failure the window stays open showing the row messages.
        /// </summary>
        private void DoButtonSaveConfiguration(Window FolderConfigurationWindow)
        {
            List<Folder> listFolders = new List<Folder>();
            SharedFoldersValidation();
            if (FolderConfigurations.All((FolderConfiguration config) => config.IsFolderValid))
            {
                if (FolderConfigurations.All((FolderConfiguration config) => config.IsBuyersConfigValid))
                {
                    try
                    {
                        foreach (FolderConfiguration folderConfiguration in FolderConfigurations)
                        {
                            // Buyers are stored by Id, which is the dictionary value, not by
                            // display name.
                            List<string> buyers = new List<string>();

                            foreach (var buyer in folderConfiguration.SelectedBuyers)
                            {
                                buyers.Add(buyer.Value.ToString());
                            };

                            // RemoteFolderParams is filled even when ConnectToNetworkFolder is
                            // false, so credentials typed in are kept in the saved configuration.
                            listFolders.Add(new Folder()
                            {
                                Path = folderConfiguration.FolderPath,
                                UseRemoteFolder = folderConfiguration.ConnectToNetworkFolder,
                                RemoteFolderParams = new RemoteFolderParams()
                                {
                                    Domain = folderConfiguration.NetworkConfigDomain,
                                    Login = folderConfiguration.NetworkConfigUsername,
                                    Password = folderConfiguration.NetworkConfigPassword
                                },
                                Buyers = buyers
                            });
                        }

                        // If no capture matches the id, the exception lands in the catch below. It
                        // is logged and shown, nothing is saved, and the window stays open.
                        GatewayConfig.GatewayConfigInstance.CaptureConfigs.Where(c => c.Id == _selectedCapture.Id).FirstOrDefault().Folders = listFolders;

                        // Folders has already been replaced in memory at this point. A throw from
                        // Save, AskReloadConfig or the messenger still lands in the catch and
                        // leaves the window open.
                        GatewayConfig.GatewayConfigInstance.Save();
                        GatewayUtility.AskReloadConfig();

                        MessengerInstance.Send(new GalaSoft.MvvmLight.Messaging.NotificationMessage(GatewayConst.UpdateFoldersConfigStatus));

                        LogManager.Info("Configuration successfully saved", typeof(AbsorptionCaptureViewModel));

                        // An empty list selects the deactivation message instead of the success
                        // one.
                        if (listFolders.Any())
                        {
                            System.Windows.MessageBox.Show(GatewayCommon.Resources.Resource.GatewayUI_Absorption_SuccessConfig, GatewayCommon.Resources.Resource.GatewayUI_PortalConfiguration, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                        else
                        {
                            System.Windows.MessageBox.Show(GatewayCommon.Resources.Resource.GatewayUI_Absorption_DeactivationSuccessConfig, GatewayCommon.Resources.Resource.GatewayUI_PortalConfiguration, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                        
                        FolderConfigurationWindow?.Close();
                    }
                    catch (Exception ex)
                    {
                        LogManager.Error("Error constructing configuration", typeof(AbsorptionCaptureViewModel), ex);
                        System.Windows.MessageBox.Show(GatewayCommon.Resources.Resource.Gateway_ConfigurationSavingError, GatewayCommon.Resources.Resource.GatewayUI_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Checks each row in order and gives it one folder outcome, by priority: a path used by
        /// another capture, then failed access, then the same path as an earlier row, else valid.
        /// For example, rows C:\a, C:\b, C:\a that all pass access give valid, valid, duplicate, so
        /// only the later row is flagged. Paths compare by exact string equality, so a difference
        /// in case or a trailing separator makes them distinct.
        /// </summary>
        private void SharedFoldersValidation()
        {
            // Reused for each row, because CheckFolderAccess overwrites it through out before it
            // is read.
            string accessErrorText = string.Empty;
            LogManager.Debug("Start validation shared folders", typeof(AbsorptionCaptureViewModel));
            for (int index = 0; index < FolderConfigurations.Count; index++)
            {
                FolderConfiguration folderConfig = FolderConfigurations[index];
                RemoteFolderParams remoteFolderParams = new RemoteFolderParams
                {
                    Domain = folderConfig.NetworkConfigDomain,
                    Login = folderConfig.NetworkConfigUsername,
                    Password = folderConfig.NetworkConfigPassword
                };

                // Called before the uniqueness check, so the folder is accessed even when its path
                // will be rejected as shared with another capture.
                bool isValid = GatewayUtility.CheckFolderAccess(folderConfig.FolderPath, folderConfig.ConnectToNetworkFolder, remoteFolderParams, out accessErrorText);

                if (!IsUniqueFolder(folderConfig.FolderPath))
                {
                    folderConfig.IsFolderValid = false;
                    folderConfig.ErrorMessageForFolder = GatewayCommon.Resources.Resource.GatewayUI_ErrorFolderCommonBetween_Configurations;
                    folderConfig.ErrorMessageForFolderVisibility = Visibility.Visible;
                }
                else if (!isValid)
                {
                    folderConfig.IsFolderValid = false;
                    folderConfig.ErrorMessageForFolder = accessErrorText;
                    folderConfig.ErrorMessageForFolderVisibility = Visibility.Visible;
                }
                else if ((index > 0) && (index < FolderConfigurations.Count))
                {
                    bool isDuplicate = false;
                    for (int earlierIndex = 0; earlierIndex < index; earlierIndex++)
                    {
                        if (FolderConfigurations[earlierIndex].FolderPath == folderConfig.FolderPath)
                        {
                            folderConfig.IsFolderValid = false;
                            folderConfig.ErrorMessageForFolder = GatewayCommon.Resources.Resource.GatewayUI_Absorption_FolderError;
                            folderConfig.ErrorMessageForFolderVisibility = Visibility.Visible;
                            isDuplicate = true;
                            break;
                        }

                    }
                    if (!isDuplicate)
                    {
                        folderConfig.IsFolderValid = true;
                        folderConfig.ErrorMessageForFolder = string.Empty;
                        folderConfig.ErrorMessageForFolderVisibility = Visibility.Collapsed;
                    }
                }
                else 
                {
                    folderConfig.IsFolderValid = true;
                    folderConfig.ErrorMessageForFolder = string.Empty;
                    folderConfig.ErrorMessageForFolderVisibility = Visibility.Collapsed;
                }
                // Buyers are checked for every row whatever the folder result, so both errors can
                // show at once.
                ValidateBuyers(folderConfig);
            }
            LogManager.Debug("End validation shared folders", typeof(AbsorptionCaptureViewModel));
        }

        /// <summary>
        /// Compares against the saved folders of every other capture, not against unsaved rows. A
        /// capture with null Folders counts as having none, and Except drops every capture that has
        /// the selected Id.
        /// </summary>
        private bool IsUniqueFolder(string folderPath)
        {
            foreach (CaptureConfig captureConfig in GatewayConfig.GatewayConfigInstance.CaptureConfigs.Except(GatewayConfig.GatewayConfigInstance.CaptureConfigs.Where(c => c.Id == _selectedCapture.Id)))
            {
                foreach (Folder folder in captureConfig.Folders ?? new List<Folder>())
                {
                    if (folderPath == folder.Path)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A row fails only when SelectedBuyers exists and is empty. A null SelectedBuyers makes
        /// the comparison null == 0, which is false, so the row is marked valid.
        /// </summary>
        private void ValidateBuyers(FolderConfiguration folderConfiguration)
        {
            if (folderConfiguration != null  && folderConfiguration.SelectedBuyers?.Values?.Count == 0)
            {
                folderConfiguration.IsBuyersConfigValid = false;
                folderConfiguration.ErrorMessageForBuyer = GatewayCommon.Resources.Resource.GatewayUI_Absorption_BuyerError;
                folderConfiguration.ErrorMessageForBuyerVisibility = Visibility.Visible;
            }
            else
            {
                folderConfiguration.IsBuyersConfigValid = true;
                folderConfiguration.ErrorMessageForBuyer = string.Empty;
                folderConfiguration.ErrorMessageForBuyerVisibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Rebuilds the rows from the saved configuration, which discards any unsaved edits. If no
        /// capture has the selected Id, FirstOrDefault returns null and the property access throws.
        /// That error is only logged and the collection stays empty, so
        /// GetBuyers_RunWorkerCompleted then adds one blank row.
        /// </summary>
        public void LoadConfig()
        {
            // Cleared before the lookup, so a failed load leaves no stale rows.
            FolderConfigurations.Clear();


            try
            {

                if (GatewayConfig.GatewayConfigInstance.CaptureConfigs.Where(c => c.Id == _selectedCapture.Id).FirstOrDefault().Folders != null)
                {
                    foreach (var folder in GatewayConfig.GatewayConfigInstance.CaptureConfigs.Where(c => c.Id == _selectedCapture.Id).FirstOrDefault().Folders)
                    {
                        // The constructor runs before the object initializer, so AllBuyers is
                        // filled from BuyerList before SelectedBuyers is set.
                        FolderConfigurations.Add(new FolderConfiguration
                        {
                            FolderPath = folder.Path,
                            ConnectToNetworkFolder = folder.UseRemoteFolder,
                            NetworkConfigDomain = folder.RemoteFolderParams?.Domain,
                            NetworkConfigUsername = folder.RemoteFolderParams?.Login,
                            NetworkConfigPassword = folder.RemoteFolderParams?.Password,
                            SelectedBuyers = GetSelectedBuyers(folder.Buyers)
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("Error while loading configuration", typeof(AbsorptionCaptureViewModel), ex);
            }
        }

        /// <summary>
        /// Maps saved buyer Ids to name and Id pairs through BuyerList and drops any Id with no
        /// matching buyer. For example, saved Ids 7 and 9, with only buyer 7 (North) in BuyerList,
        /// give {North: 7}. An empty BuyerList gives an empty result. A null Id list, a repeated Id
        /// or a shared name throws; the exception is logged and the pairs added so far are
        /// returned.
        /// </summary>
        private Dictionary<string, object> GetSelectedBuyers(List<string> configuredBuyers)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();

            try
            {
                if (BuyerList.Count > 0)
                {
                    foreach (string buyerId in configuredBuyers)
                    {
                        foreach (BuyerLight buyer in BuyerList)
                        {
                            if (buyerId == buyer.Id)
                            {
                                result.Add(buyer.Name, buyer.Id);
                            }
                        }
                    }
                }
            } catch(Exception ex)
            {
                LogManager.Error("Error occured while getting selected buyers", GetType(), ex);
            }

            return result;
        }

        /// <summary>
        /// Runs on the worker thread and replaces the static BuyerList for every instance.
        /// Dispatcher.Invoke blocks this thread until the error box is closed, so completion and
        /// row building wait for the user.
        /// </summary>
        private void GetBuyers_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                BuyerList = CaptureHelper.GetCaptureBuyers(GatewayConfig.GatewayConfigInstance.CaptureConfigs
                    .Where(c => c.Id == _selectedCapture.Id).FirstOrDefault(), GatewayConfig.GatewayConfigInstance.ProxyConfig);
            }
            catch (Exception ex)
            {
                // Empties the existing list in place, so rows built afterwards get no buyers. Rows
                // that already exist keep their own AllBuyers copies.
                BuyerList.Clear();

                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    System.Windows.MessageBox.Show(GatewayCommon.Resources.Resource.GatewayUI_Absorption_GetBuyersError, GatewayCommon.Resources.Resource.GatewayUI_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }));

                LogManager.Error("An error occurred while getting buyers", GetType(), ex);
            }
        }

        /// <summary>
        /// BackgroundWorker raises this through the synchronization context captured by
        /// RunWorkerAsync, so with a UI-thread caller it runs there, after DoWork has set
        /// BuyerList. A blank row is added when nothing was loaded, so there is always one row to
        /// edit.
        /// </summary>
        private void GetBuyers_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            LoadConfig();
            if (FolderConfigurations.Count == 0)
            {
                FolderConfigurations.Add(new FolderConfiguration());
            }
            // Hides the loader only after the rows exist.
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                            new Action(() =>
                            {
                                AbsorptionLoaderVisibility = Visibility.Collapsed;
                            }));

        }
    }
}
