using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;

namespace SolriRex.ViewModel {
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator {

        /// <summary>
        /// Runs once before the first property access, so the provider and registrations exist
        /// before any binding asks for a view model.
        /// </summary>
        static ViewModelLocator() {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // When register, the parameterless constructor will be used.
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<LanguageViewModel>();
            SimpleIoc.Default.Register<AboutViewModel>();
            SimpleIoc.Default.Register<SettingsWindowViewModel>();
            SimpleIoc.Default.Register<NetworkTreeWindowViewModel>();
        }

        /// <summary>
        /// For binding usage: to DataContext of the mainwindow
        /// </summary>
        public MainViewModel Main {
            get {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        /// <summary>
        /// For binding usage: to DataContext of the languageview
        /// </summary>
        public LanguageViewModel Language {
            get {
                return ServiceLocator.Current.GetInstance<LanguageViewModel>();
            }
        }

        /// <summary>
        /// For about usage: to DataContext of aboutview
        /// </summary>
        public AboutViewModel About {
            get {
                return ServiceLocator.Current.GetInstance<AboutViewModel>();
            }
        }

        public SettingsWindowViewModel SettingsWindowViewModel {
            get {
                return ServiceLocator.Current.GetInstance<SettingsWindowViewModel>();
            }
        }

        /// <summary>
        /// For binding usage: to DataContext of the network tree window
        /// </summary>
        public NetworkTreeWindowViewModel NetworkTree {
            get {
                return ServiceLocator.Current.GetInstance<NetworkTreeWindowViewModel>();
            }
        }

        public static void Cleanup() {

        }
    }
}
