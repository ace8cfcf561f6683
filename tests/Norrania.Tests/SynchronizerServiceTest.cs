/*
 * Runs SynchronizerService end to end, with a fresh Azurite container and folder for each test.
 * With SyncMaster.Local the folder is mirrored to the container, and with SyncMaster.Azure the
 * container is mirrored to the folder; in both modes, extra items on the losing side are deleted.
 * Blobs and Files take snapshots of the two sides, keyed by the same '/'-separated names so they
 * can be compared. Other tests check that a second run with no changes touches nothing, and that a
 * token cancelled beforehand stops the run before any upload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Norrania.Entities;
using Norrania.Services.Synchronizers;
using Xunit;

namespace Norrania.Tests
{
    public class SynchronizerServiceTest
    {
        /// <summary>
        /// Files are stamped a day old so that a later plain write, which sets the current time, is
        /// clearly newer than the copy already synchronized.
        /// </summary>
        private static readonly DateTime Yesterday = DateTime.UtcNow.AddDays(-1);

        private static void Synchronize(Azurite azurite)
        {
            new SynchronizerService(azurite.Project).Synchronize(CancellationToken.None);
        }

        private static Dictionary<string, DateTimeOffset?> Blobs(Azurite azurite)
        {
            // The listing is flat (useFlatBlobListing true), so blobs under virtual folders appear
            // under their full names. LastModified is kept so that any blob rewritten by a second
            // run shows up as a changed value.
            return azurite.Container.ListBlobs(null, true).Cast<Microsoft.WindowsAzure.Storage.Blob.CloudBlockBlob>()
                          .ToDictionary(blob => blob.Name, blob => blob.Properties.LastModified);
        }

        private static string[] Files(Azurite azurite)
        {
            // Cuts off LocalFolder and its separator and uses '/', so file keys match blob names;
            // the keys are sorted so the comparison is stable.
            return Directory.GetFiles(azurite.Project.LocalFolder, "*", SearchOption.AllDirectories)
                            .Select(file => file.Substring(azurite.Project.LocalFolder.Length + 1).Replace(Path.DirectorySeparatorChar, '/'))
                            .OrderBy(key => key).ToArray();
        }

        [Fact]
        public void LocalWinsUploadsNewAndChangedFilesAndDeletesBlobsWithNoFile()
        {
            using (var azurite = new Azurite(SyncMaster.Local))
            {
                azurite.WriteFile("a.txt", "a", Yesterday);
                string changed = azurite.WriteFile("dossier/b.txt", "b", Yesterday);
                string deleted = azurite.WriteFile("c.txt", "c", Yesterday);
                Synchronize(azurite);
                Assert.Equal(new[] { "a.txt", "c.txt", "dossier/b.txt" }, Blobs(azurite).Keys.OrderBy(key => key));

                // WriteAllText sets the file time to now, later than when its blob was uploaded,
                // so the next run must send the new content.
                File.WriteAllText(changed, "b modifié");
                File.Delete(deleted);
                azurite.WriteFile("d.txt", "d", Yesterday);
                Synchronize(azurite);

                Assert.Equal(new[] { "a.txt", "d.txt", "dossier/b.txt" }, Blobs(azurite).Keys.OrderBy(key => key));
                Assert.Equal("b modifié", azurite.Blob("dossier/b.txt").DownloadText());
            }
        }

        [Fact]
        public void AzureWinsDownloadsIntoSubFoldersAndDeletesFilesWithNoBlob()
        {
            using (var azurite = new Azurite(SyncMaster.Azure))
            {
                azurite.Blob("dossier/sous-dossier/e.txt").UploadText("e");
                azurite.WriteFile("f.txt", "f", Yesterday);

                Synchronize(azurite);

                // f.txt has no blob, so with Azure as master it is deleted, and the nested blob
                // brings its two folders into being locally.
                Assert.Equal(new[] { "dossier/sous-dossier/e.txt" }, Files(azurite));
                Assert.Equal("e", File.ReadAllText(Path.Combine(azurite.Project.LocalFolder, "dossier", "sous-dossier", "e.txt")));
            }
        }

        [Theory]
        [InlineData(SyncMaster.Local)]
        [InlineData(SyncMaster.Azure)]
        public void ASecondRunWithNothingChangedMovesNothing(SyncMaster syncMaster)
        {
            using (var azurite = new Azurite(syncMaster))
            {
                azurite.WriteFile("dossier/g.txt", "g", Yesterday);
                // One item exists only as a file and one only as a blob, so the first run has work
                // in either mode, and the second run must find nothing left to do.
                azurite.Blob("h.txt").UploadText("h");
                Synchronize(azurite);
                var blobs = Blobs(azurite);
                var files = Files(azurite).ToDictionary(key => key, key => File.GetLastWriteTimeUtc(Path.Combine(azurite.Project.LocalFolder, key)));

                Synchronize(azurite);

                // Equal LastModified values show that no blob was rewritten, and equal write times
                // show that no file was.
                Assert.Equal(blobs, Blobs(azurite));
                Assert.Equal(files, Files(azurite).ToDictionary(key => key, key => File.GetLastWriteTimeUtc(Path.Combine(azurite.Project.LocalFolder, key))));
            }
        }

        [Fact]
        public void ACancelledRunStopsWithoutMovingTheRest()
        {
            using (var azurite = new Azurite(SyncMaster.Local))
            {
                azurite.WriteFile("i.txt", "i", Yesterday);
                var cancellation = new CancellationTokenSource();
                // The token is cancelled before the call, so the run must throw before i.txt is
                // uploaded.
                cancellation.Cancel();

                Assert.Throws<OperationCanceledException>(() => new SynchronizerService(azurite.Project).Synchronize(cancellation.Token));

                Assert.Empty(Blobs(azurite));
            }
        }
    }
}
