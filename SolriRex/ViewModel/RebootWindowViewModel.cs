using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Business.Managers;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using SolriRex.Resources;

namespace SolriRex.ViewModel
{
    /// <summary>
    /// Collects a reboot time window (Tmin to Tmax) and sends a reboot to all devices, keeping the
    /// window as the default when valid.
    /// </summary>
    public class RebootWindowViewModel : ViewModelExtendedBase
    {
        #region Private members
        private bool isEnabled;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public RebootWindowViewModel()
        {
            // Default minimum and maximim reboot time settings
            this.Tmin = new NudViewModel<int> { NumericValue = Properties.Settings.Default.RebootTmin,
                                                             MinLimit = Properties.Settings.Default.RebootLowerLimit,
                                                             MaxLimit = Properties.Settings.Default.RebootUpperLimit };
            // Both NUDs share one cross-field check, so a Tmin above Tmax flags either control.
            this.Tmin.NumericValueError = this.GetNudError;

            this.Tmax = new NudViewModel<int>  { NumericValue = Properties.Settings.Default.RebootTmax,
                                                              MinLimit = Properties.Settings.Default.RebootLowerLimit,
                                                              MaxLimit = Properties.Settings.Default.RebootUpperLimit };
            this.Tmax.NumericValueError = this.GetNudError;

            this.IsEnabled = true;

        }
        #endregion

        #region Public properties

        // A view model representing the minimum reboot time NUD
        public NudViewModel<int> Tmin { get; set; }

        // A view model representing the maximum reboot time NUD
        public NudViewModel<int> Tmax { get; set; }

        // Enable the window
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }
            set
            {
                this.isEnabled = value;
                this.RaisePropertyChanged("IsEnabled");
            }
        }


        #endregion

        #region Commands

        /// <summary>
        /// Storage for command
        /// </summary>
        private ICommand rebootCommand;

        /// <summary>
        /// Get the SetReboot command
        /// </summary>
        public ICommand RebootCommand
        {
            get
            {
                // Built lazily once; can-execute is requeried through CommandManager.
                this.rebootCommand = this.rebootCommand ?? new Infrastructure.RelayCommandExtended(this.RebootCommandExecute, this.RebootCommandCanExecute);
                return this.rebootCommand;
            }
        }

        /// <summary>
        /// Storage for the command
        /// </summary>
        private ICommand closeCommand;

        public ICommand CloseCommand
        {
            get
            {
                this.closeCommand = this.closeCommand ?? new RelayCommand(this.SendCloseRequest);
                return this.closeCommand;
            }
        }

        /// <summary>
        /// Execute the SetReboot command
        /// </summary>
        private void RebootCommandExecute()
        {
            // Runs in the background so the UI stays responsive; IsEnabled is set from this thread
            // and relies on binding marshalling.
            Task.Factory.StartNew(() =>
            {
                this.IsEnabled = false;
                // The cursor must be changed on the dispatcher thread, hence Invoke.
                Application.Current.Dispatcher.Invoke(() => { Mouse.OverrideCursor = Cursors.Wait; });

                // The reboot runs on a dedicated thread that Join waits on, so the cursor and
                // IsEnabled are restored only once sending has finished.
                var thread = new Thread(() => NodeManager.SendRebootOnAllInterfaces(Properties.Settings.Default.DefaultServerPort, this.Tmin.NumericValue, this.Tmax.NumericValue));
                thread.Start();
                thread.Join();

                Application.Current.Dispatcher.Invoke(() => { Mouse.OverrideCursor = null; });
                this.IsEnabled = true;

                // Closing from here also saves Tmin and Tmax when they are valid.
                this.CloseCommand.Execute(null);
            });
        }

        /// <summary>
        /// Check if it is ok to send the SetReboot command
        /// </summary>
        /// <returns>TRUE of ok, FALSE if not</returns>
        private bool RebootCommandCanExecute()
        {
            // Ok only when neither NUD reports an error; the indexer returning null means the
            // value is valid.
            return ((this.Tmin["NumericValue"] == null) && (this.Tmax["NumericValue"] == null));
        }

        /// <summary>
        /// Sends a request to close the window as well as sending saved default settings to settings file
        /// </summary>
        private void SendCloseRequest()
        {
            // If there are no errors, save default Tmin and Tmax to settings file for later use
            if (this.GetNudError() == null)
            {
                // Saved only when Tmin <= Tmax; an invalid pair is dropped without a message, but
                // the window still closes.
                Properties.Settings.Default.RebootTmin = this.Tmin.NumericValue;
                Properties.Settings.Default.RebootTmax = this.Tmax.NumericValue;
                Properties.Settings.Default.Save();
            }

            Messenger.Default.Send(new NotificationMessage(this, "CloseRequest"), "RebootWindow");
        }

        /// <summary>
        /// Method for numeric up/down validation
        /// </summary>
        /// <returns>Error message or null</returns>
        private string GetNudError()
        {
            // Tmin must be smaller than Tmax
            if (this.Tmin.NumericValue > this.Tmax.NumericValue)
            {
                return Resources.RebootWindow.TminLessThanTmax;
            }
            return null;
        }

        #endregion

    }
}
