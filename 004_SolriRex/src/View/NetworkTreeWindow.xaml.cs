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
        /// The data context is always the mock view model, whatever the real network holds.
        /// </summary>
        public NetworkTreeWindow()
        {
            this.InitializeComponent();

            // Mock to get the TreeView populated at run-time for test-purpose 
            this.DataContext = new ViewModel.ViewModelMocks.NetworkTreeWindowViewModelMock();
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
