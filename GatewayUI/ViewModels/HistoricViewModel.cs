/*
 * Backs a paged, filterable view of historic document records and lets the user move checked error
 * documents back to an absorption folder. The Selected* filter properties only hold user input;
 * RefreshHistory turns them into a FilterObject through GetFilterObject and asks DbAccess first
 * for the page count, then for the items of the current page. Paging state (NbItemsPerPage,
 * NumSelectedPage, TotalNbPages) feeds the Pagination text and the Can* flags, which
 * RefreshHistory recomputes after each load. The constructor wires every command to its Do* method
 * and then loads the first page, and the check commands keep CanClassifyCommand in step with which
 * rows are ticked.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GatewayCommon;
using GatewayCommon.Configuration;
using GatewayCommon.Data;
using GatewayCommon.Helper;
using GatewayCommon.Models.Gateway;
using GatewayCommon.Resources;
using GatewayCommon.Utility;
using OpenBeeApi.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace GatewayUI.ViewModels
{
    public class HistoricViewModel : ViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Replaced with a new collection on every refresh rather than edited in place, so the
        /// setter's change notification is what makes the list rebind.
        /// </summary>
        private ObservableCollection<Historic> historicItems;

        /// <summary>
        /// Get or Set Historic item lists
        /// </summary>
        public ObservableCollection<Historic> HistoricItems
        {
            get { return historicItems; }
            set
            {
                if (historicItems != value)
                {
                    historicItems = value;
                    OnPropertyChanged(nameof(HistoricItems));
                }
            }
        }

        /// <summary>
        /// One DbAccess instance serves every page count, page query and record deletion made by
        /// this view model.
        /// </summary>
        private DbAccess dataAccess = new DbAccess();
        /// <summary>
        /// Object filter model
        /// </summary>
        public FilterObject Filter { get; set; }

        /// <summary>
        /// Filled lazily by the ListStatus getter; it starts empty.
        /// </summary>
        Dictionary<int, string> listStatus = new Dictionary<int, string>();
        /// <summary>
        /// Get or Set List of Document status that go in the status combobox
        /// </summary>
        public Dictionary<int, string> ListStatus
        {
            // Fills the list on first read, using the presence of the "all" key as the marker that
            // it is already filled, so later reads add nothing and never hit a duplicate-key
            // error. The entries are "all", success and error, keyed by the status value the
            // filter sends to the database.
            get
            {
                if (!listStatus.ContainsKey(GatewayConst.StatusAllValue))
                {
                    listStatus.Add(GatewayConst.StatusAllValue, Resource.GatewayUI_ComboboxStatus_All);
                    listStatus.Add((int)GatewayEnum.HistoricItemStatus.Success, Resource.GatewayUI_ComboboxStatus_Success);
                    listStatus.Add((int)GatewayEnum.HistoricItemStatus.Error, Resource.GatewayUI_ComboboxStatus_Error);
                }
                return listStatus;
            }
            // Assigning a dictionary that lacks the "all" key causes the next read to add the
            // three entries to it.
            set { listStatus = value; OnPropertyChanged(nameof(ListStatus)); }
        }

        private int selectedFilterStatus = GatewayConst.StatusAllValue;

        /// <summary>
        /// Get or Set filter status
        /// </summary>
        public int SelectedFilterStatus
        {
            get
            {
                // Starts at the "all" value, so the first load is unfiltered by status.
                return selectedFilterStatus;
            }
            set
            {
                if (selectedFilterStatus != value)
                {
                    selectedFilterStatus = value;
                }
                // Notifies even when the value is unchanged.
                OnPropertyChanged(nameof(SelectedFilterStatus));
            }
        }

        /// <summary>
        /// Get or Set configurations list
        /// </summary>
        private Dictionary<string, string> configurations = new Dictionary<string, string>() { { "", Resource.GatewayUI_ComboboxStatus_All } };
        /// <summary>
        /// Get or Set configurations list
        /// </summary>
        public Dictionary<string, string> Configurations
        {
            get
            {
                // Adds the configurations only while the dictionary holds at most the seed entry
                // and configurations exist; this makes the fill a one-time step. Each entry is
                // keyed by the configuration Id, so two configurations sharing an Id would make
                // Add throw.
                if (configurations.Count < 2 && GatewayConfig.GatewayConfigInstance.CaptureConfigs.Any())
                {
                    foreach (CaptureConfig conf in GatewayConfig.GatewayConfigInstance.CaptureConfigs)
                    {
                        // The display text falls back to the address when a configuration has no
                        // name, so the combobox never shows a blank entry for one.
                        if (!string.IsNullOrEmpty(conf.ConfigName))
                        {
                            configurations.Add(conf.Id, conf.ConfigName);
                        }
                        else
                        {
                            configurations.Add(conf.Id, conf.Address);
                        }
                    }
                }
                // Every read also refreshes the list of display texts that the combobox binds to,
                // with the "all" label as its first seeded entry.
                ConfigurationNamesList = configurations.Select(x => x.Value).ToList();
                return configurations;
            }
            set { configurations = value; OnPropertyChanged(nameof(Configurations)); }
        }

        /// <summary>
        /// Null until the first RefreshHistory or the first read of Configurations fills it.
        /// </summary>
        private List<string> configurationNamesList;

        public List<string> ConfigurationNamesList
        {
            get { return configurationNamesList; }
            set
            {
                if (configurationNamesList != value)
                {
                    configurationNamesList = value;
                    OnPropertyChanged(nameof(ConfigurationNamesList));
                }
            }
        }

        /// <summary>
        /// Holds a display text from ConfigurationNamesList, not an Id; GetFilterObject maps it
        /// back to Ids.
        /// </summary>
        private string selectedFilterConfiguration;

        /// <summary>
        /// Get or Set filter configuration
        /// </summary>
        public string SelectedFilterConfiguration
        {
            get
            {
                return selectedFilterConfiguration;
            }
            set
            {

                // Assigns and notifies without an equality check, so setting the same value still
                // raises the event.
                selectedFilterConfiguration = value;
                OnPropertyChanged(nameof(SelectedFilterConfiguration));
            }
        }

        private string selectedFilterDocumentPath;

        /// <summary>
        /// Get or Set filter document path
        /// </summary>
        public string SelectedFilterDocumentPath
        {
            get
            {
                return selectedFilterDocumentPath;
            }
            set
            {
                selectedFilterDocumentPath = value;
                OnPropertyChanged(nameof(SelectedFilterDocumentPath));
            }
        }

        private string selectedFilterCaptureBuyers;

        /// <summary>
        /// Get or Set filter capture buyers
        /// </summary>
        public string SelectedFilterCaptureBuyers
        {
            get
            {
                return selectedFilterCaptureBuyers;
            }
            set
            {
                selectedFilterCaptureBuyers = value;
                OnPropertyChanged(nameof(SelectedFilterCaptureBuyers));
            }
        }

        /// <summary>
        /// Null means no date criterion.
        /// </summary>
        private DateTime? selectedFilterDate = null;

        /// <summary>
        /// Get or Set filter date
        /// </summary>
        public DateTime? SelectedFilterDate
        {
            get
            {
                return selectedFilterDate;
            }
            set
            {
                if (selectedFilterDate != value)
                {
                    selectedFilterDate = value;
                    OnPropertyChanged(nameof(SelectedFilterDate));
                    // Also notifies the formatted text, since it is derived from this value and
                    // has no setter of its own.
                    OnPropertyChanged(nameof(SelectedFilterDateFormatted));
                }
            }
        }

        /// <summary>
        /// Get or Set formatted date filter
        /// </summary>
        public string SelectedFilterDateFormatted
        {
            get
            {
                // Null when no date is chosen. The date part of GatewayConst.DateFormat, the form
                // Historic.Date is written in, so the filter's LIKE matches that day's rows.
                return SelectedFilterDate?.ToString("yyyy-MM-dd");
            }

        }

        /// <summary>
        /// Shown while RefreshHistory queries the database, hidden when it finishes or fails.
        /// </summary>
        private Visibility loaderVisibility = Visibility.Collapsed;

        /// <summary>
        /// Get or Set the visibility of the loader
        /// </summary>
        public Visibility LoaderVisibility
        {
            get
            {
                return loaderVisibility;
            }
            set
            {
                if (loaderVisibility == value)
                    return;

                loaderVisibility = value;
                OnPropertyChanged(nameof(LoaderVisibility));
            }
        }

        /// <summary>
        /// Made visible only by the catch block of RefreshHistory, and hidden again at the start of
        /// the next load.
        /// </summary>
        private Visibility errorloaderVisibility = Visibility.Collapsed;

        /// <summary>
        /// Get or Set the visibility of the error message of the loader
        /// </summary>
        public Visibility ErrorloaderVisibility
        {
            get
            {
                return errorloaderVisibility;
            }
            set
            {
                if (errorloaderVisibility == value)
                    return;

                errorloaderVisibility = value;
                OnPropertyChanged(nameof(ErrorloaderVisibility));
            }
        }

        /// <summary>
        /// Get or Set SearchCommand
        /// </summary>
        public RelayCommand SearchCommand { get; set; }

        /// <summary>
        /// Check if it is allowed to use SearchCommand
        /// </summary>
        /// <returns></returns>
        public bool CanSearchCommand()
        {
            return true;
        }

        /// <summary>
        /// To search the document according to the choice of filter
        /// </summary>
        public void DoSearchCommand()
        {
            // Reloads from the current filter inputs without resetting NumSelectedPage;
            // TotalNbPages pulls that page down when the new result has fewer pages.
            try
            {
                RefreshHistory();
            }
            catch (Exception ex)
            {
                // Logs and swallows the exception so the command returns normally.
                LogManager.Error("An error occurred when loading data related to filters: ", typeof(DbAccess), ex);
            }
        }

        /// <summary>
        /// Get or Set CancelFilterCommand
        /// </summary>
        public ICommand CancelFilterCommand { get; set; }

        /// <summary>
        /// To remove the filter
        /// </summary>
        public void CancelFilter()
        {
            try
            {
                // Resetting the inputs comes first, because RefreshHistory reads them to build the
                // filter.
                InitFilterObject();
                RefreshHistory();
            }
            catch (Exception ex)
            {
                LogManager.Error("An error occurred when canceling filters: ", typeof(DbAccess), ex);
            }
        }

        /// <summary>
        /// Get or Set CheckErrorCommand
        /// </summary>
        public RelayCommand<bool> CheckErrorCommand { get; set; }

        /// <summary>
        /// Check if it is allowed to use CheckErrorCommand
        /// </summary>
        /// <param name="isChecked"></param>
        /// <returns></returns>
        public bool CanCheckErrorCommand(bool isChecked)
        {
            return true;
        }

        /// <summary>
        /// To know if at least one folder is checked for renewal
        /// </summary>
        /// <param name="isChecked"></param>
        public void DoCheckErrorCommand(bool isChecked)
        {
            // The row checkbox command ignores its argument and only recomputes whether any
            // visible, ticked row remains.
            CanClassifyCommand = HistoricItems.Where(x => x.IsItemChecked && x.CheckboxVisibility == Visibility.Visible).Any();
        }

        /// <summary>
        /// Get or Set CheckErrorsCommand
        /// </summary>
        public RelayCommand<bool> CheckErrorsCommand { get; set; }

        /// <summary>
        /// Check if it is allowed to use CheckErrorsCommand
        /// </summary>
        /// <param name="isChecked"></param>
        /// <returns></returns>
        public bool CanCheckErrorsCommand(bool isChecked)
        {
            return true;
        }

        /// <summary>
        /// To check all folders with the root in error
        /// </summary>
        /// <param name="isChecked"></param>
        public void DoCheckErrorsCommand(bool isChecked)
        {
            // Changes only error rows whose checked state differs from the requested one, so rows
            // already in that state raise no change. Success rows are left as they are.
            foreach (var item in HistoricItems.Where(x => x.IsItemChecked == !isChecked && x.Status == (int)GatewayEnum.HistoricItemStatus.Error))
            {
                item.IsItemChecked = isChecked;
            }

            // Rows with a hidden checkbox are left out even when ticked, so the move command only
            // becomes available for rows the user can see as checked.
            CanClassifyCommand = HistoricItems.Where(x => x.IsItemChecked && x.CheckboxVisibility == Visibility.Visible).Any();
        }

        /// <summary>
        /// Get or Set MoveToFolderCommand
        /// </summary>
        public RelayCommand MoveToFolderCommand { get; set; }
        /// <summary>
        /// Set by the check commands; no code here resets it after a move.
        /// </summary>
        private bool canClassifyCommand;
        /// <summary>
        /// Get or Set CanClassifyCommand
        /// </summary>
        public bool CanClassifyCommand
        {
            get
            {
                return canClassifyCommand;
            }
            set
            {
                // Notifies on every assignment, including when the value does not change.
                canClassifyCommand = value;
                OnPropertyChanged(nameof(CanClassifyCommand));
            }
        }

        /// <summary>
        /// To move files to the absorption folder
        /// </summary>
        public void DoMoveToFolderCommand()
        {
            try
            {
                LogManager.Debug("Start resending documents", GetType(), null);

                var targetPath = string.Empty;
                var sourcePath = string.Empty;
                var successMovedFilesMsg = string.Empty;
                var fileErrorMsg = string.Empty;
                var errorMovedFilesMsg = string.Empty;
                var countWindowsDeletedFiles = 0;
                var messages = new List<string>();
                var movedFileNames = new List<string>();

                // Checked rows are split into those that can be moved and those whose error text
                // equals the read-only error resource, which are only reported, never moved.
                var itemsToBeTreated = HistoricItems
                    .Where(x => x.IsItemChecked
                        && x.CheckboxVisibility == Visibility.Visible
                        && x.Error != Resource.HistoricUI_ReadOnlyError).ToList();

                var readOnlyItemsToTreat = HistoricItems
                    .Where(x => x.IsItemChecked
                        && x.CheckboxVisibility == Visibility.Visible
                        && x.Error == Resource.HistoricUI_ReadOnlyError).ToList();

                // When nothing is selected the user gets a single information message and no file
                // is touched.
                if (itemsToBeTreated.Any() || readOnlyItemsToTreat.Any())
                {
                    foreach (var historicItem in itemsToBeTreated)
                    {
                        sourcePath = historicItem.DocumentPath;

                        try
                        {
                            // For a file that exists: compute its absorption path, copy it there,
                            // delete the source, and then delete its database record. Because the
                            // record is removed only after the copy and the delete both succeed, a
                            // failure in either leaves the record in place.
                            if (File.Exists(sourcePath))
                            {
                                targetPath = CreateAbsorptionPath(sourcePath);
                                // The name is recorded before the copy; if the copy throws, the
                                // exception leaves the method and the list is not used.
                                movedFileNames.Add(Path.GetFileName(sourcePath));

                                GatewayUtility.CopyFile(sourcePath, targetPath);
                                GatewayUtility.DeleteFile(sourcePath);
                                LogManager.Info(string.Format("Windows file deleted {0}", sourcePath), typeof(GatewayUtility), null);
                                dataAccess.DeleteHistoricItem(historicItem.HistoricId);
                                historicItem.IsItemChecked = false;
                                LogManager.Info(string.Format("The file {0} was moved to the absorption folder.", Path.GetFileName(sourcePath)), typeof(HistoricViewModel), null);
                            }
                            else
                            {
                                // A missing file is counted for the error message and unticked,
                                // and its database record is kept.
                                countWindowsDeletedFiles++;
                                historicItem.IsItemChecked = false;
                                LogManager.Info(string.Format("The file {0} doesn't exist. Maybe it was deleted or moved manually.", Path.GetFileName(sourcePath)), typeof(HistoricViewModel), null);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogManager.Error(string.Format("An error occurred when moving the file {0} to the absorption folder.", Path.GetFileName(sourcePath)), typeof(HistoricViewModel), ex);
                            // Rethrowing stops the loop, so items after the failing one are not
                            // processed; the outer catch then shows the error box.
                            throw;
                        }
                    }

                    if (movedFileNames.Any())
                    {
                        // With more than one moved file the plural resource is formatted with the
                        // count; with exactly one the singular resource is used as is.
                        successMovedFilesMsg = movedFileNames.Count > 1
                                ? string.Format(Resource.GatewayHistoricUI_HistoricMovingFilesMessage, movedFileNames.Count)
                                : Resource.GatewayHistoricUI_HistoricMovingFileMessage;

                        LogManager.Debug("End moving documents", GetType(), null);
                    }

                    if (readOnlyItemsToTreat.Any())
                    {
                        foreach (var readOnlyFile in readOnlyItemsToTreat)
                        {
                            var path = readOnlyFile.DocumentPath;

                            if (File.Exists(path))
                            {
                                LogManager.Info(string.Format("The file {0} is read-only. It can't be treated.", Path.GetFileName(path)), typeof(HistoricViewModel), null);
                            }
                            else
                            {
                                LogManager.Info(string.Format("The file {0} is read-only and it doesn't exist anymore in the absorption folder.", Path.GetFileName(path)), typeof(HistoricViewModel), null);
                            }

                            // Read-only rows are unticked whether or not the file still exists,
                            // and nothing is copied or deleted for them.
                            readOnlyFile.IsItemChecked = false;
                        }

                        fileErrorMsg = readOnlyItemsToTreat.Count > 1
                            ? string.Format(Resource.GatewayHistoricUI_HistoricMovingFilesError, readOnlyItemsToTreat.Count)
                            : Resource.GatewayHistoricUI_HistoricMovingFileError;
                    }

                    if (countWindowsDeletedFiles > 0)
                    {
                        errorMovedFilesMsg = countWindowsDeletedFiles > 1
                            ? string.Format(Resource.GatewayHistoricUI_HistoricMovingFilesError, countWindowsDeletedFiles)
                            : Resource.GatewayHistoricUI_HistoricMovingFileError;
                    }

                    if (!string.IsNullOrEmpty(successMovedFilesMsg))
                    {
                        messages.Add(successMovedFilesMsg + "\n");
                    }

                    // When there are both read-only and missing files, one combined message
                    // replaces the two. For example, 2 read-only rows and 1 missing file give the
                    // plural error formatted with 3; with 1 of each the sum of 2 also uses the
                    // plural form.
                    if (!string.IsNullOrEmpty(fileErrorMsg) && !string.IsNullOrEmpty(errorMovedFilesMsg))
                    {
                        int nbfiles = readOnlyItemsToTreat.Count + countWindowsDeletedFiles;
                        messages.Add(string.Format(Resource.GatewayHistoricUI_HistoricMovingFilesError, nbfiles));
                    }
                    else if (!string.IsNullOrEmpty(fileErrorMsg))
                    {
                        messages.Add(fileErrorMsg);
                    }
                    else if (!string.IsNullOrEmpty(errorMovedFilesMsg))
                    {
                        messages.Add(errorMovedFilesMsg);
                    }

                    // Joined with newlines; the success text already ends in a newline, which
                    // leaves a blank line before any error text.
                    MessageBox.Show(string.Join("\n", messages), Resource.GatewayUI_MessageBoxTitleInformation, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                else
                {
                    MessageBox.Show(Resource.GatewayHistoricUI_HistoricNoFileTreatmentMessage, Resource.GatewayUI_MessageBoxTitleInformation, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {
                LogManager.Error("Error moving documents", GetType(), ex);
                MessageBox.Show(Resource.HistoricUI_ResendDocumentError, Resource.GatewayUI_Error, MessageBoxButton.OK, MessageBoxImage.Error);
                // Rethrows after the message box, so the exception still reaches whatever invoked
                // the command.
                throw;
            }
        }

        /// <summary>
        /// To create the absorption folder path
        /// </summary>
        /// <param name="filePath">The file path of the treated file</param>
        /// <returns></returns>
        public string CreateAbsorptionPath(string filePath)
        {
            // Both markers must be present; otherwise the path is returned as is, and the copy
            // then targets the source itself.
            int indexProgressFolder = filePath.IndexOf("InProgress\\");
            int indexErrorFolder = filePath.IndexOf("\\Error\\");

            if (indexProgressFolder != -1 && indexErrorFolder != -1)
            {
                // Keeps the text before "InProgress\" and drops everything from there up to the
                // end of "\Error\" plus the next 37 characters. For example, A\InProgress\B\Error\
                // followed by 36 characters, a backslash and name.pdf becomes A\name.pdf.
                return filePath.Substring(0, indexProgressFolder) + filePath.Substring(indexErrorFolder + "\\Error\\".Length + 36 + 1);
            }
            else
            {
                return filePath;
            }
        }

        /// <summary>
        /// The page sizes offered to the user; 25, the default below, is among them.
        /// </summary>
        ObservableCollection<int> listNbItemsPerPage = new ObservableCollection<int>() { 10, 25, 50, 100, 1000 };

        /// <summary>
        /// List of items that can be displayed per page
        /// </summary>
        public ObservableCollection<int> ListNbItemsPerPage
        {
            get { return listNbItemsPerPage; }
        }

        int nbItemsPerPage = 25;

        /// <summary>
        /// Get or Set the number of desired items per page
        /// </summary>
        public int NbItemsPerPage
        {
            get
            {
                return nbItemsPerPage;
            }
            // Any assignment, even of the same value, goes back to page 1 and reloads, so the new
            // page size never applies to a page number that may no longer exist.
            set
            {
                if (nbItemsPerPage != value)
                {
                    nbItemsPerPage = value;
                }
                NumSelectedPage = 1;
                RefreshHistory();
                OnPropertyChanged(nameof(NbItemsPerPage));
            }
        }

        /// <summary>
        /// One-based; RefreshHistory passes it straight to DbAccess.GetHistoryItems.
        /// </summary>
        int numSelectedPage = 1;

        /// <summary>
        /// Get or Set the number of the selected page
        /// </summary>
        public int NumSelectedPage
        {
            get
            {
                return numSelectedPage;
            }
            set
            {
                // No range check here; the lower bound comes from TotalNbPages and from the Can*
                // flags that RefreshHistory sets.
                if (numSelectedPage != value)
                {
                    numSelectedPage = value;
                }
                OnPropertyChanged(nameof(NumSelectedPage));
                // Pagination is derived from this value, so it is notified as well.
                OnPropertyChanged(nameof(Pagination));
            }
        }

        int totalNbPages = 1;

        /// <summary>
        /// Get or Set the total number of pages
        /// </summary>
        public int TotalNbPages
        {
            get
            {
                return totalNbPages;
            }
            set
            {
                if (totalNbPages != value)
                {
                    // Values below 1, including the 0 returned for an empty result, are stored as
                    // 1, so the text reads "1/1" rather than "1/0".
                    if (value < 1)
                    {
                        totalNbPages = 1;
                    }
                    else
                    {
                        totalNbPages = value;
                    }

                    // Pulls the current page down when a new filter or page size leaves fewer
                    // pages. For example, page 5 of a result that shrinks to 3 pages becomes page
                    // 3 before RefreshHistory fetches items.
                    if (totalNbPages < NumSelectedPage)
                    {
                        NumSelectedPage = totalNbPages;
                    }
                }
                OnPropertyChanged(nameof(TotalNbPages));
                OnPropertyChanged(nameof(Pagination));
                OnPropertyChanged(nameof(PaginationVisibility));
            }
        }

        Visibility paginationVisibility = Visibility.Collapsed;
        /// <summary>
        /// Get or Set the visibility of the header of the Pagination User Control
        /// </summary>
        public Visibility PaginationVisibility
        {
            // Ignores the backing field and depends only on TotalNbPages: the pager header is
            // shown only when there are two or more pages.
            get { if (TotalNbPages <= 1) { return Visibility.Collapsed; } else { return Visibility.Visible; } }
            set { paginationVisibility = value; OnPropertyChanged(nameof(PaginationVisibility)); }
        }

        private string pagination = "";
        /// <summary>
        /// Get or Set the number of the current page and the total number of pages during search
        /// </summary>
        public string Pagination
        {
            get
            {
                // Always rebuilt from the two fields, for example "2/7", so a value passed to the
                // setter is overwritten on the next read.
                pagination = numSelectedPage.ToString() + "/" + totalNbPages.ToString();
                return pagination;
            }
            set
            {
                if (pagination != value)
                {
                    pagination = value;
                }

                OnPropertyChanged(nameof(Pagination));
            }
        }

        /// <summary>
        /// Get or Set GoToFirstPageCommand
        /// </summary>
        public RelayCommand GoToFirstPageCommand { get; set; }
        bool canGoToFirstPageCommand = false;
        /// <summary>
        /// To go to the first page
        /// </summary>
        public void DoGoToFirstPageCommand()
        {
            try
            {
                // Sets the page before reloading, since RefreshHistory reads NumSelectedPage when
                // fetching the items.
                NumSelectedPage = 1;
                RefreshHistory();
            }
            catch (Exception ex)
            {
                LogManager.Error("Error DoGoToFirstPageCommand : ", GetType(), ex);
            }
        }

        /// <summary>
        /// Get or Set CanGoToFirstPageCommand
        /// </summary>
        public bool CanGoToFirstPageCommand
        {
            get { return canGoToFirstPageCommand; }
            set
            {
                if (canGoToFirstPageCommand != value)
                {
                    canGoToFirstPageCommand = value;
                    OnPropertyChanged(nameof(CanGoToFirstPageCommand));
                }
            }
        }

        /// <summary>
        /// Get or Set GoToNextPageCommand
        /// </summary>
        public RelayCommand GoToNextPageCommand { get; set; }
        bool canGoToNextPageCommand = false;
        /// <summary>
        /// To go to the next page
        /// </summary>
        public void DoGoToNextPageCommand()
        {
            try
            {
                // Changes the page first and then loads it; going past the last page is meant to
                // be blocked by CanGoToNextPageCommand.
                NumSelectedPage++;
                RefreshHistory();
            }
            catch (Exception ex)
            {
                LogManager.Error("Error DoGoToNextPageCommand : ", GetType(), ex);
            }
        }

        /// <summary>
        /// Get or Set CanGoToNextPageCommand
        /// </summary>
        public bool CanGoToNextPageCommand
        {
            get { return canGoToNextPageCommand; }
            set
            {
                if (canGoToNextPageCommand != value)
                {
                    canGoToNextPageCommand = value;
                    OnPropertyChanged(nameof(CanGoToNextPageCommand));
                }
            }
        }

        /// <summary>
        /// Get or Set GoToPreviousPageCommand
        /// </summary>
        public RelayCommand GoToPreviousPageCommand { get; set; }
        bool canGoToPreviousPageCommand = false;
        /// <summary>
        /// To go to the previous page
        /// </summary>
        public void DoGoToPreviousPageCommand()
        {
            try
            {
                // Relies on CanGoToPreviousPageCommand, which RefreshHistory sets only when the
                // page is above 1, to keep the number from dropping below 1.
                NumSelectedPage--;
                RefreshHistory();
            }
            catch (Exception ex)
            {
                LogManager.Error("Error DoGoToPreviousPageCommand : ", GetType(), ex);

            }
        }

        /// <summary>
        /// Get or Set CanGoToPreviousPageCommand
        /// </summary>
        public bool CanGoToPreviousPageCommand
        {
            get { return canGoToPreviousPageCommand; }
            set
            {
                if (canGoToPreviousPageCommand != value)
                {
                    canGoToPreviousPageCommand = value;
                    OnPropertyChanged(nameof(CanGoToPreviousPageCommand));
                }
            }
        }

        /// <summary>
        /// Get or Set GoToLastPageCommand
        /// </summary>
        public RelayCommand GoToLastPageCommand { get; set; }
        bool canGoToLastPageCommand = false;
        /// <summary>
        /// To go to the last page
        /// </summary>
        public void DoGoToLastPageCommand()
        {
            try
            {
                // Uses the page count from the last load; if the data has shrunk since then, the
                // TotalNbPages setter in RefreshHistory pulls the page back down.
                NumSelectedPage = TotalNbPages;
                RefreshHistory();
            }
            catch (Exception ex)
            {
                LogManager.Error("Error DoGoToLastPageCommand : ", GetType(), ex);

            }
        }

        /// <summary>
        /// Get or Set CanGoToLastPageCommand
        /// </summary>
        public bool CanGoToLastPageCommand
        {
            get { return canGoToLastPageCommand; }
            set
            {
                if (canGoToLastPageCommand != value)
                {
                    canGoToLastPageCommand = value;
                    OnPropertyChanged(nameof(CanGoToLastPageCommand));
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public HistoricViewModel()
        {
            // Each command is bound to its Do* method here, so all commands exist before the first
            // load runs.
            RefreshCommand = new RelayCommand(DoRefreshCommand);
            SearchCommand = new RelayCommand(DoSearchCommand, CanSearchCommand);
            CancelFilterCommand = new RelayCommand(CancelFilter);
            CheckErrorCommand = new RelayCommand<bool>(DoCheckErrorCommand, CanCheckErrorCommand);
            CheckErrorsCommand = new RelayCommand<bool>(DoCheckErrorsCommand, CanCheckErrorsCommand);
            MoveToFolderCommand = new RelayCommand(DoMoveToFolderCommand);

            GoToFirstPageCommand = new RelayCommand(DoGoToFirstPageCommand, CanGoToFirstPageCommand);
            GoToNextPageCommand = new RelayCommand(DoGoToNextPageCommand, CanGoToNextPageCommand);
            GoToPreviousPageCommand = new RelayCommand(DoGoToPreviousPageCommand, CanGoToPreviousPageCommand);
            GoToLastPageCommand = new RelayCommand(DoGoToLastPageCommand, CanGoToLastPageCommand);

            // Loads page 1 with the default inputs: status "all", no configuration, path, buyer or
            // date, and 25 items per page.
            RefreshHistory();
        }

        /// <summary>
        /// Event to manage bindings
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Event to trigger a binding
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Get or Set RefreshCommand
        /// </summary>
        public ICommand RefreshCommand { get; set; }

        /// <summary>
        /// To renew the history collection
        /// </summary>
        private void RefreshHistory()
        {
            try
            {
                LoaderVisibility = Visibility.Visible;
                ErrorloaderVisibility = Visibility.Collapsed;
                // Reading Configurations fills the dictionary and sets ConfigurationNamesList as a
                // side effect, which is how the combobox gets its items on first load.
                if (ConfigurationNamesList == null)
                    ConfigurationNamesList = Configurations.Select(x => x.Value).ToList();

                Filter = GetFilterObject();

                // The page count is fetched and assigned to TotalNbPages before the items, so the
                // setter can clamp NumSelectedPage and the item query asks for a page that exists.
                var nbPages = dataAccess.GetNumberOfPages(NbItemsPerPage, Filter);
                List<Historic> pageItems = new List<Historic>();

                TotalNbPages = nbPages;
                // With no pages the item query is skipped and an empty collection is shown.
                if (nbPages > 0)
                {
                    pageItems = dataAccess.GetHistoryItems(NbItemsPerPage, NumSelectedPage, Filter);
                }

                HistoricItems = new ObservableCollection<Historic>(pageItems);

                LoaderVisibility = Visibility.Collapsed;

                // TotalNbPages is at least 1 after the setter clamps it, so the first test always
                // holds and the flag depends on the page being below the last one.
                CanGoToNextPageCommand = TotalNbPages > 0 && NumSelectedPage < TotalNbPages;
                CanGoToLastPageCommand = TotalNbPages > 0 && NumSelectedPage < TotalNbPages;
                CanGoToPreviousPageCommand = NumSelectedPage > 1;
                CanGoToFirstPageCommand = NumSelectedPage > 1;
            }
            catch (Exception ex)
            {
                // On failure the list is emptied and the error indicator is shown; the paging
                // flags keep their earlier values.
                LogManager.Error("Error Getting History Items", typeof(DbAccess), ex);
                LoaderVisibility = Visibility.Collapsed;
                ErrorloaderVisibility = Visibility.Visible;
                HistoricItems = new ObservableCollection<Historic>();
            }
        }

        /// <summary>
        /// Refresh documents
        /// </summary>
        public void DoRefreshCommand()
        {
            RefreshHistory();
        }

        /// <summary>
        /// To initialize filters
        /// </summary>
        private void InitFilterObject()
        {
            // Takes the first key the dictionary enumerates and the first display text of
            // Configurations, the entries added first.
            SelectedFilterStatus = ListStatus.FirstOrDefault().Key;
            SelectedFilterConfiguration = Configurations?.FirstOrDefault().Value;
            SelectedFilterDocumentPath = null;
            SelectedFilterCaptureBuyers = null;
            SelectedFilterDate = null;
        }

        /// <summary>
        /// To build the filter object, or null if the filters are empty
        /// </summary>
        /// <returns></returns>
        private FilterObject GetFilterObject()
        {
            FilterObject filter = null;
            List<string> confIds = new List<string>();

            try
            {
                // The display text is mapped back to configuration Ids. Every configuration whose
                // name or address matches is included, so two configurations sharing a name both
                // become filter criteria, and the empty-key "all" entry is skipped.
                var selectedConfigurationValue = SelectedFilterConfiguration;

                if (!string.IsNullOrEmpty(selectedConfigurationValue)
                    && !selectedConfigurationValue.Equals(Resource.GatewayUI_ComboboxStatus_All))
                {
                    foreach (var item in Configurations)
                    {
                        if (item.Value == selectedConfigurationValue && item.Key != "")
                        {
                            confIds.Add(item.Key);
                        }
                    }
                }

                if (selectedConfigurationValue != SelectedFilterConfiguration)
                {
                    selectedFilterConfiguration = selectedConfigurationValue;
                    OnPropertyChanged(nameof(SelectedFilterConfiguration));
                }

                // The date is passed in its formatted "yyyy-MM-dd" form, or null when no date is
                // chosen.
                filter = new FilterObject
                {
                    ConfigurationIds = confIds,
                    Status = SelectedFilterStatus,
                    DocumentPath = SelectedFilterDocumentPath,
                    CaptureBuyerName = SelectedFilterCaptureBuyers,
                    AbsorptiontDate = SelectedFilterDateFormatted
                };
            }
            catch (Exception ex)
            {
                LogManager.Error("An error occurred while getting Filter Object", GetType(), ex);
                // If building the filter throws, the load goes ahead with no filter rather than
                // failing.
                filter = null;
            }

            // A filter with no criteria is turned into null, so DbAccess receives the same value
            // as when building the filter fails.
            if (filter != null && filter.IsNullFilterObject())
                filter = null;

            return filter;
        }
    }
}
