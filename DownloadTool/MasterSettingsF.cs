/*
 * Modal dialog for the master serial port settings and response timeout. The constructor localizes
 * the labels and fills the combo boxes, so the caller can then set the four properties and show
 * the dialog. On DialogResult.OK the caller reads the properties back; the form itself stores
 * nothing.
 */
using DownloadTool.Properties;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DownloadTool
{
    public class MasterSettingsF : Form
    {
        private Panel panRTU;
        private ComboBox lstBaudrate;
        private ComboBox lstParity;
        private ComboBox lstStopBits;
        private System.Windows.Forms.Label lBaud;
        private Label lParity;
        private Label lStopBits;
        private Button btSaveAndClose;
        private NumericUpDown nUDResponseTimeout;
        private Label lResponseTimeout;
        private System.ComponentModel.IContainer components = null;


        public MasterSettingsF()
        {
            InitializeComponent();
            this.Text = Resources.btMasterRTUSettings;
            lBaud.Text = Resources.lBaud;
            lParity.Text = Resources.lParity;
            lStopBits.Text = Resources.lStopBits;
            lResponseTimeout.Text = Resources.lResponseTimeout;
            btSaveAndClose.Text = Resources.btSave;
            LoadListboxes();
        }

        //==================================================================================
        //RTU settings
        public int baudID
        {
            // Each setting is exchanged as the selected combo index, not the displayed value.
            // Setting an index outside the loaded items throws, and -1 clears the selection.
            get { return lstBaudrate.SelectedIndex; }
            set { lstBaudrate.SelectedIndex = value; }
        }

        public int parity
        {
            get { return lstParity.SelectedIndex; }
            set { lstParity.SelectedIndex = value; }
        }

        public int stopbits
        {
            get { return lstStopBits.SelectedIndex; }
            set { lstStopBits.SelectedIndex = value; }
        }


        public int responseTimeout
        {
            // Milliseconds, as the label says. The control allows 0 to 1000 in steps of 10, and
            // assigning a value outside that range throws.
            get { return (int)nUDResponseTimeout.Value; }
            set { nUDResponseTimeout.Value = value; }
        }

        //==================================================================================

        private void LoadListboxes()
        {
            // The item order defines what each index property means, e.g. baudID 4 is 9600.
            string[] baudrates = { "115200", "57600", "38400", "19200", "9600", "4800", "2400" };
            foreach (string a in baudrates)
            {
                lstBaudrate.Items.Add(a);
            }

            // Parity offers only indices 0 to 2, and stop bits only 0 to 1.
            string[] parity = { Resources.sNone, Resources.sOdd, Resources.sEven };
            foreach (string a in parity)
            {
                lstParity.Items.Add(a);
            }
            string[] stopbits = { "1", "2" };
            foreach (string a in stopbits)
            {
                lstStopBits.Items.Add(a);
            }
        }

        //========================================================================
        private void btSaveAndClose_Click(object sender, EventArgs e)
        {
            // Setting DialogResult marks the save. Closing the dialog any other way leaves it
            // Cancel, so callers read the properties only on OK.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MasterSettingsF));
            this.panRTU = new System.Windows.Forms.Panel();
            this.nUDResponseTimeout = new System.Windows.Forms.NumericUpDown();
            this.lResponseTimeout = new System.Windows.Forms.Label();
            this.lstBaudrate = new System.Windows.Forms.ComboBox();
            this.lstParity = new System.Windows.Forms.ComboBox();
            this.lstStopBits = new System.Windows.Forms.ComboBox();
            this.lBaud = new System.Windows.Forms.Label();
            this.lParity = new System.Windows.Forms.Label();
            this.lStopBits = new System.Windows.Forms.Label();
            this.btSaveAndClose = new System.Windows.Forms.Button();
            this.panRTU.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nUDResponseTimeout)).BeginInit();
            this.SuspendLayout();
            // 
            // panRTU
            // 
            this.panRTU.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panRTU.Controls.Add(this.nUDResponseTimeout);
            this.panRTU.Controls.Add(this.lResponseTimeout);
            this.panRTU.Controls.Add(this.lstBaudrate);
            this.panRTU.Controls.Add(this.lstParity);
            this.panRTU.Controls.Add(this.lstStopBits);
            this.panRTU.Controls.Add(this.lBaud);
            this.panRTU.Controls.Add(this.lParity);
            this.panRTU.Controls.Add(this.lStopBits);
            this.panRTU.Location = new System.Drawing.Point(12, 12);
            this.panRTU.Name = "panRTU";
            this.panRTU.Size = new System.Drawing.Size(306, 135);
            this.panRTU.TabIndex = 41;
            // 
            // nUDResponseTimeout
            // 
            this.nUDResponseTimeout.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.nUDResponseTimeout.Location = new System.Drawing.Point(152, 96);
            this.nUDResponseTimeout.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.nUDResponseTimeout.Name = "nUDResponseTimeout";
            this.nUDResponseTimeout.Size = new System.Drawing.Size(131, 20);
            this.nUDResponseTimeout.TabIndex = 18;
            // 
            // lResponseTimeout
            // 
            this.lResponseTimeout.AutoSize = true;
            this.lResponseTimeout.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lResponseTimeout.Location = new System.Drawing.Point(19, 98);
            this.lResponseTimeout.Name = "lResponseTimeout";
            this.lResponseTimeout.Size = new System.Drawing.Size(121, 13);
            this.lResponseTimeout.TabIndex = 17;
            this.lResponseTimeout.Text = "Response Timeout (ms):";
            // 
            // lstBaudrate
            // 
            this.lstBaudrate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstBaudrate.FormattingEnabled = true;
            this.lstBaudrate.Location = new System.Drawing.Point(152, 13);
            this.lstBaudrate.Name = "lstBaudrate";
            this.lstBaudrate.Size = new System.Drawing.Size(131, 21);
            this.lstBaudrate.TabIndex = 1;
            // 
            // lstParity
            // 
            this.lstParity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstParity.FormattingEnabled = true;
            this.lstParity.Location = new System.Drawing.Point(152, 40);
            this.lstParity.Name = "lstParity";
            this.lstParity.Size = new System.Drawing.Size(131, 21);
            this.lstParity.TabIndex = 3;
            // 
            // lstStopBits
            // 
            this.lstStopBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lstStopBits.FormattingEnabled = true;
            this.lstStopBits.Location = new System.Drawing.Point(152, 67);
            this.lstStopBits.Name = "lstStopBits";
            this.lstStopBits.Size = new System.Drawing.Size(131, 21);
            this.lstStopBits.TabIndex = 4;
            // 
            // lBaud
            // 
            this.lBaud.AutoSize = true;
            this.lBaud.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lBaud.Location = new System.Drawing.Point(19, 16);
            this.lBaud.Name = "lBaud";
            this.lBaud.Size = new System.Drawing.Size(61, 13);
            this.lBaud.TabIndex = 1;
            this.lBaud.Text = "Baud Rate:";
            // 
            // lParity
            // 
            this.lParity.AutoSize = true;
            this.lParity.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lParity.Location = new System.Drawing.Point(19, 43);
            this.lParity.Name = "lParity";
            this.lParity.Size = new System.Drawing.Size(36, 13);
            this.lParity.TabIndex = 14;
            this.lParity.Text = "Parity:";
            // 
            // lStopBits
            // 
            this.lStopBits.AutoSize = true;
            this.lStopBits.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lStopBits.Location = new System.Drawing.Point(19, 70);
            this.lStopBits.Name = "lStopBits";
            this.lStopBits.Size = new System.Drawing.Size(52, 13);
            this.lStopBits.TabIndex = 16;
            this.lStopBits.Text = "Stop Bits:";
            // 
            // btSaveAndClose
            // 
            this.btSaveAndClose.Location = new System.Drawing.Point(12, 161);
            this.btSaveAndClose.Name = "btSaveAndClose";
            this.btSaveAndClose.Size = new System.Drawing.Size(305, 48);
            this.btSaveAndClose.TabIndex = 42;
            this.btSaveAndClose.Text = "Save";
            this.btSaveAndClose.UseVisualStyleBackColor = true;
            this.btSaveAndClose.Click += new System.EventHandler(this.btSaveAndClose_Click);
            // 
            // MasterSettingsF
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(329, 221);
            this.Controls.Add(this.btSaveAndClose);
            this.Controls.Add(this.panRTU);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MasterSettingsF";
            this.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.ShowInTaskbar = false;
            this.Text = "Master RS-485 serial settings";
            this.panRTU.ResumeLayout(false);
            this.panRTU.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nUDResponseTimeout)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
