namespace Norrania.WebApp
{
    public partial class SiteMaster
    {
        protected global::System.Web.UI.WebControls.ContentPlaceHolder HeadContent;

        protected global::System.Web.UI.WebControls.LoginView HeadLoginView;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder MainContent;
    }
}
