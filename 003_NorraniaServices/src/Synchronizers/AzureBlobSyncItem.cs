namespace Norrania.Services.Synchronizers
{
    /// <summary>
    /// A blob of the project's container; Key is the blob's name.
    /// </summary>
    public class AzureBlobSyncItem
    {
        public string Key { get; set; }
        public long Length { get; set; }
        public long LastModificationDateTicks { get; set; }
    }
}
