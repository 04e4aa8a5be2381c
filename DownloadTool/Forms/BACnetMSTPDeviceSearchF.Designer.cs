namespace DownloadTool.Forms
{
    partial class BACnetMSTPDeviceSearchF
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.gbWhoIsLimits = new System.Windows.Forms.GroupBox();
            this.lWhoIsRangeTo = new System.Windows.Forms.Label();
            this.lWhoIsRangeFrom = new System.Windows.Forms.Label();
            this.nudWhoLimitHigh = new System.Windows.Forms.NumericUpDown();
            this.nudWhoLimitLow = new System.Windows.Forms.NumericUpDown();
            this.panel1 = new System.Windows.Forms.Panel();
            this.dgDevices = new System.Windows.Forms.DataGridView();
            this.MAC = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Instance = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.SWID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Model = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.gbWhoIsLimits.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudWhoLimitHigh)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudWhoLimitLow)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgDevices)).BeginInit();
            this.SuspendLayout();
            // 
            // gbWhoIsLimits
            // 
            this.gbWhoIsLimits.Controls.Add(this.lWhoIsRangeTo);
            this.gbWhoIsLimits.Controls.Add(this.lWhoIsRangeFrom);
            this.gbWhoIsLimits.Controls.Add(this.nudWhoLimitHigh);
            this.gbWhoIsLimits.Controls.Add(this.nudWhoLimitLow);
            this.gbWhoIsLimits.Location = new System.Drawing.Point(12, 12);
            this.gbWhoIsLimits.Name = "gbWhoIsLimits";
            this.gbWhoIsLimits.Size = new System.Drawing.Size(557, 53);
            this.gbWhoIsLimits.TabIndex = 0;
            this.gbWhoIsLimits.TabStop = false;
            this.gbWhoIsLimits.Text = "WhoIs discovery request instance numbers range";
            // 
            // lWhoIsRangeTo
            // 
            this.lWhoIsRangeTo.AutoSize = true;
            this.lWhoIsRangeTo.Location = new System.Drawing.Point(223, 21);
            this.lWhoIsRangeTo.Name = "lWhoIsRangeTo";
            this.lWhoIsRangeTo.Size = new System.Drawing.Size(23, 13);
            this.lWhoIsRangeTo.TabIndex = 3;
            this.lWhoIsRangeTo.Text = "To:";
            // 
            // lWhoIsRangeFrom
            // 
            this.lWhoIsRangeFrom.AutoSize = true;
            this.lWhoIsRangeFrom.Location = new System.Drawing.Point(22, 21);
            this.lWhoIsRangeFrom.Name = "lWhoIsRangeFrom";
            this.lWhoIsRangeFrom.Size = new System.Drawing.Size(33, 13);
            this.lWhoIsRangeFrom.TabIndex = 2;
            this.lWhoIsRangeFrom.Text = "From:";
            // 
            // nudWhoLimitHigh
            // 
            this.nudWhoLimitHigh.Location = new System.Drawing.Point(252, 19);
            this.nudWhoLimitHigh.Maximum = new decimal(new int[] { 4194304, 0, 0, 0 });
            this.nudWhoLimitHigh.Name = "nudWhoLimitHigh";
            this.nudWhoLimitHigh.Size = new System.Drawing.Size(120, 20);
            this.nudWhoLimitHigh.TabIndex = 1;
            this.nudWhoLimitHigh.Value = new decimal(new int[] { 503100, 0, 0, 0 });
            this.nudWhoLimitHigh.ValueChanged += new System.EventHandler(this.nudWhoLimitHigh_ValueChanged);
            // 
            // nudWhoLimitLow
            // 
            this.nudWhoLimitLow.Location = new System.Drawing.Point(70, 19);
            this.nudWhoLimitLow.Maximum = new decimal(new int[] { 4194304, 0, 0, 0 });
            this.nudWhoLimitLow.Name = "nudWhoLimitLow";
            this.nudWhoLimitLow.Size = new System.Drawing.Size(100, 20);
            this.nudWhoLimitLow.TabIndex = 0;
            this.nudWhoLimitLow.Value = new decimal(new int[] { 503000, 0, 0, 0 });
            this.nudWhoLimitLow.ValueChanged += new System.EventHandler(this.nudWhoLimitLow_ValueChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.dgDevices);
            this.panel1.Location = new System.Drawing.Point(12, 71);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(557, 172);
            this.panel1.TabIndex = 1;
            // 
            // dgDevices
            // 
            this.dgDevices.AllowUserToAddRows = false;
            this.dgDevices.AllowUserToDeleteRows = false;
            this.dgDevices.AllowUserToResizeColumns = false;
            this.dgDevices.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgDevices.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgDevices.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.MAC,
            this.Instance,
            this.SWID,
            this.Model});
            this.dgDevices.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgDevices.EnableHeadersVisualStyles = false;
            this.dgDevices.Location = new System.Drawing.Point(0, 0);
            this.dgDevices.Name = "dgDevices";
            this.dgDevices.ReadOnly = true;
            this.dgDevices.RowHeadersVisible = false;
            this.dgDevices.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dgDevices.ShowEditingIcon = false;
            this.dgDevices.Size = new System.Drawing.Size(557, 172);
            this.dgDevices.TabIndex = 0;
            // 
            // MAC
            // 
            this.MAC.HeaderText = "MAC address";
            this.MAC.Name = "MAC";
            this.MAC.ReadOnly = true;
            // 
            // Instance
            // 
            this.Instance.HeaderText = "Device instance";
            this.Instance.Name = "Instance";
            this.Instance.ReadOnly = true;
            // 
            // SWID
            // 
            this.SWID.HeaderText = "SWID";
            this.SWID.Name = "SWID";
            this.SWID.ReadOnly = true;
            // 
            // Model
            // 
            this.Model.HeaderText = "Model";
            this.Model.Name = "Model";
            this.Model.ReadOnly = true;
            // 
            // BACnetMSTPDeviceSearchF
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(581, 318);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.gbWhoIsLimits);
            this.Name = "BACnetMSTPDeviceSearchF";
            this.Text = "BACnet MSTP device search";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DevicesF_FormClosing);
            this.Load += new System.EventHandler(this.DevicesF_Load);
            this.gbWhoIsLimits.ResumeLayout(false);
            this.gbWhoIsLimits.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudWhoLimitHigh)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudWhoLimitLow)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgDevices)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.GroupBox gbWhoIsLimits;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.NumericUpDown nudWhoLimitLow;
        private System.Windows.Forms.NumericUpDown nudWhoLimitHigh;
        private System.Windows.Forms.Label lWhoIsRangeFrom;
        private System.Windows.Forms.Label lWhoIsRangeTo;
        private System.Windows.Forms.DataGridView dgDevices;
        private System.Windows.Forms.DataGridViewTextBoxColumn MAC;
        private System.Windows.Forms.DataGridViewTextBoxColumn Instance;
        private System.Windows.Forms.DataGridViewTextBoxColumn SWID;
        private System.Windows.Forms.DataGridViewTextBoxColumn Model;
    }
}
