/*
 * Performs a one-way synchronization between a project's local folder and its blob container. Both
 * sides are listed in full first, each into a dictionary keyed by the same relative name with '/'
 * separators, before any transfer starts, so changes made during the run are not seen. Depending
 * on SyncMaster, every item of the winning side that is missing on the other side, or whose
 * modification ticks differ there, is copied across. Then whatever the winning side lacks is
 * deleted on the other side.
 */
namespace Norrania.Services.Synchronizers
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using Microsoft.WindowsAzure;
    using Norrania.Entities;
    using Norrania.Services.Resources;

    /// <summary>
    /// One synchronization of a project's local folder with its blob container: the side named by
    /// the project's SyncMaster wins. Every transfer and delete goes through UploadDownloadService.
    /// </summary>
    public class SynchronizerService
    {
        /// <summary>
        /// Only the reference is stored, and its fields are read when Synchronize runs, so edits
        /// made to the same instance between runs take effect on the next run.
        /// </summary>
        private readonly AzureSyncProject _project;

        public SynchronizerService(AzureSyncProject project)
        {
            _project = project;
        }

        /// <summary>
        /// The token is checked between two items; a cancelled run throws OperationCanceledException
        /// and leaves the rest undone.
        /// </summary>
        public void Synchronize(CancellationToken cancellationToken)
        {
            // The second argument, true, makes the account use HTTPS endpoints.
            var account = new CloudStorageAccount(new StorageCredentialsAccountAndKey(_project.AccountName, _project.SharedKey), true);
            var azureSynchronizer = new AzureBlobSynchronizer(_project.ContainerName, account);
            var fileSynchronizer = new FileSynchronizer(_project.LocalFolder);
            var service = new UploadDownloadService(_project);

            // Blobs are listed before files. Keys meet across the two dictionaries because both
            // are relative names with '/': a blob named "docs/a.txt" and a local file docs\a.txt
            // under the folder both get the key "docs/a.txt".
            var blobs = CreateSyncItems(azureSynchronizer.GetBlobUris(), azureSynchronizer.CreateSyncItem, blob => blob.Key, cancellationToken);
            Trace.WriteLine(MainResources.SynchronizerService_RecuperationBlobsAzureEffectuee, "Verbose");
            var files = CreateSyncItems(fileSynchronizer.GetFileNames(), fileSynchronizer.CreateSyncItem, file => file.Key, cancellationToken);
            Trace.WriteLine(MainResources.SynchronizerService_RecuperationLocauxEffectuee, "Verbose");

            if (_project.SyncMaster == SyncMaster.Local)
            {
                Trace.WriteLine(MainResources.SynchronizerService_EnvoiDeFichiers, "Verbose");
                foreach (FileSyncItem file in files.Values)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    AzureBlobSyncItem blob;
                    // Only equality of ticks is tested, not which is newer: with a file at 100 and
                    // a blob at 90 or at 110, the file is uploaded either way. A file without a
                    // blob is always uploaded.
                    if (!blobs.TryGetValue(file.Key, out blob) || blob.LastModificationDateTicks != file.LastModificationDateTicks)
                        service.Upload(file);
                }
                // Deletions run only after every upload, and remove each blob whose key has no
                // local file.
                foreach (AzureBlobSyncItem blob in blobs.Values.Where(blob => !files.ContainsKey(blob.Key)))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    service.DeleteOnAzure(blob);
                    Trace.WriteLine(string.Format(MainResources.SynchronizerService_SuppressionAzure, blob.Key), "Verbose");
                }
            }
            else
            {
                Trace.WriteLine(MainResources.SynchronizerService_TelechargementDeFichiers, "Verbose");
                foreach (AzureBlobSyncItem blob in blobs.Values)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    FileSyncItem file;
                    // Mirror of the upload test: a blob is downloaded when no local file has its
                    // key or the ticks differ in either direction.
                    if (!files.TryGetValue(blob.Key, out file) || file.LastModificationDateTicks != blob.LastModificationDateTicks)
                        service.Download(blob);
                }
                // A blob that could not be read was skipped while listing, so a local file under
                // its key counts as missing on Azure and is deleted here. The same goes for every
                // local file when the container is empty.
                foreach (FileSyncItem file in files.Values.Where(file => !blobs.ContainsKey(file.Key)))
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    service.DeleteOnLocal(file);
                    Trace.WriteLine(string.Format(MainResources.SynchronizerService_SuppressionLocale, file.Key), "Verbose");
                }
            }

            Trace.WriteLine(MainResources.SynchronizerService_FinSynchro, "Verbose");
        }

        /// <summary>
        /// Items that cannot be built are logged and passed over.
        /// </summary>
        private static Dictionary<string, T> CreateSyncItems<T>(IEnumerable<string> names, Func<string, T> create, Func<T, string> key, CancellationToken cancellationToken)
            where T : class
        {
            var items = new Dictionary<string, T>();
            foreach (string name in names)
            {
                // Checked before each item, so a long listing can be cancelled before any transfer
                // starts.
                cancellationToken.ThrowIfCancellationRequested();
                T item = create(name);
                // Null comes from a blob outside the container, a blob whose attributes fail to
                // load, or a file that vanished after listing. It is logged under "Error" and left
                // out of the dictionary.
                if (item == null)
                {
                    Trace.WriteLine(string.Format(MainResources.SynchronizerService_FichierInconnu, name), "Error");
                    continue;
                }
                // The indexer is used, not Add, so two names giving the same key keep the last
                // item instead of throwing.
                items[key(item)] = item;
            }
            return items;
        }
    }
}
