namespace Norrania.Services.Synchronizers
{
    /// <summary>
    /// A file of the project's local folder; Key is its path relative to that folder, with '/'
    /// separators, the same string as the blob's name.
    /// </summary>
    public class FileSyncItem
    {
        public string Key { get; set; }
        public string FileName { get; set; }
        public long LastModificationDateTicks { get; set; }
    }
}
