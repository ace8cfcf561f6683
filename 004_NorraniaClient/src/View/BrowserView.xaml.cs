/*
 * Code-behind for a view whose button sends a navigation request through the shared MVVM Light
 * messenger rather than switching views itself.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using NorraniaClient.Messaging;

namespace NorraniaClient.View
{
    public partial class BrowserView
    {
        public BrowserView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Whatever recipient is registered for NavigateToMessage performs the view change.
            Messenger.Default.Send(new NavigateToMessage(ApplicationView.AzureProjectsView));
        }
    }
}
