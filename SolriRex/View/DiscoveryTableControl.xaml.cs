/*
 * Code-behind that listens for notifications under the token "DiscoveryVM" and turns them into
 * message boxes. A grid-clear request is answered with a "ClearGrid" notification under
 * "DiscoveryView", but only after the user confirms. Checking or unchecking a row checkbox asks
 * the DataContext, which must be a DiscoveryTableViewModel, to refresh its header check state.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using SolriRex.ViewModel;

namespace SolriRex.View {
    /// <summary>
    /// Interaction logic for DiscoveryTableControl.xaml
    /// </summary>
    public partial class DiscoveryTableControl : UserControl {

        /// <summary>
        /// A logger named after the declaring type, used for debug traces of received
        /// notifications.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        public DiscoveryTableControl() {
            InitializeComponent();
            RegisterNotificationHandlers();
        }

        private void RegisterNotificationHandlers() {
            // Registered with this control as the recipient; the token limits delivery to messages
            // sent with "DiscoveryVM".
            Messenger.Default.Register<NotificationMessage>(this, "DiscoveryVM", NotificationHandler);
        }

        private void NotificationHandler(NotificationMessage message) {
            log.Debug("[DiscoveryView] Received: " + message.Notification);

            // Notification texts that match no case are ignored.
            switch (message.Notification) {
                case "RequestGridClear":
                    RequestGridClear();
                    break;
                case "SaveGatewaysNotSelected":
                    // The text is looked up by key for the current thread's culture, so it follows
                    // the active UI language.
                    string selectGatewayMessage = SolriRex.Resources.Messages.ResourceManager.GetString("SelectGateway", System.Threading.Thread.CurrentThread.CurrentCulture);
                    MessageBox.Show(selectGatewayMessage, Helpers.AssemblyInformation.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                    break;
                case "CannotScan":
                    string notificationMessage = SolriRex.Resources.Messages.CannotScan;
                    MessageBox.Show(notificationMessage, Helpers.AssemblyInformation.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
                default:
                    break;
            }
        }

        private void RequestGridClear() {
            string clearGridMessage = SolriRex.Resources.Messages.ResourceManager.GetString("ClearGrid", System.Threading.Thread.CurrentThread.CurrentCulture);
            // Yes/No question; the answer decides whether the clear is passed on.
            MessageBoxResult result = MessageBox.Show(clearGridMessage, Helpers.AssemblyInformation.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes) {
                // Sent only on Yes; on No nothing is sent and the grid keeps its rows.
                Messenger.Default.Send(new NotificationMessage("ClearGrid"), "DiscoveryView");
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e) {
            // The as-cast yields null if the DataContext is of another type, and the next call
            // then throws.
            DiscoveryTableViewModel viewModel = DataContext as DiscoveryTableViewModel;
            viewModel.UpdateCheckHeader();
        }

        /// <summary>
        /// Does the same as the Checked handler, so the header is recomputed after either state
        /// change.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e) {
            DiscoveryTableViewModel viewModel = DataContext as DiscoveryTableViewModel;
            viewModel.UpdateCheckHeader();
        }
    }
}
