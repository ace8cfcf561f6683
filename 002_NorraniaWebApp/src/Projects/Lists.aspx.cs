/*
 * On first load, binds the grid to every project for admin-role users and to the current user's
 * own projects for anyone else; anonymous visitors get an unbound grid.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Norrania.Entities;
using Norrania.Services;

namespace Norrania.WebApp.Projects
{
    public partial class Lists : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
                BindDatas();
        }

        private void BindDatas()
        {
            var membershipUser = System.Web.Security.Membership.GetUser();
            if (membershipUser == null)
                return;
            // This casts the provider key directly, so a key that is not a Guid throws here
            // instead of being skipped.
            var userId = (Guid)membershipUser.ProviderUserKey;

            var service = new ProjectService(true);
            if (User.IsInRole("admin"))
                gv.DataSource = service.LoadAll();
            else
                gv.DataSource = service.GetUserProjects(userId);
            gv.DataBind();
        }
    }
}
