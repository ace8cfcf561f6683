/*
 * Messenger message carrying one log line and an optional category, which MainWindow prints with a
 * timestamp as "time [category] text". Six constructors cover the combinations of sender, target
 * and category, with sender and target passed to MessageBase. Both properties can only be set at
 * construction.
 */
namespace NorraniaClient.Messaging {
    using GalaSoft.MvvmLight.Messaging;

    /// <summary>
    /// Description d'Add Message.
    /// </summary>
	public class AddLogMessage : MessageBase {

        /// <summary>
        /// Overloads without a category leave Category null, which String.Format renders as empty
        /// brackets.
        /// </summary>
        public AddLogMessage(string logMessage) {
            this.LogMessage = logMessage;
        }

        public AddLogMessage(string logMessage, string category) {
            this.LogMessage = logMessage;
            this.Category = category;
        }

        public AddLogMessage(object sender, string logMessage)
            : base(sender) {
            this.LogMessage = logMessage;
        }

        public AddLogMessage(object sender, string logMessage, string category)
            : base(sender) {
            this.LogMessage = logMessage;
            this.Category = category;
        }

        public AddLogMessage(object sender, object target, string logMessage)
            : base(sender, target) {
            this.LogMessage = logMessage;
        }

        public AddLogMessage(object sender, object target, string logMessage, string category)
            : base(sender, target) {
            this.LogMessage = logMessage;
            this.Category = category;
        }

        public string LogMessage {
            get;
            private set;
        }

        public string Category {
            get;
            private set;
        }
    }
}
