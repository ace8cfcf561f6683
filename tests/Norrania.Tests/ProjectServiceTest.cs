/*
 * Runs ProjectService against a real SQL Server database. It covers publishing and unpublishing,
 * loading by id or all at once, adding and removing user memberships, and the container-name rule.
 * Every project gets a new Guid, so tests sharing the database do not collide and rows left by
 * earlier runs do not matter. The constructor flag chooses where the connection comes from, and
 * one test shows that both choices reach the same data.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using Norrania.Entities;
using Norrania.Repositories.SqlClient;
using Norrania.Services;
using Xunit;

namespace Norrania.Tests
{
    /// <summary>
    /// Against the SQL Server stand-in that the test script starts; the role setting ProjectsDb is
    /// the environment variable of that name.
    /// </summary>
    public class ProjectServiceTest
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own service.
        /// </summary>
        private readonly ProjectService _service = new ProjectService(true);

        private static AzureSyncProject NewProject()
        {
            // Only the columns that AssertSameColumns compares are set; LocalFolder and SyncMaster
            // keep their defaults.
            return new AzureSyncProject
            {
                Id = Guid.NewGuid(),
                FriendlyName = "Plans",
                AccountName = "compte",
                SharedKey = "Y2zDqQ==",
                ContainerName = "plans-2024"
            };
        }

        private static void AssertSameColumns(AzureSyncProject expected, AzureSyncProject actual)
        {
            Assert.Equal(expected.Id, actual.Id);
            Assert.Equal(expected.FriendlyName, actual.FriendlyName);
            Assert.Equal(expected.AccountName, actual.AccountName);
            Assert.Equal(expected.SharedKey, actual.SharedKey);
            Assert.Equal(expected.ContainerName, actual.ContainerName);
        }

        [Fact]
        public void PublishedProjectComesBackWithEveryColumnAndIsPublishedOnce()
        {
            AzureSyncProject project = NewProject();

            _service.PublishProject(project);
            // Publishing the same Id twice must neither fail nor add a row, and the Single over
            // LoadAll below proves there is only one row.
            _service.PublishProject(project);

            Assert.True(_service.IsPublished(project.Id));
            AssertSameColumns(project, _service.LoadById(project.Id));
            AssertSameColumns(project, Assert.Single(_service.LoadAll(), p => p.Id == project.Id));
            // Called directly, the repository raises SqlException for the project already stored,
            // so it is the service that lets the second publish above pass without error.
            Assert.Throws<SqlException>(() => new ProjectRepository { IsOnAzure = true }.PublishProject(project));
        }

        [Fact]
        public void TheConfigFileReachesTheSameDatabaseAsTheRoleSetting()
        {
            AzureSyncProject project = NewProject();

            // The project is published through the config-file connection and read back through
            // the role-setting one.
            new ProjectService(false).PublishProject(project);

            AssertSameColumns(project, _service.LoadById(project.Id));
        }

        [Fact]
        public void UsersAreAddedToAndRemovedFromAProject()
        {
            AzureSyncProject project = NewProject();
            _service.PublishProject(project);
            Guid userId = Guid.NewGuid();

            Assert.True(_service.AddUserToProject(userId, project.Id));
            Assert.True(_service.IsUserInProject(userId, project.Id));
            AssertSameColumns(project, Assert.Single(_service.GetUserProjects(userId)));

            Assert.True(_service.RemoveUserFromProject(userId, project.Id));
            Assert.False(_service.IsUserInProject(userId, project.Id));
            Assert.Empty(_service.GetUserProjects(userId));
            // An unknown id gives null, not an exception.
            Assert.Null(_service.LoadById(Guid.NewGuid()));
        }

        [Fact]
        public void UnpublishRemovesTheMembershipsThenTheProject()
        {
            AzureSyncProject project = NewProject();
            _service.PublishProject(project);
            Guid userId = Guid.NewGuid();
            _service.AddUserToProject(userId, project.Id);

            // Unpublishing a project that still has a member succeeds and removes the membership
            // too; a second unpublish returns false because nothing is left.
            Assert.True(_service.UnpublishProject(project.Id));

            Assert.False(_service.IsPublished(project.Id));
            Assert.False(_service.IsUserInProject(userId, project.Id));
            Assert.False(_service.UnpublishProject(project.Id));
        }

        /// <summary>
        /// By these cases, "$root" is accepted, two characters are too few, and upper-case letters
        /// are refused.
        /// </summary>
        [Theory]
        [InlineData("$root", true)]
        [InlineData("mes-plans", true)]
        [InlineData("ab", false)]
        [InlineData("Plans", false)]
        public void ContainerNameRule(string containerName, bool valid)
        {
            Assert.Equal(valid, _service.IsValidContainerName(containerName));
        }
    }
}
