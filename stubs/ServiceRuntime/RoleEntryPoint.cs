// Stand-in for Microsoft.WindowsAzure.ServiceRuntime (the Azure role runtime): the base class
// whose OnStart the Azure host calls when a role starts.
namespace Microsoft.WindowsAzure.ServiceRuntime
{
    public abstract class RoleEntryPoint
    {
        public virtual bool OnStart()
        {
            return true;
        }
    }
}
