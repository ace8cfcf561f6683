/*
 * Gives each storage test its own container and local folder, joined by an AzureSyncProject, and
 * Dispose removes both, so tests never see each other's blobs or files. Tests write local files
 * with WriteFile, reach blobs with Blob, and hand Project to the service under test.
 */
using System;
using System.IO;
using Norrania.Entities;
using Storage = Microsoft.WindowsAzure.Storage;

namespace Norrania.Tests
{
    /// <summary>
    /// A new container on the Azurite account that the test script starts (AZURITE_ACCOUNTS,
    /// AZURE_BLOB_ENDPOINT), a new local folder, and the project that joins them.
    /// </summary>
    public sealed class Azurite : IDisposable
    {
        public Azurite(SyncMaster syncMaster = SyncMaster.Local)
        {
            // AZURITE_ACCOUNTS is split on ':' into the account name at index 0 and the key at
            // index 1; if the variable is unset, this line throws NullReferenceException.
            string[] account = Environment.GetEnvironmentVariable("AZURITE_ACCOUNTS").Split(':');
            Project = new AzureSyncProject
            {
                Id = Guid.NewGuid(),
                FriendlyName = "Projet de test",
                AccountName = account[0],
                SharedKey = account[1],
                ContainerName = "test-" + Guid.NewGuid().ToString("N"),
                LocalFolder = Path.Combine(Path.GetTempPath(), "norrania-" + Guid.NewGuid().ToString("N")),
                SyncMaster = syncMaster
            };
            Directory.CreateDirectory(Project.LocalFolder);
            // AZURE_BLOB_ENDPOINT is a composite format string, and the account name fills its {0}
            // placeholder.
            var blobEndpoint = new Uri(string.Format(Environment.GetEnvironmentVariable("AZURE_BLOB_ENDPOINT"), account[0]));
            // Only a blob endpoint is given; the queue, table and file endpoints are left null
            // because only blob storage is used.
            var storage = new Storage.CloudStorageAccount(new Storage.Auth.StorageCredentials(account[0], account[1]), blobEndpoint, null, null, null);
            Container = storage.CreateCloudBlobClient().GetContainerReference(Project.ContainerName);
            // Create throws if the container already exists, and the random "test-" name keeps
            // each run's container new.
            Container.Create();
        }

        public AzureSyncProject Project { get; private set; }

        public Storage.Blob.CloudBlobContainer Container { get; private set; }

        public string WriteFile(string key, string content, DateTime lastWriteTimeUtc)
        {
            // Keys use '/' as blob names do and are turned into local paths, so "dossier/b.txt" is
            // written to LocalFolder/dossier/b.txt, with the folders created as needed.
            string fileName = Path.Combine(Project.LocalFolder, key.Replace('/', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            File.WriteAllText(fileName, content);
            // The time is set after the write, so a test can give a file an old timestamp whatever
            // moment the content was written.
            File.SetLastWriteTimeUtc(fileName, lastWriteTimeUtc);
            return fileName;
        }

        public Storage.Blob.CloudBlockBlob Blob(string key)
        {
            return Container.GetBlockBlobReference(key);
        }

        public void Dispose()
        {
            // Removes the container, then the local folder and everything under it.
            Container.DeleteIfExists();
            Directory.Delete(Project.LocalFolder, true);
        }
    }
}
