/*
 * Message carrying a newly chosen AzureSyncProject, which AzureBrowserViewModel handles by
 * switching to that project and going back to the container root. The constructors chain, so the
 * sender-and-target form also sets Sender.
 */
using GalaSoft.MvvmLight.Messaging;
using Norrania.Entities;

namespace NorraniaClient.Messaging
{
    public class CurrentProjectChangedMessage: MessageBase
    {
        public CurrentProjectChangedMessage() { }

        public CurrentProjectChangedMessage(object sender): this() {
            Sender = sender;
        }
        public CurrentProjectChangedMessage(object sender, object target):this(sender) {
            Target = target;
        }

        private AzureSyncProject _project;
        public AzureSyncProject Project
        {
            get { return _project; }
            set { _project = value; }
        }
    }
}
