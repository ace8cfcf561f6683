/*
 * Drives the ASP.NET Web Forms site over HTTP like a small browser. Each Get or Post sends one
 * request with the shared cookie jar and follows redirects. It then keeps the final Uri and Html,
 * which Field, Post and FormFields read in turn. Post rebuilds the form from the current Html, so
 * a page must be loaded before it is posted. The static helpers register users, make unique user
 * names, and read or change the membership tables directly through SQL.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Norrania.Tests
{
    /// <summary>
    /// A browser for the site that the test script starts (SITE_URL): it keeps its cookies,
    /// follows redirects, and posts a page's form back with its hidden fields and current values.
    /// </summary>
    public class WebSite
    {
        /// <summary>
        /// Every request of this instance shares the jar, so a sign-in cookie from one response
        /// goes out with the next; a new WebSite is a new anonymous browser.
        /// </summary>
        private readonly CookieContainer _cookies = new CookieContainer();

        /// <summary>
        /// The address reached after any redirects, which tests use to see where the site sent
        /// them.
        /// </summary>
        public Uri Uri { get; private set; }
        public string Html { get; private set; }

        public WebSite Get(string path)
        {
            // A relative path such as "Account/Login.aspx" is resolved against SITE_URL by the
            // usual Uri rules.
            return Send(new Uri(new Uri(Environment.GetEnvironmentVariable("SITE_URL")), path), null);
        }

        /// <summary>
        /// Posts the form: values are set (or, when null, left out) over those of the page; a
        /// control name with no submit button raises that control's post-back.
        /// </summary>
        public WebSite Post(IDictionary<string, string> values, string submit = null, string eventTarget = "")
        {
            var fields = FormFields();
            // __EVENTTARGET names the control whose post-back is raised, and an empty value means
            // a plain submit.
            fields["__EVENTTARGET"] = eventTarget;
            fields["__EVENTARGUMENT"] = "";
            foreach (var value in values)
                fields[value.Key] = value.Value;
            if (submit != null)
                fields[submit] = "submit";
            string body = string.Join("&", fields.Where(f => f.Value != null).Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value)));
            // The action of the first form tag, with &amp; turned back into &, is resolved against
            // the current Uri.
            return Send(new Uri(Uri, Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value.Replace("&amp;", "&")), body);
        }

        /// <summary>
        /// The full name of the one field whose name ends with this.
        /// </summary>
        public string Field(string endOfName)
        {
            // Distinct is needed because one name can appear on several tags. Single throws when
            // no name, or more than one, ends with the suffix, so callers pass "$Password" to tell
            // Password apart from ConfirmPassword.
            return Regex.Matches(Html, "name=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).Distinct()
                        .Single(name => name.EndsWith(endOfName, StringComparison.Ordinal));
        }

        public WebSite SignIn(string userName, string password)
        {
            return Get("Account/Login.aspx").Post(new Dictionary<string, string> { { Field("UserName"), userName }, { Field("Password"), password } }, Field("LoginButton"));
        }

        public static WebSite Register(string userName, string password)
        {
            return new WebSite().Get("Account/Register.aspx").CreateUser(userName, password);
        }

        /// <summary>
        /// Fills and posts the create-user wizard of the current page.
        /// </summary>
        public WebSite CreateUser(string userName, string password)
        {
            return Post(new Dictionary<string, string>
            {
                { Field("UserName"), userName },
                { Field("$Password"), password },
                { Field("ConfirmPassword"), password },
                { Field("Email"), userName + "@exemple.fr" }
            }, Field("StepNextButtonButton"));
        }

        public static string NewUserName()
        {
            return "u" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>
        /// The statement that the README gives to make a user admin, run on the SQL Server stand-in.
        /// </summary>
        public static void MakeAdmin(string userName)
        {
            // If the user name is unknown, the SELECT returns no rows and nothing is inserted,
            // without an error.
            Sql("INSERT INTO aspnet_UsersInRoles (UserId, RoleName) SELECT UserId, 'admin' FROM aspnet_Users WHERE UserName = @UserName", userName);
        }

        public static Guid UserId(string userName)
        {
            // If no row matches, ExecuteScalar returns null and this cast throws.
            return (Guid)Sql("SELECT UserId FROM aspnet_Users WHERE UserName = @UserName", userName);
        }

        private static object Sql(string sql, string userName)
        {
            using (var connection = new SqlConnection(Environment.GetEnvironmentVariable("ProjectsDb")))
            using (var command = new SqlCommand(sql, connection))
            {
                // The user name goes in as a parameter and never into the SQL text.
                command.Parameters.AddWithValue("@UserName", userName);
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        private Dictionary<string, string> FormFields()
        {
            // Builds what a browser would submit from the current Html. Submit inputs are skipped
            // so that only the chosen button is sent, and unchecked boxes and radios are left out.
            // A checked box with no value sends "on".
            var fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(Html, "<input[^>]*>"))
            {
                var attributes = Attributes(input.Value);
                string type, name, value;
                attributes.TryGetValue("type", out type);
                if (!attributes.TryGetValue("name", out name) || type == "submit")
                    continue;
                if ((type == "checkbox" || type == "radio") && !attributes.ContainsKey("checked"))
                    continue;
                fields[name] = attributes.TryGetValue("value", out value) ? value : (type == "checkbox" ? "on" : "");
            }
            // For each select, the option marked selected is sent, or else the first one, as a
            // browser does; a select with no options sends nothing.
            foreach (Match select in Regex.Matches(Html, "<select[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                var options = Regex.Matches(select.Groups[1].Value, "<option[^>]*>").Cast<Match>().Select(o => Attributes(o.Value)).ToList();
                var selected = options.FirstOrDefault(o => o.ContainsKey("selected")) ?? options.FirstOrDefault();
                if (selected != null)
                    fields[Attributes(select.Value)["name"]] = selected["value"];
            }
            return fields;
        }

        private static Dictionary<string, string> Attributes(string tag)
        {
            // Only the opening tag, up to its first '>', is read. An attribute counts only as a
            // \w+ name followed by a double-quoted value, and for a repeated name the first one
            // wins. Values are HTML-decoded, so &amp; becomes &.
            return Regex.Matches(tag.Substring(0, tag.IndexOf('>') + 1), "(\\w+)=\"([^\"]*)\"").Cast<Match>()
                        .GroupBy(m => m.Groups[1].Value).ToDictionary(g => g.Key, g => WebUtility.HtmlDecode(g.First().Groups[2].Value));
        }

        private WebSite Send(Uri uri, string body)
        {
            // A body makes the request a POST, and a null body makes it a GET.
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.CookieContainer = _cookies;
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // Post has already URL-encoded the body, so its UTF-8 bytes are plain ASCII.
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                using (Stream stream = request.GetRequestStream())
                    stream.Write(bytes, 0, bytes.Length);
            }
            // GetResponse throws WebException for an error status, so a page that fails makes the
            // test fail here.
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                Uri = response.ResponseUri;
                Html = reader.ReadToEnd();
            }
            // Returns the same instance so that calls chain, as in Get(...).Post(...).
            return this;
        }
    }
}
