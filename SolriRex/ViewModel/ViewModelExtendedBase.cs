/*
 * Base view model adding one log4net logger per instance; it is named for the declaring type, so
 * subclasses all log as ViewModelExtendedBase.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using log4net;

namespace SolriRex.ViewModel
{
    public class ViewModelExtendedBase : ViewModelBase
    {
        /// <summary>
        /// Private logger instance
        /// </summary>
        protected readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
