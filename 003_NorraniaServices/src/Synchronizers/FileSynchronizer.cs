namespace Norrania.Services.Synchronizers
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Lists the files of a local folder and its sub-folders as sync items.
    /// </summary>
    public class FileSynchronizer
    {
        private readonly string _localFolder;

        public FileSynchronizer(string localFolder)
        {
            _localFolder = Path.GetFullPath(localFolder);
        }

        /// <summary>
        /// A folder that does not exist yet holds no file.
        /// </summary>
        public IEnumerable<string> GetFileNames()
        {
            return Directory.Exists(_localFolder)
                ? Directory.GetFiles(_localFolder, "*", SearchOption.AllDirectories)
                : Enumerable.Empty<string>();
        }

        /// <summary>
        /// Returns null for a file that no longer exists.
        /// </summary>
        public FileSyncItem CreateSyncItem(string fileName)
        {
            var file = new FileInfo(fileName);
            if (!file.Exists)
                return null;

            return new FileSyncItem
            {
                Key = file.FullName.Substring(_localFolder.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/'),
                FileName = file.FullName,
                LastModificationDateTicks = file.LastWriteTimeUtc.Ticks
            };
        }
    }
}
