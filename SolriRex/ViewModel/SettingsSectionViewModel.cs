using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Input;
using Business.Constants;
using Business.Entities;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using SolriRex.Entities;

namespace SolriRex.ViewModel
{
    /// <summary>
    /// Holds the network name, password and gateways to write to the nodes. The gateways are
    /// chosen among the serial numbers of the discovered nodes. Save checks the input and hands it
    /// to the discovery table on the "SettingsSectionVM" token.
    /// </summary>
    public class SettingsSectionViewModel : ViewModelBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private bool enabled;
        private string networkName;
        private string networkPassword;
        private string mainGateway;
        private string redundantGateway;
        private ICommand saveCommand;

        /// <summary>
        /// Serial numbers of the nodes that were gateways before: discovered with Gateway set, or
        /// chosen in the last save that started. The first is the previous main gateway, the
        /// second the previous redundant one.
        /// </summary>
        private List<string> previousGateways = new List<string>();

        public SettingsSectionViewModel()
        {
            Enabled = true;
            NetworkName = BusinessConstants.DefaultNetworkName;
            NetworkPassword = BusinessConstants.DefaultNetworkPassword;
            Gateways = new ObservableCollection<string>();
            RegisterNotificationHandlers();
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                RaisePropertyChanged("Enabled");
            }
        }

        public string NetworkName
        {
            get { return networkName; }
            set
            {
                networkName = value;
                RaisePropertyChanged("NetworkName");
            }
        }

        public string NetworkPassword
        {
            get { return networkPassword; }
            set
            {
                networkPassword = value;
                RaisePropertyChanged("NetworkPassword");
            }
        }

        /// <summary>
        /// Serial numbers of the discovered nodes, to choose the gateways from.
        /// </summary>
        public ObservableCollection<string> Gateways { get; private set; }

        public string MainGateway
        {
            get { return mainGateway; }
            set
            {
                mainGateway = value;
                RaisePropertyChanged("MainGateway");
            }
        }

        public string RedundantGateway
        {
            get { return redundantGateway; }
            set
            {
                redundantGateway = value;
                RaisePropertyChanged("RedundantGateway");
            }
        }

        public ICommand SaveCommand
        {
            get { return saveCommand ?? (saveCommand = new RelayCommand(SaveCommandExecute)); }
        }

        private void RegisterNotificationHandlers()
        {
            Messenger.Default.Register<NotificationMessage<Node>>(this, "DiscoveryVM", NodeNotificationHandler);
            Messenger.Default.Register<NotificationMessage>(this, "DiscoveryVM", NotificationHandler);
        }

        /// <summary>
        /// DiscoveryTableViewModel sends these on the UI thread, which owns the lists.
        /// </summary>
        private void NodeNotificationHandler(NotificationMessage<Node> message)
        {
            if (message.Notification != "NodeAdded" && message.Notification != "NodeUpdated")
            {
                return;
            }

            Node node = message.Content;
            if (!Gateways.Contains(node.SerialNumber))
            {
                Gateways.Add(node.SerialNumber);
            }
            if (node.Gateway && !previousGateways.Contains(node.SerialNumber))
            {
                previousGateways.Add(node.SerialNumber);
            }
            else if (!node.Gateway)
            {
                previousGateways.Remove(node.SerialNumber);
            }
        }

        private void NotificationHandler(NotificationMessage message)
        {
            if (message.Notification == "NodesCleared")
            {
                Gateways.Clear();
            }
            else if (message.Notification == "PerformingActualSave")
            {
                // Sent only once the save passed DiscoveryTableViewModel's checks; a refused save
                // keeps the old gateways, so the next save still writes them as non-gateways.
                previousGateways = new List<string> { MainGateway, RedundantGateway };
            }
        }

        /// <summary>
        /// Sends the first failed check, in this order, or else the data to save.
        /// </summary>
        private void SaveCommandExecute()
        {
            string failure = null;
            if (string.IsNullOrEmpty(NetworkName))
            {
                failure = "SaveEmptyNetworkName";
            }
            else if (string.IsNullOrEmpty(NetworkPassword))
            {
                failure = "SaveEmptyNetworkPassword";
            }
            else if (string.IsNullOrEmpty(MainGateway) || string.IsNullOrEmpty(RedundantGateway))
            {
                failure = "SaveNoGateways";
            }
            else if (MainGateway == RedundantGateway)
            {
                failure = "SaveEqualGateways";
            }
            else if (!Gateways.Contains(MainGateway) || !Gateways.Contains(RedundantGateway))
            {
                failure = "SaveIncorrectGateways";
            }

            if (failure != null)
            {
                log.Debug("[SettingsSectionVM] Sent: " + failure);
                Messenger.Default.Send(new NotificationMessage(failure), "SettingsSectionVM");
                return;
            }

            var data = new UserInterfaceData
            {
                NetworkName = NetworkName,
                NetworkPassword = NetworkPassword,
                MainGateway = MainGateway,
                RedundantGateway = RedundantGateway,
                PreviousMainGateway = previousGateways.Count > 0 ? previousGateways[0] : null,
                PreviousRedundantGateway = previousGateways.Count > 1 ? previousGateways[1] : null
            };

            log.Debug("[SettingsSectionVM] Sent: SaveNodesList");
            Messenger.Default.Send(new NotificationMessage<UserInterfaceData>(data, "SaveNodesList"), "SettingsSectionVM");
        }
    }
}
