/*
 * Code-behind for the tray icon control; it only loads its markup.
 */
namespace NorraniaClient {
    using System.Windows.Controls;
    
    public partial class norraniaTrayIcon : UserControl {
        public norraniaTrayIcon() {
            InitializeComponent();
        }
    }
}
