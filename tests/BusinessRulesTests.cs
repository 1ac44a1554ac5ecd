/*
 * Checks business rules that need no network: how RadioNetworkTopology builds a master/slave tree
 * from channel lines and re-roots it for rebooting, that Node identity rests on the serial number,
 * how NetworkManager derives broadcast addresses, and what LanguageManager loads. Both topology
 * tests build a fresh four-node network through CreateTopology, so neither sees the other's state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Business.Entities;
using Business.Managers;
using Business.RadioNetwork;
using Xunit;

namespace SolriRex.Tests
{
    public class BusinessRulesTests
    {
        [Fact]
        public void TopologyBuildsTheTreeFromLinesInAnyOrder()
        {
            var topology = CreateTopology();

            TreeNode root = topology.GetNetworkTree();

            Assert.Equal("C", topology.ConnectedNodeId);
            Assert.Equal("A", root.Id);
            Assert.Equal("10.0.0.1", root.IpAddress);
            // Slave order is not part of the contract, so the ids are sorted before comparing. B
            // and D land under A because their lines name A before the first colon.
            Assert.Equal(new[] { "B", "D" }, root.Slaves.Select(s => s.Id).OrderBy(id => id));
            var b = root.Slaves.Single(s => s.Id == "B");
            // Same checks a reference: the slave's Master is the very root object, not an equal
            // copy.
            Assert.Same(root, b.Master);
            Assert.Equal("C", Assert.Single(b.Slaves).Id);
        }

        [Fact]
        public void RebootTreeIsReRootedAtTheConnectedNode()
        {
            var topology = CreateTopology();

            // The path from C up to the old root is reversed, giving C over B over A. D is off
            // that path, so it stays below A.
            TreeNode rebootRoot = topology.GetRebootTree(topology.GetNetworkTree(), topology.ConnectedNodeId);

            Assert.Equal("C", rebootRoot.Id);
            Assert.Null(rebootRoot.Master);
            var b = Assert.Single(rebootRoot.Slaves);
            Assert.Equal("B", b.Id);
            Assert.Same(rebootRoot, b.Master);
            var a = Assert.Single(b.Slaves);
            Assert.Equal("A", a.Id);
            Assert.Same(b, a.Master);
            Assert.Equal("D", Assert.Single(a.Slaves).Id);
        }

        /// <summary>
        /// A is the root, B and D hang below it, C below B; C's line comes first, so C is the
        /// connected node, and the lines come in no tree order.
        /// </summary>
        private static RadioNetworkTopology CreateTopology()
        {
            var topology = new RadioNetworkTopology();
            topology.AddNodeFromChannelInfo("C S 2 B:d0:ef", "10.0.0.3");
            topology.AddNodeFromChannelInfo("*A S 0 None:d0:ef", "10.0.0.1");
            topology.AddNodeFromChannelInfo("B S 1 A:d0:ef", "10.0.0.2");
            topology.AddNodeFromChannelInfo("D S 1 A:d0:ef", "10.0.0.4");
            return topology;
        }

        [Fact]
        public void NodesWithTheSameSerialNumberAreOneSetEntry()
        {
            // Only the IP address differs, so a set of one proves that equality and hashing go by
            // SerialNumber.
            var nodes = new HashSet<Node> { new Node { SerialNumber = "S-1", IpAddress = "10.0.0.1" }, new Node { SerialNumber = "S-1", IpAddress = "10.0.0.2" } };

            Assert.Single(nodes);
        }

        [Fact]
        public void BroadcastAddressSetsTheHostBits()
        {
            Assert.Equal("192.168.10.255", NetworkManager.CalculateBroadcastAddress(IPAddress.Parse("192.168.10.37"), IPAddress.Parse("255.255.255.0")));
            Assert.Equal("10.15.255.255", NetworkManager.CalculateBroadcastAddress(IPAddress.Parse("10.8.1.2"), IPAddress.Parse("255.248.0.0")));
        }

        [Fact]
        public void BroadcastAddressRejectsMismatchedLengths()
        {
            // A 4-byte IPv4 address and a 16-byte IPv6 mask cannot be combined byte by byte.
            Assert.Throws<ArgumentException>(() => NetworkManager.CalculateBroadcastAddress(IPAddress.Parse("10.0.0.1"), IPAddress.Parse("ffff:ffff::")));
        }

        [Fact]
        public void LanguagesAreKeyedByCultureNameWithNativeNames()
        {
            var languages = LanguageManager.LoadLanguages();

            Assert.Equal(new[] { "de", "en" }, languages.Keys.OrderBy(k => k));
            Assert.Equal("Deutsch", languages["de"]);
            Assert.Equal("English", languages["en"]);
        }
    }
}
