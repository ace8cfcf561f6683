/*
 * Edits users' project memberships. A drop-down lists every non-admin user, and a grid shows all
 * projects with a check box marking those the selected user belongs to. Changing the selection
 * rebuilds the grid, and toggling a box adds or removes that single membership at once, reporting
 * the outcome in the info label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Norrania.Entities;
using Norrania.Services;

namespace Norrania.WebApp.Security
{
    public partial class addUserProject : System.Web.UI.Page
    {
        /// <summary>
        /// ASP.NET creates a new page object per request, so this service instance is not shared
        /// between requests.
        /// </summary>
        private readonly ProjectService _projectService = new ProjectService(true);

        protected void Page_Load(object sender, EventArgs e)
        {
            if(!IsPostBack)
                BindDatas();
        }

        private void BindDatas()
        {
            // Admin-role users are filtered out, with one role lookup per user.
            var users = System.Web.Security.Membership.GetAllUsers().Cast<System.Web.Security.MembershipUser>().Where(user => !System.Web.Security.Roles.IsUserInRole(user.UserName, "admin")).ToList();
            cbUsers.DataSource = users;
            cbUsers.DataBind();
            if(users.Count > 0)
            {
                cbUsers.SelectedIndex = 0;
                // Setting SelectedIndex in code raises no change event, so the handler is called
                // directly to show the first user's projects.
                cbUsers_SelectedIndexChanged(null, EventArgs.Empty);
            }
        }

        protected void cbUsers_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbUsers.SelectedIndex == -1)
                return;
            //On charge les projets de cet utilisateur
            var userId = Guid.Parse(cbUsers.SelectedValue);
            var projects = _projectService.GetUserProjects(userId);
            var allProjects = _projectService.LoadAll();
            var selectedProjects = new List<SelectedProject>();
            foreach (AzureSyncProject project in allProjects)
            {
                selectedProjects.Add(new SelectedProject
                {
                    FriendlyName = project.FriendlyName,
                    ProjectId = project.Id,
                    IsSelected = projects.Any(prj => prj.Id == project.Id),
                });
            }
            gv.DataSource = selectedProjects;
            gv.DataBind();
        }

        public class SelectedProject {
            public Guid ProjectId { get; set; }
            public string FriendlyName { get; set; }
            public bool IsSelected { get; set; }
        }
        protected void CheckBox1_CheckedChanged(object sender, EventArgs e)
        {
            var cb = sender as CheckBox;
            var ourRow = cb.NamingContainer as GridViewRow;
            // The project id comes from the grid's data keys and the name from the row's label;
            // Guid.Parse on the drop-down value throws unless it is a Guid.
            var projectId = (Guid)gv.DataKeys[ourRow.DataItemIndex].Value;
            var projectName = (ourRow.FindControl("lblProjectName") as Label).Text;

            // A false return from the service yields the failure message rather than an exception.
            var userId = Guid.Parse(cbUsers.SelectedValue);
            if(cb.Checked)
            {
                if(_projectService.AddUserToProject(userId, projectId))
                {
                    lblInfos.Text = string.Format("L'utilisateur {0} a été ajouté au projet {1}", cbUsers.SelectedItem, projectName);
                }else
                {
                    lblInfos.Text = string.Format("Impossible d'ajouter l'utilisateur {0} au projet {1}", cbUsers.SelectedItem, projectName);
                }
            }
            else
            {
                if(_projectService.RemoveUserFromProject(userId, projectId))
                {
                    lblInfos.Text = string.Format("L'utilisateur {0} a été enlevé du projet {1}", cbUsers.SelectedItem, projectName);
                }else
                {
                    lblInfos.Text = string.Format("Impossible d'enlever l'utilisateur {0} du projet {1}", cbUsers.SelectedItem, projectName);
                }
            }

        }
    }
}
