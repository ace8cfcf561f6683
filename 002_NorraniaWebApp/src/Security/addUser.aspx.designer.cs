namespace Norrania.WebApp.Security
{
    public partial class addUser
    {
        protected global::System.Web.UI.WebControls.CreateUserWizard createUser;
    }
}
