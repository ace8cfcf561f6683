// Stand-in for Microsoft.WindowsAzure.ServiceRuntime (the Azure role runtime), which does not run
// here. It plays the role host: the role's settings are read from environment variables.
using System;

namespace Microsoft.WindowsAzure.ServiceRuntime
{
    public static class RoleEnvironment
    {
        public static bool IsAvailable
        {
            get { return true; }
        }

        public static string GetConfigurationSettingValue(string configurationSettingName)
        {
            string value = Environment.GetEnvironmentVariable(configurationSettingName);
            if (value == null)
                throw new InvalidOperationException(string.Format("Paramètre de rôle introuvable : {0}", configurationSettingName));
            return value;
        }
    }
}
