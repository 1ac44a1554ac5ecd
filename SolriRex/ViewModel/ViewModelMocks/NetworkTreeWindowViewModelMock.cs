/*
 * Subclass that fills Root at construction with a fixed four-node sample tree instead of calling
 * SetTree.
 */
using System.Collections.ObjectModel;

namespace SolriRex.ViewModel.ViewModelMocks
{
    class NetworkTreeWindowViewModelMock : NetworkTreeWindowViewModel
    {
        public NetworkTreeWindowViewModelMock()
        {
            Root = GetTestTree();
        }

        ObservableCollection<NodeViewModel> GetTestTree()
        {
            NodeViewModel n1 = new NodeViewModel() { Id = "1C_08_06" };
            NodeViewModel n2 = new NodeViewModel() { Id = "1C_07_CC" };
            NodeViewModel n3 = new NodeViewModel() { Id = "1C_07_D1" };
            NodeViewModel n4 = new NodeViewModel() { Id = "1C_07_CE" };
            // The result is n1 as the single root, with child n2, which in turn holds n3 and n4.
            n1.Children.Add(n2);
            n2.Children.Add(n3);
            n2.Children.Add(n4);
            ObservableCollection<NodeViewModel> AllTrees = new ObservableCollection<NodeViewModel>() { n1 };
            return AllTrees;
        }
    }
}
