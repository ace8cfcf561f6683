using System;

namespace Norrania.Entities
{
    /// <summary>
    /// One project: a local folder kept in sync with a blob container of an Azure account.
    /// </summary>
    public class AzureSyncProject
    {
        public Guid Id { get; set; }
        public string FriendlyName { get; set; }
        public string AccountName { get; set; }
        public string SharedKey { get; set; }
        public string ContainerName { get; set; }
        public string LocalFolder { get; set; }
        public SyncMaster SyncMaster { get; set; }
    }
}
