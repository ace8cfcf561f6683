/*
 * Messenger message that announces a change to the sync project collection, carrying the affected
 * project and the kind of change. Constructors assign Sender and Target through the properties;
 * Project and Action are set by the sender after construction.
 */
namespace NorraniaClient.Messaging {
    using GalaSoft.MvvmLight.Messaging;
    using Norrania.Entities;

    /// <summary>
    /// Description d'Add Message.
    /// </summary>
    public class SyncProjectCollectionChangedMessage : MessageBase {
        public SyncProjectCollectionChangedMessage() {}

        public SyncProjectCollectionChangedMessage(object sender) {
            this.Sender = sender;
        }

        public SyncProjectCollectionChangedMessage(object sender, object target) : this(sender) {            
            this.Target = target;
        }

        public AzureSyncProject Project {
            get;
            set;
        }

        public CollectionChangedAction Action {
            get; set;
        }
    }
}
