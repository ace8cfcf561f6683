/*
 * Backs the project editor view. It holds one AzureSyncProject being edited, exposes its fields as
 * bindable properties and talks to the rest of the client only through the default Messenger. A
 * NavigateToMessage for the editor view resets the edited project, and a SelectFolderMessage asks
 * the view for the local folder. SaveCommand sends a SyncProjectCollectionChangedMessage, then a
 * NavigateToMessage back to the project list. TestCommand lists the container on a background task
 * while IsWorking blocks a second test.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.WindowsAzure;
using Norrania.Entities;
using Norrania.Services;
using Norrania.Services.Synchronizers;
using NorraniaClient.Messaging;
using NorraniaClient.Resources;

namespace NorraniaClient.ViewModel
{
    /// <summary>
    /// Edits one project: a new one (new Id) when the editor is opened with no argument, else a
    /// copy of the project given, saved back only by SaveCommand.
    /// </summary>
    public class AccountEditorViewModel : WorkingViewModelBase
    {
        /// <summary>
        /// The initializer gives the bindings a project with an Id before any navigation arrives,
        /// and also in design mode, where no message is registered.
        /// </summary>
        private AzureSyncProject _project = new AzureSyncProject { Id = Guid.NewGuid() };
        /// <summary>
        /// Decides at save time between Add and Update; only a navigation message to this view
        /// changes it.
        /// </summary>
        private bool _isNew = true;
        private ICommand _selectFolderCommand;
        private ICommand _testCommand;
        private ICommand _saveCommand;

        public AccountEditorViewModel()
        {
            if (IsInDesignMode) return;
            // Each navigation to the editor replaces _project, so edits from an earlier visit that
            // were not saved are dropped. Messages for other views are ignored.
            Messenger.Default.Register<NavigateToMessage>(this, message =>
                {
                    if (message.View != ApplicationView.AccountEditorView) return;
                    var project = message.Argument as AzureSyncProject;
                    _isNew = project == null;
                    // The copy keeps the original Id but is a separate object, so edits do not
                    // reach the list's project until SaveCommand sends it.
                    _project = _isNew
                        ? new AzureSyncProject { Id = Guid.NewGuid() }
                        : new AzureSyncProject
                            {
                                Id = project.Id,
                                FriendlyName = project.FriendlyName,
                                AccountName = project.AccountName,
                                SharedKey = project.SharedKey,
                                ContainerName = project.ContainerName,
                                LocalFolder = project.LocalFolder,
                                SyncMaster = project.SyncMaster
                            };
                    // Every field shows the project now edited.
                    RaisePropertyChanged(string.Empty);
                });
        }

        public string FriendlyName
        {
            get { return _project.FriendlyName; }
            // Each setter writes straight into _project, so the object that SaveCommand sends
            // always holds what the fields show.
            set { _project.FriendlyName = value; RaisePropertyChanged("FriendlyName"); }
        }

        public string AccountName
        {
            get { return _project.AccountName; }
            set { _project.AccountName = value; RaisePropertyChanged("AccountName"); }
        }

        public string SharedKey
        {
            get { return _project.SharedKey; }
            set { _project.SharedKey = value; RaisePropertyChanged("SharedKey"); }
        }

        public string ContainerName
        {
            get { return _project.ContainerName; }
            set { _project.ContainerName = value; RaisePropertyChanged("ContainerName"); }
        }

        public string LocalFolder
        {
            get { return _project.LocalFolder; }
            set { _project.LocalFolder = value; RaisePropertyChanged("LocalFolder"); }
        }

        public SyncMaster SyncMaster
        {
            get { return _project.SyncMaster; }
            set { _project.SyncMaster = value; RaisePropertyChanged("SyncMaster"); }
        }

        /// <summary>
        /// The view opens the folder picker; a cancelled choice changes nothing.
        /// </summary>
        public ICommand SelectFolderCommand
        {
            get {
                if (_selectFolderCommand == null) _selectFolderCommand = new RelayCommand(() => Messenger.Default.Send(new SelectFolderMessage(folder =>
                    {
                        if (folder != null) LocalFolder = folder;
                    })));
                return _selectFolderCommand;
            }
        }

        public ICommand TestCommand
        {
            get {
                if (_testCommand == null) _testCommand = new RelayCommand(ExecuteTestCommand, CanExecuteTestCommand);
                return _testCommand;
            }
        }
        /// <summary>
        /// Checks the container name, then lists the container on a pool thread; the outcome is
        /// logged.
        /// </summary>
        public void ExecuteTestCommand()
        {
            if (!CanExecuteTestCommand()) return;
            // An empty or null name is rejected before IsValidContainerName is called, and the
            // name is put into the logged message.
            if (string.IsNullOrEmpty(ContainerName) || !new ProjectService(false).IsValidContainerName(ContainerName))
            {
                Trace.WriteLine(string.Format(ResourceLocalizer.Current["AccountEditorViewModel_ConteneurInvalide"], ContainerName), "Error");
                return;
            }
            MarkWorking(ResourceLocalizer.Current["AccountEditorViewModel_TestEnCours"]);
            // Copies the reference so the task keeps working on this project even if a navigation
            // assigns a new one to _project meanwhile.
            AzureSyncProject project = _project;
            Task.Factory.StartNew(() =>
                {
                    var account = new CloudStorageAccount(new StorageCredentialsAccountAndKey(project.AccountName, project.SharedKey), true);
                    // A wrong key, account name or unreachable endpoint ends as a faulted task
                    // here. On success, the number of blobs listed is what gets logged.
                    return new AzureBlobSynchronizer(project.ContainerName, account).GetBlobUris().Count();
                }).ContinueWith(task =>
                    {
                        // This continuation runs through the synchronization context captured when
                        // the command ran, that is the UI thread. Task.Exception is an
                        // AggregateException, and only its first inner error's message is logged.
                        if (task.IsFaulted)
                            Trace.WriteLine(string.Format(ResourceLocalizer.Current["AccountEditorViewModel_TestEchoue"], task.Exception.InnerException.Message), "Error");
                        else
                            Trace.WriteLine(string.Format(ResourceLocalizer.Current["AccountEditorViewModel_TestReussi"], task.Result), "Verbose");
                        MarkNotWorking();
                        // Makes WPF re-query CanExecute, so the test button becomes enabled again
                        // once IsWorking is false.
                        CommandManager.InvalidateRequerySuggested();
                    }, TaskScheduler.FromCurrentSynchronizationContext());
        }
        public bool CanExecuteTestCommand()
        {
            return !IsWorking;
        }

        public ICommand SaveCommand
        {
            get {
                if (_saveCommand == null) _saveCommand = new RelayCommand(ExecuteSaveCommand);
                return _saveCommand;
            }
        }
        /// <summary>
        /// Adds a new project or updates an edited one, then goes back to the list.
        /// </summary>
        public void ExecuteSaveCommand()
        {
            // _project itself is sent, not a copy. A later visit to the editor assigns a new
            // object to the field instead of changing the one sent.
            Messenger.Default.Send(new SyncProjectCollectionChangedMessage(this)
                {
                    Project = _project,
                    Action = _isNew ? CollectionChangedAction.Add : CollectionChangedAction.Update
                });
            Messenger.Default.Send(new NavigateToMessage(ApplicationView.AzureProjectsView));
        }
    }
}
