/*
 * Application class whose start, end, error and session handlers are all empty, so no
 * application-wide setup, per-session setup or error handling happens here.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;

namespace Norrania.WebApp
{
    public class Global : System.Web.HttpApplication
    {
        void Application_Start(object sender, EventArgs e)
        {

        }

        void Application_End(object sender, EventArgs e)
        {

        }

        void Application_Error(object sender, EventArgs e)
        {

        }

        void Session_Start(object sender, EventArgs e)
        {

        }

        void Session_End(object sender, EventArgs e)
        {

        }
    }
}
