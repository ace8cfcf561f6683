/*
 * Checks that AzureUserService keeps its user in a file. A first load with no file returns a user
 * with no projects and creates the file. A project saved through one instance is then read back,
 * field by field, by a new instance. The second test gives the service an
 * AzureUserDataContractRepository on a temp file, and the service loads through that repository.
 */
using System;
using System.IO;
using Norrania.Entities;
using Norrania.Repositories.Files;
using Norrania.Services;
using Xunit;

namespace Norrania.Tests
{
    public class AzureUserServiceTest
    {
        [Fact]
        public void FirstLoadGivesABlankUserThenSaveKeepsEveryMember()
        {
            var service = new AzureUserService();
            // Deleting the file first makes the load take the blank-user path; File.Delete does
            // not throw when the file is already absent.
            File.Delete(service.FileName);

            AzureUser user = service.LoadUser();
            Assert.Empty(user.Projects);
            Assert.True(File.Exists(service.FileName));

            var project = new AzureSyncProject
            {
                Id = Guid.NewGuid(),
                FriendlyName = "Photos",
                AccountName = "compte",
                SharedKey = "Y2xl",
                ContainerName = "photos",
                LocalFolder = "/tmp/photos",
                SyncMaster = SyncMaster.Azure
            };
            user.Projects.Add(project);
            service.Save(user);

            // A new instance is used, so the values must come from the file and not from anything
            // the first service keeps in memory.
            AzureSyncProject loaded = Assert.Single(new AzureUserService().LoadUser().Projects);
            Assert.Equal(project.Id, loaded.Id);
            Assert.Equal(project.FriendlyName, loaded.FriendlyName);
            Assert.Equal(project.AccountName, loaded.AccountName);
            Assert.Equal(project.SharedKey, loaded.SharedKey);
            Assert.Equal(project.ContainerName, loaded.ContainerName);
            Assert.Equal(project.LocalFolder, loaded.LocalFolder);
            Assert.Equal(project.SyncMaster, loaded.SyncMaster);
            File.Delete(service.FileName);
        }

        [Fact]
        public void LoadThroughAnInjectedRepositoryKeepsTheSavedUser()
        {
            // GetTempFileName creates an empty file, so the repository's Save writes into a file
            // that already exists.
            string fileName = Path.GetTempFileName();
            var repository = new AzureUserDataContractRepository(fileName);
            var user = new AzureUser();
            user.Projects.Add(new AzureSyncProject { Id = Guid.NewGuid() });
            repository.Save(user);

            Assert.Single(new AzureUserService(repository).LoadUser().Projects);
            File.Delete(fileName);
        }
    }
}
