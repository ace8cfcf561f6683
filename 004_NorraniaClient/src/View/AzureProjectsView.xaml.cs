using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorraniaClient.View
{
    /// <summary>
    /// Interaction logic for AzureProjectsView.xaml
    /// </summary>
    public partial class AzureProjectsView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AzureProjectsView"/> class.
        /// </summary>
        public AzureProjectsView()
        {
            InitializeComponent();
        }

        private void grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // State name must match the XAML's VisualState; a mismatch makes GoToState quietly
            // return false.
            VisualStateManager.GoToState(this, "Expanded", true);
        }

        private void grid_MouseLeave(object sender, MouseEventArgs e)
        {
            // Passing true lets any defined transitions animate the collapse.
            VisualStateManager.GoToState(this, "Collapsed", true);
        }
    }
}
