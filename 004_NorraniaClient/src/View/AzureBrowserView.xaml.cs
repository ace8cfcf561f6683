/*
 * Code-behind for the Azure browser view; it only loads its markup.
 */
namespace NorraniaClient.View {
    using System.Windows.Controls;
    
    public partial class AzureBrowserView : UserControl {
        public AzureBrowserView() {
			this.InitializeComponent();
        }
    }
}
