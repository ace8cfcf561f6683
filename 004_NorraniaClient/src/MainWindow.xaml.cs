/*
 * Hosts the application's views and its tray icon, and reacts to messenger messages instead of
 * direct calls. The constructor registers handlers for log lines, Yes/No confirmations, a boolean
 * property change and navigation, then sends a first navigation to the Azure projects view. While
 * an AzureSyncProjectViewModel reports IsWorking as true, a 500 ms DispatcherTimer swaps the tray
 * icon between two images; false stops it and restores the still icon. The tray menu item brings
 * the window back, and minimizing removes it from the taskbar.
 */
namespace NorraniaClient {
    using System;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;
    using GalaSoft.MvvmLight.Messaging;
    using Resources;
    using NorraniaClient.Messaging;
    using NorraniaClient.View;
    using NorraniaClient.ViewModel;
	using System.Diagnostics;

    public partial class MainWindow : Window {

        /// <summary>
        /// Drives the tray animation; started and stopped only by IsWorkingPropertyChanged, ticking
        /// on the UI thread.
        /// </summary>
        private readonly DispatcherTimer _timer;
        /// <summary>
        /// Frame counter for the animation; 0 before the first tick, then always 1 or 2.
        /// </summary>
        private int _currentIcon;
        /// <summary>
        /// Captured in the constructor, so it belongs to the thread that built the window; used to
        /// push timer changes back to it.
        /// </summary>
        private readonly SynchronizationContext _syncContext;

        /// <summary>
        /// The view currently shown; null until the first NavigateToMessage is handled.
        /// </summary>
        private UserControl ActiveControl {
            get;
            set;
        }

        public MainWindow() {
            this.InitializeComponent();

            // Les lignes du journal (Trace, transmises par WpfListener) arrivent de tous les threads.
            Messenger.Default.Register<AddLogMessage>(this,
                message => this.Dispatcher.BeginInvoke(new Action(() =>
                    this.lbLog.Items.Add(string.Format("{0:T} [{1}] {2}", DateTime.Now, message.Category, message.LogMessage)))));
            // Demande de confirmation : la réponse Oui/Non est rendue à l'émetteur.
            Messenger.Default.Register<ShowDialogMessage>(this,
                message => message.ProcessCallback(MessageBox.Show(this, message.Content, this.Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes));

			Trace.WriteLine(ResourceLocalizer.Current["MainWindow_Demarrage"], "Verbose");

            // Pour pouvoir changer l'interface à partir d'un Thread non pricipal
            this._syncContext = SynchronizationContext.Current;

            //on prépare le timer qui changera l'icone du tray pour simuler une animation
            this._timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 500) };
            // The timer must exist before the property-change handler below is registered, since
            // that handler starts and stops it.
            this._timer.Tick += this.TimerTick;

            //on enregistre les messages
            Messenger.Default.Register<PropertyChangedMessage<bool>>(this,
                message => this.IsWorkingPropertyChanged(message));
            // Registered before the Send at the end of the constructor; the messenger does not
            // queue messages, so a later registration would miss the initial navigation.
            Messenger.Default.Register<NavigateToMessage>(this,
                message => {
                    if(this.ActiveControl != null) {
                        // Kill visible control.
                        this.ActiveControl.Visibility = Visibility.Collapsed;
                    }

                    // Define visible control.
                    switch(message.View) {
                        case ApplicationView.AzureProjectsView: {
                            this.ActiveControl = this.azureProjectsView;
                        }
                        break;

                        case ApplicationView.AccountEditorView: {
                            this.ActiveControl = this.editorView;
                        } break;

                        case ApplicationView.BrowserView: {
                            this.ActiveControl = this.browserView;
                        } break;

                        case ApplicationView.SettingsView: {
                            this.ActiveControl = this.settingsView;
                        } break;

                        // When this throws, the previous control is already collapsed and
                        // ActiveControl still points to it, so no view remains visible.
                        default: {
                            throw new ArgumentException("message");
                        }
                    }

                    // Show visible control.
                    this.ActiveControl.Visibility = Visibility.Visible;
                });

            // Envoi d'un message d'information pour signifier un point d'entrée.
            // Toutes les vues doivent répondre à ce message.
            Messenger.Default.Send(new NavigateToMessage(ApplicationView.AzureProjectsView));
        }

        /// <summary>
        /// Only reacts to IsWorking changes from a sender whose exact type is
        /// AzureSyncProjectViewModel; subclasses and null messages are ignored.
        /// </summary>
        private void IsWorkingPropertyChanged(PropertyChangedMessage<bool> message) {
            if(message == null || message.Sender == null ||
               message.Sender.GetType() != typeof(AzureSyncProjectViewModel) || 
               message.PropertyName != WorkingViewModelBase.IsWorkingPropertyName) {
                return;
            }

            // Stopping resets the icon to NorraniaStill but leaves _currentIcon as it was, so the
            // next animation resumes from the following frame.
            Action<bool> action = delegate(bool newValue) {
                if(newValue) {
                    // start only if not already started
                    if(!this._timer.IsEnabled) {
                        this._timer.Start();
                    }
                } else {
                    this._timer.Stop();
                    this.MyNotifyIcon.IconSource = (ImageSource)Application.Current.Resources["NorraniaStill"];
                }
            };

            //si thread different
            if(Thread.CurrentThread.ManagedThreadId != Application.Current.Dispatcher.Thread.ManagedThreadId) {
                // Send blocks this thread until the UI thread has run the action; the new value
                // travels as the boxed state argument.
                this._syncContext.Send(d => action((bool)d), message.NewValue);
            } else {
                action(message.NewValue);
            }
        }

        private void TimerTick(object sender, EventArgs e) {
            // The counter cycles 1, 2, 1, 2. From 0 it goes to 1, then 2, and 3 resets to 1. Only
            // NorraniaW1 and NorraniaW2 are shown.
            this._currentIcon++;
            if(this._currentIcon == 3)
                this._currentIcon = 1;

            // The key is built from the counter, e.g. 2 gives "NorraniaW2".
            this.MyNotifyIcon.IconSource = (ImageSource)Application.Current.Resources[string.Format("NorraniaW{0}", this._currentIcon)];
        }

        //ouvre mainwindow
        private void MenuItem_Click(object sender, RoutedEventArgs e) {
            // Reached from the tray menu: shows, restores and focuses the window.
            if(!this.IsVisible)
                this.Show();

            if(this.WindowState == WindowState.Minimized)
                this.WindowState = WindowState.Normal;

            this.Activate();
            // Switching Topmost on and then off raises the window above others without leaving it
            // pinned on top.
            this.Topmost = true;  // important
            this.Topmost = false; // important
            this.Focus();
        }

        /// <summary>
        /// Hiding from the taskbar when minimized leaves the tray menu item as the way to bring the
        /// window back.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e) {
            if(this.WindowState == WindowState.Minimized)
                this.ShowInTaskbar = false;
            else
                this.ShowInTaskbar = true;
        }
    }
}
