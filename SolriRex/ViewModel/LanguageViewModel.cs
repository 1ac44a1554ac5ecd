/*
 * View model for a language picker. It loads a code-to-name dictionary from LanguageManager and
 * tracks the selection as an index into that dictionary's key order. That index is compared with
 * the stored CurrentLanguage setting to decide whether there are unsaved changes. Apply switches
 * the thread cultures, reloads matching application resources, persists the setting and broadcasts
 * "ChangeLanguage". OK applies only when needed and then sends "CloseWindow", which Cancel sends
 * directly. RestoreSettings resets the selection to the stored language.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Globalization;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using System.Reflection;
using Business.Managers;

namespace SolriRex.ViewModel
{
    public class LanguageViewModel : ViewModelBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Local variables
        private bool saveNeeded;
        /// <summary>
        /// A position in the Languages.Keys enumeration order, not a language code. It is -1 when
        /// the stored language is not among the keys.
        /// </summary>
        private int selectedLanguageIndex;
        private Dictionary<string, string> languages;
        private ICommand okCommand;
        private ICommand cancelCommand;
        private ICommand applyCommand;

        // Constructor
        public LanguageViewModel()
        {

            this.Languages = LanguageManager.LoadLanguages();

            // Array.IndexOf returns -1 if the saved code is not a key. With that index, ElementAt
            // in ApplyCommandExecute throws ArgumentOutOfRangeException.
            this.SelectedLanguageIndex = Array.IndexOf(this.Languages.Keys.ToArray(), Properties.Settings.Default.CurrentLanguage);
            this.SaveNeeded = false;

            // Startup uses GetCultureInfo, while Apply uses CreateSpecificCulture. So a neutral
            // code such as "en" stays neutral here but becomes a specific culture, such as en-US,
            // after Apply.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(Properties.Settings.Default.CurrentLanguage);
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo(Properties.Settings.Default.CurrentLanguage);

            log.Info("Language view model created");
        }

        #region Properties

        /// <summary>
        /// All available languages
        /// </summary>
        public Dictionary<string, string> Languages
        {
            set
            {
                this.languages = value;
                this.RaisePropertyChanged("Languages");
            }
            get
            {
                return this.languages;
            }
        }

        /// <summary>
        /// Query if there is a need for save, i.e. if there is unsaved changes
        /// </summary>
        public bool SaveNeeded
        {
            set
            {
                this.saveNeeded = value;
                RaisePropertyChanged("SaveNeeded");

                // Every set, even to an unchanged value, broadcasts a token-less "SaveNeeded"
                // notification, so listeners hear of each selection change and each apply.
                Messenger.Default.Send(new NotificationMessage("SaveNeeded"));
            }
            get
            {
                return this.saveNeeded;
            }
        }

        /// <summary>
        /// Language currently chosen
        /// </summary>
        public int SelectedLanguageIndex
        {
            set
            {
                this.selectedLanguageIndex = value;
                // The flag is recomputed from the stored setting on every change. Picking another
                // language and then going back to the saved one clears the flag again.
                if (this.selectedLanguageIndex != Array.IndexOf(this.Languages.Keys.ToArray(), Properties.Settings.Default.CurrentLanguage))
                {
                    this.SaveNeeded = true;
                }
                else
                {
                    this.SaveNeeded = false;
                }
                RaisePropertyChanged("SelectedLanguageIndex");
            }
            get
            {
                return this.selectedLanguageIndex;
            }
        }
        
        #endregion


        #region Commands

        /// <summary>
        /// The OK command
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (this.okCommand == null)
                {
                    // Commands are created lazily once and then reused. A RelayCommand built
                    // without a predicate is always enabled.
                    this.okCommand = new RelayCommand(this.OKCommandExecute);
                }
                return (this.okCommand);
            }
        }

        /// <summary>
        /// The Cancel command
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (this.cancelCommand == null)
                {
                    this.cancelCommand = new RelayCommand(this.CloseExecute);
                }
                return (this.cancelCommand);
            }
        }

        /// <summary>
        /// The Apply command
        /// </summary>
        public ICommand ApplyCommand
        {
            get
            {
                if (this.applyCommand == null)
                {
                    this.applyCommand = new RelayCommand(this.ApplyCommandExecute);
                }
                return (this.applyCommand);
            }
        }


        #endregion



        /// <summary>
        /// Make sure that the selected language is the one in the settings
        /// </summary>
        public void RestoreSettings()
        {
            this.SelectedLanguageIndex = Array.IndexOf(this.Languages.Keys.ToArray(), Properties.Settings.Default.CurrentLanguage);
        }




        #region Private methods

        /// <summary>
        /// Close command - Notifies the main window to close
        /// </summary>
        private void CloseExecute()
        {
            log.Debug("[LanguageWindowVM] Sent close request");
            // The message is sent with this view model as sender and the "LanguageVM" token, so
            // only recipients registered for that token receive it. The view model never closes
            // the window itself.
            Messenger.Default.Send(new NotificationMessage(this, "CloseWindow"), "LanguageVM");
        }

        /// <summary>
        /// Send language changed request
        /// </summary>
        private void NotifyLanguageChanged()
        {
            log.Debug("[LanguageWindowVM] Sent language changed notification");
            Messenger.Default.Send(new NotificationMessage(this, "ChangeLanguage"), "LanguageVM");
        }

        /// <summary>
        /// Apply the selected language and save it to the settings
        /// </summary>
        private void ApplyCommandExecute()
        {
            // Change language
            string selectedLanguageCode = this.Languages.Keys.ElementAt(this.SelectedLanguageIndex);
            // Both the UI and formatting cultures switch to a specific culture for the chosen
            // code. That code was read from the keys in the same enumeration order that IndexOf
            // used to build the index.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(selectedLanguageCode);
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(selectedLanguageCode);

            // Reload "Resources" resource dictionaries
            System.Collections.ICollection keys = System.Windows.Application.Current.Resources.Keys;
            // Any application-level resource whose key text contains "Resources" is assumed to
            // have a Reload method, which is called through dynamic. An entry without such a
            // method throws RuntimeBinderException at run time.
            foreach (object key in keys)
            {
                if (key.ToString().Contains("Resources"))
                {
                    object dict = System.Windows.Application.Current.Resources[key];
                    if (dict != null)
                    {
                        ((dynamic)dict).Reload();
                    }
                }
            }

            // The setting is saved only after the cultures and resources are switched, and the
            // change is broadcast after that. The SelectedLanguageIndex setter compares against
            // this stored code from now on.
            Properties.Settings.Default.CurrentLanguage = selectedLanguageCode;
            Properties.Settings.Default.Save();
            this.NotifyLanguageChanged();

            // Clearing the flag last leaves the state consistent: the index now matches the new
            // stored setting, which is what the setter would compute.
            this.SaveNeeded = false;
        }

        /// <summary>
        /// OK command - Notifies the main window to close
        /// </summary>
        private void OKCommandExecute()
        {
            
            // OK applies only when the selection differs from the stored language, then closes in
            // every case.
            if(this.SaveNeeded)
            {
                this.ApplyCommandExecute();
            }
            this.CloseExecute();
        }

        
        #endregion

    }
}
