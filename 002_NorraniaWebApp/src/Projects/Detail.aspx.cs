/*
 * Fills text boxes with one project's friendly name, account name, container name and shared key
 * on first load. BindDatas sends the visitor back to Lists.aspx in several cases: when nobody is
 * logged in, when the id query value is missing or not a Guid, when the user's provider key is not
 * a Guid, or when the user is neither a project member nor in the admin role.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Norrania.Services;

namespace Norrania.WebApp.Projects
{
    public partial class Detail : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
                BindDatas();
        }

        private void BindDatas()
        {
            var membershipUser = System.Web.Security.Membership.GetUser();
            // Response.Redirect(string) ends the response, so each failed check stops the method
            // here instead of falling through to the later steps.
            if (membershipUser == null)
                Response.Redirect("Lists.aspx");

            //Id passé en querystring?
            if (!Request.QueryString.AllKeys.Contains("id"))
            {
                Response.Redirect("Lists.aspx");
            }

            //on récupère l'Id utilisateur
            var userId = GetUserId();
            if (!userId.HasValue)
            {
                Response.Redirect("Lists.aspx");
            }

            //Id projet valide?
            Guid projectId;
            if (!Guid.TryParse(Request.QueryString["id"], out projectId))
            {
                Response.Redirect("Lists.aspx");
            }

            var service = new ProjectService(true);

            //l'utilisateur a les droits sur ce projet?
            if (!service.IsUserInProject(userId.Value, projectId) && !User.IsInRole("admin"))
            {
                Response.Redirect("Lists.aspx");
            }

            //On charge le projet
            var project = service.LoadById(projectId);
            txtCle.Text = project.SharedKey;
            txtCompteAzure.Text = project.AccountName;
            txtContainer.Text = project.ContainerName;
            txtNom.Text = project.FriendlyName;
        }

        private Guid? GetUserId()
        {
            var membershipUser = System.Web.Security.Membership.GetUser();
            if (membershipUser == null)
            {
                return null;
            }
            object userIdAsObject = membershipUser.ProviderUserKey;
            // ProviderUserKey is typed as object; a provider that keys users by anything other
            // than a Guid yields null here, and BindDatas turns that into a redirect.
            if (!(userIdAsObject is Guid)) return null;
            return (Guid) userIdAsObject;
        }
    }
}
