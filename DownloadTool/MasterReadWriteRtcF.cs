/*
 * Dialog that reads a field device's real-time clock and sets it from the PC clock, using the
 * modbus link object passed in by the caller. Each button handler opens a new TCP or serial
 * connection from Config.Instance and reads three identification input registers. On a hardware ID
 * mismatch the user may continue or stop; the handler then reads or writes the clock, and the
 * finally block always closes the link. The broadcast flag blocks reading, and for writing it
 * skips identification and readback.
 */
using DownloadTool.Properties;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO.Ports;

namespace DownloadTool
{
    public class MasterReadWriteRtcF : Form
    {
        /// <summary>
        /// Start address of the seven input registers that hold the device clock; both handlers
        /// read from here and decode the registers the same way.
        /// </summary>
        const ushort IR_REG_ADR_RTC_GET = 34;
        /// <summary>
        /// Holding register address that receives the seven-word command built by GetSetRTCCommand.
        /// </summary>
        const ushort HR_MSG_CMD = 0xFF72;
        private GroupBox groupBox1;
        private Button btReadRTC;
        private Button btWriteRTC;
        private Label lbCurrentDateTime;

        /// <summary>
        /// Maps a settings combo index to Parity in the order None, Odd, Even, Mark, Space; any
        /// other index falls back to Parity.None.
        /// </summary>
        private static Parity int2Parity(int idx)
        {
            switch (idx)
            {
                case 0: return Parity.None;
                case 1: return Parity.Odd;
                case 2: return Parity.Even;
                case 3: return Parity.Mark;
                case 4: return Parity.Space;
            }
            return Parity.None;
        }

        /// <summary>
        /// Maps index 0, 1, 2 to One, OnePointFive, Two; any other index yields StopBits.None.
        /// </summary>
        private static StopBits int2StopBits(int idx)
        {
            switch (idx)
            {
                case 0: return StopBits.One;
                case 1: return StopBits.OnePointFive;
                case 2: return StopBits.Two;
            }
            return StopBits.None;
        }


        /// <summary>
        /// The caller supplies the connection object and the target address. _isTcp picks the
        /// transport that each handler opens, and _broadcast switches both handlers to their
        /// broadcast paths.
        /// </summary>
        public MasterReadWriteRtcF(modbus _mb, byte _slave, bool _broadcast, bool _isTcp)
        {
            InitializeComponent();
            this.Text = Resources.btSetRTC;
            btReadRTC.Text = Resources.btReadRTC;
            btWriteRTC.Text = Resources.btWriteRTC;
            mb = _mb;
            slaveAdr = _slave;
            broadcast = _broadcast;
            isTcp = _isTcp;
        }

        //==================================================================================
        private void btReadRTC_Click(object sender, EventArgs e)
        {
            try
            {
                // Any connection left open is closed first, so the link is always reopened with
                // the current Config settings.
                if (mb.IsOpen())
                {
                    mb.Close();
                }
                mb.OverTcp = MainForm.MainF.MainF_IsTCPchecked();
                // A broadcast gets no reply, so there is nothing to read; the handler returns here
                // and the finally block closes the link.
                if (broadcast)
                {
                    MsgBox.Show(this, Resources.msgBroadcastMode, Resources.wReadDT, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                else
                {
                    bool isOpen = false;
                    if (isTcp)
                    {
                        mb.Close();
                        isOpen = mb.OpenTcp(Config.Instance.IpAddr, Config.Instance.IpPort);
                    }
                    else
                    {
                        // Serial settings are Config indices into the baudrates and dataBits
                        // tables below and into the two mapping helpers. For example, baudid 1
                        // gives 115200 and databits 3 gives 8.
                        isOpen = mb.Open(Config.Instance.ComName, int.Parse(baudrates[Config.Instance.baudid]), int.Parse(dataBits[Config.Instance.databits]), int2Parity(Config.Instance.parity), int2StopBits(Config.Instance.stopbits));
                    }
                    if (isOpen)
                    {
                        ushort hardware = 0;
                        short version = 0;
                        // Reads three input registers starting at 1000 as an identification block:
                        // hardware ID, version and build version, at byte offsets 0, 2 and 4 of
                        // the returned array.
                        byte[] regs = mb.ReadRegisters(Registers.ReadInput, slaveAdr, 1000, 3);
                        if (regs != null && regs.Length > 0)
                        {
                            hardware = modbus.Arr2Short(regs, 0);
                            version = (short)modbus.Arr2Short(regs, 2);
                            short buildVersion = (short)modbus.Arr2Short(regs, 4);
                            Logger.toLog(Resources.msgFindDev, slaveAdr, buildVersion, hardware, version);
                        }
                        else
                        {
                            // A null or empty reply jumps to the catch below, which shows this
                            // text.
                            throw new Exception(string.Format(Resources.msgHWReadErr, slaveAdr) + "\r\n" + mb.modbusStatus);
                        }
                        // A mismatched hardware ID only warns. No, the default button, closes and
                        // returns; Yes falls through and carries on with that device.
                        if (hardware != MainVar._hardwareIdMaster)
                        {
                            if (MsgBox.Show(this, string.Format(Resources.msgHWIdentical, MainVar._hardwareIdMaster, hardware), Resources.msgMismatchHW, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                            {
                            }
                            else
                            {
                                mb.Close();
                                return;
                            }
                        }
                        // A short pause separates the identification request from the clock
                        // request.
                        System.Threading.Thread.Sleep(10);
                        regs = mb.ReadRegisters(Registers.ReadInput, slaveAdr, IR_REG_ADR_RTC_GET, 7);
                        if (regs != null && regs.Length > 0)
                        {
                            // Arr2Short takes a byte offset, so offset 2n is register n. Register
                            // 0 is seconds, 1 minutes, 2 hours, 4 day, 5 month and 6 the year
                            // counted from 2000, and register 3 is not used. Out-of-range values
                            // make the DateTime constructor throw, which lands in the catch.
                            DateTime t = new DateTime(
                                modbus.Arr2Short(regs, 12) + 2000,
                                modbus.Arr2Short(regs, 10),
                                modbus.Arr2Short(regs, 8),
                                modbus.Arr2Short(regs, 4),
                                modbus.Arr2Short(regs, 2),
                                modbus.Arr2Short(regs, 0));
                            lbCurrentDateTime.Text = t.ToString();
                        }
                        else
                        {
                            string error = mb.modbusStatus;
                            mb.Close();
                            MsgBox.Show(this, string.Format(Resources.errSlave, slaveAdr) + "'" + "\r\n" + error, Resources.wSetDT, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else
                    {
                        Logger.toLog(Resources.logCannotOpenCon + " - " + mb.modbusStatus);
                        MsgBox.Show(this, Resources.logCannotOpenCon + " - " + mb.modbusStatus, Resources.msgOpenError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            catch (Exception ex)
            {
                MsgBox.Show(this, ex.Message, Resources.msgModbusOpenErr, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Every exit path ends with the link closed, including early returns and
                // exceptions.
                mb.Close();
            }
        }

        /// <summary>
        /// Builds the seven-word clock command written to HR_MSG_CMD. data[1] is the command length
        /// (7), data[2] the configured hardware ID, and data[4] and data[5] the low and high halves
        /// of the timestamp; the other words are fixed constants. For timestamp 0x12345678, data[4]
        /// is 0x5678 and data[5] is 0x1234.
        /// </summary>
        private ushort[] GetSetRTCCommand(uint timestamp)
        {
            ushort[] data = new ushort[7];
            data[0] = (ushort)MainVar.BOOTLOADER_AND_APP_DATA_LOADER_COMMANDS.SET_RTC_CMD;
            data[1] = (ushort)data.Length;
            data[2] = Config.Instance.HardwareId;
            data[3] = 0;
            data[4] = (ushort)timestamp;
            data[5] = (ushort)(timestamp >> 16);
            data[6] = 0x5e3d;
            return data;
        }
        //==================================================================================
        private void btWriteRTC_Click(object sender, EventArgs e)
        {
            try
            {
                if (mb.IsOpen())
                {
                    mb.Close();
                }
                mb.OverTcp = isTcp;
                bool isOpen = false;
                if (isTcp)
                {
                    mb.Close();
                    isOpen = mb.OpenTcp(Config.Instance.IpAddr, Config.Instance.IpPort);
                }
                else
                {
                    isOpen = mb.Open(Config.Instance.ComName, int.Parse(baudrates[Config.Instance.baudid]), int.Parse(dataBits[Config.Instance.databits]), int2Parity(Config.Instance.parity), int2StopBits(Config.Instance.stopbits));
                }


                if (isOpen)
                {
                    // Unicast identifies the device, asks for confirmation, writes, then reads the
                    // clock back to check it. The broadcast branch below only asks for
                    // confirmation and writes.
                    if (!broadcast)
                    {
                        ushort hardware = 0;
                        short version = 0;
                        byte[] regs = mb.ReadRegisters(Registers.ReadInput, slaveAdr, 1000, 3);
                        if (regs != null && regs.Length > 0)
                        {
                            hardware = modbus.Arr2Short(regs, 0);
                            version = (short)modbus.Arr2Short(regs, 2);
                            short buildVersion = (short)modbus.Arr2Short(regs, 4);
                            Logger.toLog(Resources.msgFindDev, slaveAdr, buildVersion, hardware, version);
                        }
                        else
                        {
                            throw new Exception(string.Format(Resources.msgHWReadErr, slaveAdr) + "\r\n" + mb.modbusStatus);
                        }
                        if (hardware != MainVar._hardwareIdMaster)
                        {
                            if (MsgBox.Show(this, string.Format(Resources.msgHWIdentical, MainVar._hardwareIdMaster, hardware), Resources.msgMismatchHW, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                            {
                            }
                            else
                            {
                                mb.Close();
                                return;
                            }
                        }


                        // The confirmation defaults to No; declining closes the link and returns
                        // before anything is written.
                        if (MsgBox.Show(this, Resources.qWriteDT, Resources.wSetDT, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        { }
                        else { mb.Close(); return; }

                        // The PC time is captured once and used both for the timestamp and for the
                        // later comparison with the readback.
                        DateTime now = DateTime.Now;

                        // Seconds since the Unix epoch, computed from local time rather than UTC.
                        // The uint cast drops the fraction, so 12.9 s becomes 12.
                        uint timestamp = (uint)(now - new DateTime(1970, 1, 1)).TotalSeconds;
                        btWriteRTC.Enabled = false;
                        ushort[] rtc = GetSetRTCCommand(timestamp);
                        mb.WriteMultipleRegisters(slaveAdr, HR_MSG_CMD, (ushort)rtc.Length, rtc, 0);
                        // Gives the device 100 ms before its clock is read back.
                        System.Threading.Thread.Sleep(100);


                        // The readback uses the same register layout as the read button.
                        regs = mb.ReadRegisters(Registers.ReadInput, slaveAdr, IR_REG_ADR_RTC_GET, 7);
                        btWriteRTC.Enabled = true;
                        if (regs != null && regs.Length > 0)
                        {
                            DateTime t = new DateTime(
                                modbus.Arr2Short(regs, 12) + 2000,
                                modbus.Arr2Short(regs, 10),
                                modbus.Arr2Short(regs, 8),
                                modbus.Arr2Short(regs, 4),
                                modbus.Arr2Short(regs, 2),
                                modbus.Arr2Short(regs, 0));
                            // Success needs the readback within 2 s of the captured PC time, in
                            // either direction. A readback 1.3 s after now passes, while one 2.0 s
                            // off fails. The 100 ms pause and the truncated timestamp both count
                            // against this margin.
                            if (Math.Abs((t - now).TotalSeconds) < 2) //if returned time is set to more than 2s different thatn present PC time - ERROR - possible RTC failure
                            {
                                MsgBox.Show(this, Resources.msgDTSuccess, Resources.wSetDT, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            else
                            {
                                MsgBox.Show(this, Resources.errWrite, Resources.wSetDT, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                        else
                        {
                            string error = mb.modbusStatus;
                            mb.Close();
                            MsgBox.Show(this, string.Format(Resources.msgHWReadErr, slaveAdr) + "'" + "\r\n" + error, Resources.wSetDT, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else
                    {
                        if (MsgBox.Show(this, Resources.qWiteDTBroadcast, Resources.wSetDTBroadcast, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        { }
                        else { mb.Close(); return; }

                        // The broadcast path takes its own timestamp and sends the same command.
                        // Nothing is read back, so the success message only means the write call
                        // returned without throwing.
                        uint timestamp = (uint)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds;
                        btWriteRTC.Enabled = false;
                        ushort[] rtc = GetSetRTCCommand(timestamp);
                        mb.WriteMultipleRegisters(slaveAdr, HR_MSG_CMD, (ushort)rtc.Length, rtc, 0);
                        btWriteRTC.Enabled = true;

                        MsgBox.Show(this, Resources.msgDTSuccess, Resources.wSetDT, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                else
                {
                    Logger.toLog(Resources.logCannotOpenCon + " - " + mb.modbusStatus);
                    MsgBox.Show(this, Resources.logCannotOpenCon + " - " + mb.modbusStatus, Resources.msgOpenError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

            }
            catch (Exception ex)
            {
                MsgBox.Show(this, ex.Message, Resources.msgModbusOpenErr, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                mb.Close();
            }
        }
        //==================================================================================
        //Code for managing modbus serial settings
        #region modbus_serial_settings
        private modbus mb = null;
        //vars
        bool terminate = false;
        bool broadcast = false;
        byte slaveAdr = 1;
        bool isTcp = false;
        //lists
        string[] baudrates = { "230400", "115200", "57600", "38400", "19200", "9600", "4800", "2400", "1200", "600", "300", "100" };
        string[] dataBits = { "5", "6", "7", "8" };

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MasterReadWriteRtcF));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lbCurrentDateTime = new System.Windows.Forms.Label();
            this.btReadRTC = new System.Windows.Forms.Button();
            this.btWriteRTC = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lbCurrentDateTime);
            this.groupBox1.Controls.Add(this.btReadRTC);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(250, 91);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // lbCurrentDateTime
            // 
            this.lbCurrentDateTime.AutoSize = true;
            this.lbCurrentDateTime.Location = new System.Drawing.Point(76, 61);
            this.lbCurrentDateTime.Name = "lbCurrentDateTime";
            this.lbCurrentDateTime.Size = new System.Drawing.Size(0, 13);
            this.lbCurrentDateTime.TabIndex = 3;
            // 
            // btReadRTC
            // 
            this.btReadRTC.Location = new System.Drawing.Point(22, 19);
            this.btReadRTC.Name = "btReadRTC";
            this.btReadRTC.Size = new System.Drawing.Size(208, 28);
            this.btReadRTC.TabIndex = 1;
            this.btReadRTC.Text = "Read device date time";
            this.btReadRTC.UseVisualStyleBackColor = true;
            this.btReadRTC.Click += new System.EventHandler(this.btReadRTC_Click);
            // 
            // btWriteRTC
            // 
            this.btWriteRTC.Location = new System.Drawing.Point(12, 109);
            this.btWriteRTC.Name = "btWriteRTC";
            this.btWriteRTC.Size = new System.Drawing.Size(250, 31);
            this.btWriteRTC.TabIndex = 2;
            this.btWriteRTC.Text = "Write PC date time to device";
            this.btWriteRTC.UseVisualStyleBackColor = true;
            this.btWriteRTC.Click += new System.EventHandler(this.btWriteRTC_Click);
            // 
            // MasterReadWriteRtcF
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(276, 154);
            this.Controls.Add(this.btWriteRTC);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MasterReadWriteRtcF";
            this.ShowInTaskbar = false;
            this.Text = "Read / write device date time";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
