/*
 * Stand-in for the BACnet MS/TP client that Forms/BACnetMSTPDeviceSearchF was written for; no
 * registry serves one and this machine has no MS/TP bus. It holds only the members that the form
 * calls: Start opens nothing and WhoIs reaches no device, so no I-Am arrives and the search
 * lists nothing. Nothing in the program opens that form.
 */
using System;

namespace System.IO.BACnet
{
    public enum BacnetSegmentations
    {
        SEGMENTATION_BOTH = 0,
        SEGMENTATION_TRANSMIT = 1,
        SEGMENTATION_RECEIVE = 2,
        SEGMENTATION_NONE = 3
    }

    public enum BacnetObjectTypes
    {
        OBJECT_DEVICE = 8
    }

    public struct BacnetObjectId
    {
        public BacnetObjectId(BacnetObjectTypes type, uint instance)
        {
            Type = type;
            Instance = instance;
        }

        public BacnetObjectTypes Type;
        public uint Instance;
    }

    /// <summary>An MS/TP station address: one MAC byte.</summary>
    public class BacnetAddress
    {
        public BacnetAddress(byte mac)
        {
            Mac = mac;
        }

        public byte Mac { get; private set; }

        /// <summary>The MAC as a decimal number, which the form reads back as the selected station.</summary>
        public override string ToString()
        {
            return Mac.ToString();
        }
    }

    public class BacnetClient
    {
        public delegate void IamHandler(BacnetClient sender, BacnetAddress adr, uint device_id, uint max_apdu, BacnetSegmentations segmentation, ushort vendor_id);

        /// <summary>Raised for each device that answers a Who-Is; never raised here.</summary>
        public event IamHandler OnIam;

        public void Start()
        {
        }

        public void WhoIs(int low_limit, int high_limit)
        {
        }
    }
}
