/*
 * Radio node tree: each node links up to its Master and down to Slaves, which starts empty.
 */
using System.Collections.Generic;

namespace Business.Entities
{
    public class TreeNode
    {
        public TreeNode()
        {
            Slaves = new List<TreeNode>();
        }

        public string Id { get; set; }

        public string IpAddress { get; set; }

        public TreeNode Master { get; set; }

        public List<TreeNode> Slaves { get; set; }
    }
}
