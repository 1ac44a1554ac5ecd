/*
 * Code-behind for the main window that restores and saves its size, position and maximized flag
 * through application settings. It turns messenger notifications from the view models into
 * busy-state feedback, message boxes and reboot requests. Discovery messages move the window
 * between the None, Scanning and Saving states through SetBusyState, which stores busyReason and
 * drives progressIndicator. The indicator's BusyChanged event then enables or disables the child
 * view models and sets the taskbar progress. After a confirmed or partial save, the user can
 * choose to send a reboot on all interfaces.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using Business;
using Business.Managers;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using DORBETEC.Controls;
using SolriRex.Enums;
using SolriRex.Helpers;
using SolriRex.ViewModel;
using MessageBox = System.Windows.MessageBox;
using MessageBoxManager = System.Windows.Forms.MessageBoxManager;
using ProgressBar = System.Windows.Controls.ProgressBar;
using Size = System.Windows.Size;


namespace SolriRex.View
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Lower bounds for the window size, applied as MinWidth and MinHeight in the constructor.
		/// </summary>
		private static readonly double MinWidthValue = 565;
		private static readonly double MinHeightValue = 450;
		/// <summary>
		/// Reason for the current busy state. SetBusyState writes it, and
		/// progressIndicator_BusyChanged reads it to choose the scan-button and taskbar behaviour.
		/// </summary>
		private BusyState busyReason;

		public MainWindow()
		{
			InitializeComponent();
			// Tears down the view-model locator as the window closes.
			Closing += delegate
			           	{
			           		ViewModelLocator.Cleanup();
			           	};

			// The localized Yes/No captions are installed before any message box can be shown.
			InitMessageBoxHelper();
			SetupProgressIndicator();

			// Set size and position from settings
			Width = Properties.Settings.Default.MainWindowWidth;
			Height = Properties.Settings.Default.MainWindowHeight;
			WindowStartupLocation = WindowStartupLocation.Manual;
			Left = Properties.Settings.Default.MainWindowLeftPosition;
			Top = Properties.Settings.Default.MainWindowTopPosition;

			MinWidth = MinWidthValue;
			MinHeight = MinHeightValue;

			// Put window where its supposed to appear
			if (Properties.Settings.Default.MainWindowMaximized)
			{
				// Take all screen
				WindowState = WindowState.Maximized;
			}
			else if (Properties.Settings.Default.MainWindowLeftPosition == 0 || Properties.Settings.Default.MainWindowTopPosition == 0)
			{
				// Center window
				WindowStartupLocation = WindowStartupLocation.CenterScreen;
			}
			else
			{
				// Put window where last saved position was
				WindowStartupLocation = WindowStartupLocation.Manual;
				// Reached only when neither saved coordinate is 0. The save handlers clamp
				// negative positions to 0, so a window last saved at Left = -20 is stored as 0 and
				// takes the CenterScreen branch on the next start.
				Left = Properties.Settings.Default.MainWindowLeftPosition;
				Top = Properties.Settings.Default.MainWindowTopPosition;
			}
			RegisterNotificationHandlers();
			// The handlers are already registered here, so messages arriving from now on are
			// handled; the status starts with the Ready text.
			progressIndicator.ClearBusy(SolriRex.Resources.Default.Ready);

			// The native window handle exists only after the source is initialized, so the
			// maximize box is removed from this event rather than from the constructor.
			SourceInitialized += (x, y) =>
            {
                this.DisableMaximizeButton();
            };
		}

		private static void InitMessageBoxHelper()
		{
			MessageBoxManager.Yes = SolriRex.Resources.Default.Yes;
			MessageBoxManager.No = SolriRex.Resources.Default.No;
			// Register is called only here; later language changes replace just the Yes and No
			// strings.
			MessageBoxManager.Register();
		}

		/// <summary>
		/// Initializes the progress indicator component
		/// </summary>
		private void SetupProgressIndicator()
		{
			progressIndicator.BusyChanged += progressIndicator_BusyChanged;
		}

		/// <summary>
		/// Enable/disable the menu, discovery and settings parts of the UI, 
		/// based on their busy state. Mvvm viewmodels are used for this, to 
		/// make the app maintainable and testable.
		/// </summary>
		/// <param name="sender">The source of the event</param>
		/// <param name="busy">Indicates whether the view is busy</param>
		private void progressIndicator_BusyChanged(object sender, bool busy)
		{
			// DataContext must be a MainViewModel; any other object makes this cast throw.
			var viewModel = (MainViewModel)DataContext;
			viewModel.MenuViewModel.Enabled = !busy;
			viewModel.DiscoverySectionViewModel.Enabled = !busy;
			viewModel.SettingsSectionViewModel.Enabled = !busy;
			// Worked cases: when not busy this gives true; when busy while Scanning it gives true,
			// so the scan button stays usable; when busy while Saving it gives false.
			viewModel.DiscoverySectionViewModel.ScanEnabled = !busy || busyReason != BusyState.Saving;

			if (busy)
			{
				// While busy the taskbar shows a normal bar, switched to indeterminate for scans.
				// When idle the taskbar progress is removed.
				viewModel.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;

				if (busyReason == BusyState.Scanning)
				{
					// Just a little feedback for the user that the scan button works
					viewModel.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
				}
			}
			else
			{
				viewModel.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;
			}
		}

		/// <summary>
		/// These are added to WM for when the main user interface must respond to events
		/// </summary>
		private void RegisterNotificationHandlers()
		{
			// Messenger routes by both message type and token, so the three DiscoveryVM
			// registrations each receive a different message kind from the same token.
			Messenger.Default.Register<NotificationMessage>(this, "MainWindow", ViewModelNotificationHandler);
			Messenger.Default.Register<NotificationMessage>(this, "DiscoveryVM", DiscoveryNotificationHandler);
			Messenger.Default.Register<NotificationMessage<int>>(this, "DiscoveryVM", DiscoverySaveProgressNotificationHandler);
			Messenger.Default.Register<NotificationMessage<List<string>>>(this, "DiscoveryVM", StringsNotificationHandler);
			Messenger.Default.Register<NotificationMessage>(this, "LanguageVM", LanguageNotificationHandler);
		}

		private void LanguageNotificationHandler(NotificationMessage message)
		{
			if (message.Notification == "ChangeLanguage")
			{
				// The captions are stored strings, so they are read again from the resources after
				// the language changes. The status text then shows LanguageChanged.
				MessageBoxManager.Yes = SolriRex.Resources.Default.Yes;
				MessageBoxManager.No = SolriRex.Resources.Default.No;
				progressIndicator.ClearBusy(SolriRex.Resources.LanguageWindow.LanguageChanged);
			}
		}

		private void DiscoverySaveProgressNotificationHandler(NotificationMessage<int> message)
		{
			log.Debug("[MainWindow] Received message: " + message.Notification);

            switch (message.Notification)
			{
				case "ProgressChanged":
                    // Invoke runs SetProgress synchronously on the UI thread, passing the
                    // message's int content as the progress value.
                    Application.Current.Dispatcher.Invoke(new Action<double>(progressIndicator.SetProgress), message.Content);
					break;
			}
		}

		private void StringsNotificationHandler(NotificationMessage<List<string>> notificationMessage)
		{
			log.Debug("[MainWindow] Received message: " + notificationMessage.Notification);

			string subtitle;
			MessageBoxResult result;

			switch (notificationMessage.Notification)
			{
				case "PartialSave":
					// The return to None is queued on the UI thread at Send priority before the
					// question is asked.
					Application.Current.Dispatcher.BeginInvoke(new Action(ClearBusyStateWrapper), System.Windows.Threading.DispatcherPriority.Send);
					var nodes = notificationMessage.Content;
				    var text = string.Empty;
				    foreach (var node in nodes)
				    {
				        // Each node is followed by a newline; for example, ["A", "B"] is logged as
				        // "A\nB\n".
				        text += node + "\n";
				    }
				    log.Debug("The following nodes did not confirm the save: " + text);
					subtitle = SolriRex.Resources.Messages.SaveNotConfirmed;
					result = MessageBox.Show(MainWindow.GetWindow(this), subtitle, AssemblyInformation.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
					// Yes sends a reboot on all interfaces; No does nothing further.
					if(result == MessageBoxResult.Yes)
					{
						SendRebootOnAllInterfaces();
					}
					break;
			}
		}

		private void ViewModelNotificationHandler(NotificationMessage message)
		{
			log.Debug("[MainWindow] Received message: " + message.Notification);

			switch (message.Notification)
			{
				case "ExitApplication":
					// Close raises the Closing event, which runs ViewModelLocator.Cleanup.
					Close();
					break;
			}
		}

		private void DiscoveryNotificationHandler(NotificationMessage message)
		{
			log.Debug("[MainWindow] Received message: " + message.Notification);

			string title;
			string subtitle;
			string fulltext;
			MessageBoxResult result;

			switch (message.Notification)
			{
				case "EmptySelection":
					title = SolriRex.Resources.Default.Warning;
					subtitle = SolriRex.Resources.Messages.NothingSelected;
					// Joins the two resource texts as "title: subtitle".
					fulltext = string.Format("{0}: {1}", title, subtitle);
					MessageBox.Show(this, fulltext, AssemblyInformation.ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
					break;
				case "Discovering:True":
					// Busy-state changes are queued on the application dispatcher, so SetBusyState
					// runs on the UI thread whichever thread sent the message.
					Application.Current.Dispatcher.BeginInvoke(new Action<BusyState>(SetBusyStateWrapper), System.Windows.Threading.DispatcherPriority.Send, BusyState.Scanning);
					break;
				case "Discovering:False":
					Application.Current.Dispatcher.BeginInvoke(new Action(ClearBusyStateWrapper), System.Windows.Threading.DispatcherPriority.Send);
					break;
				case "PerformingActualSave":
					Application.Current.Dispatcher.BeginInvoke(new Action<BusyState>(SetBusyStateWrapper), System.Windows.Threading.DispatcherPriority.Send, BusyState.Saving);
					break;
				case "SaveConfirmed":
					// Leaves the Saving state, then offers the same reboot question path as a
					// partial save.
					Application.Current.Dispatcher.BeginInvoke(new Action(ClearBusyStateWrapper), System.Windows.Threading.DispatcherPriority.Send);
					
					subtitle = SolriRex.Resources.Messages.SettingsSaved;
					result = MessageBox.Show(this, subtitle, AssemblyInformation.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
					if (result == MessageBoxResult.Yes)
					{
						SendRebootOnAllInterfaces();
					}
					
					break;
			}
		}

		/// <summary>
		/// Adapters that let SetBusyState be queued as Action and Action&lt;BusyState&gt;
		/// delegates; this one maps to None.
		/// </summary>
		private void ClearBusyStateWrapper()
		{
			SetBusyState(BusyState.None);
		}

		private void SetBusyStateWrapper(BusyState state)
		{
			SetBusyState(state);
		}

		/// <summary>
		/// For Maximized, only the flag is recorded, which keeps the last normal size and position.
		/// Minimized and Normal record ActualWidth, ActualHeight and a position with negative Left
		/// or Top clamped to 0.
		/// </summary>
		private void SaveMainWindowSizeAndPosition(object sender, CancelEventArgs e)
		{
			switch (WindowState)
			{
				case WindowState.Maximized:
					Properties.Settings.Default.MainWindowMaximized = true;
					break;

				case WindowState.Minimized:
					Properties.Settings.Default.MainWindowMaximized = false;
					Properties.Settings.Default.MainWindowWidth = ActualWidth;
					Properties.Settings.Default.MainWindowHeight = ActualHeight;
					if (Left < 0)
					{
						Properties.Settings.Default.MainWindowLeftPosition = 0;
					}
					else
					{
						Properties.Settings.Default.MainWindowLeftPosition = Left;
					}
					if (Top < 0)
					{
						Properties.Settings.Default.MainWindowTopPosition = 0;
					}
					else
					{
						Properties.Settings.Default.MainWindowTopPosition = Top;
					}
					break;

				case WindowState.Normal:
					Properties.Settings.Default.MainWindowMaximized = false;
					if (Left < 0)
					{
						Properties.Settings.Default.MainWindowLeftPosition = 0;
					}
					else
					{
						Properties.Settings.Default.MainWindowLeftPosition = Left;
					}
					if (Top < 0)
					{
						Properties.Settings.Default.MainWindowTopPosition = 0;
					}
					else
					{
						Properties.Settings.Default.MainWindowTopPosition = Top;
					}
					Properties.Settings.Default.MainWindowWidth = ActualWidth;
					Properties.Settings.Default.MainWindowHeight = ActualHeight;
					break;
			}
			// Persists the updated values for the next start.
			Properties.Settings.Default.Save();
		}

		private void SendRebootOnAllInterfaces()
		{
			// The port and the RebootTmin/RebootTmax values are read from settings on each call,
			// so changes made since startup are used.
			NodeManager.SendRebootOnAllInterfaces(Properties.Settings.Default.DefaultServerPort,
			                                      Properties.Settings.Default.RebootTmin,
			                                      Properties.Settings.Default.RebootTmax);
		}

		private void SizeChangedSave(object sender, SizeChangedEventArgs e)
		{
			// Only a resize in the normal state is recorded, so maximizing or minimizing does not
			// overwrite the restore size.
			if (WindowState == WindowState.Normal)
			{
				Properties.Settings.Default.MainWindowWidth = ActualWidth;
				Properties.Settings.Default.MainWindowHeight = ActualHeight;
				Properties.Settings.Default.Save();
			}
		}

		private void StateChangedPositionSave(object sender, EventArgs e)
		{
			// On maximizing, only the position is recorded, with negatives clamped to 0; the size
			// is left to SizeChangedSave.
			if (WindowState == WindowState.Maximized)
			{
				if (Left < 0)
				{
					Properties.Settings.Default.MainWindowLeftPosition = 0;
				}
				else
				{
					Properties.Settings.Default.MainWindowLeftPosition = Left;
				}
				if (Top < 0)
				{
					Properties.Settings.Default.MainWindowTopPosition = 0;
				}
				else
				{
					Properties.Settings.Default.MainWindowTopPosition = Top;
				}
				Properties.Settings.Default.Save();
			}
		}

		/// <summary>
		/// Set the UI feedback according to busy state
		/// </summary>
		/// <param name="reason">The reason for the busy state</param>
		private void SetBusyState(BusyState reason)
		{
			// busyReason is stored before the indicator call, so progressIndicator_BusyChanged
			// sees the new reason if the indicator raises it.
			busyReason = reason;
			switch (reason)
			{
				case BusyState.Scanning:
					progressIndicator.SetBusy(SolriRex.Resources.MainWindow.Scanning, 100, true);
					break;
				case BusyState.Saving:
					progressIndicator.SetBusy(SolriRex.Resources.MainWindow.Saving, 100, false);
					break;
				case BusyState.None:
					// None clears the indicator with the Done text, unlike the Ready text used at
					// startup.
					progressIndicator.ClearBusy(SolriRex.Resources.Default.Done);
					break;
			}
		}
	}
}
