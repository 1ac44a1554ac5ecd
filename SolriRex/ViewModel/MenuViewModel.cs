using System.Reflection;
using System.Windows.Input;
using Business.Managers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using log4net;

namespace SolriRex.ViewModel
{
    /// <summary>
    /// Holds the main menu's commands. Those that open windows or ask the user send their request
    /// on the "MainMenu" token, where MenuControl handles it.
    /// </summary>
    public class MenuViewModel : ViewModelBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private bool enabled;
        private ICommand openSettingsCommand;
        private ICommand openRebootWindowCommand;
        private ICommand rebootAllCommand;
        private ICommand openHelpCommand;
        private ICommand openAboutCommand;
        private ICommand rebootCommand;

        public MenuViewModel()
        {
            Enabled = true;
        }

        /// <summary>
        /// Gets or sets whether the menu can be used; it is off while the main window is busy.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                RaisePropertyChanged("Enabled");
            }
        }

        public ICommand OpenSettingsCommand
        {
            get { return openSettingsCommand ?? (openSettingsCommand = new RelayCommand(() => SendMenuRequest("OpenSettings"))); }
        }

        public ICommand OpenRebootWindowCommand
        {
            get { return openRebootWindowCommand ?? (openRebootWindowCommand = new RelayCommand(() => SendMenuRequest("OpenRebootWindow"))); }
        }

        /// <summary>
        /// Asks MenuControl to confirm a reboot of all nodes; it runs RebootCommand on Yes.
        /// </summary>
        public ICommand RebootAllCommand
        {
            get { return rebootAllCommand ?? (rebootAllCommand = new RelayCommand(() => SendMenuRequest("RebootAll"))); }
        }

        public ICommand OpenHelpCommand
        {
            get { return openHelpCommand ?? (openHelpCommand = new RelayCommand(() => SendMenuRequest("OpenHelp"))); }
        }

        public ICommand OpenAboutCommand
        {
            get { return openAboutCommand ?? (openAboutCommand = new RelayCommand(() => SendMenuRequest("OpenAbout"))); }
        }

        /// <summary>
        /// Reboots all nodes on all interfaces, with the reboot window saved in the settings.
        /// </summary>
        public ICommand RebootCommand
        {
            get { return rebootCommand ?? (rebootCommand = new RelayCommand(RebootCommandExecute)); }
        }

        private void SendMenuRequest(string notification)
        {
            log.Debug("[MenuVM] Sent: " + notification);
            Messenger.Default.Send(new NotificationMessage(notification), "MainMenu");
        }

        private void RebootCommandExecute()
        {
            log.Info("[MenuVM] Reboot of all nodes");
            NodeManager.SendRebootOnAllInterfaces(Properties.Settings.Default.DefaultServerPort,
                                                  Properties.Settings.Default.RebootTmin,
                                                  Properties.Settings.Default.RebootTmax);
        }
    }
}
