using System;
using GalaSoft.MvvmLight.Messaging;

namespace NorraniaClient.Messaging
{
    /// <summary>
    /// Asks the view for a folder; the callback receives the chosen path, or null when the user
    /// cancels.
    /// </summary>
    public class SelectFolderMessage : MessageBase
    {
        private readonly Action<string> _callback;

        public SelectFolderMessage(Action<string> callback)
        {
            _callback = callback;
        }

        public void ProcessCallback(string folder)
        {
            if (_callback == null) return;
            _callback(folder);
        }
    }
}
