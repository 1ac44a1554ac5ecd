/*
 * A dialog that creates its own view model and closes itself when a "CloseRequest" notification
 * arrives under the token "RebootWindow". Any close attempt is cancelled while the view model's
 * IsEnabled is false.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using SolriRex.ViewModel;

namespace SolriRex.View {
    /// <summary>
    /// Interaction logic for RebootWindow.xaml
    /// </summary>
    public partial class RebootWindow : Window {

        public RebootWindow() {
            InitializeComponent();
            RegisterNotificationHandlers();
            DataContext = new RebootWindowViewModel();     // shortcut to VM
        }

        private void RegisterNotificationHandlers() {
            Messenger.Default.Register<NotificationMessage>(this, "RebootWindow", NotificationHandler);
        }

        private void NotificationHandler(NotificationMessage message) {
            switch (message.Notification) {
                case "CloseRequest":
                    // Close is invoked synchronously through the application dispatcher at Send
                    // priority, so it runs on the UI thread even when the message comes from
                    // another thread.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new Action(() => Close()));
                    break;
                default:
                    break;
            }
        }


        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            RebootWindowViewModel viewModel = DataContext as RebootWindowViewModel;

            // This handler also runs for closes started by "CloseRequest", so those are cancelled
            // too while IsEnabled is false.
            if (!viewModel.IsEnabled) {
                e.Cancel = true;
            }
        }

        private void IntegerUpDown_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            
        }

        private void IntegerUpDown_TextInput(object sender, System.Windows.Input.TextCompositionEventArgs e) {

        }
    }
}
