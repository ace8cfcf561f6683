/*
 * Code-behind of the account editor view, which answers each SelectFolderMessage by showing a
 * Windows Forms folder picker and passing the chosen path to the message callback.
 */
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using NorraniaClient.Messaging;
using System;
using System.Windows.Forms;
namespace NorraniaClient.View
{
    public partial class AccountEditorView : System.Windows.Controls.UserControl
    {
        public AccountEditorView()
        {
            InitializeComponent();
            Messenger.Default.Register<SelectFolderMessage>(this, msg =>
                {
                    String filePath = null;
                    using (FolderBrowserDialog folderDialog = new FolderBrowserDialog())
                    {
                        if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            filePath = folderDialog.SelectedPath;
                        }
                    }
                    // This runs after the dialog has been disposed, and a cancelled dialog passes
                    // null.
                    msg.ProcessCallback(filePath);
                });
        }
    }
}
