using System;
using System.Collections.Generic;

namespace Business.Entities
{
    /// <summary>
    /// Represents a network node discovered and supporting RESTful provisioning.
    /// </summary>
    public class Node : ICloneable
    {
        /// <summary>
        /// Gets or sets whether the node should be written or not
        /// </summary>
        public bool Selected { get; set; }

        /// <summary>
        /// Gets or sets the serial number for the node
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the network MAC address of the node.
        /// </summary>
        public string MacAddress { get; set; }

        /// <summary>
        /// Gets or sets the Bluetooth MAC address of the node
        /// </summary>
        public string BtAddress { get; set; }

        /// <summary>
        /// Gets or sets the network IP address of the node.
        /// </summary>
        public string IpAddress { get; set; }

        /// <summary>
        /// Gets or sets the name of the 4800 network to which this node is currently connected.
        /// </summary>
        public string RadioNetworkName { get; set; }

        /// <summary>
        /// Gets or sets whether this node is a network gateway, i.e. connected to the Internet.
        /// </summary>
        public bool Gateway { get; set; }

        /// <summary>
        /// Get or sets the encrypted password of the node. Empty for unencrypted networks.
        /// </summary>
        public string Pin { get; set; }

        /// <summary>
        /// Not copied by Clone, so a clone's Channels is always null.
        /// </summary>
        public List<Communication.Entities.Channel> Channels { get; set; }

        #region Overrides
        /// <summary>
        /// Two nodes are equal when their serial numbers match; every other field is ignored.
        /// </summary>
        public override bool Equals(object obj) 
        { 
            if (obj == null) 
            {
                return false;
            }

            Node node = obj as Node;
            if (node == null)
            {
                return false;
            }

            // Nodes whose serial number was never set are equal only to each other.
            return string.Equals(this.SerialNumber, node.SerialNumber);
        }

        /// <summary>
        /// Based on SerialNumber, like Equals, so equal nodes hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return this.SerialNumber == null ? 0 : this.SerialNumber.GetHashCode(); 
        }

        /// <summary>
        /// Makes a clone of the Node object
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            return new Node()
            {
                Selected = this.Selected,
                SerialNumber = this.SerialNumber,
                MacAddress = this.MacAddress,
                BtAddress = this.BtAddress,
                IpAddress = this.IpAddress,
                RadioNetworkName = this.RadioNetworkName,
                Gateway = this.Gateway,
                Pin = this.Pin
            };
        }
        #endregion
    }
}
