/*
 * Builds the command packets NodeManager sends to nodes. Every packet gets a fresh UUID from
 * Uuid.GenerateUuid, which lets NodeManager match a reply through its Reference; configure packets
 * carry named Settings, and the reboot packet carries a shell command in a channel.
 */
using System;
using Business.Entities;
using Communication.Entities;

namespace Business.Managers
{
    public static class PacketManager
    {
        public static Packet GetDiscoveryPacket()
        {
            // Construct command message packet - Discovery command
            var packet = new Packet () 
            { 
                Type = "discovery",
                UUID = Uuid.GenerateUuid()
            };
            return packet;
        }

        public static Packet GetGatewayPacket()
        {
            // Construct command message packet -  Configure command
            var packet = new Packet();
            packet.Type = "configure";
            packet.UUID = Uuid.GenerateUuid();
            packet.Return = "executed";

            // Add setting to restore Gateway (Internet Connection) status
            var settingGateway = new Setting();
            settingGateway.Name = "gateway";
            packet.Settings.Add(settingGateway);

            return packet;
        }

        /// <summary>
        /// The node's RadioNetworkName and Pin are sent as they are, even when null or empty;
        /// NodeManager.SaveNode then checks that the reply names every setting added here.
        /// </summary>
        public static Packet GetSavePacket(Node node)
        {
            // Construct command message packet
            var packet = new Packet ();
            packet.Type = "configure";
            packet.UUID = Uuid.GenerateUuid();
            packet.Return = "executed";
            
            AddSetting(packet, "networkid", node.RadioNetworkName);
            AddSetting(packet, "pin", node.Pin);

            if (node.Gateway)
            {
                AddSetting(packet, "gateway", "1");
            }
            else
            {
                // A non-gateway node gets a gateway setting flagged Default with no Value, instead
                // of the value "1".
                AddDefaultSetting(packet, "gateway");
            }
            return packet;
        }

        /// <summary>
        /// The nested Channels initializer adds to the list the new Packet already holds rather
        /// than assigning one; tmin 5 and tmax 30 end the command with "5 30".
        /// </summary>
        public static Packet GetRebootPacket(int tmin, int tmax)
        {
            // Construct command message packet -  Reboot command
            var packet = new Packet()
            {
                Type = "command",
                UUID = Uuid.GenerateUuid(),
                Return = "executed receive",
                Channels = 
                {
                    new Channel
                    {
                        Id = 0,
                        Content = String.Format("exec /home/bin/pause_reboot.sh {0} {1}", tmin, tmax)
                    }
                }
            };
            return packet;
        }


        /// <summary>
        /// Default marks the setting without a value, unlike AddSetting, which sets Value and
        /// leaves Default unset.
        /// </summary>
        private static void AddDefaultSetting(Packet packet, string settingName)
        {
            var setting = new Setting();
            setting.Name = settingName;
            setting.Default = true;
            packet.Settings.Add(setting);
        }

        private static void AddSetting(Packet packet, string settingName, string value)
        {
            var setting = new Setting();
            setting.Name = settingName;
            setting.Value = value;
            packet.Settings.Add(setting);
        }
    }
}
