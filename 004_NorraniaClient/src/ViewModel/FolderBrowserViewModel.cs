/*
 * Lists the subfolders and files of a current folder inside a project's local folder, and lets the
 * view enter a subfolder, go up, refresh or open the folder in the shell. A
 * CurrentProjectChangedMessage sets RootFolder and then CurrentItem, and each new non-null
 * CurrentItem starts a listing through the refresh logic. The listing runs as a background task
 * and its result is applied on the synchronization context captured when the refresh began.
 * MarkWorking and MarkNotWorking from the base class show the progress text while it runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.CommandWpf;
using NorraniaClient.Messaging;
using NorraniaClient.Resources;
using System.Threading.Tasks;

namespace NorraniaClient.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class FolderBrowserViewModel : WorkingViewModelBase
    {
        /// <summary>
        /// The <see cref="RootFolder" /> property's name.
        /// </summary>
        public const string RootFolderPropertyName = "RootFolder";

        /// <summary>
        /// The <see cref="CurrentItem" /> property's name.
        /// </summary>
        public const string CurrentItemPropertyName = "CurrentItem";

        /// <summary>
        /// The <see cref="FolderBrowserItems" /> property's name.
        /// </summary>
        public const string FolderBrowserItemsPropertyName = "FolderBrowserItems";

        /// <summary>
        /// Absolute path of the project's local folder; it bounds moving up and is passed to every
        /// FolderBrowserItem built here.
        /// </summary>
        private string _rootFolder;

        /// <summary>
        /// The folder being shown; assigning a different value to it starts a new listing.
        /// </summary>
        private FolderBrowserItem _currentItem;

        /// <summary>
        /// Stays null until the first listing succeeds, and goes back to null after a failed one.
        /// </summary>
        private ObservableCollection<FolderBrowserItem> _folderBrowserItems;

        /// <summary>
        /// The four command fields are filled the first time their properties are read.
        /// </summary>
        private ICommand _refreshCommand;

        private ICommand _moveUpFolderCommand;

        private ICommand _currentFolderChangedCommand;

        private ICommand _showExplorerCommand;

        /// <summary>
        /// In design mode nothing is registered, so RootFolder and CurrentItem stay null and the
        /// refresh, move-up and show-explorer commands all report that they cannot execute.
        /// </summary>
        public FolderBrowserViewModel()
        {
            if (IsInDesignMode)
                return;

            Messenger.Default.Register<CurrentProjectChangedMessage>(
                this,
                message =>
                    {
                        // The full path lets RootFolder be compared as a string with
                        // CurrentItem.FullName when deciding whether moving up is allowed. A
                        // relative LocalFolder resolves against the process current directory.
                        RootFolder = Path.GetFullPath(message.Project.LocalFolder);
                        // Set after RootFolder because the refresh started by the CurrentItem
                        // setter builds its items with RootFolder.
                        CurrentItem = new FolderBrowserItem(RootFolder, RootFolder);
                    });
        }

        public string RootFolder
        {
            get
            {
                return _rootFolder;
            }

            private set
            {
                if (_rootFolder == value)
                {
                    return;
                }

                _rootFolder = value;
                RaisePropertyChanged(RootFolderPropertyName);
            }
        }

        public FolderBrowserItem CurrentItem
        {
            get
            {
                return _currentItem;
            }

            private set
            {
                if (_currentItem == value)
                {
                    return;
                }

                _currentItem = value;
                RaisePropertyChanged(CurrentItemPropertyName);

                // The refresh runs on the setter's thread, and
                // TaskScheduler.FromCurrentSynchronizationContext throws InvalidOperationException
                // when that thread has no synchronization context, so CurrentItem has to be set
                // from the UI thread.
                ExecuteRefreshCommand();
            }
        }

        public ObservableCollection<FolderBrowserItem> FolderBrowserItems
        {
            get
            {
                return _folderBrowserItems;
            }

            private set
            {
                if (_folderBrowserItems == value)
                {
                    return;
                }

                _folderBrowserItems = value;
                RaisePropertyChanged(FolderBrowserItemsPropertyName);
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                if (_refreshCommand == null)
                    _refreshCommand = new RelayCommand(
                        ExecuteRefreshCommand,
                        CanExecuteRefreshCommand);

                return _refreshCommand;
            }
        }

        public void ExecuteRefreshCommand()
        {
            if (!CanExecuteRefreshCommand())
                return;

            MarkWorking(ResourceLocalizer.Current["FolderBrowserViewModel_AnalyseEnCours"]); // Analyse en cours
            // Captured before the task starts, so the background work lists the folder that was
            // current at this moment and the continuation can tell whether the user has moved on
            // in the meantime.
            var currentItem = CurrentItem;

            Task.Factory.StartNew<IEnumerable<FolderBrowserItem>>(
                () =>
                    {
                        // Subfolders come first, then files, each in the order Directory returns
                        // them; an unreadable or deleted folder throws here, which faults the task
                        // and sends the continuation to its error branch.
                        var result = Directory.GetDirectories(currentItem.FullName)
                                              .Select(folderName => new FolderBrowserItem(RootFolder, folderName))
                                              .ToList();
                        result.AddRange(
                            Directory.GetFiles(currentItem.FullName)
                                         .Select(file => new FolderBrowserItem(RootFolder, file)));

                        return result;
                    }
                ).ContinueWith(
                    (task) =>
                        {
                            // On failure the list becomes null, not empty. The text shows the
                            // first inner exception of the AggregateException. A listing of a
                            // folder that is no longer the current one is dropped.
                            if (currentItem != CurrentItem)
                                return;
                            if (!task.IsFaulted)
                            {
                                // A new collection is assigned rather than refilling the old one,
                                // so the view picks up the list through the property change.
                                FolderBrowserItems = new ObservableCollection<FolderBrowserItem>(task.Result);
                                MarkNotWorking(ResourceLocalizer.Current["FolderBrowserViewModel_AnalyseTerminee"]); //Analyse terminée.
                            }
                            else
                            {
                                FolderBrowserItems = null;
                                MarkNotWorking(string.Format(ResourceLocalizer.Current["FolderBrowserViewModel_AnalyseTermineeAvecErreur"], task.Exception.InnerException.Message)); //Analyse terminée avec erreur : {0}
                            }

                        },
                    TaskScheduler.FromCurrentSynchronizationContext());
        }

        public bool CanExecuteRefreshCommand()
        {
            return CurrentItem != null && !IsInDesignMode;
        }

        public ICommand MoveUpFolderCommand
        {
            get
            {
                return _moveUpFolderCommand
                       ??
                       (_moveUpFolderCommand =
                        new RelayCommand(ExecuteMoveUpFolderCommand, CanExecuteMoveUpFolderCommand));
            }
        }

        public void ExecuteMoveUpFolderCommand()
        {
            if (!CanExecuteMoveUpFolderCommand())
            {
                return;
            }

            // Goes one level up with Path.GetDirectoryName. The can-execute check stops this once
            // CurrentItem.FullName equals RootFolder, trailing separators aside.
            CurrentItem = new FolderBrowserItem(RootFolder, Path.GetDirectoryName(CurrentItem.FullName));
        }

        /// <summary>
        /// Trailing separators are trimmed before an ordinal, case-sensitive comparison: RootFolder
        /// "C:\Work\Proj\" and a current path "C:\Work\Proj" give equal strings, so moving up is
        /// refused, while "c:\work\proj" would not match.
        /// </summary>
        public bool CanExecuteMoveUpFolderCommand()
        {
            return RootFolder != null && CurrentItem != null
                   && RootFolder.TrimEnd(Path.DirectorySeparatorChar) != CurrentItem.FullName.TrimEnd(Path.DirectorySeparatorChar);
        }

        public ICommand CurrentFolderChangedCommand
        {
            get
            {
                return _currentFolderChangedCommand
                       ?? (_currentFolderChangedCommand =
                           new RelayCommand<FolderBrowserItem>(
                               ExecuteCurrentFolderChangedCommand,
                               CanExecuteCurrentFolderChangedCommand));
            }
        }

        public void ExecuteCurrentFolderChangedCommand(FolderBrowserItem argument)
        {
            if (!CanExecuteCurrentFolderChangedCommand(argument))
            {
                return;
            }

            CurrentItem = argument;
        }

        /// <summary>
        /// Only directories are accepted, so selecting a file changes nothing and the command
        /// reports that it cannot execute.
        /// </summary>
        public bool CanExecuteCurrentFolderChangedCommand(FolderBrowserItem argument)
        {
            return argument != null && argument.IsDirectory;
        }

        public ICommand ShowExplorerCommand
        {
            get
            {
                if (_showExplorerCommand == null)
                    _showExplorerCommand =
                        new RelayCommand(ExecuteShowExplorerCommand, CanExecuteShowExplorerCommand);

                return _showExplorerCommand;
            }
        }

        public void ExecuteShowExplorerCommand()
        {
            if (!CanExecuteShowExplorerCommand()) return;
            // Process.Start with a folder path hands it to the shell, which opens the current
            // folder in the file manager.
            Process.Start(CurrentItem.FullName);
        }

        public bool CanExecuteShowExplorerCommand()
        {
            return CurrentItem != null;
        }
    }
}
