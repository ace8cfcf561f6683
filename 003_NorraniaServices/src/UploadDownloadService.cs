/*
 * Moves single files between a local folder and the Azure blob container described by an
 * AzureSyncProject, and deletes them on either side. A static table read once from the Windows
 * registry's MIME database supplies the content type of each uploaded blob. Each instance is bound
 * to one container, reached over HTTPS with the project's account name and shared key. Both
 * directions store a last-write time as UTC ticks under the blob metadata key
 * LastModifiedUtcTicks, and downloads pass through a temporary file and must stay inside the
 * project's local folder.
 */
namespace Norrania.Services
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Microsoft.Win32;
    using Microsoft.WindowsAzure;
    using Microsoft.WindowsAzure.StorageClient;
    using Norrania.Entities;
    using Norrania.Services.Resources;
    using Norrania.Services.Synchronizers;

    public class UploadDownloadService
    {
        private class MimeRegistryInfo
        {
            public string MimeTypeName { get; set; }
            public string Extension { get; set; }
        }

        /// <summary>
        /// Filled once by the static constructor and only read afterwards, by LookupMimeType.
        /// </summary>
        static volatile List<MimeRegistryInfo> _mimeTypes;
        static readonly object SyncRoot = new object();
        private readonly AzureSyncProject _syncProject;
        private readonly CloudBlobContainer _container;

        /// <summary>
        /// Runs once before first use; each subkey name under Content Type is a MIME type, and its
        /// Extension value becomes the lookup key, or null when that value is absent.
        /// </summary>
        static UploadDownloadService()
        {
            lock (SyncRoot)
            {
                _mimeTypes = new List<MimeRegistryInfo>();

                using (RegistryKey rkey = Registry.ClassesRoot.OpenSubKey(@"MIME\Database\Content Type"))
                {
                    foreach (string mime in rkey.GetSubKeyNames())
                    {
                        using (RegistryKey extension = rkey.OpenSubKey(mime))
                        {
                            _mimeTypes.Add(new MimeRegistryInfo { MimeTypeName = mime, Extension = (string)extension.GetValue("Extension") });
                        }
                    }
                }
            }
        }

        public UploadDownloadService(AzureSyncProject syncProject)
        {
            if (syncProject == null)
                throw new ArgumentNullException("syncProject");

            _syncProject = syncProject;
            // Passing true selects HTTPS endpoints for the storage account.
            var credentials = new StorageCredentialsAccountAndKey(_syncProject.AccountName, _syncProject.SharedKey);
            CloudStorageAccount storageAccount = new CloudStorageAccount(credentials, true);
            CloudBlobClient blobStorage = storageAccount.CreateCloudBlobClient();
            _container = blobStorage.GetContainerReference(_syncProject.ContainerName);
        }

        public void Upload(FileSyncItem syncItem)
        {
            // The item's Key is both the blob name and, through its extension, the source of the
            // content type.
            var blob = _container.GetBlobReference(syncItem.Key);
            BlobProperties properties = blob.Properties;

            // Metadata and content type are set on the blob reference before the upload call, with
            // ticks written in invariant culture.
            blob.Metadata["LastModifiedUtcTicks"] = syncItem.LastModificationDateTicks.ToString(CultureInfo.InvariantCulture);
            properties.ContentType = LookupMimeType(Path.GetExtension(syncItem.Key));

            BlobRequestOptions requestOptions = new BlobRequestOptions
            {
                AccessCondition = AccessCondition.IfNotModifiedSince(properties.LastModifiedUtc)
            };
            try
            {
                using (FileStream fileStream = File.Open(syncItem.FileName, FileMode.Open, FileAccess.Read))
                {
                    blob.UploadFromStream(fileStream);
                }
            }
            catch (StorageException exc)
            {
                Trace.WriteLine(string.Format(MainResources.UploadDownloadService_ProblemeAccesAzure, syncItem.FileName, exc.Message), "Error");
            }
            catch (UnauthorizedAccessException)
            {
                Trace.WriteLine(string.Format(MainResources.UploadDownloadService_AccesInterdit, syncItem.FileName), "Error");
            }
            catch (IOException exc)
            {
                Trace.WriteLine(string.Format(MainResources.UploadDownloadService_ProblemeAccesAzure, syncItem.FileName, exc.Message), "Error");
            }
        }

        public void Download(AzureBlobSyncItem syncItem)
        {
            var blob = _container.GetBlobReference(syncItem.Key);

            BlobProperties properties = blob.Properties;

            string targetFile = GetLocalPath(syncItem.Key);
            // The blob is first written to a temporary file, so the target file is only
            // overwritten once the download has completed.
            string tempFile = Path.GetTempFileName();

            BlobRequestOptions requestOptions = new BlobRequestOptions
            {
                AccessCondition = AccessCondition.IfNotModifiedSince(properties.LastModifiedUtc)
            };
            try
            {
                blob.DownloadToFile(tempFile);
                string directoryName = Path.GetDirectoryName(targetFile);
                if (!Directory.Exists(directoryName))
                    Directory.CreateDirectory(directoryName);
                File.Copy(tempFile, targetFile, true);
                // Attributes are fetched again so that SetMetadata starts from the blob's current
                // metadata, then records the local copy's write time as ticks.
                blob.FetchAttributes();
                blob.Metadata["LastModifiedUtcTicks"] = File.GetLastWriteTimeUtc(targetFile).Ticks.ToString();
                blob.SetMetadata();
            }
            catch (StorageException exc)
            {
                // A blob missing at download time becomes an ApplicationException with the
                // concurrent-access message; other storage errors are rethrown unchanged.
                if (exc.ErrorCode == StorageErrorCode.BlobNotFound ||
                    exc.ErrorCode == StorageErrorCode.ResourceNotFound)
                    throw new ApplicationException(MainResources.UploadDownloadService_AccesConcurrentiel, exc);

                throw;
            }
            finally
            {
                // The temporary file is deleted whether the download succeeded or failed.
                File.Delete(tempFile);
            }
        }

        public void DeleteOnAzure(AzureBlobSyncItem syncItem)
        {
            var blob = _container.GetBlobReference(syncItem.Key);
            // A blob that no longer exists is not an error.
            blob.DeleteIfExists();
        }

        public void DeleteOnLocal(FileSyncItem syncItem)
        {
            if (File.Exists(syncItem.FileName))
                File.Delete(syncItem.FileName);
        }

        /// <summary>
        /// Resolves the key against LocalFolder, or the current directory when it is empty, and
        /// rejects results outside it. With LocalFolder "C:\Sync", key "docs\a.txt" gives
        /// "C:\Sync\docs\a.txt", while "..\x.txt" resolves to "C:\x.txt" and throws.
        /// </summary>
        private string GetLocalPath(string key)
        {
            string baseFolder = Path.GetFullPath(string.IsNullOrEmpty(_syncProject.LocalFolder) ? "." : _syncProject.LocalFolder);
            string targetFile = Path.GetFullPath(Path.Combine(baseFolder, key));
            // The trailing separator keeps a sibling such as "C:\SyncOther" from passing the
            // prefix test for "C:\Sync".
            string prefix = baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseFolder : baseFolder + Path.DirectorySeparatorChar;
            if (!targetFile.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException(string.Format("{0} - Le chemin sort du dossier local", key));
            return targetFile;
        }

        /// <summary>
        /// The extension includes its dot and is lowercased, so ".PNG" matches a ".png" entry; the
        /// first registry match wins, and no match yields an empty string.
        /// </summary>
        private string LookupMimeType(string extension)
        {
            extension = extension.ToLower();
            MimeRegistryInfo mimeRegistryInfo = _mimeTypes.Where(mime => mime.Extension == extension).FirstOrDefault();
            return mimeRegistryInfo == null ? string.Empty : mimeRegistryInfo.MimeTypeName;
        }
    }
}
