/*
 * Handles account creation. On load, the ReturnUrl query value becomes the wizard's continue
 * target only if it is a relative local URL. After the wizard creates a user, the handler signs
 * that user in with a non-persistent cookie and redirects to that target, or to the site root.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Norrania.WebApp.Account
{
    public partial class Register : System.Web.UI.Page
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
            string returnUrl = Request.QueryString["ReturnUrl"];
            RegisterUser.ContinueDestinationPageUrl = IsLocalUrl(returnUrl) ? returnUrl : null;
        }

        private static bool IsLocalUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
                return false;
            // Rejects protocol-relative forms such as "//host" or "/\host" and leading
            // backslashes, which browsers can treat as another host even though they parse as
            // relative URIs.
            if (url.StartsWith("//", System.StringComparison.Ordinal)
                || url.StartsWith("/\\", System.StringComparison.Ordinal)
                || url.StartsWith("\\", System.StringComparison.Ordinal))
                return false;
            return System.Uri.IsWellFormedUriString(url, System.UriKind.Relative);
        }

        protected void RegisterUser_CreatedUser(object sender, System.EventArgs e)
        {
            FormsAuthentication.SetAuthCookie(RegisterUser.UserName, createPersistentCookie: false);

            string continueUrl = RegisterUser.ContinueDestinationPageUrl;
            if (string.IsNullOrEmpty(continueUrl) || !IsLocalUrl(continueUrl))
            {
                continueUrl = "~/";
            }
            Response.Redirect(continueUrl);
        }
    }
}
