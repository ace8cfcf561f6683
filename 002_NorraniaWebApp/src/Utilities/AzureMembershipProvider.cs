using System;
using System.Configuration;
using System.Reflection;
using System.Web.Security;
using Microsoft.WindowsAzure.ServiceRuntime;

namespace Norrania.WebApp.Utilities
{
    /// <summary>
    /// Membership provider that stores users in the database named by the "ProjectsDb" role setting
    /// instead of a web.config connection string.
    /// </summary>
    public class AzureMembershipProvider : SqlMembershipProvider
    {
        public override void Initialize(string name, System.Collections.Specialized.NameValueCollection config)
        {
            // Invoke the base class's Initialize() method
            base.Initialize(name, config);

            // Make sure this provider is configured for Windows Azure
            if (!RoleEnvironment.IsAvailable)
                throw new NotSupportedException("AzureMembershipProvider est seulement disponible dans un environnement Azure");

            // Update the private connection string field in the base class
            // to be the SQL Azure connection string.
            FieldInfo connectionStringField = GetType().BaseType.GetField("_sqlConnectionString", BindingFlags.Instance | BindingFlags.NonPublic);
            // The base Initialize must run first; it would otherwise set the field from config
            // again. .NET names the field _sqlConnectionString (a string); Mono names it
            // connectionString (a ConnectionStringSettings).
            if (connectionStringField != null)
                connectionStringField.SetValue(this, RoleEnvironment.GetConfigurationSettingValue("ProjectsDb"));
            else
                GetType().BaseType.GetField("connectionString", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(this, new ConnectionStringSettings("ProjectsDb", RoleEnvironment.GetConfigurationSettingValue("ProjectsDb"), "System.Data.SqlClient"));
        }
    }
}
