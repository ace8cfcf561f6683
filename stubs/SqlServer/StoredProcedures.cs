// Stand-in for SQL Server (see README): the stored procedures that Mono's membership and role
// providers call for the site's jobs, over the stand-in's own tables, with the return statuses of
// the ASP.NET schema. The role admin exists from the start.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Norrania.Stubs.SqlServer
{
    public class StoredProcedures
    {
        /// <summary>
        /// The real ASP.NET schema keeps applications in aspnet_Applications and membership data in
        /// a separate aspnet_Membership table keyed by ApplicationId; here one aspnet_Users table
        /// holds both, keyed by ApplicationName, and NOCASE collation stands in for the Lowered*
        /// columns.
        /// </summary>
        private const string Schema = @"
CREATE TABLE aspnet_Users (
    UserId uniqueidentifier NOT NULL PRIMARY KEY,
    ApplicationName nvarchar(256) NOT NULL,
    UserName nvarchar(256) NOT NULL COLLATE NOCASE,
    Password nvarchar(128) NOT NULL,
    PasswordFormat int NOT NULL,
    PasswordSalt nvarchar(128) NOT NULL,
    Email nvarchar(256),
    PasswordQuestion nvarchar(256),
    PasswordAnswer nvarchar(128),
    Comment nvarchar(3000),
    IsApproved bit NOT NULL,
    IsLockedOut bit NOT NULL,
    CreateDate datetime NOT NULL,
    LastLoginDate datetime NOT NULL,
    LastActivityDate datetime NOT NULL,
    LastPasswordChangedDate datetime NOT NULL,
    LastLockoutDate datetime NOT NULL,
    FailedPasswordAttemptCount int NOT NULL,
    FailedPasswordAttemptWindowStart datetime NOT NULL,
    FailedPasswordAnswerAttemptCount int NOT NULL,
    UNIQUE (ApplicationName, UserName)
);
CREATE TABLE aspnet_Roles (
    ApplicationName nvarchar(256) NOT NULL,
    RoleName nvarchar(256) NOT NULL COLLATE NOCASE,
    PRIMARY KEY (ApplicationName, RoleName)
);
CREATE TABLE aspnet_UsersInRoles (
    UserId uniqueidentifier NOT NULL,
    RoleName nvarchar(256) NOT NULL COLLATE NOCASE,
    PRIMARY KEY (UserId, RoleName)
);
INSERT OR IGNORE INTO aspnet_Roles (ApplicationName, RoleName) VALUES ('/', 'admin')";

        private const string UserColumns = "Email, PasswordQuestion, Comment, IsApproved, CreateDate, LastLoginDate, LastActivityDate, LastPasswordChangedDate";
        private const string ByName = " FROM aspnet_Users WHERE ApplicationName = @ApplicationName AND UserName = @UserName";
        private static readonly DateTime MinDate = new DateTime(1754, 1, 1);

        private readonly Database _database;
        private readonly Dictionary<string, Func<Dictionary<string, object>, List<Result>, int>> _procedures;

        public StoredProcedures(Database database)
        {
            _database = database;
            _database.RunScript(Schema);
            // aspnet_CheckSchemaVersion always returns 0 here, whereas the real procedure returns
            // 1 when aspnet_SchemaVersions has no matching feature and version.
            _procedures = new Dictionary<string, Func<Dictionary<string, object>, List<Result>, int>>(StringComparer.OrdinalIgnoreCase)
            {
                { "aspnet_CheckSchemaVersion", (p, results) => 0 },
                { "aspnet_Membership_CreateUser", CreateUser },
                { "aspnet_Membership_GetUserByName", GetUserByName },
                { "aspnet_Membership_GetPasswordWithFormat", GetPasswordWithFormat },
                { "aspnet_Membership_UpdateUserInfo", UpdateUserInfo },
                { "aspnet_Membership_SetPassword", SetPassword },
                { "aspnet_Membership_GetAllUsers", GetAllUsers },
                { "aspnet_UsersInRoles_GetRolesForUser", GetRolesForUser },
                { "aspnet_UsersInRoles_IsUserInRole", IsUserInRole }
            };
        }

        /// <summary>
        /// Returns the procedure's return status; its result sets go into results.
        /// </summary>
        public int Call(string name, Dictionary<string, object> parameters, List<Result> results)
        {
            Func<Dictionary<string, object>, List<Result>, int> procedure;
            if (!_procedures.TryGetValue(name.StartsWith("dbo.") ? name.Substring(4) : name, out procedure))
                throw new InvalidOperationException(string.Format("Procédure stockée introuvable : {0}", name));
            return procedure(parameters, results);
        }

        private List<Result> Query(string sql, Dictionary<string, object> parameters)
        {
            int recordsAffected;
            return _database.Execute(sql, parameters, out recordsAffected);
        }

        private bool Exists(string sql, Dictionary<string, object> parameters)
        {
            return Query("SELECT EXISTS (" + sql + ")", parameters)[0].Rows[0][0].Equals(1L);
        }

        private int CreateUser(Dictionary<string, object> p, List<Result> results)
        {
            if (Exists("SELECT 1" + ByName, p))
                return 6;
            if ((bool)p["@UniqueEmail"] && Exists("SELECT 1 FROM aspnet_Users WHERE ApplicationName = @ApplicationName AND Email = @Email", p))
                return 7;
            if (Exists("SELECT 1 FROM aspnet_Users WHERE UserId = @UserId", p))
                return 10;
            p["@MinDate"] = MinDate;
            Query(@"INSERT INTO aspnet_Users (UserId, ApplicationName, UserName, Password, PasswordFormat, PasswordSalt, Email,
                        PasswordQuestion, PasswordAnswer, IsApproved, IsLockedOut, CreateDate, LastLoginDate, LastActivityDate,
                        LastPasswordChangedDate, LastLockoutDate, FailedPasswordAttemptCount, FailedPasswordAttemptWindowStart,
                        FailedPasswordAnswerAttemptCount)
                    VALUES (@UserId, @ApplicationName, @UserName, @Password, @PasswordFormat, @PasswordSalt, @Email,
                        @PasswordQuestion, @PasswordAnswer, @IsApproved, 0, @CreateDate, @CreateDate, @CreateDate,
                        @CreateDate, @MinDate, 0, @MinDate, 0)", p);
            return 0;
        }

        /// <summary>
        /// The status is 0 even when no user matches, unlike the real procedure, which returns -1
        /// when the user name is not found.
        /// </summary>
        private int GetUserByName(Dictionary<string, object> p, List<Result> results)
        {
            if ((bool)p["@UpdateLastActivity"])
                Query("UPDATE aspnet_Users SET LastActivityDate = @CurrentTimeUtc WHERE ApplicationName = @ApplicationName AND UserName = @UserName", p);
            results.AddRange(Query("SELECT " + UserColumns + ", UserId, IsLockedOut, LastLockoutDate" + ByName, p));
            return 0;
        }

        private int GetPasswordWithFormat(Dictionary<string, object> p, List<Result> results)
        {
            List<Result> user = Query(@"SELECT Password, PasswordFormat, PasswordSalt, FailedPasswordAttemptCount,
                FailedPasswordAnswerAttemptCount, IsApproved, LastLoginDate, LastActivityDate" + ByName, p);
            if (user[0].Rows.Count == 0)
                return 1;
            results.AddRange(user);
            return 0;
        }

        private int UpdateUserInfo(Dictionary<string, object> p, List<Result> results)
        {
            List<object[]> rows = Query("SELECT IsLockedOut, FailedPasswordAttemptCount, FailedPasswordAttemptWindowStart" + ByName, p)[0].Rows;
            if (rows.Count == 0)
                return 1;
            if ((bool)rows[0][0])
                return 2;

            var now = (DateTime)p["@CurrentTimeUtc"];
            int failures = (int)rows[0][1];
            if (!(bool)p["@IsPasswordCorrect"])
            {
                failures = now > ((DateTime)rows[0][2]).AddMinutes((int)p["@PasswordAttemptWindow"]) ? 1 : failures + 1;
                p["@WindowStart"] = now;
            }
            else
            {
                failures = 0;
                p["@WindowStart"] = MinDate;
            }
            p["@Failures"] = failures;
            p["@LockedOut"] = failures >= (int)p["@MaxInvalidPasswordAttempts"];
            Query(@"UPDATE aspnet_Users SET FailedPasswordAttemptCount = @Failures, FailedPasswordAttemptWindowStart = @WindowStart,
                    IsLockedOut = @LockedOut, LastLockoutDate = CASE WHEN @LockedOut THEN @CurrentTimeUtc ELSE LastLockoutDate END
                    WHERE ApplicationName = @ApplicationName AND UserName = @UserName", p);
            if ((bool)p["@UpdateLastLoginActivityDate"])
                Query(@"UPDATE aspnet_Users SET LastLoginDate = @LastLoginDate, LastActivityDate = @LastActivityDate
                        WHERE ApplicationName = @ApplicationName AND UserName = @UserName", p);
            return 0;
        }

        private int SetPassword(Dictionary<string, object> p, List<Result> results)
        {
            if (!Exists("SELECT 1" + ByName, p))
                return 1;
            Query(@"UPDATE aspnet_Users SET Password = @NewPassword, PasswordFormat = @PasswordFormat, PasswordSalt = @PasswordSalt,
                    LastPasswordChangedDate = @CurrentTimeUtc WHERE ApplicationName = @ApplicationName AND UserName = @UserName", p);
            return 0;
        }

        /// <summary>
        /// The return status is the number of users of the application.
        /// </summary>
        private int GetAllUsers(Dictionary<string, object> p, List<Result> results)
        {
            p["@Offset"] = (long)(int)p["@PageIndex"] * (int)p["@PageSize"];
            results.AddRange(Query("SELECT UserName, " + UserColumns + @", UserId, IsLockedOut, LastLockoutDate
                FROM aspnet_Users WHERE ApplicationName = @ApplicationName ORDER BY UserName LIMIT @PageSize OFFSET @Offset", p));
            return Convert.ToInt32(Query("SELECT COUNT(*) FROM aspnet_Users WHERE ApplicationName = @ApplicationName", p)[0].Rows[0][0]);
        }

        /// <summary>
        /// The status is 0 even for an unknown user, unlike the real procedure, which returns 1
        /// when the user name is not found.
        /// </summary>
        private int GetRolesForUser(Dictionary<string, object> p, List<Result> results)
        {
            results.AddRange(Query(@"SELECT r.RoleName FROM aspnet_UsersInRoles r
                INNER JOIN aspnet_Users u ON u.UserId = r.UserId
                WHERE u.ApplicationName = @ApplicationName AND u.UserName = @UserName ORDER BY r.RoleName", p));
            return 0;
        }

        private int IsUserInRole(Dictionary<string, object> p, List<Result> results)
        {
            if (!Exists("SELECT 1" + ByName, p))
                return 2;
            if (!Exists("SELECT 1 FROM aspnet_Roles WHERE ApplicationName = @ApplicationName AND RoleName = @RoleName", p))
                return 3;
            return Exists(@"SELECT 1 FROM aspnet_UsersInRoles r INNER JOIN aspnet_Users u ON u.UserId = r.UserId
                WHERE u.ApplicationName = @ApplicationName AND u.UserName = @UserName AND r.RoleName = @RoleName", p) ? 1 : 0;
        }
    }
}
