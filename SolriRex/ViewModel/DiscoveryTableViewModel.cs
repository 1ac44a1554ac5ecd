/*
 * Backs the discovery table: it runs repeated network scans on a background task, gathers the
 * discovered nodes into a list shown through a WPF collection view, and keeps a three-state
 * "select all" header in step with the row checkboxes. Selected nodes are saved on a
 * BackgroundWorker with the network name and password, together with any previous gateways.
 * Results and progress go out as MvvmLight messenger notifications under the "DiscoveryVM" token,
 * and commands come in under the "DiscoveryView", "SettingsSectionVM" and "LanguageVM" tokens.
 * ScanCommand toggles scanning; stopping hands the built topology tree to the network tree window
 * view model.
 */
using Business;
using Business.Entities;
using Business.Managers;
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using SolriRex.Entities;
using SolriRex.Properties;
using SolriRex.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace SolriRex.ViewModel
{
    public class DiscoveryTableViewModel : ViewModelBase
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private string scanButtonText;
        /// <summary>
        /// One-shot flag: when false, the next AllChecked assignment only updates the header and
        /// leaves the node selections alone; the setter sets it back to true every time.
        /// </summary>
        private bool changeRequiresGridSelectionUpdate = true;
        private bool isReceiving;
        private bool enabled;
        private ICollectionView nodeView;
        /// <summary>
        /// Backing list for the table; Nodes holds its default collection view, so every
        /// GetDefaultView call returns a view over this same list.
        /// </summary>
        private IList<Node> nodes;
        private ICommand scanCommand;
        private ICommand selectAllCommand;
        private ICommand deselectAllCommand;
        /// <summary>
        /// Null stands for a mixed selection, shown as an indeterminate header checkbox.
        /// </summary>
        private bool? allChecked;
        private bool scanEnabled;
        private Business.RadioNetwork.RadioNetworkTopology networkTopology;
        private TreeNode rootNode;
        private TreeNode rebootRoot;
        /// <summary>
        /// A new source is created at each scan start and cancelled when the user stops the scan.
        /// </summary>
        private CancellationTokenSource scanCanceler;

        public DiscoveryTableViewModel()
        {
            AllChecked = false;
            Enabled = true;
            ScanEnabled = true;
            nodes = new List<Node>();
            // A List<T> gets a ListCollectionView as its default view, so the cast yields the view
            // rather than null.
            Nodes = CollectionViewSource.GetDefaultView(nodes) as ListCollectionView;
            SetScanText();
            networkTopology = new Business.RadioNetwork.RadioNetworkTopology();
            RegisterNotificationHandlers();
            log.Info("DiscoveryTable ViewModel created");
        }

        public bool? AllChecked
        {
            get
            {
                return allChecked;
            }
            set
            {
                allChecked = value;
                RaisePropertyChanged("AllChecked");
                // When the user ticks the header, true selects and false deselects every node in
                // the view; null changes nothing.
                if (changeRequiresGridSelectionUpdate)
                {
                    UpdateNodeSelections(value);
                }
                changeRequiresGridSelectionUpdate = true;
            }
        }

        public string ScanButtonText
        {
            get
            {
                return scanButtonText;
            }

            set
            {
                scanButtonText = value;
                RaisePropertyChanged("ScanButtonText");
            }
        }

        public bool Enabled
        {
            get
            {
                return enabled;
            }

            set
            {
                enabled = value;
                RaisePropertyChanged("Enabled");
            }
        }

        public bool ScanEnabled
        {
            get
            {
                return scanEnabled;
            }

            set
            {
                scanEnabled = value;
                RaisePropertyChanged("ScanEnabled");
            }
        }

        public bool IsReceiving
        {
            get
            {
                return isReceiving;
            }
            set
            {
                isReceiving = value;
                string status = value ? "started" : "stopped";
                log.Debug("Sending Message: Discovery " + status);
                // While scanning, the table is disabled; the message carries the bool as text,
                // e.g. "Discovering:True".
                Enabled = !value;
                Messenger.Default.Send(new NotificationMessage("Discovering:" + value), "DiscoveryVM");
            }
        }

        public ICollectionView Nodes
        {
            get
            {
                return nodeView;
            }
            set
            {
                nodeView = value;
                RaisePropertyChanged("Nodes");
            }
        }

        public ICommand ScanCommand
        {
            get
            {
                if (scanCommand == null)
                {
                    // Created on first access and reused afterwards, so bindings always see the
                    // same command instance.
                    scanCommand = new RelayCommand(ScanCommandExecute);
                }
                return scanCommand;
            }
        }

        public ICommand SelectAllCommand
        {
            get
            {
                if (selectAllCommand == null)
                {
                    selectAllCommand = new RelayCommand(SelectAllNodes);
                }
                return selectAllCommand;
            }
        }

        public ICommand DeselectAllCommand
        {
            get
            {
                if (deselectAllCommand == null)
                {
                    deselectAllCommand = new RelayCommand(DeselectAllNodes);
                }
                return deselectAllCommand;
            }
        }

        /// <summary>
        /// Recomputes the header after single rows change. The flag is cleared first, so assigning
        /// the result does not push it back onto every row. Example: 3 nodes with 2 selected gives
        /// null, which makes the header indeterminate and leaves the rows as they are.
        /// </summary>
        public void UpdateCheckHeader()
        {
            bool? state = DetermineSelectedState();
            changeRequiresGridSelectionUpdate = false;
            AllChecked = state;
        }

        public void RefreshTextFromResources()
        {
            if (isReceiving)
            {
                ScanButtonText = ScanSection.StopScan;
            }
            else
            {
                ScanButtonText = ScanSection.Scan;
            }
        }

        /// <summary>
        /// Walks the view once and clears one flag per node kind. With an empty view neither flag
        /// is cleared, so the result is true. Example: selections true,false,true clear both flags
        /// and give null.
        /// </summary>
        private bool? DetermineSelectedState()
        {
            bool? state = null;
            bool allUnselected = true;
            bool allSelected = true;
            foreach (Node node in Nodes)
            {
                if (node.Selected)
                {
                    allUnselected = false;
                }
                else
                {
                    allSelected = false;
                }
            }

            if (allSelected)
            {
                state = true;
            }
            else if (allUnselected)
            {
                state = false;
            }
            return state;
        }

        /// <summary>
        /// A null value, the mixed state, matches neither case and leaves the selections unchanged.
        /// </summary>
        private void UpdateNodeSelections(bool? selectAll)
        {
            switch (selectAll)
            {
                case false:
                    DeselectAllNodes();
                    break;
                case true:
                    SelectAllNodes();
                    break;
            }
        }

        private void RegisterNotificationHandlers()
        {
            Messenger.Default.Register<NotificationMessage>(this, "DiscoveryView", ViewNotificationHandler);
            Messenger.Default.Register<NotificationMessage<UserInterfaceData>>(this, "SettingsSectionVM", SettingsSectionNotificationHandler);
            // Each registration is keyed by a sender token, so only messages sent under that token
            // reach the given handler.
            Messenger.Default.Register<NotificationMessage>(this, "LanguageVM", LanguageChangedNotificationHandler);
        }

        private void LanguageChangedNotificationHandler(NotificationMessage notificationMessage)
        {
            log.Debug("[DiscoveryVM] Received message: " + notificationMessage.Notification);
            if (notificationMessage.Notification == "ChangeLanguage")
            {
                SetScanText();
            }
        }

        private void SettingsSectionNotificationHandler(NotificationMessage<UserInterfaceData> notificationMessage)
        {
            log.Debug("[DiscoveryVM] Received message: " + notificationMessage.Notification);
            if (notificationMessage.Notification == "SaveNodesList")
            {
                SaveNodesList(notificationMessage.Content);
            }
        }

        /// <summary>
        /// The checks run in a fixed order: first that both gateways are among the selected rows,
        /// then that something is selected. Each failure sends its own notification and returns
        /// without starting the worker. Only when both checks pass are "PerformingActualSave" sent
        /// and the worker started with the data as its argument.
        /// </summary>
        private void SaveNodesList(UserInterfaceData data)
        {
            bool gatewaysSelected = CheckGatewaysSelected(data.MainGateway, data.RedundantGateway);
            bool selectionIsEmpty = CheckIfSelectionIsEmpty();

            BackgroundWorker savingWorker = new BackgroundWorker();
            savingWorker.WorkerReportsProgress = true;
            savingWorker.DoWork += SavingWorker_DoWork;
            savingWorker.RunWorkerCompleted += SavingWorker_RunWorkerCompleted;

            if (!gatewaysSelected)
            {
                Messenger.Default.Send(new NotificationMessage("SaveGatewaysNotSelected"), "DiscoveryVM");
                log.Debug("[DiscoveryVM] Gateways that are to be saved are not selected");
                return;
            }
            else if (selectionIsEmpty)
            {
                Messenger.Default.Send(new NotificationMessage(this, "EmptySelection"), "DiscoveryVM");
                log.Debug("[DiscoveryVM] There aren't any nodes selected in the datagrid.");
                return;
            }
            else
            {
                Messenger.Default.Send(new NotificationMessage(this, "PerformingActualSave"), "DiscoveryVM");
                savingWorker.RunWorkerAsync(data);
            }
        }

        private void SavingWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Result holds the serial numbers of the nodes whose save failed; an empty list means
            // every save succeeded.
            List<string> unsavedNodes = (List<string>)e.Result;
            if (unsavedNodes.Count > 0)
            {
                Messenger.Default.Send(new NotificationMessage<List<string>>(unsavedNodes, "PartialSave"), "DiscoveryVM");
            }
            else
            {
                Messenger.Default.Send(new NotificationMessage("SaveConfirmed"), "DiscoveryVM");
              }
            // Re-sets and refreshes the view so that the names, PINs and gateway flags changed on
            // the worker thread appear in the grid.
            UpdateDiscoveryTable();
        }

        private void SavingWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (Thread.CurrentThread.Name == null)
            {
                Thread.CurrentThread.Name = "SavingWorker";
            }
            UserInterfaceData data = (UserInterfaceData)e.Argument;
            List<String> unsavedNodes = new List<String>();

            int nodesSaved = 0;
            // Previous gateways are counted and saved even when they are not selected, so their
            // stored gateway flag can be cleared. Example: 4 selected nodes plus an unselected
            // previous main gateway gives 5.
            int nodesToBeSavedCount = nodes.Count(node => node.Selected
                                                          || node.SerialNumber == data.PreviousMainGateway
                                                          || node.SerialNumber == data.PreviousRedundantGateway);

            foreach (Node node in nodes)
            {
                if (node.Selected || node.SerialNumber == data.PreviousMainGateway || node.SerialNumber == data.PreviousRedundantGateway)
                {
                    // A clone is saved, and the displayed node is changed only after a successful
                    // save, so a failed save leaves its row as it was.
                    Node nodeToSave = (Node)node.Clone();
                    nodeToSave.Gateway = false;
                    nodeToSave.Selected = true;
                    nodeToSave.RadioNetworkName = data.NetworkName;
                    nodeToSave.Pin = data.NetworkPassword;

                    // Gateway is true only for the current main or redundant gateway; every other
                    // saved node, previous gateways included, goes out with Gateway false.
                    if (node.SerialNumber == data.MainGateway || node.SerialNumber == data.RedundantGateway)
                    {
                        nodeToSave.Gateway = true;
                    }
                    bool success = NodeManager.SaveNode(nodeToSave, Settings.Default.DefaultServerPort);

                    if (success)
                    {
                        node.Gateway = false;
                        node.Selected = true;
                        node.RadioNetworkName = data.NetworkName;
                        node.Pin = data.NetworkPassword;
                        if (node.SerialNumber == data.MainGateway || node.SerialNumber == data.RedundantGateway)
                        {
                            node.Gateway = true;
                        }
                        nodesSaved++;
                        // Only successes advance the progress. Example: with 5 nodes to save, each
                        // success adds 20, and if one save fails the progress stops at 80.
                        int progress = (int)((double)nodesSaved / nodesToBeSavedCount * 100d);
                        log.Debug("[DiscoveryVM] Sending message: ProgressChanged(" + progress + ")");
                        // The messenger delivers this on the worker thread, so receivers that
                        // touch UI elements must marshal to the dispatcher.
                        Messenger.Default.Send(new NotificationMessage<int>(this, progress, "ProgressChanged"), "DiscoveryVM");
                    }
                    else
                    {
                        unsavedNodes.Add(node.SerialNumber);
                        log.Debug("Node " + node.SerialNumber + " was not saved");
                    }
                }
            }
            e.Result = unsavedNodes;
        }

        /// <summary>
        /// Returns true for an empty list as well as for a list with no selected node.
        /// </summary>
        private bool CheckIfSelectionIsEmpty()
        {
            foreach (var node in nodes)
            {
                if (node.Selected) return false;
            }
            return true;
        }
        /// <summary>
        /// Re-setting Nodes raises PropertyChanged, and the refresh is queued on the dispatcher at
        /// Send priority.
        /// </summary>
        private void UpdateDiscoveryTable()
        {
            Nodes = CollectionViewSource.GetDefaultView(nodes) as ListCollectionView;
            Application.Current.Dispatcher.BeginInvoke((Action)RefreshView, DispatcherPriority.Send);
        }

        private void ViewNotificationHandler(NotificationMessage notificationMessage)
        {
            log.Debug("[DiscoveryVM] Received message: " + notificationMessage.Notification);
            if (notificationMessage.Notification == "ClearGrid")
            {
                ClearGrid();
            }
        }
        /// <summary>
        /// The backing list is emptied before "NodesCleared" goes out, so receivers already see an
        /// empty table.
        /// </summary>
        private void ClearGrid()
        {
            nodes.Clear();
            Messenger.Default.Send(new NotificationMessage("NodesCleared"), "DiscoveryVM");
            Nodes = CollectionViewSource.GetDefaultView(nodes) as ListCollectionView;
            Application.Current.Dispatcher.BeginInvoke((Action)RefreshView, DispatcherPriority.Send);
            log.Debug("Nodes cleared in view model");
        }

        /// <summary>
        /// Toggles scanning. On start, the table is asked to clear if it holds nodes, and the
        /// discovery handler is subscribed before the scan begins so that early replies are not
        /// lost. If starting throws a SocketException, the toggle, the button text and the
        /// subscription are rolled back. On stop, the handler is unsubscribed and the scan loop is
        /// cancelled.
        /// </summary>
        private void ScanCommandExecute()
        {
            IsReceiving = !IsReceiving;
            SetScanText();
            if (IsReceiving)
            {
                if (GridCanBeCleared())
                {
                    Messenger.Default.Send(new NotificationMessage("RequestGridClear"), "DiscoveryVM");
                }
                RegisterEvents();
                networkTopology.ClearNodes();
                // With the flag at its default of true, this also deselects every node still in
                // the view.
                AllChecked = false;

                try
                {
                    StartAppropriateScanType();
                }
                catch (SocketException ex)
                {
                    log.Debug("Unable to scan", ex);
                    Messenger.Default.Send(new NotificationMessage("CannotScan"), "DiscoveryVM");
                    IsReceiving = !IsReceiving;
                    SetScanText();
                    UnregisterEvents();
                }
            }
            else
            {
                UnregisterEvents();
                scanCanceler.Cancel();
                NodeManager.StopScan();
                // Topology trees are built only when something was discovered; the network tree
                // window shows the one re-rooted at the connected node.
                if (!Nodes.IsEmpty)
                {
                    rootNode = networkTopology.GetNetworkTree();
                    rebootRoot = networkTopology.GetRebootTree(rootNode, networkTopology.ConnectedNodeId);
                    // Without a tree rooted at the connected node, the tree as built is shown.
                    ServiceLocator.Current.GetInstance<NetworkTreeWindowViewModel>().SetTree(rebootRoot ?? rootNode, nodes);
                }
                log.Info("Discovery stopped by user");
            }
        }

        /// <summary>
        /// Reads the text from the ScanSection resources; the "ChangeLanguage" message calls this
        /// again so the button follows a language change.
        /// </summary>
        private void SetScanText()
        {
            if (IsReceiving)
            {
                ScanButtonText = SolriRex.Resources.ScanSection.StopScan;
            }
            else
            {
                ScanButtonText = SolriRex.Resources.ScanSection.Scan;
            }
        }

        /// <summary>
        /// Repeats the scan every 5 seconds until cancelled: on the broadcast address of the scan
        /// options when UseBroadcastAddress is set, else on all interfaces. The settings are read
        /// once here, so changes made during a scan apply from the next start.
        /// </summary>
        private void StartAppropriateScanType()
        {
            int port = Settings.Default.DefaultServerPort;
            string language = Settings.Default.CurrentLanguage;
            bool useBroadcastAddress = Settings.Default.UseBroadcastAddress;
            string broadcastAddress = Settings.Default.BroadcastAddress;
            scanCanceler = new CancellationTokenSource();
            CancellationToken token = scanCanceler.Token;
            // Passing the token to StartNew also keeps the task from starting at all if it is
            // cancelled before being scheduled.
            Task.Factory.StartNew(() =>
            {
                do
                {
                    if (useBroadcastAddress)
                    {
                        NodeManager.GetNodesOnBroadcastAddress(broadcastAddress, port, language, PacketManager.GetDiscoveryPacket());
                    }
                    else
                    {
                        NodeManager.GetNodesOnAllInterfaces(port, language);
                    }
                    // When the cancel arrives during a pass, the check skips the wait. When it
                    // arrives during the sleep, the loop ends once the sleep finishes, up to 5
                    // seconds later.
                    if (!token.IsCancellationRequested)
                    {
                        Thread.Sleep(5000);
                    }
                } while (!token.IsCancellationRequested);
            }, token);
        }

        /// <summary>
        /// True only when the table holds at least one node.
        /// </summary>
        private bool GridCanBeCleared()
        {
            return (!Nodes.IsEmpty && Nodes != null && nodes.Count > 0);
        }

        /// <summary>
        /// Changes only the nodes in the view, then queues a refresh at Send priority so the grid
        /// redraws their checkboxes.
        /// </summary>
        private void SelectAllNodes()
        {
            if (Nodes != null)
            {
                foreach (Node node in Nodes)
                {
                    node.Selected = true;
                }
                Application.Current.Dispatcher.BeginInvoke((Action)RefreshView, System.Windows.Threading.DispatcherPriority.Send);
                log.Debug("[Discovery VM] All nodes' selected state set to true");
            }
            else
            {
                log.Debug("[Discovery VM] No nodes to select");
            }
        }

        private void DeselectAllNodes()
        {
            if (Nodes != null)
            {
                foreach (Node node in Nodes)
                {
                    node.Selected = false;
                }
                Application.Current.Dispatcher.BeginInvoke((Action)RefreshView, System.Windows.Threading.DispatcherPriority.Send);
                log.Debug("[Discovery VM] All nodes' selected state set to false");
            }
            else
            {
                log.Debug("[Discovery VM] No nodes to deselect");
            }
        }

        /// <summary>
        /// Fails only when a node whose serial number matches a gateway is present but unselected.
        /// A gateway serial that matches no node passes. Example: main gateway "A" selected and
        /// redundant gateway "B" unselected gives false.
        /// </summary>
        private bool CheckGatewaysSelected(string mainGateway, string redundantGateway)
        {
            foreach (var node in nodes)
            {
                if (node.SerialNumber.Equals(mainGateway) && !node.Selected) return false;
                if (node.SerialNumber.Equals(redundantGateway) && !node.Selected) return false;
            }
            return true;
        }

        /// <summary>
        /// Each subscription is paired with an UnregisterEvents call in ScanCommandExecute, on stop
        /// and on a failed start. A second subscription would run NodeDiscover twice for every
        /// discovery.
        /// </summary>
        private void RegisterEvents()
        {
            NodeManager.NodeDiscover += NodeDiscover;
        }

        private void UnregisterEvents()
        {
            NodeManager.NodeDiscover -= NodeDiscover;
        }

        /// <summary>
        /// Rebuilds the view from the backing list; it is queued through the dispatcher because
        /// callers may run while the list is still changing.
        /// </summary>
        private void RefreshView()
        {
            Nodes.Refresh();
        }

        private void NodeDiscover(object sender, NodeEventArgs discoveredNode)
        {
            // Raised on the scan workers, one for each broadcast address. The node list and the
            // topology are changed on the UI thread only, which also reads and refreshes them.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(() => NodeDiscover(sender, discoveredNode));
                return;
            }
            // Every report, new or repeated, feeds the topology with the content of channel 1 and
            // the node's IP address.
            networkTopology.AddNodeFromChannelInfo(discoveredNode.Node.Channels.First(c => c.Id == 1).Content,discoveredNode.Node.IpAddress);
            // A new node is appended and announced with "NodeAdded". A known node is matched by
            // serial number, and only its gateway flag and network name are updated.
            if (!Nodes.Contains(discoveredNode.Node))
            {
                nodes.Add(discoveredNode.Node);
                Nodes = CollectionViewSource.GetDefaultView(nodes) as ListCollectionView;
                Application.Current.Dispatcher.BeginInvoke((Action)RefreshView, System.Windows.Threading.DispatcherPriority.Send);

                Messenger.Default.Send(new NotificationMessage<Node>(discoveredNode.Node, "NodeAdded"), "DiscoveryVM");
                log.Debug("Node " + discoveredNode.Node.SerialNumber + " added in view model");
            }
            else
            {
                log.Debug("Node " + discoveredNode.Node.SerialNumber + " exists already in view model");
                foreach (Node node in Nodes)
                {
                    if (node.SerialNumber.Equals(discoveredNode.Node.SerialNumber))
                    {
                        // Only these two fields are compared and copied; everything else keeps the
                        // values from the first report. The "NodeUpdated" message carries the new
                        // report's node, not the list entry.
                        if (node.Gateway != discoveredNode.Node.Gateway || !node.RadioNetworkName.Equals(discoveredNode.Node.RadioNetworkName))
                        {
                            node.Gateway = discoveredNode.Node.Gateway;
                            node.RadioNetworkName = discoveredNode.Node.RadioNetworkName;
                            Messenger.Default.Send(new NotificationMessage<Node>(discoveredNode.Node, "NodeUpdated"), "DiscoveryVM");
                            log.Debug("Node " + discoveredNode.Node.SerialNumber + " updated in view model");
                        }
                    }
                }
                Application.Current.Dispatcher.BeginInvoke((Action)RefreshView, System.Windows.Threading.DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// Ends a scan on timeout: it removes the subscription, then flips IsReceiving, which
        /// re-enables the table and announces the stop, and finally resets the button text.
        /// </summary>
        private void NodeDiscoverStopped(object sender, EventArgs e)
        {
            UnregisterEvents();
            IsReceiving = !IsReceiving;
            RefreshTextFromResources();
            log.Debug("Sent Message: Discovery Stopped");
            log.Info("Discovery stopped due to timeout");
        }
    }
}
