/*
 * Message asking a view to show a dialog whose text is the generic string content, together with a
 * callback for the dialog's nullable bool result.
 */
using System;
using GalaSoft.MvvmLight.Messaging;

namespace NorraniaClient.Messaging
{
    public class ShowDialogMessage: GenericMessage<string>
    {
        private Action<bool?> _callback;

        public ShowDialogMessage(string content, Action<bool?> callback) : base(content) {
            Callback = callback;
        }
        public ShowDialogMessage(object sender, string content, Action<bool?> callback) : base(sender, content) {
            Callback = callback;
        }
        public ShowDialogMessage(object sender, object target, string content, Action<bool?> callback) : base(sender, target, content) {
            Callback = callback;
        }
        public Action<bool?> Callback {
            get { return _callback; }
            private set { _callback = value; }
        }
        /// <summary>
        /// The receiver reports the dialog result here. With no callback nothing happens, and only
        /// a constructor can set the callback.
        /// </summary>
        public void ProcessCallback(bool? result) {
            if (Callback == null) return;
            Callback(result);
        }
    }
}
