using System.Windows;
using System.Windows.Controls;

namespace SolriRex.View
{
    /// <summary>
    /// Interaction logic for NetworkTreeWindow.xaml
    /// </summary>
    public partial class NetworkTreeWindow : Window
    {
        /// <summary>
        /// The data context, set in the XAML, is the locator's NetworkTree, which holds the tree
        /// of the last scan; the mock view model is design-time data only.
        /// </summary>
        public NetworkTreeWindow()
        {
            this.InitializeComponent();
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
