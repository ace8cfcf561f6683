/*
 * Tests the single-item operations of UploadDownloadService against a fresh Azurite container and
 * folder. It covers an upload carrying its timestamp as metadata and a download under the local
 * folder. It also checks that a key leading out of that folder is refused and that a missing blob
 * is reported as an error. Finally it checks that deletes on both sides can be repeated.
 */
using System;
using System.IO;
using Norrania.Services;
using Norrania.Services.Synchronizers;
using Xunit;

namespace Norrania.Tests
{
    public class UploadDownloadServiceTest
    {
        [Fact]
        public void UploadSendsTheFileWithItsTicksAndDownloadWritesItUnderTheLocalFolder()
        {
            using (var azurite = new Azurite())
            {
                var service = new UploadDownloadService(azurite.Project);
                var lastWrite = new DateTime(2020, 5, 4, 3, 2, 1, DateTimeKind.Utc);
                string fileName = azurite.WriteFile("a.txt", "bonjour", lastWrite);

                // The key differs from the file's own path, which shows the blob name comes from
                // Key and the content from FileName.
                service.Upload(new FileSyncItem { Key = "sous/dossier/a.txt", FileName = fileName, LastModificationDateTicks = lastWrite.Ticks });

                var blob = azurite.Blob("sous/dossier/a.txt");
                Assert.Equal("bonjour", blob.DownloadText());
                // The file time is sent as its Ticks, written in decimal, under the
                // LastModifiedUtcTicks metadata entry.
                Assert.Equal(lastWrite.Ticks.ToString(), blob.Metadata["LastModifiedUtcTicks"]);

                // The download is written to LocalFolder/sous/dossier/a.txt, not over the
                // LocalFolder/a.txt that was uploaded, and its folders are created.
                service.Download(new AzureBlobSyncItem { Key = "sous/dossier/a.txt" });
                Assert.Equal("bonjour", File.ReadAllText(Path.Combine(azurite.Project.LocalFolder, "sous", "dossier", "a.txt")));
            }
        }

        [Fact]
        public void DownloadRefusesAKeyThatLeadsOutOfTheLocalFolder()
        {
            using (var azurite = new Azurite())
            {
                var service = new UploadDownloadService(azurite.Project);

                // "../x" would resolve next to LocalFolder, and the service must throw before
                // writing anything there, as the File.Exists check confirms.
                Assert.Throws<InvalidOperationException>(() => service.Download(new AzureBlobSyncItem { Key = "../x" }));
                Assert.False(File.Exists(Path.Combine(Path.GetDirectoryName(azurite.Project.LocalFolder), "x")));
            }
        }

        [Fact]
        public void DownloadOfAMissingBlobIsAConcurrentAccess()
        {
            using (var azurite = new Azurite())
            {
                var service = new UploadDownloadService(azurite.Project);

                // A missing blob comes out as an ApplicationException that wraps the storage
                // client's StorageException.
                var exc = Assert.Throws<ApplicationException>(() => service.Download(new AzureBlobSyncItem { Key = "absent.txt" }));
                Assert.IsType<Microsoft.WindowsAzure.StorageClient.StorageException>(exc.InnerException);
            }
        }

        [Fact]
        public void DeletesRemoveTheItemAndASecondDeleteDoesNothing()
        {
            using (var azurite = new Azurite())
            {
                var service = new UploadDownloadService(azurite.Project);
                string fileName = azurite.WriteFile("b.txt", "b", DateTime.UtcNow);
                azurite.Blob("b.txt").UploadText("b");

                // The second pass acts on a blob and a file that are already gone, and it must not
                // throw.
                for (int i = 0; i < 2; i++)
                {
                    service.DeleteOnAzure(new AzureBlobSyncItem { Key = "b.txt" });
                    service.DeleteOnLocal(new FileSyncItem { Key = "b.txt", FileName = fileName });
                }

                Assert.False(azurite.Blob("b.txt").Exists());
                Assert.False(File.Exists(fileName));
            }
        }
    }
}
