/*
 * Shows a BACnet device-discovery dialog. On load it subscribes to the client's I-Am events,
 * starts the client and sends a Who-Is for the instance range set in the two numeric boxes. It
 * sends the request again whenever either box changes. Each I-Am from a device not yet in
 * DevicesList is added to the list, and then its main properties are read and shown as a grid row
 * on the UI thread. On closing it unsubscribes and stores the selected row's MAC cell in
 * selectedMac. The client is a static field, so constructing a dialog replaces it for every
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO.BACnet;
using System.Threading;

namespace DownloadTool.Forms
{
    public partial class BACnetMSTPDeviceSearchF : Form
    {
        private static BacnetClient comm;

        public BACnetMSTPDeviceSearchF(BacnetClient _bacnet_client)
        {
            InitializeComponent();
            comm = _bacnet_client;
        }

        private void DevicesF_Load(object sender, EventArgs e)
        {
            comm.OnIam += new BacnetClient.IamHandler(OnIam);
            comm.Start();
            SearchStart();
        }

        private void SearchStart()
        {
            try
            {
                // first send a Who-Is request.
                int IdMin = (int)nudWhoLimitLow.Value;
                int IdMax = (int)nudWhoLimitHigh.Value;
                // A low bound above the high bound is clamped to it, so 503200..503100 becomes a
                // Who-Is for 503100 alone.
                if(IdMin > IdMax) IdMin = IdMax;
                // The Who-Is is sent from a thread-pool thread, not the UI thread.
                ThreadPool.QueueUserWorkItem(delegate
                {
                    comm.WhoIs(IdMin, IdMax);
                });
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Couldn't start Bacnet communication: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public List<BACnetDevice> DevicesList = new List<BACnetDevice>();

        private void OnIam(BacnetClient sender, BacnetAddress adr,
            uint device_id, uint max_apdu,
            BacnetSegmentations segmentation, ushort vendor_id)
        {
            DoReceiveIamImplementation(sender, adr, device_id, vendor_id);
        }


        private void DoReceiveIamImplementation(BacnetClient sender, BacnetAddress adr,
            uint device_id, uint vendor_id)
        {
            BACnetDevice new_entry = new BACnetDevice(sender, adr, device_id, vendor_id);
            // IndexOf compares entries through BACnetDevice equality, and a repeated I-Am returns
            // here, so it causes no second read and no second row.
            if (DevicesList.IndexOf(new_entry) == -1)
            {
                DevicesList.Add(new_entry);
            }
            else
            {
                return;
            }

            // BeginInvoke queues the property read and the row insert on the form's UI thread,
            // which owns dgDevices.
            this.BeginInvoke((MethodInvoker)delegate
            {
                try
                {
                    BacnetObjectId objId = new BacnetObjectId(BacnetObjectTypes.OBJECT_DEVICE, device_id);
                    // If the read returns false or throws, an error is shown and no row is added.
                    // The device still stays in DevicesList, so later I-Ams from it are ignored.
                    if (!new_entry.ReadMainProperties(objId))
                    {
                        MessageBox.Show(Properties.Resources.pErrorBacnetReadMainProperties);
                        return;
                    }
                }
                catch
                {
                    MessageBox.Show(Properties.Resources.pErrorBacnetReadMainProperties);
                    return;
                }
                dgDevices.Rows.Add(new_entry.BacAdr.ToString(), new_entry.deviceId.ToString(),
                    new_entry.AppVersion.ToString(), new_entry.Model.ToString() );
            });
        }


        public int selectedMac = -1;

        private void nudWhoLimitLow_ValueChanged(object sender, EventArgs e)
        {
            SearchStart();
        }

        private void nudWhoLimitHigh_ValueChanged(object sender, EventArgs e)
        {
            SearchStart();
        }


        private void timer1_Tick(object sender, EventArgs e)
        {
        }

        private void DevicesF_FormClosing(object sender, FormClosingEventArgs e)
        {
            comm.OnIam -= new BacnetClient.IamHandler(OnIam);
            if (dgDevices.SelectedCells.Count > 0)
            {
                // Cells[0] is the MAC column, and its value is converted to int. selectedMac stays
                // -1 when no cell is selected.
                selectedMac = Convert.ToInt32(dgDevices.Rows[dgDevices.SelectedCells[0].RowIndex].Cells[0].Value);
            }
        }


    }
}
