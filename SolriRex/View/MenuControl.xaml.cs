/*
 * Code-behind of the main menu that reacts to notifications under the token "MainMenu". It opens
 * the About, Settings and reboot windows as modal dialogs owned by and centred on the Owner
 * window. It also asks for confirmation before running the view model's RebootCommand.
 * ViewTreeClick opens the network tree window without a modal loop.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using SolriRex.ViewModel;

namespace SolriRex.View {
    public partial class MenuControl : UserControl {
        /// <summary>
        /// Registered without metadata, so Owner is null until the hosting window sets it; every
        /// dialog and message box here uses it as parent.
        /// </summary>
        public static readonly DependencyProperty OwnerProperty = DependencyProperty.Register("Owner", typeof(Window), typeof(MenuControl));

        /// <summary>
        /// A logger named after the declaring type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        public MenuControl() {
            InitializeComponent();
            RegisterNotificationHandlers();
        }

        public Window Owner {
            get {
                return (Window)GetValue(OwnerProperty);
            }
            set {
                SetValue(OwnerProperty, value);
            }
        }

        private void RegisterNotificationHandlers() {
            // Messages for opening child windows or functions
            Messenger.Default.Register<NotificationMessage>(this, "MainMenu", NotificationHandler);
        }

        private void NotificationHandler(NotificationMessage message) {
            log.Debug("[MainMenuUI] Received:" + message.Notification);

            // Notification texts that match no case are ignored.
            switch (message.Notification) {
                case "OpenAbout":
                    OpenAboutWindow();
                    break;
                case "OpenHelp":
                    MessageBox.Show(Owner, "Work in progress", Helpers.AssemblyInformation.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                    break;
                case "OpenSettings":
                    OpenSettingsWindow();
                    break;
                case "OpenRebootWindow":
                    OpenRebootWindow();
                    break;
                case "RebootAll":
                    ProcessRebootRequest();
                    break;
                default:
                    break;
            }
        }

        private void OpenSettingsWindow() {
            // ShowDialog blocks this handler until the settings window is closed.
            SettingsWindow settingsWindow = new SettingsWindow() {
                Owner = Owner,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            settingsWindow.ShowDialog();
        }

        private void OpenRebootWindow() {
            RebootWindow rebootWindow = new RebootWindow() {
                Owner = Owner,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            rebootWindow.ShowDialog();
        }

        private void ProcessRebootRequest() {
            // Passing Owner makes the confirmation modal to that window.
            MessageBoxResult result = MessageBox.Show(Owner, SolriRex.Resources.MainWindow.ConfirmReboot, Helpers.AssemblyInformation.ProductName, MessageBoxButton.YesNo, MessageBoxImage.Warning);

            // The reboot runs only on Yes, with a null command parameter. The direct cast throws
            // if the DataContext is not a MenuViewModel.
            if (result == MessageBoxResult.Yes) {
                ((MenuViewModel)DataContext).RebootCommand.Execute(null);
            }
        }

        private void OpenAboutWindow() {
            AboutWindow aboutWindow = new AboutWindow() {
                Owner = Owner,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            aboutWindow.ShowDialog();
        }

        private void ViewTreeClick(object sender, RoutedEventArgs e) {
            // Opened with Show and no Owner, so the call returns at once and the window is not
            // tied to the menu's window.
            NetworkTreeWindow networkTreeWindow = new NetworkTreeWindow();
            networkTreeWindow.Show();
        }
    }
}
