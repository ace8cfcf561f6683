using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using NorraniaClient.Messaging;

namespace NorraniaClient.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class BrowserViewModel : WorkingViewModelBase
    {
        /// <summary>
        /// The <see cref="ProjectFriendlyName" /> property's name.
        /// </summary>
        public const string ProjectFriendlyNamePropertyName = "ProjectFriendlyName";

        private string _projectFriendlyName;

        /// <summary>
        /// Initializes a new instance of the BrowserViewModel class.
        /// </summary>
        public BrowserViewModel()
        {
            // The designer registers nothing, so ProjectFriendlyName stays null there.
            if (!IsInDesignMode)
            {
                // This instance is registered as recipient. The name follows every
                // CurrentProjectChangedMessage, and the handler throws if the message carries a
                // null Project.
                Messenger.Default.Register<CurrentProjectChangedMessage>(this, message => ProjectFriendlyName = message.Project.FriendlyName);
            }
        }

        /// <summary>
        /// Gets the friendly name of the current project.
        /// </summary>
        public string ProjectFriendlyName
        {
            get
            {
                return _projectFriendlyName;
            }

            private set
            {
                if (_projectFriendlyName == value)
                {
                    return;
                }

                _projectFriendlyName = value;
                RaisePropertyChanged(ProjectFriendlyNamePropertyName);
            }
        }
    }
}
