/*
 * Closes this window or switches its tab control back to the first tab when a "CloseRequest" or
 * "ChangeTab" messenger notification arrives under the "SettingsWindow" or "ScanOptionsVM" token.
 * The handler is registered for both tokens once the XAML is loaded. When the window starts
 * closing, both registrations are removed and the embedded scan options view is cleaned up.
 */
using GalaSoft.MvvmLight.Messaging;
using log4net;
using System.Reflection;
using System.Windows;

namespace SolriRex.View
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public SettingsWindow()
        {
            InitializeComponent();
            RegisterNotificationHandlers();
        }

        private void RegisterNotificationHandlers()
        {
            // A message sent under either token reaches the same handler, so either sender can
            // close the window or change its tab.
            Messenger.Default.Register<NotificationMessage>(this, "SettingsWindow", NotificationHandler);
            Messenger.Default.Register<NotificationMessage>(this, "ScanOptionsVM", NotificationHandler );
        }

        private void NotificationHandler(NotificationMessage message)
        {
            log.Debug("[SettingsWindow] Received message: " + message.Notification);
            switch (message.Notification)
            {
                case ("CloseRequest"):
                    Close();
                    break;
                case ("ChangeTab"):
                    settingsTabControl.SelectedIndex = 0;
                    break;
            }
        }

        /// <summary>
        /// Closing removes both registrations, so messages sent after this are no longer handled by
        /// this window.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Messenger.Default.Unregister<NotificationMessage>(this, "SettingsWindow", NotificationHandler);
            Messenger.Default.Unregister<NotificationMessage>(this, "ScanOptionsVM", NotificationHandler);
            scanOptionsView.CleanUp();
        }
    }
}
