/*
 * Role entry point whose OnStart only defers to the base class.
 */
using System.Web;
using Microsoft.WindowsAzure.ServiceRuntime;

namespace Norrania.WebApp
{
    public class WebRole : RoleEntryPoint
    {
        public override bool OnStart()
        {
            return base.OnStart();
        }
    }
}
