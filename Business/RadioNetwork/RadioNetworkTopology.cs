using System;
using System.Collections.Generic;
using System.Linq;
using Business.Entities;
using log4net;
using System.Reflection;

namespace Business.RadioNetwork
{
    /// <summary>
    /// Holds nodes parsed from channel info lines, keyed by node id, and builds trees from them.
    /// </summary>
    public class RadioNetworkTopology
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private Dictionary<string, NodeInfo> nodes;

        public RadioNetworkTopology()
        {
            ClearNodes();
        }

        /// <summary>
        /// Also resets ConnectedNodeId, so the next line added becomes the connected node.
        /// </summary>
        public void ClearNodes()
        {
            nodes = new Dictionary<string, NodeInfo>();
            ConnectedNodeId = null;
        }

        public string ConnectedNodeId { get; private set; }

        /// <summary>
        /// Adds a node from information returned from node channel info command
        /// </summary>
        /// <param name="nodeInfo"></param>
        /// <param name="ipAddress"></param>
        public void AddNodeFromChannelInfo(string nodeInfo, string ipAddress)
        {
            // Remove high level * as it interferes with ID parsing
            nodeInfo = nodeInfo.Replace("*", "");

            // Fields are split on single spaces; repeated spaces make empty fields and shift the
            // indexes.
            var splittedInfo = nodeInfo.Split(' ');//Example Line: "0100.... S 0 d0:ef:76:46:a7:b4:0100:50bb:8e47:d2:156448 32 to none"

            string id = splittedInfo[0];//0
            // Lines with fewer than four fields throw IndexOutOfRangeException here.
            string lineMaster = splittedInfo[3];

            // The master is the part of the fourth field before its first ":".
            string master = lineMaster.Split(':')[0];//Master is none or has a real node id where master = id

            // The first line added after a clear names the connected node.
            if (ConnectedNodeId == null)
            {
                ConnectedNodeId = id;
            }

            var nodeModel = new NodeInfo()
            {
                Id = id,
                Master = master,
                IpAddress = ipAddress
            };

            // A later line with the same id replaces the earlier entry.
            nodes[id] = nodeModel;
        }

        /// <summary>
        /// Gets an hierarchical tree representation of the added nodes
        /// </summary>
        /// <returns></returns>
        public TreeNode GetNetworkTree()
        {
            // Makes new tree nodes on every call, so trees from earlier calls are not changed.
            Dictionary<string, TreeNode> treeNodes = new Dictionary<string, TreeNode>();
            foreach (var node in nodes.Values)
            {
                treeNodes[node.Id] = new TreeNode()
                {
                    Id = node.Id,
                    IpAddress = node.IpAddress
                };
            }

            // Links are made only after every node exists, so the order of the lines does not
            // matter.
            foreach (var node in nodes.Values)
            {
                // Only the exact text "None" marks a root; any other value is looked up as a
                // master id.
                if (node.Master != "None")
                {
                    try
                    {
                        treeNodes[node.Id].Master = treeNodes[node.Master];
                        treeNodes[node.Master].Slaves.Add(treeNodes[node.Id]);
                    }
                    catch (KeyNotFoundException keyNotFoundException)
                    {
                        log.Warn("Key not found while building network tree representation", keyNotFoundException);
                    }
                }
            }

            // Find root node
            return treeNodes.Values.FirstOrDefault(t => t.Master == null);
        }

        /// <summary>
        /// Reverses a network tree so that one node will be the root of the network tree, grandmaster.
        /// </summary>
        /// <param name="networkRoot"></param>
        /// <param name="connectedNodeId"></param>
        /// <returns>Null when the connected node is not in the tree</returns>
        public TreeNode GetRebootTree(TreeNode networkRoot, String connectedNodeId)
        {
            // Find node with node id
            var grandMaster = GetTreeNode(networkRoot, connectedNodeId);
            // The connected node can sit under another root than networkRoot; then there is no
            // tree to reverse.
            if (grandMaster == null)
            {
                return null;
            }
            var pointer = grandMaster;
            TreeNode previous = null;

            //Reverse the topology: 
            while (pointer.Master != null)
            {
                // Need to be moved up the tree
                var nextPointer = pointer.Master;

                nextPointer.Slaves.Remove(pointer); // Remove pointer from its master's children
                pointer.Slaves.Add(pointer.Master); // Add pointer's master as child
                pointer.Master = previous; // Previous node becomes master of pointer
                previous = pointer;
                pointer = nextPointer;
            }
            // The old root now takes the last node below it as master, closing the reversed chain.
            pointer.Master = previous;
            return grandMaster;
        }

        /// <summary>
        /// Depth-first search; null means the id is not in this subtree.
        /// </summary>
        private TreeNode GetTreeNode(TreeNode root, string treeNodeId)
        {
            if (root == null)
            {
                throw new ArgumentException("Root cannot be null!", "root");
            }
            if (String.IsNullOrWhiteSpace(treeNodeId))
            {
                throw new ArgumentException("Argument should not be null or whitespace","treeNodeId");
            }

            if (root.Id == treeNodeId)
            {
                return root;
            }

            foreach (TreeNode node in root.Slaves)
            {
                TreeNode recursiveResult = GetTreeNode(node, treeNodeId);
                if (recursiveResult != null)
                {
                    return recursiveResult;
                }
            }
            // We didn't find it
            return null;
        }
    }

    /// <summary>
    /// One parsed channel info line. Master is an id or "None".
    /// </summary>
    internal class NodeInfo
    {
        public string Id { get; set; }

        public string Master { get; set; }

        public string IpAddress { get; set; }
    }
}
