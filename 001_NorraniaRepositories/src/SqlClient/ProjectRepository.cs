/*
 * Implements IProjectRepository over two SQL Server tables, Projects and UsersInProjects. Each
 * method opens its own connection from the inherited ConnectionString, runs one parameterised
 * statement and disposes the connection before returning. Writes return ExecuteNonQuery's
 * affected-row count, and the Is methods return a COUNT(*). The load methods map rows through
 * GetFromReader into a fully built list or object, so callers never hold an open reader or
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Norrania.Entities;

namespace Norrania.Repositories.SqlClient
{
    public class ProjectRepository: RepositoryBase, IProjectRepository
    {
        /// <summary>
        /// Deletes only the project row; its UsersInProjects entries are removed separately through
        /// RemoveAllUsersFromProject.
        /// </summary>
        private const string SqlUnpublish = "DELETE FROM Projects WHERE Id=@Id";
        /// <summary>
        /// COUNT(*) comes back as an SQL int, which is why IsPublished can cast the scalar straight
        /// to int.
        /// </summary>
        private const string SqlIsPublished = "SELECT Count(*) FROM Projects Where Id=@Id";
        private const string SqlPublish = @"INSERT INTO Projects
                   ([Id]
                   ,[FriendlyName]
                   ,[AccountName]
                   ,[SharedKey]
                   ,[ContainerName])
             VALUES
                   (@Id
                   ,@FriendlyName
                   ,@AccountName
                   ,@SharedKey
                   ,@ContainerName)";
        private const string SqlAddUserInProject = @"INSERT INTO UsersInProjects
                   ([UserId]
                   ,[ProjectId])
             VALUES
                   (@UserId
                   ,@ProjectId)";

        private const string SqlRemoveUserFromProject = "DELETE FROM UsersInProjects WHERE UserId=@UserID AND ProjectId = @ProjectId";
        private const string SqlRemoveAllUsersFromProject = "DELETE FROM UsersInProjects WHERE ProjectId = @ProjectId";
        private const string SqlIsUserInProject = "SELECT Count(*) FROM UsersInProjects WHERE UserId = @UserId AND ProjectId = @ProjectId";
        /// <summary>
        /// INNER JOIN keeps only projects that have a membership row for the user; two identical
        /// membership rows would return the same project twice.
        /// </summary>
        private const string SqlGetUserProjects =
            @"SELECT 
                [Id]
                ,[FriendlyName]
                ,[AccountName]
                ,[SharedKey]
                ,[ContainerName]
            FROM Projects
            INNER JOIN UsersInProjects uip on uip.ProjectId = Projects.Id
            WHERE uip.UserId = @UserId";
        private const string SqlLoadAll =
            @"SELECT 
                [Id]
                ,[FriendlyName]
                ,[AccountName]
                ,[SharedKey]
                ,[ContainerName]
            FROM Projects";
        private const string SqlLoadById =
            @"SELECT 
                [Id]
                ,[FriendlyName]
                ,[AccountName]
                ,[SharedKey]
                ,[ContainerName]
            FROM Projects
            WHERE Id = @ProjectId";

        /// <summary>
        /// Inserts the project's five properties and returns 1 when the row is added; a constraint
        /// violation raises SqlException instead of returning 0.
        /// </summary>
        public int PublishProject(AzureSyncProject project)
        {
            using (var connection = new SqlConnection(ConnectionString))
            using (var cmd = new SqlCommand(SqlPublish, connection))
            {
                cmd.Parameters.AddWithValue("@Id", project.Id);
                cmd.Parameters.AddWithValue("@FriendlyName", project.FriendlyName);
                cmd.Parameters.AddWithValue("@AccountName", project.AccountName);
                cmd.Parameters.AddWithValue("@SharedKey", project.SharedKey);
                cmd.Parameters.AddWithValue("@ContainerName", project.ContainerName);
                
                // The connection opens only after the parameters are bound, and both using blocks
                // close it even if execution throws.
                connection.Open();

                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns how many Projects rows carry this Id, so 0 means not published; for example, a
        /// Guid that was never published yields 0.
        /// </summary>
        public int IsPublished(Guid projectId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            using (var cmd = new SqlCommand(SqlIsPublished, connection))
            {
                cmd.Parameters.AddWithValue("@Id", projectId);

                connection.Open();

                return (int)cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Returns the number of rows deleted, so 0 tells the caller that no project had this Id.
        /// </summary>
        public int Unpublish(Guid projectId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            using (var cmd = new SqlCommand(SqlUnpublish, connection))
            {
                cmd.Parameters.AddWithValue("@Id", projectId);

                connection.Open();

                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Adds one membership row and returns 1; a repeated call for the same pair goes straight
        /// to the database, which decides whether a second row is allowed.
        /// </summary>
        public int AddUserInProject(Guid userId, Guid projectId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            using (var cmd = new SqlCommand(SqlAddUserInProject, connection))
            {
                cmd.Parameters.AddWithValue("@ProjectId", projectId);
                cmd.Parameters.AddWithValue("@UserId", userId);                

                connection.Open();

                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns how many memberships were deleted: for a project with three members this is 3,
        /// and for a project with none it is 0.
        /// </summary>
        public int RemoveAllUsersFromProject(Guid projectId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            using (var cmd = new SqlCommand(SqlRemoveAllUsersFromProject, connection))
            {
                cmd.Parameters.AddWithValue("@ProjectId", projectId);

                connection.Open();

                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes only this pair's membership and returns the number of rows removed, leaving the
        /// user's other projects untouched.
        /// </summary>
        public int RemoveUserFromProject(Guid userId, Guid projectId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            using (var cmd = new SqlCommand(SqlRemoveUserFromProject, connection))
            {
                cmd.Parameters.AddWithValue("@ProjectId", projectId);
                cmd.Parameters.AddWithValue("@UserId", userId);

                connection.Open();

                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Counts membership rows for the pair, so any value above 0 means the user belongs to the
        /// project.
        /// </summary>
        public int IsUserInProject(Guid userId, Guid projectId)
        {
            using (var connection = new SqlConnection(ConnectionString))
            using (var cmd = new SqlCommand(SqlIsUserInProject, connection))
            {
                cmd.Parameters.AddWithValue("@UserId", userId);
                cmd.Parameters.AddWithValue("@ProjectId", projectId);

                connection.Open();

                return (int)cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Builds the whole List before the connection closes; an unknown user yields an empty
        /// list, not null.
        /// </summary>
        public IEnumerable<AzureSyncProject> GetUserProjects(Guid userId)
        {
            var list = new List<AzureSyncProject>();

            using (var connection = new SqlConnection(ConnectionString))
            using (var cmd = new SqlCommand(SqlGetUserProjects, connection))
            {
                cmd.Parameters.AddWithValue("@UserId", userId);

                connection.Open();

                using (SqlDataReader reader = cmd.ExecuteReader())
                    while (reader.Read())
                        list.Add(GetFromReader(reader));
            }

            return list;
        }

        /// <summary>
        /// Uses the same row mapping as GetUserProjects, but over every Projects row with no
        /// filter.
        /// </summary>
        public IEnumerable<AzureSyncProject> LoadAll()
        {
            var list = new List<AzureSyncProject>();

            using (var connection = new SqlConnection(ConnectionString))
            using (var cmd = new SqlCommand(SqlLoadAll, connection))
            {
                connection.Open();

                using (SqlDataReader reader = cmd.ExecuteReader())
                    while (reader.Read())
                        list.Add(GetFromReader(reader));
            }

            return list;
        }

        /// <summary>
        /// Returns null when no row matches; if several rows share the Id, only the first row read
        /// is used.
        /// </summary>
        public AzureSyncProject LoadById(Guid projectId)
        {
            AzureSyncProject project = null;

            using (var connection = new SqlConnection(ConnectionString))
            using (var cmd = new SqlCommand(SqlLoadById, connection))
            {
                cmd.Parameters.AddWithValue("@ProjectId", projectId);

                connection.Open();

                using (SqlDataReader reader = cmd.ExecuteReader())
                    if (reader.Read())
                        project = GetFromReader(reader);
            }

            return project;
        }

        /// <summary>
        /// Maps the current row by column name; each column must be non-NULL, because DBNull cannot
        /// be cast to Guid or string and the cast throws InvalidCastException.
        /// </summary>
        private static AzureSyncProject GetFromReader(IDataReader reader)
        {
            return new AzureSyncProject
            {
                Id = (Guid)reader["Id"],
                FriendlyName = (string)reader["FriendlyName"],
                AccountName = (string)reader["AccountName"],
                SharedKey = (string)reader["SharedKey"],
                ContainerName = (string)reader["ContainerName"]
            };
        }
    }
}
