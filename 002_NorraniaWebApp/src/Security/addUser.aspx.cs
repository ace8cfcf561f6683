/*
 * After the CreateUserWizard creates a user, redirects to Default.aspx instead of showing the
 * wizard's completion step.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Norrania.WebApp.Security
{
    public partial class addUser : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void createUser_CreatedUser(object sender, EventArgs e)
        {
            Response.Redirect("~/Default.aspx");
        }
    }
}
