namespace Norrania.WebApp.Security
{
    public partial class addUserProject
    {
        protected global::System.Web.UI.WebControls.DropDownList cbUsers;

        protected global::System.Web.UI.WebControls.GridView gv;

        protected global::System.Web.UI.WebControls.Label lblInfos;
    }
}
