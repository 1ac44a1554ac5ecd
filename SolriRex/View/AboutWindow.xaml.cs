/*
 * About dialog that logs its creation, closes itself on a "CloseWindow" notification sent with the
 * "About" token, and hands clicked hyperlinks to the system to open.
 */
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Navigation;
using GalaSoft.MvvmLight.Messaging;
using log4net;

namespace SolriRex.View
{
	/// <summary>
	/// Interaction logic for AboutWindow.xaml
	/// </summary>
	public partial class AboutWindow
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public AboutWindow()
		{
			InitializeComponent();

			RegisterNotificationHandlers();

			log.Debug("About window created");
		}

		private void RegisterNotificationHandlers()
		{
			// Only notifications sent with the "About" token reach this handler.
			Messenger.Default.Register<NotificationMessage>(this, "About", NotificationHandler);
		}

		private void NotificationHandler(NotificationMessage message)
		{
			log.Debug("[AboutUI] Received:" + message.Notification);

			if (message.Notification == "CloseWindow")
			{
				// Unregistering before Close stops the messenger from targeting the closed window.
				Messenger.Default.Unregister<NotificationMessage>(this, "About", NotificationHandler);
				Close();
			}
		}

		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
			// Marking the event handled stops the default in-window navigation.
			e.Handled = true;
		}
	}
}
