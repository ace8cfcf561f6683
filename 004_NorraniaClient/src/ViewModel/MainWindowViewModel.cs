/*
 * Main window model that loads the saved user through AzureUserService and wraps each project in
 * an AzureSyncProjectViewModel for Projects. It also sends navigation messages for the settings
 * and account editor views. Deleting asks for confirmation with a ShowDialogMessage, and a
 * confirmed answer sends a SyncProjectCollectionChangedMessage. This same instance receives that
 * message through its constructor registration, applies it to freshly loaded user data, saves it
 * and rebuilds Projects. Projects are matched by ContainerName.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Norrania.Entities;
using Norrania.Services;
using NorraniaClient.Messaging;
using NorraniaClient.Resources;
using GalaSoft.MvvmLight.Messaging;

namespace NorraniaClient.ViewModel
{
    public class MainWindowViewModel: WorkingViewModelBase
    {
        public const string ProjectsPropertyName = "Projects";
        public const string SelectedProjectPropertyName = "SelectedProject";

        private AzureUser _user;
        private ICommand _showAccountEditorViewCommand;
        private ICommand _showSettingsViewCommand;
        private ICommand _deleteCommand;
        private ObservableCollection<AzureSyncProjectViewModel> _projects;
        private AzureSyncProjectViewModel _selectedProject;

        public MainWindowViewModel()
        {
            // In design mode nothing is loaded or registered, so Projects stays null.
            if (IsInDesignMode) return;
            Messenger.Default.Register<SyncProjectCollectionChangedMessage>(this, SyncProjectCollectionChanged);
            _user = new AzureUserService().LoadUser();
            LoadProjects();
        }

        /// <summary>
        /// The saved user's projects; the first one is selected.
        /// </summary>
        public ObservableCollection<AzureSyncProjectViewModel> Projects
        {
            get { return _projects; }
            private set
            {
                if (_projects == value) return;
                _projects = value;
                RaisePropertyChanged(ProjectsPropertyName);
            }
        }

        public AzureSyncProjectViewModel SelectedProject
        {
            get { return _selectedProject; }
            set
            {
                if (_selectedProject == value) return;
                _selectedProject = value;
                RaisePropertyChanged(SelectedProjectPropertyName);
            }
        }

        private void LoadProjects()
        {
            Projects = new ObservableCollection<AzureSyncProjectViewModel>(_user.Projects.Select(project => new AzureSyncProjectViewModel(project)));
            // With no projects the selection becomes null. Every reload resets the selection to
            // the first entry, so any previous selection is lost.
            SelectedProject = Projects.FirstOrDefault();
        }

        /// <summary>
        /// Gets the ShowSettingsViewCommand.
        /// </summary>
        public ICommand ShowSettingsViewCommand
        {
            get {
                // There is no CanExecute delegate, so this command is always enabled.
                if (_showSettingsViewCommand == null) _showSettingsViewCommand = new RelayCommand(() => Messenger.Default.Send(new NavigateToMessage(ApplicationView.SettingsView)));
                return _showSettingsViewCommand;
            }
        }

        /// <summary>
        /// Gets the ShowAccountEditorViewCommand.
        /// </summary>
        public ICommand ShowAccountEditorViewCommand
        { 
            get {
                if (_showAccountEditorViewCommand == null) _showAccountEditorViewCommand = new RelayCommand(ExecuteShowAccountEditorView, CanExecuteShowAccountEditorView);
                return _showAccountEditorViewCommand;
            }
        }
        public void ExecuteShowAccountEditorView()
        {
            if (!CanExecuteShowAccountEditorView()) return;
            Messenger.Default.Send(new NavigateToMessage(ApplicationView.AccountEditorView));
        }
        public bool CanExecuteShowAccountEditorView()
        {
            return true;
        }

        /// <summary>
        /// Gets the DeleteCommand.
        /// </summary>
        public ICommand DeleteCommand
        {
            get {
                if (_deleteCommand == null) _deleteCommand = new RelayCommand(ExecuteDeleteCommand, CanExecuteDeleteCommand);
                return _deleteCommand;
            }
        }
        public void ExecuteDeleteCommand()
        {
            // Without a selection the command silently does nothing.
            if (!CanExecuteDeleteCommand() || SelectedProject == null) return;
            // The project is captured before the dialog opens, so the callback deletes the project
            // selected at click time even if the selection changes meanwhile.
            AzureSyncProject project = SelectedProject.Project;
            Messenger.Default.Send(new ShowDialogMessage(string.Format(ResourceLocalizer.Current["MainWindowViewModel_ConfirmerSuppression"], project.FriendlyName), result =>
                {
                    // Only an explicit true confirms the deletion; false and null, such as from a
                    // dismissed dialog, keep the project.
                    if (result == true)
                        Messenger.Default.Send(new SyncProjectCollectionChangedMessage(this) { Project = project, Action = CollectionChangedAction.Delete });
                }));
        }
        public bool CanExecuteDeleteCommand()
        {
            return true;
        }
        private void SyncProjectCollectionChanged(SyncProjectCollectionChangedMessage message)
        {
            // The user is reloaded from storage instead of reusing _user. The change is applied to
            // that copy, which is then saved and becomes the new _user.
            var userService = new AzureUserService();
            AzureUser user = userService.LoadUser();
            switch (message.Action)
            {
                case CollectionChangedAction.Add:
                    user.Projects.Add(message.Project);
                    break;
                case CollectionChangedAction.Delete:
                    // Removes the first project with the same ContainerName. If none matches,
                    // nothing is removed, but the user is still saved and reloaded.
                    AzureSyncProject existing = user.Projects.Where(prj => prj.ContainerName == message.Project.ContainerName).FirstOrDefault();
                    if (existing != null) user.Projects.Remove(existing);
                    break;
                case CollectionChangedAction.Update:
                    // Replaces only the first project with a matching ContainerName. If none
                    // matches, the update is dropped rather than added.
                    for (var i = 0; i < user.Projects.Count; i++)
                    {
                        if (user.Projects[i].ContainerName == message.Project.ContainerName)
                        {
                            user.Projects[i] = message.Project;
                            break;
                        }
                    }
                    break;
            }
            userService.Save(user);
            _user = user;
            LoadProjects();
        }
    }
}
