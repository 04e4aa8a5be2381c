/*
 * Stand-in for the BACnet device entry that Forms/BACnetMSTPDeviceSearchF lists; it belongs with
 * the BACnet client stand-in beside it. ReadMainProperties reads nothing (there is no bus) and
 * answers false.
 */
using System.IO.BACnet;

namespace DownloadTool
{
    public class BACnetDevice
    {
        public BACnetDevice(BacnetClient client, BacnetAddress address, uint deviceId, uint vendorId)
        {
            Client = client;
            BacAdr = address;
            this.deviceId = deviceId;
            VendorId = vendorId;
        }

        public BacnetClient Client { get; private set; }
        public BacnetAddress BacAdr { get; private set; }
        public uint deviceId { get; private set; }
        public uint VendorId { get; private set; }
        public string AppVersion { get; private set; } = "";
        public string Model { get; private set; } = "";

        public bool ReadMainProperties(BacnetObjectId objectId)
        {
            return false;
        }

        /// <summary>The same station and device ID are one entry.</summary>
        public override bool Equals(object obj)
        {
            var other = obj as BACnetDevice;
            return other != null && other.deviceId == deviceId && other.BacAdr.ToString() == BacAdr.ToString();
        }

        public override int GetHashCode()
        {
            return (int)deviceId;
        }
    }
}
