using GalaSoft.MvvmLight;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Command;

namespace SolriRex.ViewModel
{
    /// <summary>
    /// One node in the network tree; Children holds the nested nodes, so the tree can be of any
    /// depth.
    /// </summary>
    public class NodeViewModel : ViewModelBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public NodeViewModel()
        {
            // Children starts empty, never null, so bindings and adds work before anything is
            // assigned.
            this.Children = new ObservableCollection<NodeViewModel>();
        }

        #region Private Variables
        private ObservableCollection<NodeViewModel> children;
        private string id;
        private string serial;
        private string mac;
        private string btMac;
        #endregion

        #region Public Properties

        /// <summary>
        /// Sets and gets the Children property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ObservableCollection<NodeViewModel> Children
        {
            get
            {
                return this.children;
            }

            set
            {
                // Replacing the whole collection raises "Children"; adding to the existing
                // collection notifies through the collection itself.
                this.children = value;
                this.RaisePropertyChanged("Children");
            }
        }

        /// <summary>
        /// Sets and gets the Id property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Id
        {
            get
            {
                return this.id;
            }

            set
            {
                this.id = value;
                this.RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// Sets and gets the Serial property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Serial
        {
            get
            {
                return this.serial;
            }

            set
            {
                this.serial = value;
                this.RaisePropertyChanged("Serial");
            }
        }

        /// <summary>
        /// Sets and gets the MAC property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string Mac
        {
            get
            {
                return this.mac;
            }

            set
            {
                this.mac = value;
                this.RaisePropertyChanged("Mac");
            }
        }

        /// <summary>
        /// Sets and gets the BtMAC property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string BtMac
        {
            get
            {
                return this.btMac;
            }

            set
            {
                this.btMac = value;
                this.RaisePropertyChanged("BtMac");
            }
        }

        #endregion
    }
}
