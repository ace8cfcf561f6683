/*
 * Holds the start-with-Windows choice, read once from RegistryUtility when the view model is
 * created and written back only when SaveCommand runs. SaveCommand then navigates to the project
 * list. A change that is not saved stays in the field, so the view still shows it on its next
 * visit.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using NorraniaClient.Messaging;

namespace NorraniaClient.ViewModel
{
    /// <summary>
    /// The client's settings: whether it starts with Windows.
    /// </summary>
    public class SettingsViewModel : ViewModelBase
    {
        private bool _startWithWindows;
        private ICommand _saveCommand;

        public SettingsViewModel()
        {
            // In design mode the registry is not read and the value stays false.
            if (IsInDesignMode) return;
            _startWithWindows = RegistryUtility.GetWindowsStartValue();
        }

        public bool StartWithWindows
        {
            get { return _startWithWindows; }
            set
            {
                // Setting the same value again raises no change notification.
                if (_startWithWindows == value) return;
                _startWithWindows = value;
                RaisePropertyChanged("StartWithWindows");
            }
        }

        /// <summary>
        /// Writes the setting, then goes back to the list.
        /// </summary>
        public ICommand SaveCommand
        {
            get {
                if (_saveCommand == null) _saveCommand = new RelayCommand(() =>
                    {
                        RegistryUtility.SetWindowsStartValue(StartWithWindows);
                        Messenger.Default.Send(new NavigateToMessage(ApplicationView.AzureProjectsView));
                    });
                return _saveCommand;
            }
        }
    }
}
