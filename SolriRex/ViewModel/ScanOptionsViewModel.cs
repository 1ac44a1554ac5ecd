using System.Windows.Input;
using Business.Managers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using SolriRex.Exceptions;
using System.Net;
using System.ComponentModel;
using System.Reflection;

namespace SolriRex.ViewModel
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// See http://www.galasoft.ch/mvvm/getstarted
    /// </para>
    /// </summary>
    public class ScanOptionsViewModel : ViewModelBase
    {
        #region Data members

        /// <summary>
        /// Logger name is taken from the declaring type, so entries carry this class's full name.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string broadcastAddress;
        private bool useBroadcastAddress;
        private string networkAddress;
        private string subnetMask;
        private ICommand calculateCommand;
        private ICommand applyCommand;

        /// <summary>
        /// True whenever any of the four settings differs from the snapshot taken at construction
        /// or at the last apply.
        /// </summary>
        private bool saveNeeded;

        // These variables keep track of how, if at all, a setting has changed.
        // If we ever need to determine whether or not to prompt the user to save changes, we just
        // check the current properties against these initial values.
        // Using individual checks makes it easier to add any new properties in the future.
        private string initialNetworkAddress;
        private string initialSubnetMask;
        private string initialBroadcastAddress;
        private bool initialUseBroadcastAddress;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ScanOptionsViewModel class.
        /// </summary>
        public ScanOptionsViewModel()
        {
            // Must run before SetInitialValues so the snapshot holds the loaded values; while it
            // runs the snapshot fields are still null, so SaveNeeded is briefly set true.
            InitProperties();
            // Resets the baseline after loading, then clears the flag set while loading.
            SetInitialValues();
            SaveNeeded = false;

            // Subscribed after loading, so the property sets made during construction do not raise
            // CanExecuteChanged.
            PropertyChanged += ScanOptionsViewModel_PropertyChanged;

            log.Debug("ScanOptionsViewModel created");
        }

        #endregion

        #region Properties

        public bool UseBroadcastAddress
        {
            get { return useBroadcastAddress; }
            set
            {
                useBroadcastAddress = value;
                // SaveNeeded is recomputed before the change notification is raised, so a listener
                // reacting to the notification already sees the updated flag.
                SaveNeeded = DetermineIfSaveIsNeeded();
                RaisePropertyChanged("UseBroadcastAddress");
            }
        }

        public string NetworkAddress
        {
            get { return networkAddress; }
            set
            {
                networkAddress = value;
                SaveNeeded = DetermineIfSaveIsNeeded();
                RaisePropertyChanged("NetworkAddress");
            }
        }

        public string SubnetMask
        {
            get { return subnetMask; }
            set
            {
                subnetMask = value;
                SaveNeeded = DetermineIfSaveIsNeeded();
                RaisePropertyChanged("SubnetMask");
            }
        }

        public string BroadcastAddress
        {
            get { return broadcastAddress; }
            set
            {
                broadcastAddress = value;
                SaveNeeded = DetermineIfSaveIsNeeded();
                RaisePropertyChanged("BroadcastAddress");
            }
        }

        public bool SaveNeeded
        {
            get { return saveNeeded; }
            set
            {
                saveNeeded = value;
                RaisePropertyChanged("SaveNeeded");
                // Broadcast on every set, even when the value has not changed, so other parts of
                // the UI can react to the save state.
                Messenger.Default.Send(new NotificationMessage("SaveNeeded"));
            }
        }

        public ICommand CalculateCommand
        {
            get
            {
                if (calculateCommand == null)
                {
                    calculateCommand = new RelayCommand(CalculateCommandExecute, CalculateCanExecute);
                }
                return calculateCommand;
            }
        }

        public ICommand ApplyCommand
        {
            get
            {
                if (applyCommand == null)
                {
                    applyCommand = new RelayCommand(ApplyCommandExecute);
                }
                return applyCommand;
            }
        }

        #endregion

        #region Methods

        public void RestoreSettings()
        {
            // UseBroadcastAddress is restored first because later code reads it to decide whether
            // the address fields apply.
            this.UseBroadcastAddress = global::SolriRex.Properties.Settings.Default.UseBroadcastAddress;
            this.NetworkAddress = global::SolriRex.Properties.Settings.Default.NetworkAddress;
            this.SubnetMask = global::SolriRex.Properties.Settings.Default.SubnetMask;
            this.BroadcastAddress = global::SolriRex.Properties.Settings.Default.BroadcastAddress;
        }

        #region Private

        public void ScanOptionsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Check if one of the Network Address properties changed and thus update the CalculateCommand
            if (e.PropertyName == "NetworkAddress" || e.PropertyName == "SubnetMask" || e.PropertyName == "UseBroadcastAddress")
            {
                ((RelayCommand)CalculateCommand).RaiseCanExecuteChanged();
            }
        }

        private void InitProperties()
        {
            this.UseBroadcastAddress = global::SolriRex.Properties.Settings.Default.UseBroadcastAddress;
            NetworkAddress = UseBroadcastAddress ? global::SolriRex.Properties.Settings.Default.NetworkAddress : "0.0.0.0";
            SubnetMask = UseBroadcastAddress ? global::SolriRex.Properties.Settings.Default.SubnetMask : "0.0.0.0";
            BroadcastAddress = UseBroadcastAddress ? global::SolriRex.Properties.Settings.Default.BroadcastAddress : "0.0.0.0";
        }

        private void SetInitialValues()
        {
            this.initialNetworkAddress = this.NetworkAddress;
            this.initialSubnetMask = this.SubnetMask;
            this.initialBroadcastAddress = this.BroadcastAddress;
            this.initialUseBroadcastAddress = this.UseBroadcastAddress;
        }

        private bool DetermineIfSaveIsNeeded()
        {
            // Check individual properties first. Easier to add/remove properties in the future if individual checks are done.

            if (initialNetworkAddress != NetworkAddress) { return true; }
            if (initialSubnetMask != SubnetMask) { return true; }
            if (initialBroadcastAddress != BroadcastAddress) { return true; }
            if (initialUseBroadcastAddress != UseBroadcastAddress) { return true; }

            return false;
        }

        private void ApplyCommandExecute()
        {
            // Prompt if improper broadcast address
            if (UseBroadcastAddress && BroadcastAddress == "0.0.0.0")
            {
                // Need to do message to make sure tab is active
                Messenger.Default.Send(new NotificationMessage(this, "ChangeTab"), "ScanOptionsVM");
                // Need to do another message so that this specific tab is aware
                Messenger.Default.Send(new NotificationMessage(this, "BroadcastAddressNotSpecified"), "ScanOptionsVM");

                // Throws after the messages are sent, so the settings are not saved and the
                // baseline stays unchanged.
                throw new ViewModelException("Save failed. Improper broadcast address.");
            }

            SaveScanMode();
            // Resetting the baseline before clearing the flag keeps later edits compared against
            // the values that were just saved.
            SetInitialValues();
            SaveNeeded = false;
        }

        private void SaveScanMode()
        {
            global::SolriRex.Properties.Settings.Default.UseBroadcastAddress = UseBroadcastAddress;
            // When broadcast scanning is off, only the flag is stored and the previously saved
            // addresses are kept.
            if (UseBroadcastAddress)
            {
                global::SolriRex.Properties.Settings.Default.BroadcastAddress = this.BroadcastAddress;
                global::SolriRex.Properties.Settings.Default.NetworkAddress = this.NetworkAddress;
                global::SolriRex.Properties.Settings.Default.SubnetMask = this.SubnetMask;
            }

            global::SolriRex.Properties.Settings.Default.Save();
        }

        private void CalculateCommandExecute()
        {
            IPAddress network;
            IPAddress subnetMask;
            // An address or mask that is not yet complete, such as "192..1.", leaves the broadcast
            // address as it is.
            if (IPAddress.TryParse(NetworkAddress, out network) && IPAddress.TryParse(SubnetMask, out subnetMask))
            {
                this.BroadcastAddress = NetworkManager.CalculateBroadcastAddress(network, subnetMask);
            }
        }

        private bool CalculateCanExecute()
        {
            // Enabled only in broadcast mode with both inputs moved off the placeholder.
            if (UseBroadcastAddress && NetworkAddress != "0.0.0.0" && SubnetMask != "0.0.0.0")
            {
                return true;
            }
            return false;
        }
        #endregion

        #endregion
    }
}
