using System.Reflection;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using SolriRex.Helpers;

namespace SolriRex.ViewModel {
    /// <summary>
    /// View model that handles the data for the about window.
    /// </summary>
    public class AboutViewModel : ViewModelBase {

        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// All display strings are read once here, and only ProductName is refreshed later when the
        /// language changes.
        /// </summary>
        public AboutViewModel() {
            CompanyName = AssemblyInformation.CompanyName + " GmbH";
            ProductVersion = AssemblyInformation.ProductVersion;
            Copyright = AssemblyInformation.Copyright;
            ProductName = AssemblyInformation.ProductName;

            WebsiteUrl = "http://www.vendor.example";
            WebsiteName = "www.vendor.example";
            // Relative to the view, so the image must be deployed next to the executable for the
            // path to resolve.
            LogoPath = @"..\Images\OblaTix_company_logo.jpg";
            RegisterNotificationHandlers();

            log.Debug("About view model created");
        }

        private string companyName;
        private string productVersion;
        private string copyright;
        private string websiteUrl;
        private string websiteName;
        private string productName;
        private string logoPath;
        private ICommand exitCommand;

        /// <summary>
        /// The url of our website
        /// </summary>
        public string WebsiteUrl {
            get {
                return websiteUrl;
            }
            set {
                websiteUrl = value;
                RaisePropertyChanged("WebsiteUrl");
            }
        }

        /// <summary>
        /// The name of the website to display
        /// </summary>
        public string WebsiteName {
            get {
                return websiteName;
            }
            set {
                websiteName = value;
                RaisePropertyChanged("WebsiteName");
            }
        }

        /// <summary>
        /// The path of the logo to display. MUST be set to "Content" type for this to work
        /// </summary>
        public string LogoPath {
            get {
                return logoPath;
            }
            set {
                logoPath = value;
                RaisePropertyChanged("LogoPath");
            }
        }

        /// <summary>
        /// The name of our company
        /// </summary>
        public string CompanyName {
            get {
                return companyName;
            }
            set {
                companyName = value;
                RaisePropertyChanged("CompanyName");
            }
        }

        /// <summary>
        /// The version number of this application
        /// </summary>
        public string ProductVersion {
            get {
                return productVersion;
            }
            set {
                productVersion = value;
                RaisePropertyChanged("ProductVersion");
            }
        }

        /// <summary>
        /// The copyright message to display
        /// </summary>
        public string Copyright {
            get {
                return copyright;
            }
            set {
                copyright = value;
                RaisePropertyChanged("Copyright");
            }
        }

        /// <summary>
        /// The product's name
        /// </summary>
        public string ProductName {
            get {
                return productName;
            }
            set {
                productName = value;
                RaisePropertyChanged("ProductName");
            }
        }

        /// <summary>
        /// Gets the ExitCommand.
        /// </summary>                                 
        public ICommand ExitCommand {
            // The command is created lazily on first access and then reused, so bindings always
            // get the same instance.
            get {
                if (exitCommand == null)
                    exitCommand = new RelayCommand(CloseExecute);
                return exitCommand;
            }
        }

        /// <summary>
        /// Execute when requesting to close this window.
        /// </summary>
        protected void CloseExecute() {
            log.Info("[AboutVM] Request Close");
            Messenger.Default.Send(new NotificationMessage(this, "CloseWindow"), "About");
        }

        private void RegisterNotificationHandlers() {
            // Messages for language changes
            Messenger.Default.Register<NotificationMessage>(this, "LanguageVM", LanguageNotificationHandler);
        }

        /// <summary>
        /// Only "ChangeLanguage" is handled; the other texts stay in the language that was active
        /// when this view model was built.
        /// </summary>
        private void LanguageNotificationHandler(NotificationMessage message) {
            log.Debug("[AboutVM] Received: " + message.Notification);

            switch (message.Notification) {
                case "ChangeLanguage":
                    // update the app name
                    ProductName = AssemblyInformation.ProductName;
                    break;
                default:
                    break;
            }
        }
    }
}
