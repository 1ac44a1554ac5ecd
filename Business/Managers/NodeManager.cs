using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Business.Constants;
using Business.Entities;
using Communication;
using Communication.Entities;
using log4net;

namespace Business.Managers
{
    /// <summary>
    /// Provides methods to access functionality related to nodes
    /// </summary>
    public static class NodeManager
    {
        /// <summary>
        /// One logger for the whole static class, named after the declaring type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Counts cancelled scans for the log only; it is bumped only in StopScan, not on timeout.
        /// </summary>
        private static int scanExecutions = 0;

        /// <summary>
        /// Shared by every scan worker, which takes its token when it is started. StopScan swaps it
        /// out, so tasks started later get a fresh, uncancelled token.
        /// </summary>
        private static CancellationTokenSource cancellationSource = new CancellationTokenSource();

        /// <summary>
        /// Launched for every received node
        /// </summary>
        public static event NodeDiscoverEvent NodeDiscover;
        /// <summary>
        ///  Defines node discover delegate
        /// </summary>
        public delegate void NodeDiscoverEvent(object sender, NodeEventArgs e);

        /// <summary>
        /// Launched when the timeout was reached. 
        /// </summary>
        public static event NodeDiscoverStoppedEvent NodeDiscoverStopped;
        /// <summary>
        /// Defines node discover stopped delegate
        /// </summary>
        public delegate void NodeDiscoverStoppedEvent(object sender, EventArgs e);

        /// <summary>
        /// Gets all nodes on all interfaces. Nodes are received in the backgrounds and NodeDiscovered will be raised as
        /// soon as one node is found. Node description must be set in order to avoid a discovery message being sent back.
        /// </summary>
        /// <param name="port"></param>
        /// <param name="currentLanguage"></param>
        public static void GetNodesOnAllInterfaces(int port, string currentLanguage)
        {
            // Adapters that are up and not loopback; each IPv4 address on them yields one
            // broadcast target.
            List<NetworkInterface> adapters = NetworkManager.GetWorkingAdapters();
            List<string> broadcastDestinations = NetworkManager.GetAllBroadcastAddresses(adapters);

            log.DebugFormat("GetNodesOnAllInterfaces: {0}", String.Join("|", broadcastDestinations));

            // One discovery packet, and so one UUID, is built and sent to every broadcast address.
            Packet discoveryPacket = PacketManager.GetDiscoveryPacket();

            // An empty list means no workers start and neither event is ever raised.
            foreach (var broadcastAddress in broadcastDestinations)
            {
                GetNodesOnBroadcastAddress(broadcastAddress, port, currentLanguage, discoveryPacket);
            }
        }

        /// <summary>
        /// Gets the nodes that answer a discovery packet sent to one broadcast address. Nodes are
        /// received in the background and NodeDiscover is raised as soon as one node is found.
        /// </summary>
        /// <param name="broadcastAddress"></param>
        /// <param name="port"></param>
        /// <param name="currentLanguage"></param>
        /// <param name="discoveryPacket"></param>
        public static void GetNodesOnBroadcastAddress(string broadcastAddress, int port, string currentLanguage, Packet discoveryPacket)
        {
            log.Debug("Starting discovery thread for " + broadcastAddress + ":" + port + " Lang:" + currentLanguage);
            // Read once here, so a StopScan made before the worker runs still cancels it.
            CancellationToken cancelToken = cancellationSource.Token;

            // Start task for each interface
            // Discovery information will passed to ViewModel
            Task.Factory.StartNew(() =>
            {
                // Pool threads do not inherit the caller's culture, so the chosen language is
                // set for text made on this worker.
                Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(currentLanguage);
                Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo(currentLanguage);

                // Thread names can be set only once, and pool threads are reused, so a thread
                // named by an earlier scan keeps its name.
                if (Thread.CurrentThread.Name == null)
                {
                    Thread.CurrentThread.Name = BusinessConstants.ScanWorkerName;
                }

                // Connect to the remote endpoint and send a command
                using (Connection discoveryConnection = new Connection(broadcastAddress, port))
                {
                    discoveryConnection.Send(discoveryPacket);

                    // Blocks this pool thread until cancel or timeout. Each broadcast address
                    // holds its own thread for the whole scan.
                    GetReceivedNodes(discoveryConnection, cancelToken);
                }

            }, cancelToken);
        }

        /// <summary>
        /// Stops node scan, when there is no need to wait for timeout
        /// </summary>
        public static void StopScan()
        {
            // Cancel first so running workers see the old token stop. The fresh source lets the
            // next scan start uncancelled.
            cancellationSource.Cancel();
            cancellationSource = new CancellationTokenSource();
            log.DebugFormat("User canceled node discovery run #{0}",scanExecutions++);
        }


        /// <summary>
        /// Saves a node
        /// </summary>
        /// <param name="node"></param>
        /// <param name="port"></param>
        /// <returns>Returns true if node was saved. False otherwise</returns>
        public static bool SaveNode(Node node, int port)
        {
            // Sent to the node's own address, not broadcast, so only that node should answer.
            string nodeIpAddress = node.IpAddress;
            Packet savePacket = PacketManager.GetSavePacket(node);
            Packet receivedPacket;
            using (Connection connection = new Connection(nodeIpAddress, port))
            {
                connection.Send(savePacket);

                // Try to receive response
                receivedPacket = connection.Receive();
            }

            // A missing reply and a mismatched reply both return false, so callers cannot tell
            // them apart.
            if (receivedPacket != null && ResponseIsValid(savePacket, receivedPacket))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends a reboot packet to the specified address
        /// </summary>
        /// <param name="ipAddress"></param>
        /// <param name="port"></param>
        /// <param name="tmin"></param>
        /// <param name="tmax"></param>
        public static void SendReboot(string ipAddress, int port, int tmin, int tmax)
        {
            // No reply is read. The call returns once the packet is sent, whether or not the node
            // acted on it.
            Packet rebootPacket = PacketManager.GetRebootPacket(tmin, tmax);
            using (Connection connection = new Connection(ipAddress, port))
            {
                connection.Send(rebootPacket);
            }
        }

        /// <summary>
        /// Sends reboot packets on all interfaces
        /// </summary>
        /// <param name="port"></param>
        /// <param name="tmin"></param>
        /// <param name="tmax"></param>
        public static void SendRebootOnAllInterfaces(int port, int tmin, int tmax)
        {
            List<NetworkInterface> adapters = NetworkManager.GetWorkingAdapters();
            List<string> broadcastDestinations = NetworkManager.GetAllBroadcastAddresses(adapters);

            
            // The same reboot window goes to every subnet, so all reachable nodes get one command.
            foreach (var broadcastAddress in broadcastDestinations)
            {
                // Connect to the remote endpoint and send a command
                SendReboot(broadcastAddress, port, tmin, tmax);
            }
        }

        /// <summary>
        /// Receives packets on the connection and raises NodeDiscover for every received node until
        /// the scan is canceled or the timeout is reached.
        /// </summary>
        private static void GetReceivedNodes(Connection connection, CancellationToken  cancelToken)
        {
            try
            {
                // The scan window starts when listening begins, not when the discovery packet was
                // sent.
                var start = DateTime.Now;
                var now = start;

                TimeSpan duration;
                do
                {
                    // A null packet is logged and skipped by GetOneNode, so the loop keeps
                    // listening until the deadline.
                    Packet receivedPacket = connection.Receive();

                    GetOneNode(receivedPacket, connection);

                    now = DateTime.Now;
                    duration = now - start;
                } 
                while ((!cancelToken.IsCancellationRequested) && (duration.Minutes < BusinessSettings.Timeout));

                // Only a timeout raises NodeDiscoverStopped; a user cancel ends the loop silently.
                // Each worker raises it separately.
                if ((duration.Minutes >= BusinessSettings.Timeout) && (!cancelToken.IsCancellationRequested))
                {
                    OnNodeDiscoverStopped();
                    log.DebugFormat("Discovery stopped by user for {0}", connection.IpAddress);
                }

                log.DebugFormat("Discovery completed for {0}", connection.IpAddress);
            }
            catch (Exception exception)
            {
                log.Warn("Exception on discovery worker task", exception);
            }
        }



        /// <summary>
        /// A reply is valid only if it refers to this command's UUID and echoes every setting name
        /// the command sent.
        /// </summary>
        private static bool ResponseIsValid(Packet command, Packet response)
        {
            // Check if response UUID is the same as command UUID
            if (command.UUID != response.Reference)
            {
                // No need to check settings - Uuid doesn't match
                return false;
            }

            if (!SettingsMatch(command, response))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only setting names are compared, never values. Extra settings in the response are
        /// ignored.
        /// </summary>
        private static bool SettingsMatch(Packet command, Packet response)
        {
            // A command with no settings always matches.
            foreach (var s1 in command.Settings)
            {
                bool found = false;
                foreach (var s2 in response.Settings)
                {
                    if (s1.Name == s2.Name)
                    {
                        found = true;
                    }
                }

                if (!found)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Every converted packet raises NodeDiscover, even when the same node answers again.
        /// </summary>
        private static void GetOneNode(Packet receivedPacket, Connection connection)
        {
            if (receivedPacket == null)
            {
                log.Warn("No packet received to convert"); 
                return;
            }

            Node node = ConversionManager.GetNodeFromPacket(receivedPacket);
            log.Debug("Packet successfully received and converted");

            if (node != null)
            {
                OnNodeDiscover(node);
            }
        }

        /// <summary>
        /// Raised on the worker thread, not the caller's, with a null sender.
        /// </summary>
        private static void OnNodeDiscover(Node node)
        {
            if (NodeDiscover != null)
            {
                log.Debug("Discovered node " + node.SerialNumber + " transfered to view model");
                NodeDiscover(null, new NodeEventArgs(node));
            }
        }

        private static void OnNodeDiscoverStopped()
        {
            if (NodeDiscoverStopped != null)
            {
                log.Debug("Reached discovery timeout");
                NodeDiscoverStopped(null, new EventArgs());
            }
        }
    }
}
