/*
 * Contract for publishing projects and managing which users belong to them. The SQL implementation
 * returns affected or counted rows from its int methods, and IsOnAzure chooses where the store's
 * connection is configured.
 */
using System;
using System.Collections.Generic;
using Norrania.Entities;

namespace Norrania.Repositories
{
    public interface IProjectRepository
    {
        bool IsOnAzure { get; set; }

        int PublishProject(AzureSyncProject project);
        int IsPublished(Guid projectId);
        int Unpublish(Guid projectId);
        int AddUserInProject(Guid userId, Guid projectId);
        int RemoveAllUsersFromProject(Guid projectId);
        int RemoveUserFromProject(Guid userId, Guid projectId);
        int IsUserInProject(Guid userId, Guid projectId);
        IEnumerable<AzureSyncProject> GetUserProjects(Guid userId);
        IEnumerable<AzureSyncProject> LoadAll();
        AzureSyncProject LoadById(Guid projectId);
    }
}
