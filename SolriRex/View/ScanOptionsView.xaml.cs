/*
 * Code-behind for the scan options control that listens for notifications sent through the default
 * MvvmLight messenger with the token "ScanOptionsVM". The constructor registers the handler, and
 * CleanUp removes that same registration. A "BroadcastAddressNotSpecified" message produces a
 * localized warning box. Every other notification on that token is only logged.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using log4net;
using System.Reflection;
using GalaSoft.MvvmLight.Messaging;
using System.Threading;
using SolriRex.Resources;
using SolriRex.Helpers;

namespace SolriRex.View
{
    /// <summary>
    /// Interaction logic for ScanOptionsView.xaml
    /// </summary>
    public partial class ScanOptionsView : UserControl
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Constructors

        public ScanOptionsView()
        {
            InitializeComponent();

            // Messenger registration
            RegisterNotificationHandlers();
        }

        #endregion

        #region Methods

        public void CleanUp()
        {
            // Token and handler must match the ones used in RegisterNotificationHandlers, or this
            // registration is not the one removed.
            Messenger.Default.Unregister<NotificationMessage>(this, "ScanOptionsVM", NotificationHandler);
        }

        private void RegisterNotificationHandlers()
        {
            Messenger.Default.Register<NotificationMessage>(this, "ScanOptionsVM", NotificationHandler);
        }

        /// <summary>
        /// Handles notification events and does things based on them
        /// </summary>
        /// <param name="message"></param>
        private void NotificationHandler(NotificationMessage message)
        {
            log.Debug("[ScanOptions] Received message: " + message.Notification);

            switch (message.Notification)
            {
                case "BroadcastAddressNotSpecified":
                        // The text comes from the Messages resources in the current thread's
                        // culture.
                        string text = Messages.ResourceManager.GetString("BroadcastNeeded", Thread.CurrentThread.CurrentCulture);
                        MessageBox.Show(text, AssemblyInformation.ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    break;
                // Other notifications on this token, such as "ChangeTab", are ignored here.
                default:
                    break;
            }
        }
        #endregion
    }
}
