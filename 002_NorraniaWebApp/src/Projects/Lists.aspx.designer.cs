namespace Norrania.WebApp.Projects
{
    public partial class Lists
    {
        protected global::System.Web.UI.WebControls.GridView gv;
    }
}
