using System.Reflection;
using System.Windows.Input;
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using SolriRex.Exceptions;

namespace SolriRex.ViewModel
{
    /// <summary>
    /// View model of the settings window: its tabs are the scan options and the language, and its
    /// OK, Apply and Cancel act on both.
    /// </summary>
    public class SettingsWindowViewModel : ViewModelBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private RelayCommand applyCommand;
        private ICommand okCommand;
        private ICommand cancelCommand;

        public SettingsWindowViewModel()
        {
            LanguageViewModel = ServiceLocator.Current.GetInstance<LanguageViewModel>();
            ScanOptionsViewModel = new ScanOptionsViewModel();
            // Both tabs announce a change of their SaveNeeded without a token.
            Messenger.Default.Register<NotificationMessage>(this, SaveNeededNotificationHandler);
        }

        public LanguageViewModel LanguageViewModel { get; private set; }

        public ScanOptionsViewModel ScanOptionsViewModel { get; private set; }

        /// <summary>
        /// Enabled while either tab has changes to save.
        /// </summary>
        public ICommand ApplyCommand
        {
            get { return applyCommand ?? (applyCommand = new RelayCommand(() => Apply(), ApplyCanExecute)); }
        }

        public ICommand OKCommand
        {
            get { return okCommand ?? (okCommand = new RelayCommand(OKCommandExecute)); }
        }

        public ICommand CancelCommand
        {
            get { return cancelCommand ?? (cancelCommand = new RelayCommand(CancelCommandExecute)); }
        }

        private bool ApplyCanExecute()
        {
            return LanguageViewModel.SaveNeeded || ScanOptionsViewModel.SaveNeeded;
        }

        private void SaveNeededNotificationHandler(NotificationMessage message)
        {
            if (message.Notification == "SaveNeeded" && applyCommand != null)
            {
                applyCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Applies the scan options, then the language if it changed. Scan options that cannot be
        /// saved stop it before anything is saved.
        /// </summary>
        /// <returns>False when the scan options could not be saved</returns>
        private bool Apply()
        {
            try
            {
                ScanOptionsViewModel.ApplyCommand.Execute(null);
            }
            // RelayCommand calls ApplyCommandExecute through reflection, so its ViewModelException
            // arrives wrapped.
            catch (TargetInvocationException exception) when (exception.InnerException is ViewModelException)
            {
                log.Warn("[SettingsWindowVM] " + exception.InnerException.Message);
                return false;
            }

            if (LanguageViewModel.SaveNeeded)
            {
                LanguageViewModel.ApplyCommand.Execute(null);
            }
            return true;
        }

        private void OKCommandExecute()
        {
            if (Apply())
            {
                SendCloseRequest();
            }
        }

        private void CancelCommandExecute()
        {
            ScanOptionsViewModel.RestoreSettings();
            LanguageViewModel.RestoreSettings();
            SendCloseRequest();
        }

        private void SendCloseRequest()
        {
            Messenger.Default.Send(new NotificationMessage("CloseRequest"), "SettingsWindow");
        }
    }
}
