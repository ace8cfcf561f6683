/*
 * Wraps one AzureSyncProject for the project list and exposes commands on it. SyncCommand runs
 * SynchronizerService on a background task with a fresh CancellationTokenSource, which
 * CancelCommand triggers. IsWorking is set by MarkWorking and cleared in the task's continuation,
 * and it decides whether Sync or Cancel can run. NavigateCommand and EditCommand hand the project
 * to other views through the default Messenger. ExploreCommand opens the local folder through the
 * shell.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Norrania.Entities;
using Norrania.Services.Synchronizers;
using NorraniaClient.Messaging;
using NorraniaClient.Resources;

namespace NorraniaClient.ViewModel
{
    /// <summary>
    /// One project of the list: synchronizes it, cancels, explores its local folder, browses it and
    /// edits it. IsWorking stays true while a synchronization runs.
    /// </summary>
    public class AzureSyncProjectViewModel : WorkingViewModelBase
    {
        /// <summary>
        /// The same instance the list holds; the synchronizer and the editor both receive this
        /// reference.
        /// </summary>
        private readonly AzureSyncProject _project;
        /// <summary>
        /// Null until the first synchronization and replaced at each one; CanExecuteCancelCommand
        /// tests for null.
        /// </summary>
        private CancellationTokenSource _cancellation;
        private ICommand _syncCommand;
        private ICommand _cancelCommand;
        private ICommand _exploreCommand;
        private ICommand _navigateCommand;
        private ICommand _editCommand;

        public AzureSyncProjectViewModel(AzureSyncProject project)
        {
            if (project == null) throw new ArgumentNullException("project");
            _project = project;
        }

        public AzureSyncProject Project
        {
            get { return _project; }
        }

        public ICommand SyncCommand
        {
            get {
                if (_syncCommand == null) _syncCommand = new RelayCommand(ExecuteSyncCommand, CanExecuteSyncCommand);
                return _syncCommand;
            }
        }
        /// <summary>
        /// Runs the synchronization on a pool thread; its end is handled on the calling (UI)
        /// thread.
        /// </summary>
        public void ExecuteSyncCommand()
        {
            if (!CanExecuteSyncCommand()) return;
            MarkWorking(ResourceLocalizer.Current["AzureSyncProjectViewModel_SynchroEnCours"]);
            _cancellation = new CancellationTokenSource();
            CancellationToken token = _cancellation.Token;
            // The token is also given to StartNew. If it is cancelled before the task starts, the
            // delegate never runs. If Synchronize throws OperationCanceledException for this
            // token, the task ends Canceled rather than Faulted. In both cases the continuation
            // still runs.
            Task.Factory.StartNew(() => new SynchronizerService(_project).Synchronize(token), token)
                .ContinueWith(task =>
                    {
                        // Only faults are logged, so a cancelled run ends without an error entry.
                        if (task.IsFaulted)
                            Trace.WriteLine(task.Exception.InnerException.Message, "Error");
                        MarkNotWorking();
                        // Makes WPF re-query CanExecute, so Sync becomes enabled again and Cancel
                        // disabled.
                        CommandManager.InvalidateRequerySuggested();
                    }, TaskScheduler.FromCurrentSynchronizationContext());
        }
        public bool CanExecuteSyncCommand()
        {
            return !IsWorking;
        }

        public ICommand CancelCommand
        {
            get {
                if (_cancelCommand == null) _cancelCommand = new RelayCommand(ExecuteCancelCommand, CanExecuteCancelCommand);
                return _cancelCommand;
            }
        }
        public void ExecuteCancelCommand()
        {
            if (!CanExecuteCancelCommand()) return;
            // Only signals the token. The run stops at its next check between items, and IsWorking
            // stays true until the continuation clears it.
            _cancellation.Cancel();
        }
        public bool CanExecuteCancelCommand()
        {
            return IsWorking && _cancellation != null;
        }

        public ICommand ExploreCommand
        {
            get {
                if (_exploreCommand == null) _exploreCommand = new RelayCommand(ExecuteExploreCommand, CanExecuteExploreCommand);
                return _exploreCommand;
            }
        }
        public void ExecuteExploreCommand()
        {
            if (!CanExecuteExploreCommand()) return;
            // The folder path is handed to the shell, which opens it. A path that does not exist
            // makes Process.Start throw here, on the UI thread.
            Process.Start(_project.LocalFolder);
        }
        public bool CanExecuteExploreCommand()
        {
            return !string.IsNullOrEmpty(_project.LocalFolder);
        }

        public ICommand NavigateCommand
        {
            get {
                if (_navigateCommand == null) _navigateCommand = new RelayCommand(ExecuteNavigateCommand);
                return _navigateCommand;
            }
        }
        /// <summary>
        /// The browsers load the project before the browser view is shown.
        /// </summary>
        public void ExecuteNavigateCommand()
        {
            Messenger.Default.Send(new CurrentProjectChangedMessage(this) { Project = _project });
            Messenger.Default.Send(new NavigateToMessage(ApplicationView.BrowserView));
        }

        public ICommand EditCommand
        {
            get {
                if (_editCommand == null) _editCommand = new RelayCommand(ExecuteEditCommand);
                return _editCommand;
            }
        }
        public void ExecuteEditCommand()
        {
            // Passes the live project; the editor works on a copy of it, as AccountEditorViewModel
            // shows.
            Messenger.Default.Send(new NavigateToMessage(ApplicationView.AccountEditorView) { Argument = _project });
        }
    }
}
