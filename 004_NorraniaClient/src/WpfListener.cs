/*
 * Trace listener that forwards each trace write as an AddLogMessage through the default messenger,
 * keeping the category when one is given. Write and WriteLine behave the same, each sending one
 * message.
 */
using System.Diagnostics;
using GalaSoft.MvvmLight.Messaging;
using NorraniaClient.Messaging;

namespace NorraniaClient
{
    public class WpfListener: TraceListener
    {
        public override void Write(string message)
        {
            Messenger.Default.Send(new AddLogMessage(message));
        }
        public override void WriteLine(string message)
        {
            Messenger.Default.Send(new AddLogMessage(message));
        }
        public override void Write(string message, string category)
        {
            Messenger.Default.Send(new AddLogMessage(message, category));
        }
        public override void WriteLine(string message, string category)
        {
            Messenger.Default.Send(new AddLogMessage(message, category));
        }
    }
}
