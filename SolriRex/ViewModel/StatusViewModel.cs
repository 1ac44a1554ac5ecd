using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Business.Entities;
using GalaSoft.MvvmLight.Messaging;
using log4net;
using System.Reflection;

namespace SolriRex.ViewModel
{
    /// <summary>
    /// Counts nodes reported by the discovery view model; the count is reset whenever that side
    /// announces the node list was cleared.
    /// </summary>
    public class StatusViewModel : ViewModelBase
    {
        // Local variables
        private int numberOfNodesFound;
        /// <summary>
        /// Guards the increment of the counter and its reset to zero.
        /// </summary>
        private object mutex = new object();

        // Log object
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);



        #region Constructors

        /// <summary>
        /// View model constructor
        /// </summary>
        public StatusViewModel()
        {
            this.RegisterNotificationHandlers();

            log.Debug("StatusViewModel created");

        }

        #endregion




        #region Properties

        // Number of nodes found
        public int NumberOfNodesFound
        {
            set
            {
                // Raises the change notification on every set, even when the value is unchanged.
                this.numberOfNodesFound = value;
                this.RaisePropertyChanged("NumberOfNodesFound");
            }
            get
            {
                return this.numberOfNodesFound;
            }
        }
        #endregion




        #region Private methods

        /// <summary>
        /// Method to register for notifications
        /// </summary>
        private void RegisterNotificationHandlers()
        {
            // Register for node from VMs
            Messenger.Default.Register<NotificationMessage<Node>>(this, "DiscoveryVM",
                                                                             this.NodeNotificationHandler);

            // Register for string notifications from VMs
            Messenger.Default.Register<NotificationMessage>(this, "DiscoveryVM",
                                                                     this.NotificationHandler);

        }

        
        /// <summary>
        /// Handler for notifications with a string as parameter
        /// </summary>
        /// <param name="message"></param>
        private void NotificationHandler(NotificationMessage message)
        {
            // Only "NodesCleared" is acted on; every other plain notification from the
            // "DiscoveryVM" token is ignored.
            log.Debug("[StatusVM] Received message: " + message.Notification);
            switch (message.Notification)
            {
                case "NodesCleared":
                {
                    lock (mutex)
                    {
                        this.NumberOfNodesFound = 0;
                    }
                    break;
                }
                default:
                {
                    break;
                };
            }

        }

        /// <summary>
        /// Notification handler for nodes
        /// </summary>
        /// <param name="message">
        /// <value> notification message containing a node</value>
        /// </param>
        private void NodeNotificationHandler(NotificationMessage<Node> message)
        {
            // Reads message.Content.SerialNumber before switching, so a node message with null
            // content throws here, whatever its notification is.
            log.Debug("[StatusVM] Received message: " + message.Notification + "(" + message.Content.SerialNumber + ")");
            switch (message.Notification)
            {
                case "NodeAdded":
                {
                    // The lock makes the read, add and write a single step against other
                    // "NodeAdded" handlers and the resets, so no increment or reset is lost.
                    lock (mutex)
                    {
                        this.NumberOfNodesFound += 1;
                    }
                    break;  
                }
                // A reset can also arrive as a node message, so it is handled here as well as in
                // the plain notification handler.
                case "NodesCleared":
                {
                    lock (mutex)
                    {
                        this.NumberOfNodesFound = 0;
                    }
                    break;
                }
                default:
                {
                    break;
                };
            }
        }

        #endregion
    }
}
