/*
 * Wraps a project repository with publish, unpublish and membership operations, turning the
 * repository's integer results into booleans or exceptions by comparing them with 1. The
 * repository is either injected or built from an Azure flag. Publishing is skipped for an
 * already-published project, and unpublishing clears every membership before removing the
 * publication. Container-name validation is a local check that never touches the repository.
 */
namespace Norrania.Services
{
    using System;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using Norrania.Entities;
    using Norrania.Repositories;
    using Norrania.Repositories.SqlClient;

    public class ProjectService
    {
        private readonly IProjectRepository _repository;

        public ProjectService(IProjectRepository repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// Builds a ProjectRepository carrying the IsOnAzure flag and passes it to the injecting
        /// constructor, so both constructors end with the same single field set.
        /// </summary>
        public ProjectService(bool isOnAzure)
            : this(new ProjectRepository { IsOnAzure = isOnAzure })
        {
        }

        public void PublishProject(AzureSyncProject project)
        {
            if (project == null)
                throw new ArgumentNullException("project");

            // An already-published project returns silently, so only a fresh publish reaches the
            // repository and a repeated call does not throw.
            if (IsPublished(project.Id))
                return;

            int result = _repository.PublishProject(project);
            // Any count other than exactly one, including 0, is treated as a failed publish.
            if (result != 1)
                throw new InvalidOperationException("Erreur à la publication du projet");
        }

        public bool IsPublished(Guid projectId)
        {
            return _repository.IsPublished(projectId) == 1;
        }

        public bool UnpublishProject(Guid projectId)
        {
            if (!IsPublished(projectId))
                return false;
            // Memberships are removed before the publication; the returned value reflects only the
            // Unpublish count.
            _repository.RemoveAllUsersFromProject(projectId);
            return _repository.Unpublish(projectId) == 1;
        }

        public bool AddUserToProject(Guid userId, Guid projectId)
        {
            return _repository.AddUserInProject(userId, projectId) == 1;
        }

        public bool RemoveUserFromProject(Guid userId, Guid projectId)
        {
            return _repository.RemoveUserFromProject(userId, projectId) == 1;
        }

        public bool IsUserInProject(Guid userId, Guid projectId)
        {
            return _repository.IsUserInProject(userId, projectId) == 1;
        }

        public IEnumerable<AzureSyncProject> GetUserProjects(Guid userId)
        {
            return _repository.GetUserProjects(userId);
        }

        /// <summary>
        /// For example "my-data1" matches, while "a--b" fails on the double hyphen, "ab" is too
        /// short and "-abc" starts with a hyphen.
        /// </summary>
        public bool IsValidContainerName(string containerName)
        {
            // Container names must be lowercase.
            if (containerName.Equals("$root"))
                return true;

            // The container name should be between 3 and 63 characters in length
            return Regex.IsMatch(containerName, "^(?!.*--)[a-z0-9][a-z0-9\\-]{1,61}[a-z0-9]$");
        }

        public IEnumerable<AzureSyncProject> LoadAll()
        {
            return _repository.LoadAll();
        }

        public AzureSyncProject LoadById(Guid projectId)
        {
            return _repository.LoadById(projectId);
        }
    }
}
