namespace Norrania.Services.Synchronizers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Microsoft.WindowsAzure;
    using Microsoft.WindowsAzure.StorageClient;

    /// <summary>
    /// Lists the blobs of one container as sync items.
    /// </summary>
    public class AzureBlobSynchronizer
    {
        private readonly CloudBlobContainer _container;

        public AzureBlobSynchronizer(string containerName, CloudStorageAccount account)
        {
            _container = account.CreateCloudBlobClient().GetContainerReference(containerName);
        }

        /// <summary>
        /// Every blob of the container, sub-folders included.
        /// </summary>
        public IEnumerable<string> GetBlobUris()
        {
            return _container.ListBlobs(new BlobRequestOptions { UseFlatBlobListing = true })
                             .Select(item => item.Uri.ToString())
                             .ToList();
        }

        /// <summary>
        /// Returns null for a blob that is not in this container or whose attributes cannot be read.
        /// The date is the LastModifiedUtcTicks metadata that UploadDownloadService writes, else
        /// the blob's own.
        /// </summary>
        public AzureBlobSyncItem CreateSyncItem(string blobUri)
        {
            string containerPath = _container.Uri.AbsolutePath + "/";
            string blobPath = new Uri(blobUri).AbsolutePath;
            if (!blobPath.StartsWith(containerPath, StringComparison.Ordinal))
                return null;

            string key = Uri.UnescapeDataString(blobPath.Substring(containerPath.Length));
            CloudBlob blob = _container.GetBlobReference(key);
            try
            {
                blob.FetchAttributes();
            }
            catch (StorageException)
            {
                return null;
            }

            string ticks;
            long lastModificationDateTicks;
            if (!blob.Metadata.TryGetValue("LastModifiedUtcTicks", out ticks)
                || !long.TryParse(ticks, NumberStyles.Integer, CultureInfo.InvariantCulture, out lastModificationDateTicks))
                lastModificationDateTicks = blob.Properties.LastModifiedUtc.Ticks;

            return new AzureBlobSyncItem
            {
                Key = key,
                Length = blob.Properties.Length,
                LastModificationDateTicks = lastModificationDateTicks
            };
        }
    }
}
