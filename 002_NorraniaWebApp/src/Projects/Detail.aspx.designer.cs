namespace Norrania.WebApp.Projects
{
    public partial class Detail
    {
        protected global::System.Web.UI.WebControls.TextBox txtNom;

        protected global::System.Web.UI.WebControls.TextBox txtCompteAzure;

        protected global::System.Web.UI.WebControls.TextBox txtCle;

        protected global::System.Web.UI.WebControls.TextBox txtContainer;
    }
}
