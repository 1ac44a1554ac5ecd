using GalaSoft.MvvmLight;

namespace SolriRex.ViewModel
{
    public class NetworkTreeWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts out null; nothing here creates the collection, so bindings see no nodes until
        /// Root is assigned.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<NodeViewModel> root;
        /// <summary>Root nodes of the network tree</summary>
        public System.Collections.ObjectModel.ObservableCollection<NodeViewModel> Root
        {
            get { return root; }
            set
            {
                root = value;
                // Raised after the field is set so bound tree views pick up the new collection
                // itself, not just changes inside it.
                RaisePropertyChanged("Root");
            }
        }

        public NetworkTreeWindowViewModel()
        { }
    }
}
