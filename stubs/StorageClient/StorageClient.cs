// Stand-in for the Azure storage client library 1.x (namespace Microsoft.WindowsAzure.StorageClient),
// which is not served: only the members that Norrania calls, each handing the work on to
// WindowsAzure.Storage 9.3.3.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Storage = Microsoft.WindowsAzure.Storage;
using Blob = Microsoft.WindowsAzure.Storage.Blob;

namespace Microsoft.WindowsAzure.StorageClient
{
    public enum StorageErrorCode
    {
        None,
        ServiceError,
        ResourceNotFound,
        BlobNotFound
    }

    public class StorageException : Exception
    {
        internal StorageException(Storage.StorageException inner)
            : base(inner.Message, inner)
        {
            var info = inner.RequestInformation;
            // Only 404 responses are told apart; any other failure becomes ServiceError, whereas
            // the 1.x library maps many more error codes, such as ConditionFailed or
            // ContainerNotFound.
            if (info != null && info.HttpStatusCode == 404)
                ErrorCode = info.ErrorCode == "BlobNotFound" ? StorageErrorCode.BlobNotFound : StorageErrorCode.ResourceNotFound;
            else
                ErrorCode = StorageErrorCode.ServiceError;
        }

        public StorageErrorCode ErrorCode { get; private set; }

        internal static void Run(Action call)
        {
            Run(() => { call(); return 0; });
        }

        internal static T Run<T>(Func<T> call)
        {
            try
            {
                return call();
            }
            catch (Storage.StorageException exc)
            {
                throw new StorageException(exc);
            }
        }
    }

    public class AccessCondition
    {
        private AccessCondition() { }

        /// <summary>
        /// The date is ignored and BlobRequestOptions.AccessCondition is read nowhere, so no
        /// request is ever made conditional, unlike the 1.x library, where this condition makes the
        /// request fail once the blob has changed after that date.
        /// </summary>
        public static AccessCondition IfNotModifiedSince(DateTime lastModifiedUtc)
        {
            return new AccessCondition();
        }
    }

    public class BlobRequestOptions
    {
        public AccessCondition AccessCondition { get; set; }

        public bool UseFlatBlobListing { get; set; }
    }

    public interface IListBlobItem
    {
        Uri Uri { get; }

        CloudBlobContainer Container { get; }
    }

    public class CloudBlobClient
    {
        private readonly Blob.CloudBlobClient _client;

        internal CloudBlobClient(Blob.CloudBlobClient client)
        {
            _client = client;
        }

        public CloudBlobContainer GetContainerReference(string containerAddress)
        {
            return new CloudBlobContainer(_client.GetContainerReference(containerAddress));
        }
    }

    public class CloudBlobContainer
    {
        private readonly Blob.CloudBlobContainer _container;

        internal CloudBlobContainer(Blob.CloudBlobContainer container)
        {
            _container = container;
        }

        public Uri Uri
        {
            get { return _container.Uri; }
        }

        public CloudBlob GetBlobReference(string blobAddress)
        {
            return new CloudBlob(this, _container.GetBlockBlobReference(blobAddress));
        }

        public CloudBlobDirectory GetDirectoryReference(string relativeAddress)
        {
            return new CloudBlobDirectory(this, _container.GetDirectoryReference(relativeAddress));
        }

        public IEnumerable<IListBlobItem> ListBlobs()
        {
            return ListBlobs(new BlobRequestOptions());
        }

        public IEnumerable<IListBlobItem> ListBlobs(BlobRequestOptions options)
        {
            return Wrap(StorageException.Run(() => _container.ListBlobs(null, options.UseFlatBlobListing).ToList()));
        }

        internal IEnumerable<IListBlobItem> Wrap(IEnumerable<Blob.IListBlobItem> items)
        {
            foreach (Blob.IListBlobItem item in items)
            {
                var directory = item as Blob.CloudBlobDirectory;
                if (directory != null)
                    yield return new CloudBlobDirectory(this, directory);
                else
                    yield return GetBlobReference(((Blob.ICloudBlob)item).Name);
            }
        }
    }

    public class CloudBlobDirectory : IListBlobItem
    {
        private readonly Blob.CloudBlobDirectory _directory;

        internal CloudBlobDirectory(CloudBlobContainer container, Blob.CloudBlobDirectory directory)
        {
            Container = container;
            _directory = directory;
        }

        public Uri Uri
        {
            get { return _directory.Uri; }
        }

        public CloudBlobContainer Container { get; private set; }

        public IEnumerable<IListBlobItem> ListBlobs()
        {
            return Container.Wrap(StorageException.Run(() => _directory.ListBlobs().ToList()));
        }
    }

    public class BlobProperties
    {
        private readonly Blob.BlobProperties _properties;

        internal BlobProperties(Blob.BlobProperties properties)
        {
            _properties = properties;
        }

        public string ContentType
        {
            get { return _properties.ContentType; }
            set { _properties.ContentType = value; }
        }

        public long Length
        {
            get { return _properties.Length; }
        }

        public DateTime LastModifiedUtc
        {
            get { return _properties.LastModified.HasValue ? _properties.LastModified.Value.UtcDateTime : DateTime.MinValue; }
        }
    }

    public class CloudBlob : IListBlobItem
    {
        private readonly Blob.CloudBlockBlob _blob;

        internal CloudBlob(CloudBlobContainer container, Blob.CloudBlockBlob blob)
        {
            Container = container;
            _blob = blob;
        }

        public Uri Uri
        {
            get { return _blob.Uri; }
        }

        public CloudBlobContainer Container { get; private set; }

        public BlobProperties Properties
        {
            get { return new BlobProperties(_blob.Properties); }
        }

        public IDictionary<string, string> Metadata
        {
            get { return _blob.Metadata; }
        }

        public void UploadFromStream(Stream source)
        {
            StorageException.Run(() => _blob.UploadFromStream(source));
        }

        public void DownloadToFile(string fileName)
        {
            StorageException.Run(() => _blob.DownloadToFile(fileName, FileMode.Create));
        }

        public void FetchAttributes()
        {
            StorageException.Run(() => _blob.FetchAttributes());
        }

        public void SetMetadata()
        {
            StorageException.Run(() => _blob.SetMetadata());
        }

        public bool DeleteIfExists()
        {
            return StorageException.Run(() => _blob.DeleteIfExists());
        }
    }
}
