/*
 * Code-behind for a settings panel that turns messenger notifications into warning dialogs. On
 * construction it registers with the MVVM Light default messenger for plain NotificationMessage
 * objects sent with the token "SettingsSectionVM". Each recognised notification string is used as
 * a key into the Messages resources, looked up for the current thread's culture. The result is
 * shown in an OK-only warning box titled with the product name from AssemblyInformation.
 */
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using System.Reflection;

namespace SolriRex.View
{
    /// <summary>
    /// Interaction logic for SettingsSectionControl.xaml
    /// </summary>
    public partial class SettingsSectionControl : UserControl
    {
        // Log object
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public SettingsSectionControl()
        {
            this.InitializeComponent();

            // Register for notifications
            this.RegisterNotificationHandlers();



        }

        /// <summary>
        /// Register for notifications
        /// </summary>
        private void RegisterNotificationHandlers()
        {
            // Register for string notifications from status bar VM
            Messenger.Default.Register<NotificationMessage>(this, "SettingsSectionVM",
                                                                     this.NotificationHandler);
        }

        /// <summary>
        /// Notification handler for strings
        /// </summary>
        /// <param name="message"></param>
        private void NotificationHandler(NotificationMessage message)
        {
            // Every incoming notification is logged at debug level before dispatch, including ones
            // the switch then ignores.
            log.Debug("[SettingsSectionView] Received message: " + message.Notification);
            // Each case string matches its resource name exactly; for example "SaveEqualGateways"
            // shows the Messages entry of the same name. If one side is renamed,
            // ResourceManager.GetString finds nothing and returns null, so the dialog would have
            // no text.
            switch (message.Notification)
            {
                case "SaveNoGateways":
                    {
                        // Show message
                        string message_text = SolriRex.Resources.Messages.ResourceManager.GetString("SaveNoGateways", System.Threading.Thread.CurrentThread.CurrentCulture);
                        // MessageBox.Show is modal, and the messenger delivers synchronously, so
                        // the Send call that raised this message does not return until the user
                        // presses OK.
                        MessageBox.Show(message_text,
                                        Helpers.AssemblyInformation.ProductName,
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Warning);
                        break;
                    }
                case "SaveIncorrectGateways":
                    {
                        // Show message
                        string message_text = SolriRex.Resources.Messages.ResourceManager.GetString("SaveIncorrectGateways", System.Threading.Thread.CurrentThread.CurrentCulture);
                        MessageBox.Show(message_text,
                                        Helpers.AssemblyInformation.ProductName,
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Warning);
                        break;
                    }

                case "SaveEqualGateways":
                    {
                        // Show message
                        string message_text = SolriRex.Resources.Messages.ResourceManager.GetString("SaveEqualGateways", System.Threading.Thread.CurrentThread.CurrentCulture);
                        MessageBox.Show(message_text,
                                        Helpers.AssemblyInformation.ProductName,
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Warning);
                        break;
                    }

                case "SaveEmptyNetworkName":
                    {
                        // Show message
                        string message_text = SolriRex.Resources.Messages.ResourceManager.GetString("SaveEmptyNetworkName", System.Threading.Thread.CurrentThread.CurrentCulture);
                        MessageBox.Show(message_text,
                                        Helpers.AssemblyInformation.ProductName,
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Warning);
                        break;
                    }

                case "SaveEmptyNetworkPassword":
                    {
                        // Show message
                        string message_text = SolriRex.Resources.Messages.ResourceManager.GetString("SaveEmptyNetworkPassword", System.Threading.Thread.CurrentThread.CurrentCulture);
                        MessageBox.Show(message_text,
                                        Helpers.AssemblyInformation.ProductName,
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Warning);
                        break;
                    }

                // Any other notification arriving on this token is ignored after the debug log
                // above.
                default:
                    {
                        break;
                    };
            }
        }
    }
}
