/*
 * Gives the SQL repositories the ProjectsDb connection string, read from the Azure role
 * configuration when IsOnAzure is true and from the application config file otherwise.
 */
using System.Configuration;
using Microsoft.WindowsAzure;
using Microsoft.WindowsAzure.ServiceRuntime;

namespace Norrania.Repositories.SqlClient
{
    public class RepositoryBase
    {
        #region Fields
        private bool isOnAzure;
        #endregion Fields

        #region Properties
        public bool IsOnAzure { get { return isOnAzure; } set { isOnAzure = value; }}
        public string ConnectionString
        {
            get
            {
                // Evaluated on every access, so a change to IsOnAzure takes effect on the next
                // repository call; IsOnAzure starts as false.
                return IsOnAzure
                    ? RoleEnvironment.GetConfigurationSettingValue("ProjectsDb")
                    : ConfigurationManager.ConnectionStrings["ProjectsDb"].ConnectionString;
            }
        }
        #endregion Properties
    }
}
