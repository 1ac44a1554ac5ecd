/*
 * Starts the WPF application with logging and last-resort error handling. The static constructor
 * sets the log file location and prunes old logs before any instance exists. The instance
 * constructor names the startup thread, subscribes to AppDomain unhandled exceptions and
 * initializes the MvvmLight dispatcher helper. The exception handlers log the error, show a
 * message box and shut the application down. Navigation failures caused by a WebException are
 * reported and marked handled without shutting down.
 */
using System;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Threading;
using log4net;

using SolriRex.Helpers;
using SolriRex.Logging;

namespace SolriRex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        #region private fields

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly string ThreadName = "Main";

        #endregion private fields
      
        #region Constructor
      
      
        static App()
        {
            AdditionalLogConfig();
        }
      
        public App()
        {
            // The name is set only when none exists, because a thread's Name can be assigned just
            // once and a second assignment throws.
            if (Thread.CurrentThread.Name == null)
            {
                Thread.CurrentThread.Name = ThreadName;
            }
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            // Called during construction so that it captures the dispatcher of the thread creating
            // the application.
            GalaSoft.MvvmLight.Threading.DispatcherHelper.Initialize();          
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            log.Fatal("Fatal Error", (Exception)e.ExceptionObject);
            // The exception can come from any thread, and the main window and Shutdown belong
            // to the UI thread.
            Current.Dispatcher.Invoke(() =>
            {
                MessageBox.Show(Current.MainWindow, SolriRex.Resources.Default.UnexpectedException, AssemblyInformation.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
                Current.Shutdown();
            });
        }

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(Current.MainWindow, SolriRex.Resources.Default.UnexpectedException, AssemblyInformation.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
            log.Fatal("Fatal Error", e.Exception);
            // Marking the exception handled stops WPF's default crash, so the Shutdown call below
            // ends the application instead.
            e.Handled = true;
            Current.Shutdown();
        }

        private void Application_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (e.Exception is WebException)
            {
                MessageBox.Show(Current.MainWindow, SolriRex.Resources.Default.NavigationError, AssemblyInformation.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
                log.Error("URL navigation Error", e.Exception);
                // Other navigation exceptions are left unhandled and fall through to WPF's default
                // handling.
                e.Handled = true;                
            }
        }
        private static void AdditionalLogConfig()
        {
            var logExtensions = new LogExtensions();
            logExtensions.ConfigureLogFileLocation();
            // The number of days of logs to keep comes from application settings.
            logExtensions.DeleteOldLogs(SolriRex.Properties.Settings.Default.DaysToKeepLogs);
        }
        #endregion Constructor
    }
}
