/*
 * Code-behind for the language user control; its constructor only loads the XAML-defined interface
 * and adds no behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using SolriRex.Resources;

namespace SolriRex.View
{
    /// <summary>
    /// Interaction logic for LanguageView.xaml
    /// </summary>
    public partial class LanguageView : UserControl
    {
        public LanguageView()
        {
            InitializeComponent();
        }
    }
}
