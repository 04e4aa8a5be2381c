/*
 * Read-only dialog that lists FwUpdateF.FoundDevsDict, one grid row per key and value under the
 * address and device info columns, with the window and column captions replaced by localized
 * resource strings after InitializeComponent.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DownloadTool
{
    public partial class FwUpdateFoundDeviceListF : Form
    {
        public FwUpdateFoundDeviceListF()
        {
            InitializeComponent();
            this.Text = Properties.Resources.wFoundDevices;
            fdGrid.Columns[0].HeaderText = Properties.Resources.cAddress;
            fdGrid.Columns[1].HeaderText = Properties.Resources.cDevHWFWFS;
        }

        private void FwUpdateFoundDeviceListF_Load(object sender, EventArgs e)
        {
            foreach (KeyValuePair<int, string> de in FwUpdateF.FoundDevsDict)
            {
                fdGrid.Rows.Add(de.Key, de.Value);
            }
        }
    }
}
