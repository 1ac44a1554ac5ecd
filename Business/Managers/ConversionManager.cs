using Business.Entities;
using Comm = Communication;

namespace Business.Managers
{
    /// <summary>
    /// Provides manager interface for data conversion or transformation tasks.
    /// </summary> 
    public static class ConversionManager
    {
        /// <summary>
        /// Represents the physical address in the response body
        /// </summary>
        private const string macAddressParameterName = "macaddr";

        /// <summary>
        /// Represents the bluetooth address in the response body
        /// </summary>
        private const string bluetoothAddressParameterName = "bdaddr";

        /// <summary>
        /// Represents the IP address in the response body
        /// </summary>
        private const string ipAddressParameterName = "ipaddr";

        /// <summary>
        /// Represents the network id in the response body
        /// </summary>
        private const string networkidParameterName = "networkid";

        /// <summary>
        /// Represents the serial number in the response body
        /// </summary>
        private const string serialNumberParameterName = "serialnumber";

        /// <summary>
        /// Represents the gateway status (whether node has connection or not)
        /// </summary>
        private const string gatewayParameterName = "gatewaybit";

        /// <summary>
        /// Transforms a response into a node with properties.
        /// </summary>
        /// <returns></returns>
        public static Node GetNodeFromPacket(Comm.Entities.Packet packet)
        { 
            //Holds relevant properties to construct node
            string macAddress = "Unknown";
            string ipAddress = "Unknown";
            string radioNetworkName = "Unknown";
            string btAddress = "Unknown";
            string serialNumber = "Unknown";
            bool hasGateway = false;

            foreach (Comm.Entities.Param param in packet.Params)
            {
                if (param.Name.Equals(bluetoothAddressParameterName))
                {
                    btAddress = param.Value;
                }
                if (param.Name.Equals(ipAddressParameterName))
                {
                    ipAddress = param.Value;
                }
                if (param.Name.Equals(networkidParameterName))
                {
                    radioNetworkName = param.Value;
                }
                if (param.Name.Equals(macAddressParameterName))
                {
                    // Upper-cased so the MAC reads the same whatever case the node sends.
                    macAddress = param.Value.ToUpper();
                }
                if (param.Name.Equals(serialNumberParameterName))
                {
                    serialNumber = param.Value;
                }
                if (param.Name.Equals(gatewayParameterName))
                {
                    // Only the exact text "1" means gateway; any other value means none.
                    hasGateway = param.Value == "1";
                }
            }

            //Returns received node
            return new Node()
            {
                Selected = false,
                SerialNumber = serialNumber,
                MacAddress = macAddress,
                BtAddress = btAddress,
                IpAddress = ipAddress,
                RadioNetworkName = radioNetworkName,
                Gateway = hasGateway,
                Channels = packet.Channels
            };
        }
    }
}
