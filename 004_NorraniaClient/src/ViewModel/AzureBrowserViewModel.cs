/*
 * Lets the user browse the blob container of the current project one folder level at a time. A
 * CurrentProjectChangedMessage sets Project and resets CurrentItem to the root. Changing either
 * property starts a refresh that lists that level in a background task. The refresh then publishes
 * folders first and files after them as AzureBrowserItems on the caller's synchronization context.
 * CurrentFolderChangedCommand moves down and MoveUpFolderCommand moves up; both change CurrentItem
 * and so refresh again. In design mode nothing is registered and three sample entries fill the
 * list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Norrania.Entities;
using Norrania.Services.Synchronizers;
using NorraniaClient.Messaging;
using NorraniaClient.Resources;
using Microsoft.WindowsAzure;
using System.Threading.Tasks;
using System.Diagnostics;
using Microsoft.WindowsAzure.StorageClient;

namespace NorraniaClient.ViewModel
{
    public class AzureBrowserViewModel: WorkingViewModelBase
    {
        public const string ProjectPropertyName = "Project";
        public const string CurrentItemPropertyName = "CurrentItem";
        public const string AzureBrowserItemsPropertyName = "AzureBrowserItems";

        private AzureSyncProject _project;
        private AzureBrowserItem _currentItem;
        private ICommand _refreshCommand;
        private ObservableCollection<AzureBrowserItem> _azureBrowserItems;
        private ICommand _moveUpFolderCommand;
        private ICommand _currentFolderChangedCommand;

        public AzureBrowserViewModel()
        {
            if (!IsInDesignMode)
            {
                // Project is assigned before CurrentItem is cleared, so each assignment can
                // request its own refresh, and CanExecuteRefreshCommand decides whether the second
                // one runs.
                Messenger.Default.Register<CurrentProjectChangedMessage>(this, message =>
                {
                    Project = message.Project;
                    CurrentItem = null;
                });
            }
            else
            {
                // This is sample data for the designer only; Project stays null, so no refresh can
                // run.
                var uri = new Uri("http://site/cont");
                AzureBrowserItems = new ObservableCollection<AzureBrowserItem>
                {
                    AzureBrowserItem.CreateFolder(uri, new Uri(uri + "/Folder1")),
                    AzureBrowserItem.CreateFolder(uri, new Uri(uri + "/Folder2")),
                    AzureBrowserItem.CreateFile(uri, new Uri(uri + "/file.txt"), DateTime.UtcNow, 1024)
                };
            }
        }

        /// <summary>
        /// Gets or sets the project.
        /// </summary>
        public AzureSyncProject Project
        {
            get { return _project;}
            private set {
                // Assigning the same project again neither notifies nor refreshes.
                if (_project == value) return;
                _project = value;
                RaisePropertyChanged(ProjectPropertyName);
                ExecuteRefreshCommand();
            }
        }
        public AzureBrowserItem CurrentItem
        {
            get { return _currentItem;}
            private set
            {
                if (_currentItem == value)
                    return;
                _currentItem = value;
                RaisePropertyChanged(CurrentItemPropertyName);
                ExecuteRefreshCommand();
            }
        }

        /// <summary>
        /// Gets the RefreshCommand.
        /// </summary>
        public ICommand RefreshCommand
        {
            get {
                // The command is created once and cached, so bindings always receive the same
                // instance; the other command properties follow the same pattern.
                if (_refreshCommand == null) _refreshCommand = new RelayCommand(ExecuteRefreshCommand, CanExecuteRefreshCommand);
                return _refreshCommand;
            }
        }
        public void ExecuteRefreshCommand()
        {
            // This guard covers direct calls from the property setters as well as the command.
            // Nothing runs without a project, in design mode, or while already working.
            if (!CanExecuteRefreshCommand()) return;
            MarkWorking(ResourceLocalizer.Current["AzureBrowserViewModel_AnalyseEnCours"]);
            // The background task reads Project and CurrentItem when it runs, not when it is
            // started.
            Task.Factory.StartNew<IEnumerable<AzureBrowserItem>>(() =>
                {
                    // The final true makes CloudStorageAccount use HTTPS endpoints.
                    CloudStorageAccount account = new CloudStorageAccount(new StorageCredentialsAccountAndKey(Project.AccountName, Project.SharedKey), true);
                    var sync = new AzureBlobSynchronizer(Project.ContainerName, account);
                    CloudBlobClient client = account.CreateCloudBlobClient();
                    CloudBlobContainer container = client.GetContainerReference(Project.ContainerName);
                    // A null CurrentItem lists the container root; otherwise the directory at
                    // CurrentItem.RelativePath is listed. ToList forces the storage listing to
                    // happen here on the worker thread.
                    IEnumerable<IListBlobItem> blobItems = CurrentItem == null ? container.ListBlobs().ToList() : container.GetDirectoryReference(CurrentItem.RelativePath).ListBlobs().ToList();
                    var list = new List<AzureBrowserItem>();
                    // Only items whose exact type is CloudBlobDirectory count as folders, and they
                    // are added first so folders come before files.
                    foreach (var item in blobItems.Where(item => item.GetType() == typeof(CloudBlobDirectory)))
                    {
                        list.Add(AzureBrowserItem.CreateFolder(item.Container.Uri, item.Uri));
                    }

                    foreach (var item in blobItems.Where(item => item.GetType() != typeof(CloudBlobDirectory)))
                    {
                        // CreateSyncItem supplies the modification ticks and the length. Items for
                        // which it returns null are left out, and the ticks are read as UTC.
                        AzureBlobSyncItem file = sync.CreateSyncItem(item.Uri.ToString());
                        if (file != null)
                        {
                            list.Add(AzureBrowserItem.CreateFile(item.Container.Uri, item.Uri, new DateTime(file.LastModificationDateTicks, DateTimeKind.Utc), file.Length));
                        }
                    }
                    return list;
                }).ContinueWith(task =>
                    {
                        // This continuation runs on the synchronization context captured when
                        // ExecuteRefreshCommand was called, so the caller must be on a thread that
                        // has one, such as the UI thread. The collection is then replaced on that
                        // thread rather than from the worker.
                        MarkNotWorking();
                        if (!task.IsFaulted)
                        {
                            AzureBrowserItems = new ObservableCollection<AzureBrowserItem>(task.Result);
                        }
                        else
                        {
                            // A failed listing clears the view and logs the first inner
                            // exception's message through Trace with the category "Error".
                            AzureBrowserItems = null;
                            Trace.WriteLine(
                                    String.Format(
                                        ResourceLocalizer.Current["AzureBrowserViewModel_AnalyseAvecErreur"],
                                        task.Exception.InnerException
                                            .Message), "Error");
                        }
                        // Tells WPF to re-query every command's CanExecute now that the listing is
                        // finished.
                        CommandManager.InvalidateRequerySuggested();
                    }, TaskScheduler.FromCurrentSynchronizationContext());
        }
        public bool CanExecuteRefreshCommand()
        {
            // This check also gates the automatic refresh started by the Project and CurrentItem
            // setters.
            return Project != null && !IsInDesignMode && !IsWorking;
        }

        public ObservableCollection<AzureBrowserItem> AzureBrowserItems
        {
            get { return _azureBrowserItems; }
            private set
            {
                if (_azureBrowserItems == value) return;
                _azureBrowserItems = value;
                RaisePropertyChanged(AzureBrowserItemsPropertyName);
            }
        }

        /// <summary>
        /// Gets the MoveUpFolderCommand.
        /// </summary>
        public ICommand MoveUpFolderCommand
        {
            get
            {
                if (_moveUpFolderCommand == null) _moveUpFolderCommand = new RelayCommand(ExecuteMoveUpFolderCommand, CanExecuteMoveUpFolderCommand);
                return _moveUpFolderCommand;
            }
        }
        public void ExecuteMoveUpFolderCommand()
        {
            if (!CanExecuteMoveUpFolderCommand()) return;
            // When the parent's Uri equals its ContainerUri, the parent is the container itself.
            // In that case CurrentItem goes back to null and the root is listed.
            AzureBrowserItem parentItem = CurrentItem.GetParent();
            if (parentItem.ContainerUri == parentItem.Uri) CurrentItem = null;
            else
            {
                CurrentItem = parentItem;
            }
        }
        public bool CanExecuteMoveUpFolderCommand()
        {
            // The command is disabled at the root, where CurrentItem is null.
            return CurrentItem != null && !IsInDesignMode && !IsWorking;
        }
        public ICommand CurrentFolderChangedCommand
        {
            get
            {
                if (_currentFolderChangedCommand == null) _currentFolderChangedCommand = new RelayCommand<AzureBrowserItem>(ExecuteCurrentFolderChangedCommand, CanExecuteCurrentFolderChangedCommand);
                return _currentFolderChangedCommand;
            }
        }
        public void ExecuteCurrentFolderChangedCommand(AzureBrowserItem argument)
        {
            if (!CanExecuteCurrentFolderChangedCommand(argument)) return;
            CurrentItem = argument;
        }
        public bool CanExecuteCurrentFolderChangedCommand(AzureBrowserItem argument)
        {
            // Files and null are rejected, so selecting a file never changes the current folder.
            return argument != null && argument.IsDirectory && !IsInDesignMode && !IsWorking;
        }
    }
}
