/*
 * Exposes a network tree as nested NodeViewModel objects for binding. SetTree rebuilds the whole
 * tree from a TreeNode root. Each tree node is matched by IP address against the discovered nodes
 * to fill in serial number and addresses.
 */
using System.Collections.Generic;
using System.Linq;
using Business.Entities;
using GalaSoft.MvvmLight;

namespace SolriRex.ViewModel
{
    public class NetworkTreeWindowViewModel : ViewModelBase
    {
        private System.Collections.ObjectModel.ObservableCollection<NodeViewModel> root;
        /// <summary>Root nodes of the network tree</summary>
        public System.Collections.ObjectModel.ObservableCollection<NodeViewModel> Root
        {
            get { return root; }
            set
            {
                root = value;
                RaisePropertyChanged("Root");
            }
        }

        public NetworkTreeWindowViewModel()
        { }

        /// <summary>
        /// Shows the tree below the given root; each node's details come from the discovered node
        /// with the same IP address.
        /// </summary>
        public void SetTree(TreeNode treeRoot, IEnumerable<Node> nodes)
        {
            // Assigning a new collection goes through the Root setter, which raises the change
            // notification so bound views reload the tree.
            Root = new System.Collections.ObjectModel.ObservableCollection<NodeViewModel> { CreateNodeViewModel(treeRoot, nodes) };
        }

        private static NodeViewModel CreateNodeViewModel(TreeNode treeNode, IEnumerable<Node> nodes)
        {
            // When several nodes share an IP address, the first one wins. If none matches, the
            // view model keeps only its Id.
            Node node = nodes.FirstOrDefault(n => n.IpAddress == treeNode.IpAddress);
            var nodeViewModel = new NodeViewModel { Id = treeNode.Id };
            if (node != null)
            {
                nodeViewModel.Serial = node.SerialNumber;
                nodeViewModel.Mac = node.MacAddress;
                nodeViewModel.BtMac = node.BtAddress;
            }
            // Recursion depth equals the tree depth, and the nodes sequence is searched once per
            // tree node.
            foreach (TreeNode slave in treeNode.Slaves)
            {
                nodeViewModel.Children.Add(CreateNodeViewModel(slave, nodes));
            }
            return nodeViewModel;
        }
    }
}
