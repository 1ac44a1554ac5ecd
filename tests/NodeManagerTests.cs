using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Business;
using Business.Entities;
using Business.Managers;
using Communication.Constants;
using log4net;
using log4net.Appender;
using log4net.Config;
using Xunit;

namespace SolriRex.Tests
{
    /// <summary>
    /// Starts the node stand-in once for the NodeManager tests, after making sure that they run
    /// inside the test script's network namespace, where the only broadcast address is
    /// 198.51.100.255.
    /// </summary>
    public sealed class StandInFixture : IDisposable
    {
        public const int Port = 40000;
        private readonly Process process;

        public StandInFixture()
        {
            // The check comes before anything starts, so a run outside the test namespace fails at
            // once instead of broadcasting on the host's own networks.
            var broadcastAddresses = NetworkManager.GetAllBroadcastAddresses(NetworkManager.GetWorkingAdapters());
            if (!broadcastAddresses.SequenceEqual(new[] { "198.51.100.255" }))
            {
                throw new InvalidOperationException("NodeManager tests broadcast: run them through ./test.sh, not on " + string.Join(",", broadcastAddresses));
            }

            Log = new MemoryAppender();
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(NodeManager).Assembly), Log);
            // A short receive timeout keeps scans quick. The sleeps in the tests are multiples of
            // it, so changing it here rescales them.
            ConnectionConstants.ReceivePacketTimeout = 300;

            var standIn = Path.Combine(AppContext.BaseDirectory, "NodeStandIn.dll");
            // Output must be redirected for OutputDataReceived to fire. The handler is attached
            // before BeginOutputReadLine so that an early line such as "listening" is not lost.
            // Lines arrive on another thread, which is why Output is a concurrent queue.
            process = Process.Start(new ProcessStartInfo("dotnet", "\"" + standIn + "\" " + Port + " 3") { RedirectStandardOutput = true });
            process.OutputDataReceived += (sender, e) => { if (e.Data != null) Output.Enqueue(e.Data); };
            process.BeginOutputReadLine();
            WaitFor(() => Output.Any(line => line.StartsWith("listening")));
        }

        public ConcurrentQueue<string> Output { get; } = new ConcurrentQueue<string>();

        public MemoryAppender Log { get; }

        /// <summary>
        /// Polls every 20 ms and returns false on timeout instead of throwing. Callers wrap it in
        /// Assert.True where a missed condition must fail the test.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }

        public void Dispose()
        {
            process.Kill();
            process.Dispose();
        }
    }

    /// <summary>
    /// xUnit creates one StandInFixture for every class in this collection and runs their tests one
    /// after another. The shared static state needs that.
    /// </summary>
    [CollectionDefinition("NodeManager")]
    public class NodeManagerCollection : ICollectionFixture<StandInFixture>
    {
    }

    [Collection("NodeManager")]
    public class NodeManagerTests
    {
        private readonly StandInFixture standIn;

        public NodeManagerTests(StandInFixture standIn)
        {
            this.standIn = standIn;
        }

        [Fact]
        public void DiscoveryRaisesOneNodeEachAndStopScanEndsIt()
        {
            // Workers of earlier scans end within one receive timeout of their StopScan.
            Thread.Sleep(2 * ConnectionConstants.ReceivePacketTimeout);
            // Clearing the log makes sure the completion message checked below comes from this
            // scan.
            standIn.Log.Clear();

            var found = DiscoverOnAllInterfaces();

            // Exactly three means no node was raised twice, even though Discover waits longer so
            // that late replies can arrive.
            Assert.Equal(3, found.Count);
            Assert.Equal(new[] { "SRX-0001", "SRX-0002", "SRX-0003" }, found.Select(n => n.SerialNumber).OrderBy(s => s));
            var second = found.Single(n => n.SerialNumber == "SRX-0002");
            Assert.Equal("127.0.0.2", second.IpAddress);
            Assert.Equal("D0:EF:76:00:00:02", second.MacAddress);
            // Channel content is the raw line, in the same form as the lines passed to
            // AddNodeFromChannelInfo.
            Assert.Equal("1C_00_02 S 1 1C_00_01:d0:ef:76:00:00:02", second.Channels.Single(c => c.Id == 1).Content);
            Assert.True(StandInFixture.WaitFor(() => standIn.Log.GetEvents().Any(e => e.RenderedMessage == "Discovery completed for 198.51.100.255"), 3000));
        }

        [Fact]
        public void ScanThatReachesItsTimeoutRaisesNodeDiscoverStopped()
        {
            int stopped = 0;
            NodeManager.NodeDiscoverStoppedEvent handler = (sender, e) => Interlocked.Increment(ref stopped);
            NodeManager.NodeDiscoverStopped += handler;
            // A timeout of 0 makes the scan reach its limit at once. The counter uses Interlocked
            // because the event may be raised on another thread.
            BusinessSettings.Timeout = 0;
            try
            {
                NodeManager.GetNodesOnAllInterfaces(StandInFixture.Port, "en");
                Assert.True(StandInFixture.WaitFor(() => stopped == 1));
            }
            finally
            {
                // Restores the setting and removes the handler even on failure, so no other test
                // sees Timeout 0 or this handler.
                BusinessSettings.Timeout = 1;
                NodeManager.NodeDiscoverStopped -= handler;
            }
        }

        [Fact]
        public void SaveNodeIsConfirmedAndShowsInTheNextDiscovery()
        {
            var node = new Node { IpAddress = "127.0.0.3", RadioNetworkName = "Harbour", Pin = "secret", Gateway = true };

            Assert.True(NodeManager.SaveNode(node, StandInFixture.Port));

            var saved = DiscoverOnAllInterfaces().Single(n => n.IpAddress == "127.0.0.3");
            Assert.Equal("Harbour", saved.RadioNetworkName);
            Assert.True(saved.Gateway);

            node.Gateway = false;
            // The save is checked end to end: the next discovery must report the gateway as off.
            Assert.True(NodeManager.SaveNode(node, StandInFixture.Port));
            Assert.False(DiscoverOnAllInterfaces().Single(n => n.IpAddress == "127.0.0.3").Gateway);
        }

        [Fact]
        public void DiscoveryOnOneBroadcastAddressFindsTheNodesThere()
        {
            var found = Discover(() => NodeManager.GetNodesOnBroadcastAddress("127.255.255.255", StandInFixture.Port, "en", PacketManager.GetDiscoveryPacket()));

            Assert.Equal(3, found.Count);
            Assert.True(StandInFixture.WaitFor(() => standIn.Output.Any(line => line.StartsWith("request from 127.0.0.1:") && line.Contains(" to 127.255.255.255: "))));
        }

        [Fact]
        public void SaveNodeFailsWhenNothingAnswers()
        {
            var node = new Node { IpAddress = "127.0.0.200", RadioNetworkName = "Harbour", Pin = "secret" };

            Assert.False(NodeManager.SaveNode(node, StandInFixture.Port));
        }

        [Fact]
        public void RebootReachesTheNodesWithTminAndTmax()
        {
            NodeManager.SendRebootOnAllInterfaces(StandInFixture.Port, 3, 9);

            // Tmin 3 and tmax 9 reach the node as the two arguments of the pause_reboot command.
            Assert.True(StandInFixture.WaitFor(() => standIn.Output.Contains("command: exec /home/bin/pause_reboot.sh 3 9")));
        }

        private static List<Node> DiscoverOnAllInterfaces()
        {
            return Discover(() => NodeManager.GetNodesOnAllInterfaces(StandInFixture.Port, "en"));
        }

        /// <summary>
        /// Runs one scan as the program does, until the three nodes are seen or time runs out,
        /// then stops it.
        /// </summary>
        private static List<Node> Discover(Action startScan)
        {
            // The handler is subscribed before the scan starts so that no early reply is missed.
            // The queue is concurrent because events may come from worker threads.
            var found = new ConcurrentQueue<Node>();
            NodeManager.NodeDiscoverEvent handler = (sender, e) => found.Enqueue(e.Node);
            NodeManager.NodeDiscover += handler;
            try
            {
                startScan();
                // Its result is ignored here because callers assert the count, so a timeout shows
                // up as a short list.
                StandInFixture.WaitFor(() => found.Count >= 3);
                // Replies that come after the expected ones would show here.
                Thread.Sleep(ConnectionConstants.ReceivePacketTimeout);
                NodeManager.StopScan();
            }
            finally
            {
                // Removing the handler in finally stops it from collecting nodes in later tests,
                // even if startScan throws.
                NodeManager.NodeDiscover -= handler;
            }
            return found.ToList();
        }
    }
}
