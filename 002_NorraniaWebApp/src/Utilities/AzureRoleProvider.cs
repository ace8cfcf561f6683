using System;
using System.Reflection;
using System.Web.Security;
using Microsoft.WindowsAzure.ServiceRuntime;

namespace Norrania.WebApp.Utilities
{
    public class AzureRoleProvider : SqlRoleProvider
    {
        /// <summary>
        /// Role provider that reads roles from the database named by the "ProjectsDb" role setting.
        /// </summary>
        public override void Initialize(string name, System.Collections.Specialized.NameValueCollection config)
        {
            // Invoke the base class's Initialize() method
            base.Initialize(name, config);

            // Make sure this provider is configured for Windows Azure
            if (!RoleEnvironment.IsAvailable)
                throw new NotSupportedException("AzureRoleProvider est seulement disponible dans un environnement Azure");

            // Update the private connection string field in the base class
            // to be the SQL Azure connection string.
            FieldInfo connectionStringField = GetType().BaseType.GetField("_sqlConnectionString", BindingFlags.Instance | BindingFlags.NonPublic);
            // Runs after the base Initialize, which would otherwise set the private field from
            // config again; GetField returns null if the field is renamed.
            connectionStringField.SetValue(this, RoleEnvironment.GetConfigurationSettingValue("ProjectsDb"));
        }
    }
}
