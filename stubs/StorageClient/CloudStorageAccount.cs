// Stand-in for the Azure storage client library 1.x (namespace Microsoft.WindowsAzure), which is
// not served: it hands the work on to WindowsAzure.Storage 9.3.3. Blobs go to the endpoint that
// the environment variable AZURE_BLOB_ENDPOINT names ({0} the account name), else to the account's own.
using System;
using Microsoft.WindowsAzure.StorageClient;
using Storage = Microsoft.WindowsAzure.Storage;

namespace Microsoft.WindowsAzure
{
    public class StorageCredentialsAccountAndKey
    {
        public StorageCredentialsAccountAndKey(string accountName, string key)
        {
            AccountName = accountName;
            Key = key;
        }

        public string AccountName { get; private set; }

        internal string Key { get; private set; }
    }

    public class CloudStorageAccount
    {
        private readonly Storage.CloudStorageAccount _account;

        public CloudStorageAccount(StorageCredentialsAccountAndKey credentials, bool useHttps)
        {
            string endpoint = Environment.GetEnvironmentVariable("AZURE_BLOB_ENDPOINT");
            if (string.IsNullOrEmpty(endpoint))
                endpoint = (useHttps ? "https" : "http") + "://{0}.blob.core.windows.net";
            var blobEndpoint = new Uri(string.Format(endpoint, credentials.AccountName));
            _account = new Storage.CloudStorageAccount(
                new Storage.Auth.StorageCredentials(credentials.AccountName, credentials.Key), blobEndpoint, null, null, null);
        }

        public CloudBlobClient CreateCloudBlobClient()
        {
            return new CloudBlobClient(_account.CreateCloudBlobClient());
        }
    }
}
