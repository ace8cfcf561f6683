using GalaSoft.MvvmLight;

namespace NorraniaClient.ViewModel
{
    /// <summary>
    /// The base class for all ViewModel classes that are "working" background tasks.
    /// It provides common properties, like IsWorking and WorkingMessage.
    /// You can override its members to update its behavior. It is recommended 
    /// to create its own base class in the application with application-specific
    /// behaviors.
    /// </summary>
    public abstract class WorkingViewModelBase : ViewModelBase
    {
        /// <summary>
        /// The <see cref="IsWorking" /> property's name.
        /// </summary>
        public const string IsWorkingPropertyName = "IsWorking";

        /// <summary>
        /// The <see cref="WorkingMessage" /> property's name.
        /// </summary>
        public const string WorkingMessagePropertyName = "WorkingMessage";

        private bool _isWorking;

        /// <summary>
        /// Gets or sets a value indicating if the ViewModel
        /// is currently working. Update this property by calling
        /// <see cref="MarkWorking" /> and <see cref="MarkNotWorking()"/>.
        /// </summary>
        public bool IsWorking
        {
            get
            {
                return _isWorking;
            }

            // Private so that only MarkWorking and MarkNotWorking change it. Broadcast true also
            // sends a property-changed message through the messenger with old and new values, so
            // listeners outside the binding see busy changes.
            private set
            {
                // Repeated calls with the same state raise no event and no broadcast.
                if (_isWorking == value)
                {
                    return;
                }

                var oldValue = _isWorking;
                _isWorking = value;

                // Update bindings and broadcast
                RaisePropertyChanged(IsWorkingPropertyName, oldValue, value, true);
            }
        }

        private string _workingMessage;

        /// <summary>
        /// Gets or sets a message describing the current work. Update this
        /// property by calling <see cref="MarkWorking" /> and <see cref="MarkNotWorking()"/>.
        /// </summary>
        public string WorkingMessage
        {
            get
            {
                return _workingMessage;
            }

            // Same guard as IsWorking: notification fires only on an actual change, and this
            // property is never broadcast.
            private set
            {
                if (_workingMessage == value)
                {
                    return;
                }

                _workingMessage = value;
                RaisePropertyChanged(WorkingMessagePropertyName);
            }
        }

        /// <summary>
        /// Call this method to mark the ViewModel as busy and indicate
        /// a message describing the current job.
        /// </summary>
        /// <param name="workingMessage">A message describing the current job.</param>
        public void MarkWorking(string workingMessage)
        {
            // The flag is set before the message, so listeners see the busy state first. Each
            // setter notifies only if its own value changes.
            IsWorking = true;
            WorkingMessage = workingMessage;
        }

        /// <summary>
        /// Call this method to mark the ViewModel as not busy and
        /// remove the current message.
        /// </summary>
        public void MarkNotWorking()
        {
            // Clearing to null leaves no text. Use the overload below to keep an outcome message
            // visible after the job.
            IsWorking = false;
            WorkingMessage = null;
        }

        /// <summary>
        /// Call this method to mark the ViewModel as not busy and
        /// replace the current message.
        /// </summary>
        /// <param name="workingMessage">A message describing the outcome of the job.</param>
        public void MarkNotWorking(string workingMessage)
        {
            // Ends the busy state but leaves a message, for example a completion or error text.
            IsWorking = false;
            WorkingMessage = workingMessage;
        }
    }
}
