namespace Norrania.WebApp
{
    public partial class _Default
    {
        protected global::System.Web.UI.WebControls.LoginView HeadLoginView;
    }
}
