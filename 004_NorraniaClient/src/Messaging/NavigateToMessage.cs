using GalaSoft.MvvmLight.Messaging;

namespace NorraniaClient.Messaging
{
    /// <summary>
    /// Provides message instances that describe a navigation.
    /// </summary>
    public class NavigateToMessage : MessageBase
    {
        /// <summary>
        /// Plain fields with no change notification; the message only carries data.
        /// </summary>
        private ApplicationView view;

        /// <summary>
        /// Not set by the constructor; it stays null unless the sender assigns it.
        /// </summary>
        private object argument;

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigateToMessage"/> class.
        /// </summary>
        /// <param name="view">The view.</param>
        public NavigateToMessage(ApplicationView view)
        {
            View = view;
        }

        /// <summary>
        /// Gets or sets the view.
        /// </summary>
        /// <value>The view.</value>
        public ApplicationView View
        {
            get
            {
                return this.view;
            }

            set
            {
                this.view = value;
            }
        }

        /// <summary>
        /// Gets or sets the argument.
        /// </summary>
        /// <value>The argument.</value>
        public object Argument
        {
            get
            {
                return this.argument;
            }

            set
            {
                this.argument = value;
            }
        }
    }
}
