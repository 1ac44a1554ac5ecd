using Business.Entities;
using System;

namespace Business
{
    /// <summary>
    /// Provides event arguments for a node found event
    /// </summary>
    public class NodeEventArgs : EventArgs
    {
        /// <summary>
        /// Instantiates a new node event arg with the specified node
        /// </summary>
        /// <param name="node">Node found</param>
        public NodeEventArgs(Node node)
        {
            // The node is shared with every handler, not copied.
            Node = node;
        }

        /// <summary>
        /// Gets the node returned by the event
        /// </summary>
        public Node Node { get; private set; }
    }
}
