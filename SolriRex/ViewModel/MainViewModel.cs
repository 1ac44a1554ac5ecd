using System.Reflection;
using System.Threading;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Shell;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using MessageBox = System.Windows.MessageBox;

namespace SolriRex.ViewModel
{
	/// <summary>
	/// This class contains properties that the main View can data bind to.
	/// <para>
	/// Use the <strong>mvvminpc</strong> snippet to add bindable properties to this ViewModel.
	/// </para>
	/// <para>
	/// You can also use Blend to data bind with the tool's support.
	/// </para>
	/// <para>
	/// See http://www.galasoft.ch/mvvm
	/// </para>
	/// </summary>
	public class MainViewModel : ViewModelBase
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		
		private XmlLanguage language;
		private ICommand exitCommand;
		private TaskbarItemProgressState progressState;

		/// <summary>
		/// Initializes a new instance of the MainViewModel class.
		/// </summary>
		public MainViewModel()
		{
			// Both cultures come from the saved language, so resource lookups and number or date
			// formatting agree on startup.
			Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(Properties.Settings.Default.CurrentLanguage);
			Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo(Properties.Settings.Default.CurrentLanguage);
			// The child view models must exist before Language is set, because its setter calls
			// into DiscoverySectionViewModel.
			InitAggregateViewmodels();
			Language = XmlLanguage.GetLanguage(Properties.Settings.Default.CurrentLanguage);
			RegisterNotificationHandlers();
			log.Info("Created the Main view model");

		}

		/// <summary>
		/// Gets the MenuViewModel property.
		/// </summary>
		public MenuViewModel MenuViewModel { get; private set; }

		/// <summary>
		/// Gets the DiscoverySectionViewModel property.
		/// </summary>
		public DiscoveryTableViewModel DiscoverySectionViewModel { get; private set; }

		/// <summary>
		/// Gets the StatusSectionViewModel property.
		/// </summary>
		public StatusViewModel StatusSectionViewModel { get; private set; }

		/// <summary>
		/// Gets the SettingsSectionViewModel property.
		/// </summary>
		public SettingsSectionViewModel SettingsSectionViewModel { get; private set; }

		/// <summary>
		/// Gets the Language property.
		/// </summary>
		public XmlLanguage Language
		{
			get { return language; }
			set
			{
				language = value;
				// Discovery text is rebuilt by hand on every language change, since it is not
				// refreshed through binding.
				DiscoverySectionViewModel.RefreshTextFromResources();
				RaisePropertyChanged("Language");
			}
		}

		/// <summary>
		/// Gets the ProgressState property.
		/// This is bound to the TaskBarIcon.
		/// </summary>
		public TaskbarItemProgressState ProgressState
		{
			get { return progressState; }
			set
			{
				progressState = value;
				RaisePropertyChanged("ProgressState");
			}
		}

		public ICommand ExitCommand
		{
			// Created lazily once, so every binding receives the same command instance.
			get { return exitCommand ?? (exitCommand = new RelayCommand(ExitCommandExecute)); }
		}

		private void InitAggregateViewmodels()
		{
			MenuViewModel = new MenuViewModel();
			DiscoverySectionViewModel = new DiscoveryTableViewModel();
			SettingsSectionViewModel = new SettingsSectionViewModel();
			StatusSectionViewModel = new StatusViewModel();
		}

		// Tell main window to close
		private void ExitCommandExecute()
		{
			log.Debug("[MainWindowVM] Sent: Main window close request");
			// Only the main window listens on the "MainWindow" token; the view model never closes
			// the window itself.
			Messenger.Default.Send(new NotificationMessage("ExitApplication"), "MainWindow");
		}

		private void RegisterNotificationHandlers()
		{
			// The settings value is expected to be updated before "ChangeLanguage" is sent,
			// because the handler reads it again.
			Messenger.Default.Register<NotificationMessage>(this, "LanguageVM", LanguageNotificationHandler);
		}

		private void LanguageNotificationHandler(NotificationMessage message)
		{
			log.Debug("[MainWindowVM] Received: " + message.Notification);

			switch (message.Notification)
			{
				case "ChangeLanguage":
					Language = XmlLanguage.GetLanguage(Properties.Settings.Default.CurrentLanguage);
					break;
			}
		}
	}
}
