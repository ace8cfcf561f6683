/*
 * Tests the web site end to end through WebSite. It covers registration and where it redirects,
 * sign-in and password change, and who may see the project list, a project's detail and the admin
 * security pages. Projects go straight into the database through ProjectService, and users are
 * made admin through SQL. Each check then reads the HTML or the address reached after redirects.
 * Every test uses new user names and Guid-marked project names, so the shared site and database
 * need no cleanup. The page text "Se déconnecter" is taken as the mark of a signed-in session.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Norrania.Entities;
using Norrania.Services;
using Xunit;

namespace Norrania.Tests
{
    /// <summary>
    /// Over HTTP, against the site that the test script starts behind nginx.
    /// </summary>
    public class WebSiteTest
    {
        /// <summary>
        /// Every test registers with this password, and registration must succeed with it for the
        /// rest of each test to run.
        /// </summary>
        private const string Password = "Secret!1";

        /// <summary>
        /// Each SharedKey is unique, so a page can be searched for this project's key alone.
        /// </summary>
        private static AzureSyncProject Publish(string friendlyName)
        {
            var project = new AzureSyncProject
            {
                Id = Guid.NewGuid(),
                FriendlyName = friendlyName,
                AccountName = "compte",
                SharedKey = "cle-" + Guid.NewGuid().ToString("N"),
                ContainerName = "conteneur"
            };
            // The project is written to the database that the site reads, so the pages below can
            // show it.
            new ProjectService(true).PublishProject(project);
            return project;
        }

        [Fact]
        public void RegisterSignsTheUserInAndSendsHimHome()
        {
            string userName = WebSite.NewUserName();

            WebSite site = WebSite.Register(userName, Password);

            // Registration ends at the site root with the new user signed in.
            Assert.Equal("/", site.Uri.AbsolutePath);
            Assert.Contains(userName, site.Html);
            Assert.Contains("Se déconnecter", site.Html);
        }

        [Fact]
        public void RegisterFollowsOnlyALocalReturnUrl()
        {
            // The login page hands its ReturnUrl on to the register link in its encoded form.
            var site = new WebSite().Get("Account/Login.aspx?ReturnUrl=" + WebUtility.UrlEncode("http://ailleurs.exemple/"));
            Assert.Contains("Register.aspx?ReturnUrl=http%3a%2f%2failleurs.exemple%2f", site.Html);
            // The same WebSite is reused, so the register page is loaded before CreateUser posts
            // its form.
            site.Get("Account/Register.aspx?ReturnUrl=" + WebUtility.UrlEncode("http://ailleurs.exemple/"))
                .CreateUser(WebSite.NewUserName(), Password);

            // The off-site ReturnUrl is ignored, and the user stays on the site host, at the root.
            Assert.Equal("127.0.0.1", site.Uri.Host);
            Assert.Equal("/", site.Uri.AbsolutePath);
        }

        [Fact]
        public void LogInThenChangeThePasswordThenLogInWithTheNewOne()
        {
            string userName = WebSite.NewUserName();
            WebSite.Register(userName, Password);

            // A wrong password leaves the visitor signed out, and signing in again on the same
            // WebSite then works.
            var site = new WebSite().SignIn(userName, "Mauvais!1");
            Assert.DoesNotContain("Se déconnecter", site.Html);
            site.SignIn(userName, Password);
            Assert.Contains("Se déconnecter", site.Html);

            site.Get("Account/ChangePassword.aspx");
            site.Post(new Dictionary<string, string>
            {
                { site.Field("CurrentPassword"), Password },
                { site.Field("$NewPassword"), "Nouveau!2" },
                { site.Field("ConfirmNewPassword"), "Nouveau!2" }
            }, site.Field("ChangePasswordPushButton"));
            // The success step has a continue button, and posting it leads to
            // ChangePasswordSuccess.aspx.
            site.Post(new Dictionary<string, string>(), site.Field("ContinuePushButton"));
            Assert.EndsWith("/Account/ChangePasswordSuccess.aspx", site.Uri.AbsolutePath);

            Assert.Contains("Se déconnecter", new WebSite().SignIn(userName, "Nouveau!2").Html);
            // New WebSite instances carry no cookie from earlier sign-ins, so only the new
            // password signs in and the old one fails.
            Assert.DoesNotContain("Se déconnecter", new WebSite().SignIn(userName, Password).Html);
        }

        [Fact]
        public void ChangePasswordIsForSignedInUsersOnly()
        {
            // An anonymous visitor is redirected to the login page.
            Assert.EndsWith("/Account/Login.aspx", new WebSite().Get("Account/ChangePassword.aspx").Uri.AbsolutePath);
        }

        [Fact]
        public void TheListShowsAnonymousNothingAUserHisProjectsAndAnAdminAll()
        {
            AzureSyncProject mine = Publish("Mien " + Guid.NewGuid());
            AzureSyncProject other = Publish("Autre " + Guid.NewGuid());
            string userName = WebSite.NewUserName();
            WebSite user = WebSite.Register(userName, Password);
            // The membership is added straight in the database, using the user id read through
            // SQL.
            new ProjectService(true).AddUserToProject(WebSite.UserId(userName), mine.Id);
            string adminName = WebSite.NewUserName();
            WebSite admin = WebSite.Register(adminName, Password);
            WebSite.MakeAdmin(adminName);

            // The anonymous list contains no link to any detail page.
            Assert.DoesNotContain("Detail.aspx", new WebSite().Get("Projects/Lists.aspx").Html);
            user.Get("Projects/Lists.aspx");
            Assert.Contains(mine.FriendlyName, user.Html);
            Assert.DoesNotContain(other.FriendlyName, user.Html);
            admin.Get("Projects/Lists.aspx");
            Assert.Contains(mine.FriendlyName, admin.Html);
            Assert.Contains(other.FriendlyName, admin.Html);
        }

        [Fact]
        public void TheDetailShowsAMemberTheKeyAndSendsAnyoneElseToTheList()
        {
            AzureSyncProject project = Publish("Détail " + Guid.NewGuid());
            string memberName = WebSite.NewUserName();
            WebSite member = WebSite.Register(memberName, Password);
            new ProjectService(true).AddUserToProject(WebSite.UserId(memberName), project.Id);
            WebSite stranger = WebSite.Register(WebSite.NewUserName(), Password);

            member.Get("Projects/Detail.aspx?id=" + project.Id);
            // Only a member sees the key; a registered stranger and an anonymous visitor are both
            // sent to the list, without the key.
            Assert.Contains(project.SharedKey, member.Html);
            stranger.Get("Projects/Detail.aspx?id=" + project.Id);
            Assert.EndsWith("/Projects/Lists.aspx", stranger.Uri.AbsolutePath);
            Assert.DoesNotContain(project.SharedKey, stranger.Html);
            Assert.EndsWith("/Projects/Lists.aspx", new WebSite().Get("Projects/Detail.aspx?id=" + project.Id).Uri.AbsolutePath);
        }

        [Fact]
        public void AnAdminAddsAUserAndPutsHimIntoAProject()
        {
            AzureSyncProject project = Publish("Admin " + Guid.NewGuid());
            string adminName = WebSite.NewUserName();
            WebSite admin = WebSite.Register(adminName, Password);
            WebSite.MakeAdmin(adminName);
            string userName = WebSite.NewUserName();

            // CreateUser fills the same wizard that Register uses, and the admin's own session is
            // kept, as their name is still on the page.
            admin.Get("Security/addUser.aspx").CreateUser(userName, Password);
            Assert.Contains(adminName, admin.Html);
            Assert.Contains("Se déconnecter", new WebSite().SignIn(userName, Password).Html);

            Guid userId = WebSite.UserId(userName);
            admin.Get("Security/addUserProject.aspx");
            // Choosing the user in cbUsers raises its post-back, which reloads the page with the
            // project checkboxes for that user.
            admin.Post(new Dictionary<string, string> { { admin.Field("cbUsers"), userId.ToString() } }, eventTarget: admin.Field("cbUsers"));
            string checkBox = CheckBoxOf(admin, project);
            // Checking the project's box raises its post-back, which adds the membership. The
            // message is compared after HTML decoding, since the page may encode its names and
            // accented text.
            admin.Post(new Dictionary<string, string> { { checkBox, "on" } }, eventTarget: checkBox);
            Assert.Contains(string.Format("L'utilisateur {0} a été ajouté au projet {1}", userName, project.FriendlyName), WebUtility.HtmlDecode(admin.Html));
            Assert.True(new ProjectService(true).IsUserInProject(userId, project.Id));

            // A null value leaves the box out of the body, as if unchecked, so the same post-back
            // removes the membership.
            admin.Post(new Dictionary<string, string> { { checkBox, null } }, eventTarget: checkBox);
            Assert.Contains(string.Format("L'utilisateur {0} a été enlevé du projet {1}", userName, project.FriendlyName), WebUtility.HtmlDecode(admin.Html));
            Assert.False(new ProjectService(true).IsUserInProject(userId, project.Id));
        }

        private static string CheckBoxOf(WebSite site, AzureSyncProject project)
        {
            // Finds the project's name and then the last "<tr" before it. The field ending in
            // CheckBox1 between the row start and the name is this project's checkbox, so the
            // checkbox must come before the name in its row.
            int label = site.Html.IndexOf(project.FriendlyName, StringComparison.Ordinal);
            string row = site.Html.Substring(site.Html.LastIndexOf("<tr", label, StringComparison.Ordinal), label - site.Html.LastIndexOf("<tr", label, StringComparison.Ordinal));
            return System.Text.RegularExpressions.Regex.Match(row, "name=\"([^\"]*CheckBox1)\"").Groups[1].Value;
        }

        [Fact]
        public void AUserWhoIsNotAdminCannotOpenTheSecurityPages()
        {
            WebSite user = WebSite.Register(WebSite.NewUserName(), Password);

            // A signed-in user who is not an admin is sent to the login page for both security
            // pages.
            Assert.EndsWith("/Account/Login.aspx", user.Get("Security/addUser.aspx").Uri.AbsolutePath);
            Assert.EndsWith("/Account/Login.aspx", user.Get("Security/addUserProject.aspx").Uri.AbsolutePath);
        }
    }
}
