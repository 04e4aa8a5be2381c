/*
 * Runs a device firmware update over Modbus, through a serial RTU port or a TCP gateway, and can
 * also scan addresses to report each device's SW/HW/FS version words. The download click handler
 * runs the whole sequence on the UI thread, in this order: read the device, check the .bin header,
 * send a reboot command, wait for bootloader mode, erase, stream the data blocks, verify a CRC,
 * then send the start command. Only the block streaming runs on a worker thread, which shares the
 * terminate flag and the transfered and errorCnt counters with a UI polling loop. The waiting
 * loops return once terminate turns true, which the stop button, closing the form, a cancelled
 * scan or a worker failure can set. Each command built by a Get...Command helper is written as
 * 16-bit words to register HR_MSG_CMD.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;

using DownloadTool.Properties;

namespace DownloadTool
{
    public class FwUpdateF : Form
    {
        private const ushort dx = 0;

        private const ushort VERIFY_RESULT_OK = 0xD0FE;     // 53502 - Current Verify Result value when control sum is OK
        private const ushort HR_MSG_CMD = 0xFF72;           // 65394
        private const ushort HR_APP_HW_VERSION = 1000;      // Device HW version
        private const ushort HR_APP_FW_VERSION = 1001;      // Device FW version
        private const ushort HR_APP_SF_VERSION = 1002;      // Device SF version
        private const ushort HR_RO_SF_VERSION = 0xFFFD;     // 65533
        private const ushort HR_RO_HW_VERSION = 0xFFFE;     //65534
        private const ushort HR_RO_FW_VERSION = 0xFFFF;     //65535

        /// <summary>
        /// Filled by a Check HW scan, keyed by slave address, with the "sw/hw/fs" text as value. It
        /// is public static, so it outlives this form instance, and each scan clears it first; Add
        /// throws on a repeated key, but one scan visits each address only once.
        /// </summary>
        public static Dictionary<int, string> FoundDevsDict = new Dictionary<int, string>();

        private GroupBox gb1;
        private NumericUpDown edSlaveAdr;
        private Label label7;
        private NumericUpDown edCommandTm;
        private GroupBox gbFlow;
        private CheckBox cbXON;
        private CheckBox cbRTS;
        private CheckBox cbDTR;
        private ComboBox lstDataBits;
        private Label label5;
        private ComboBox lstStopBits;
        private Label label4;
        private ComboBox lstParity;
        private Label label3;
        private ComboBox lstBaudrate;
        private Label label8;
        private ComboBox lstPorts;
        private Label label2;
        private Label label1;
        private GroupBox gbBin;
        private Label lBinF;
        private Button btSelBinFile;
        private TextBox edBinFile;
        private CheckBox cbBroadcast;
        private Button btDownload;
        private ProgressBar prBar;
        private GroupBox gbConnect;
        private Button btStopUpdate;
        private Label labErrCnt;
        private Label lStage2;
        private Label lStage2Lab;
        private Label lStage;
        private NumericUpDown edUpdateHW;
        private Label label11;
        private Panel panTCP;
        private Panel panRTU;
        private RadioButton rbTcp;
        private RadioButton rbRTU;
        private NumericUpDown edIpPort;
        private Label label13;
        private TextBox edIpAddr;
        private Label label14;
        private RadioButton rbExternalMemory;
        private RadioButton rbInternalMemory;
        private NumericUpDown edRetryCnt;
        private Label label9;
        private Button btConnect;
        private Label lCurHW;
        private TextBox edDevHw;
        private Label lError;
        private Label lWrr;
        private Label lCheck2;
        private Label lCheck;
        private Label lFind2;
        private Label lFind;
        private RadioButton rbLMaster;
        private RadioButton rbLeonis;
        private GroupBox gbHW;
        private Button btOpenDeviceList;

        /// <summary>
        /// Single modbus object shared by the download and scan handlers; each handler closes and
        /// reopens it before use, and its finally block closes it again.
        /// </summary>
        readonly modbus mb = new modbus();
        /// <summary>
        /// Cancel flag shared by the UI thread, click handlers re-entered through
        /// Application.DoEvents, and the DoBootProcess worker; each new download or scan resets it
        /// to false before starting.
        /// </summary>
        bool terminate = false;

        /// <summary>
        /// Same register number as HR_RO_FW_VERSION; during the bootloader wait, a value of 32767
        /// or more read here counts as bootloader mode.
        /// </summary>
        ushort RegCheckBootloadMode = 65535;
        ushort RegPwdUpdateReboot = 65535;
        /// <summary>
        /// Reading 1 from this holding register before the reboot makes the download close and
        /// reopen the serial port after sending the reboot command.
        /// </summary>
        ushort RegCheckConnectionViaUSB = 0xFFFB;
        /// <summary>
        /// Polled after the verify command until it holds VERIFY_RESULT_OK.
        /// </summary>
        ushort RegCMDResult = 0xFFFC;       //65532;

        /// <summary>
        /// Written with 0 in broadcast mode in place of waiting for a bootloader reply.
        /// </summary>
        ushort RegProlongate15 = 65402;

        ushort RebootPwd = 45341;

        /// <summary>
        /// Byte offset in the .bin file of a six-byte signature, followed by the hardware id (2
        /// bytes), firmware version (2 bytes) and length (4 bytes), each stored low byte first.
        /// </summary>
        const int BIN_FILE_FW_INFO_OFFSET = 592;

        /// <summary>
        /// Set for each download from RegCheckConnectionViaUSB; when true, the serial link is
        /// reopened after the reboot command.
        /// </summary>
        bool ConnectedViaUSB = false;
        /// <summary>
        /// allblocks and transfered feed the progress bar and the "total/done" label; the worker
        /// thread increments transfered and the UI polling loop reads it.
        /// </summary>
        int allblocks = 0;
        int transfered = 0;

        /// <summary>
        /// Sum of the repeat counts returned by write calls, shown in the write-retries label.
        /// </summary>
        int errorCnt = 0;
        int currentstate = -2; //-2 - 'init'; -1 -'begin'; 0 - erase; 1 - transfer data; 2 - verify,  3- restart
        /// <summary>
        /// Count of blockEraseTime ticks elapsed during erase; the label shows AllEraseTime minus
        /// eraseTime times blockEraseTime seconds.
        /// </summary>
        int eraseTime = 0;
        double blockEraseTime = 0.6;
        /// <summary>
        /// Also the byte step between block offsets in GetDataCommand, which sends maxdatalen / 2
        /// words per full block, so the value has to stay even or bytes would fall between blocks.
        /// </summary>
        int maxdatalen = 200;                                 //максимальная длина блока данных
        /// <summary>
        /// Starts from the internal-erase timeout; the download handler first replaces it with the
        /// internal or external timeout and later with blocks_to_erase * blockEraseTime.
        /// </summary>
        double AllEraseTime = Config.Instance.EraseInternalTimeout;

        /// <summary>
        /// Runs DoBootProcess during the data stage; the UI thread polls IsAlive in place of
        /// joining, so the form keeps painting.
        /// </summary>
        private System.Threading.Thread? BootThread = null;
        private Int32 BarValue = 0;
        /// <summary>
        /// Devices found by the current scan, shown in lFind2; reset to 0 at the start and in the
        /// finally block of each scan.
        /// </summary>
        private int foundCount = 0;

        private System.ComponentModel.IContainer? components = null;

        public FwUpdateF()
        {
            InitializeComponent();
            // The port-settings and hardware groups stay hidden, and the height then shrinks to
            // the form's minimum height.
            gb1.Visible = false;
            gbHW.Visible = false;
            this.Height = this.MinimumSize.Height;
            LoadListboxes();
            // Must follow LoadListboxes, because the saved SelectedIndex values refer to the items
            // added there; afterwards the TCP panel is moved onto the RTU panel's spot, so the
            // radio handlers show one panel in one place.
            SetParams();
            // adjust position of panels
            panTCP.Top = panRTU.Top; panTCP.Left = panRTU.Left;
        }

        #region Events

        /// <summary>
        /// Resets the cancel flag and replaces layout texts with localized resource strings; in
        /// broadcast mode it hides the single-device version box and shows the scan counters and
        /// the device-list button.
        /// </summary>
        private void MainF_Load(object? sender, EventArgs e)
        {
            terminate = false;
            this.Text = Resources.wFWUpdate;
            rbInternalMemory.Text = Resources.cInternalMem;
            rbExternalMemory.Text = Resources.cExternalMem;
            btConnect.Text = Resources.btCheckHW;
            lBinF.Text = Resources.lBinFile;
            btDownload.Text = Resources.btUpdateInternalMem;
            btStopUpdate.Text = Resources.btCancelUpdate;
            labErrCnt.Text = Resources.lStage2;
            lWrr.Text = Resources.lWriteRetries;
            lCheck.Text = Resources.lCheck;
            lFind.Text = Resources.lFind;
            btOpenDeviceList.Text = Resources.btOpenDeviceList;
            if (cbBroadcast.Checked)
            {
                edDevHw.Visible = false;
                lCurHW.Visible = false;
                lCheck.Visible = true;
                lCheck2.Visible = true;
                lFind.Visible = true;
                lFind2.Visible = true;
                btOpenDeviceList.Visible = true;
            }
        }

        /// <summary>
        /// Parity and stop-bit items are added in the index order that int2Parity and int2StopBits
        /// map from; ports come from SerialPort.GetPortNames, so that list can be empty.
        /// </summary>
        private void LoadListboxes()
        {
            string[] ports = SerialPort.GetPortNames();
            foreach (string port in ports)
            {
                lstPorts.Items.Add(port);
            }

            string[] baudrate = { "230400", "115200", "57600", "38400", "19200", "9600", "4800", "2400", "1200", "600", "300", "100" };
            foreach (string baud in baudrate)
            {
                lstBaudrate.Items.Add(baud);
            }

            string[] databits = { "5", "6", "7", "8" };
            foreach (string databit in databits)
            {
                lstDataBits.Items.Add(databit);
            }

            string[] parity = { "None", "Odd", "Even", "Mark", "Space" };
            foreach (string par in parity)
            {
                lstParity.Items.Add(par);
            }

            string[] stopbits = { "1", "1.5", "2" };
            foreach (string stopbit in stopbits)
            {
                lstStopBits.Items.Add(stopbit);
            }
        }

        /// <summary>
        /// Copies saved Config values into the controls; each guarded assignment has an empty
        /// catch, so a saved index or port that does not fit leaves the control at its default
        /// instead of stopping the form.
        /// </summary>
        private void SetParams()
        {
            try { lstPorts.Text = Config.Instance.ComName; } catch { }
            try { lstBaudrate.SelectedIndex = Config.Instance.baudid; } catch { }
            try { lstDataBits.SelectedIndex = Config.Instance.databits; } catch { }
            try { lstParity.SelectedIndex = Config.Instance.parity; } catch { }
            try { lstStopBits.SelectedIndex = Config.Instance.stopbits; } catch { }
            cbDTR.Checked = Config.Instance.cbDTR;
            cbRTS.Checked = Config.Instance.cbRTS;
            cbXON.Checked = Config.Instance.cbXON;
            try { edCommandTm.Value = Config.Instance.CommandTimeout; } catch { }
            try { edRetryCnt.Value = Config.Instance.RepeatCntOnError; } catch { }
            edSlaveAdr.Value = Config.Instance.slaveId;
            cbBroadcast.Checked = Config.Instance.Broadcast;
            edUpdateHW.Value = Config.Instance.HardwareId;
            // When this becomes true, rbLMaster_CheckedChanged writes the master id into
            // edUpdateHW, and its ValueChanged handler copies it to Config.HardwareId.
            rbLMaster.Checked = (Config.Instance.HardwareId == MainVar._hardwareIdMaster);
            // Checking rbTcp when RTU is not chosen fires the panel handlers, so the matching
            // settings panel becomes visible.
            rbRTU.Checked = !Config.Instance.UseGateway; if (!rbRTU.Checked) rbTcp.Checked = true;
            edIpAddr.Text = Config.Instance.IpAddr;
            edIpPort.Value = Config.Instance.IpPort;
        }

        /// <summary>
        /// A download or scan loop still running under DoEvents returns at its next check of
        /// terminate.
        /// </summary>
        private void MainF_FormClosed(object? sender, FormClosedEventArgs e)
        {
            terminate = true;
        }

        /// <summary>
        /// Remembers the chosen directory for the next dialog and precomputes the block count only
        /// for the Begin-stage label; the download recomputes it from the bytes it reads.
        /// </summary>
        private void btSelBinFile_Click(object? sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Filter = Resources.cBinFWFiles + " (*.bin)|*.bin|" + Resources.cAllFiles + " (*.*)|*.*";
                if (Config.Instance.BinDir == "") dlg.InitialDirectory = Path.GetDirectoryName(Application.ExecutablePath);
                else dlg.InitialDirectory = Config.Instance.BinDir;

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    edBinFile.Text = dlg.FileName;
                    Config.Instance.BinDir = Path.GetDirectoryName(dlg.FileName);
                    currentstate = -1;
                    // For example, a 1050-byte file gives 1050 / 200 + 1 = 6 blocks, and the last
                    // block holds 50 bytes.
                    allblocks = (int)(new FileInfo(dlg.FileName).Length / maxdatalen + 1);
                    UpdateLabels(false);
                }
            }
        }

        /// <summary>
        /// Broadcast uses address 0, so the slave address box is disabled while broadcast is
        /// checked.
        /// </summary>
        private void cbBroadcast_CheckedChanged(object? sender, EventArgs e)
        {
            edSlaveAdr.Enabled = !cbBroadcast.Checked;
        }

        /// <summary>
        /// Maps currentstate to stage texts: -2 init, -1 ready with the block count, 0 erase with
        /// seconds left, 1 data as "total/done" blocks, 2 verify, 3 success. Any other value leaves
        /// the stage labels unchanged but still updates the error count.
        /// </summary>
        private void UpdateLabels(bool fromThread)
        {
            switch (currentstate)
            {
                case -2: //init
                    lStage.Text = Resources.stInit;
                    lStage2Lab.Text = "";
                    lStage2.Text = "";
                    break;
                case -1: //Begin (
                    lStage.Text = Resources.stBegin;
                    lStage2Lab.Text = Resources.cBlocksWr;
                    lStage2.Text = string.Format("{0}", allblocks);
                    break;
                case 0:  //Erase
                    lStage.Text = Resources.stErase;
                    lStage2Lab.Text = Resources.cTimeLeft;
                    // For example, AllEraseTime 2.4 and eraseTime 2 show 2.4 - 2 * 0.6 = 1.2 sec.
                    lStage2.Text = string.Format("{0:0.0} sec", (AllEraseTime - eraseTime * blockEraseTime));
                    break;
                case 1:  //Write
                    lStage.Text = Resources.stData;
                    lStage2Lab.Text = Resources.cBlocksAllTrans;
                    lStage2.Text = string.Format("{0}/{1}", allblocks, transfered);
                    break;
                case 2:  //Verify
                    lStage.Text = Resources.stVerify;
                    lStage2Lab.Text = "";
                    lStage2.Text = "";
                    break;
                case 3:  //Restart
                    lStage.Text = Resources.stSuccess;
                    lStage2Lab.Text = "";
                    lStage2.Text = "";
                    break;
            }
            lError.Text = errorCnt.ToString();
            // Refresh repaints at once for callers that block the UI thread; the worker polling
            // loop passes true and paints through its own Application.DoEvents.
            if (!fromThread)
            {
                lStage2.Refresh();
                lStage.Refresh();
                lStage2Lab.Refresh();
                lStage2.Refresh();
                lError.Refresh();

            }
        }

        /// <summary>
        /// подготовить команду перезагрузки.
        /// </summary>
        ushort[] GetRebootCommand()
        {
            // Five words: command code, total word count, hardware id for the update, memory
            // selector (0 internal, 1 external), and a fixed trailing constant that differs from
            // the one ending the other commands.
            ushort[] data = new ushort[5];   //длина команды
            data[0] = (ushort)MainVar.BOOTLOADER_AND_APP_DATA_LOADER_COMMANDS.REBOOT_CMD;
            data[1] = (ushort)data.Length;
            data[2] = (ushort)edUpdateHW.Value;
            data[3] = (ushort)((rbInternalMemory.Checked) ? 0 : 1);
            data[4] = 0x5E3D;
            return data;
        }

        /// <summary>
        /// подготовить 1ю команду
        /// </summary>
        ushort[] GetEraseCommand(int fw_len)
        {
            // Seven words: code, length, hardware id, a fixed 1, the image length as low and high
            // 16-bit halves, and the trailing constant; a 200000-byte file gives halves 3392 and
            // 3, since 200000 = 3 * 65536 + 3392.
            ushort[] data = new ushort[7];   //длина команды
            data[0] = (ushort)MainVar.BOOTLOADER_AND_APP_DATA_LOADER_COMMANDS.ERASE_CMD;
            data[1] = (ushort)data.Length;
            data[2] = (ushort)edUpdateHW.Value;
            data[3] = 1;
            data[4] = (ushort)fw_len;
            data[5] = (ushort)(fw_len >> 16);
            data[6] = 0x8F5C;
            return data;
        }

        /// <summary>
        /// подготовить команду передачи блока данных
        /// </summary>
        /// <param name="blockNum">Номер блока для передачи</param>
        ushort[] GetDataCommand(byte[] data, int blockNum)
        {
            // Byte offset of this block, sent as low and high halves in words 4 and 5; with
            // maxdatalen 200, block 5 starts at byte 1000.
            uint offset = (uint)(blockNum * maxdatalen);          //смещение в байтах
            int wordlen = maxdatalen / 2;                           //длина в словах
            // A short final block is sized from the bytes left, and an odd file length adds one
            // word for the last byte; a 201-byte file at block 1 has 1 byte left, 1 / 2 = 0 words,
            // plus 1 = 1 word.
            if ((data.Length - offset) < maxdatalen)
            {
                wordlen = (int)(data.Length - offset) / 2;
                if (data.Length % 2 == 1) wordlen++;
            }
            // Six header words, the data words and the trailing constant, so a full 200-byte block
            // becomes 100 + 7 = 107 words.
            ushort[] ddata = new ushort[wordlen + 7];               //длина команды
            ddata[0] = (ushort)MainVar.BOOTLOADER_AND_APP_DATA_LOADER_COMMANDS.DATA_CMD;
            ddata[1] = (ushort)ddata.Length;
            ddata[2] = (ushort)edUpdateHW.Value;
            ddata[3] = 1;
            ddata[4] = (ushort)offset;
            ddata[5] = (ushort)(offset >> 16);

            for (int i = 0; i < wordlen; i++)
            {
                // Bytes are packed with the low byte first; when only one byte remains, it fills
                // the low half alone, so in the 201-byte example word 6 is just byte 200.
                if (offset + 1 >= data.Length) ddata[i + 6] = data[offset];
                else ddata[i + 6] = (ushort)((data[offset + 1] << 8) + data[offset]);
                offset += 2;
            }
            // The trailing constant goes right after the last data word, so its index moves with
            // the block length.
            ddata[6 + wordlen] = 0x8F5C;
            return ddata;
        }

        /// <summary>
        /// подготовить команду проверки контрольной суммы скачаного файла
        /// </summary>
        ushort[] GetVerifyCommand(byte[] data)
        {
            // Eight words: code, length, hardware id, 0, the image length as two halves, a CRC
            // word over the image, and the trailing constant.
            ushort[] ddata = new ushort[8];    //длина команды
            ddata[0] = (ushort)MainVar.BOOTLOADER_AND_APP_DATA_LOADER_COMMANDS.VERIFY_CMD;
            ddata[1] = (ushort)ddata.Length;
            ddata[2] = (ushort)edUpdateHW.Value;
            ddata[3] = 0;
            ddata[4] = (ushort)data.Length;
            ddata[5] = (ushort)(data.Length >> 16);

            byte[] crc = new byte[2];
            // GetCRC fills the two CRC bytes, which are packed with crc[1] as the high byte.
            modbus.GetCRC(data, data.Length + 2, ref crc);
            ddata[6] = (ushort)((crc[1] << 8) + crc[0]);
            ddata[7] = 0x8F5C;
            return ddata;
        }

        /// <summary>
        /// подготовить команду перехода устройства на скачаную прошивку
        /// </summary>
        ushort[] GetStartCommand()
        {
            // Five words: code, length, hardware id, 0 and the trailing constant.
            ushort[] data = new ushort[5];   //длина команды
            data[0] = (ushort)MainVar.BOOTLOADER_AND_APP_DATA_LOADER_COMMANDS.START_CMD;
            data[1] = (ushort)data.Length;
            data[2] = (ushort)edUpdateHW.Value;
            data[3] = 0;
            data[4] = 0x8F5C;

            return data;
        }

        /// <summary>
        /// Основные этапы скачивания
        /// </summary>
        private void btDownload_Click(object? sender, EventArgs e)
        {
            // Locks the inputs the running sequence reads; the finally block re-enables the file,
            // memory, download and check controls on every exit path.
            terminate = false;
            btDownload.Enabled = false; btDownload.Invalidate();
            btStopUpdate.Enabled = true; btStopUpdate.Invalidate();
            btSelBinFile.Enabled = false;
            gb1.Enabled = false; gb1.Refresh();
            gbHW.Enabled = false; gbHW.Refresh();
            rbInternalMemory.Enabled = false;
            rbExternalMemory.Enabled = false;
            edBinFile.Enabled = false; btSelBinFile.Enabled = false; gbConnect.Refresh();
            edBinFile.Enabled = false; edBinFile.Refresh();
            btConnect.Enabled = false; btConnect.Refresh();

            // инициализация переменных
            errorCnt = 0;
            transfered = 0;
            allblocks = 0;

            // Picks the erase time budget by memory target; it is replaced again once the erase
            // block count is known.
            AllEraseTime = (rbInternalMemory.Checked) ? Config.Instance.EraseInternalTimeout : Config.Instance.EraseExternalTimeout;

            UpdateLabels(false);

            try
            {
                // проверки
                if (edBinFile.Text.Trim().Length <= 0 || !File.Exists(edBinFile.Text)) return;
                // The return just above sits inside try, so for an empty or missing path the
                // finally block still closes the link and restores the buttons.
                Logger.toLog(Resources.wStartFWDownload + " " + edBinFile.Text + " " + (cbBroadcast.Checked ? "(" + Resources.cBroadcastM + ")" : "(" + Resources.cNormalM + " slaveid=" + edSlaveAdr.Value.ToString() + ")"));

                // The whole image is held in memory and shared by the header check, the erase
                // length, the worker thread and the CRC.
                byte[] tmp = File.ReadAllBytes(edBinFile.Text);       //буфер для работы

                //подключить к com-порту
                if (mb.IsOpen()) mb.Close();
                // Any previous link was closed just above; the transport follows the RTU/TCP radio
                // choice.
                mb.OverTcp = rbTcp.Checked;
                bool opened;

                if (rbTcp.Checked)
                {
                    mb.Close();
                    opened = mb.OpenTcp(edIpAddr.Text.Trim(), (int)edIpPort.Value);
                }
                else opened = mb.Open(lstPorts.Text, int.Parse(lstBaudrate.Text), int.Parse(lstDataBits.Text),
                    int2Parity(lstParity.SelectedIndex), int2StopBits(lstStopBits.SelectedIndex));

                // On an open failure the handler returns, and finally still closes the link and
                // restores the controls.
                if (!opened) { MsgBox.Show(this, Resources.msgModbusOpenErr + " - " + mb.modbusStatus, Resources.msgOpenError, MessageBoxButtons.OK, MessageBoxIcon.Error); return; }
                Logger.toLog(mb.modbusStatus);

                // Address 0 is the broadcast address; otherwise the value from the slave address
                // box is used.
                byte addr = (byte)(cbBroadcast.Checked ? 0 : (byte)edSlaveAdr.Value);

                //найти в бин-файле данные программного обеспечения
                //прочитать 'hardware configuration from Leonis
                //Non-broadcast mode
                if (!cbBroadcast.Checked)
                {
                    ushort hwid = 0;
                    // Registers 1000..1002, read as input registers, give the hardware id,
                    // firmware and SF words at byte offsets 0, 2 and 4.
                    byte[] temp = mb.ReadRegisters(Registers.ReadInput, addr, HR_APP_HW_VERSION, 3);
                    if ((temp != null) && (temp.Length > 0))
                    {
                        hwid = modbus.Arr2Short(temp, 0);
                        short sw = (short)modbus.Arr2Short(temp, 2);
                        short fs = (short)modbus.Arr2Short(temp, 4);
                        Logger.toLog(Resources.msgFindDev, addr, sw, hwid, fs);
                        edDevHw.Text = string.Format("{0}/{1}/{2}", sw, hwid, fs);
                    }
                    else
                    {
                        // could be in bootloader
                        temp = mb.ReadRegisters(Registers.ReadHolding, addr, HR_RO_SF_VERSION, 3);
                        // The fallback reads the read-only holding registers 65533..65535 in the
                        // order SF, HW, FW, so the byte offsets are the reverse of the first read.
                        if ((temp == null) || (temp.Length == 0))
                        {
                            string ss = mb.modbusStatus; mb.Close();
                            MsgBox.Show(this, string.Format(Resources.msgHWReadErr, addr) + "'\r\n" + ss, Resources.msgReadError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                        else
                        {
                            short sw = (short)modbus.Arr2Short(temp, 4);
                            hwid = modbus.Arr2Short(temp, 2);
                            short fs = (short)modbus.Arr2Short(temp, 0);
                            Logger.toLog(Resources.msgFindDev, addr, sw, hwid, fs);
                            edDevHw.Text = string.Format("{0}/{1}/{2}", sw, hwid, fs);
                        }
                    }

                    //читаем из bin-файла данные программного обеспечения
                    ushort bfhw = 0;
                    ushort bffw = 0;
                    ulong bflen = 0;

                    // The six signature bytes must match before the version fields are used; a
                    // file shorter than the header makes these reads throw, and the outer catch
                    // logs and shows that error.
                    if (tmp[BIN_FILE_FW_INFO_OFFSET + 0] == 'L' && tmp[BIN_FILE_FW_INFO_OFFSET + 1] == 'e' && tmp[BIN_FILE_FW_INFO_OFFSET + 2] == 'o'
                    && tmp[BIN_FILE_FW_INFO_OFFSET + 3] == '3' && tmp[BIN_FILE_FW_INFO_OFFSET + 4] == '_' && tmp[BIN_FILE_FW_INFO_OFFSET + 5] == '5')
                    {
                        // The hardware id comes from bytes 598 and 599, with byte 599 as the high
                        // half; for example, 0x34 then 0x12 give 0x1234.
                        bfhw = tmp[BIN_FILE_FW_INFO_OFFSET + 7];
                        bfhw <<= 8;
                        bfhw += tmp[BIN_FILE_FW_INFO_OFFSET + 6];

                        bffw = tmp[BIN_FILE_FW_INFO_OFFSET + 9];
                        bffw <<= 8;
                        bffw += tmp[BIN_FILE_FW_INFO_OFFSET + 8];

                        // The length bytes 602..605 are combined starting from 605; only an
                        // all-zero set gives bflen 0, which the check below rejects.
                        bflen = tmp[BIN_FILE_FW_INFO_OFFSET + 13];
                        bflen <<= 8;
                        bflen += tmp[BIN_FILE_FW_INFO_OFFSET + 12];
                        bflen <<= 8;
                        bflen += tmp[BIN_FILE_FW_INFO_OFFSET + 11];
                        bflen <<= 8;
                        bflen += tmp[BIN_FILE_FW_INFO_OFFSET + 10];
                        bflen <<= 8;
                    }
                    else
                    {
                        MsgBox.Show(this, Resources.msgNoHWIDInBinFileFWUpdateErr, Resources.msgUpdateErr, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        mb.Close();
                        return;
                    }

                    //проверяем bin-файл: hardware identical & firmware size
                    if (bflen == 0)
                    {
                        MsgBox.Show(this, "Wrong bin file (wrong FW size)!", Resources.msgUpdateErr, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        mb.Close();
                        return;
                    }
                    // The device must report the same hardware id as the file; this check and the
                    // confirmation are skipped in broadcast mode, where no device is read.
                    if (hwid != bfhw)
                    {
                        MsgBox.Show(this, string.Format(Resources.msgHWIdenticalFWUpdateErr, bfhw, hwid), Resources.msgUpdateErr, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        mb.Close();
                        return;
                    }

                    // The file's hardware id becomes word 2 of every later command through
                    // edUpdateHW, and through its ValueChanged handler it also reaches Config.
                    Config.Instance.HardwareId = bfhw;
                    edUpdateHW.Value = bfhw;

                    // No is the default button; any answer but Yes closes the link and stops.
                    if (MsgBox.Show(this, string.Format("Leonis3.5 will be updated to software version: {0}\nProceed with update?", bffw),
                        "FW update confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2)
                        != DialogResult.Yes)
                    {
                        mb.Close();
                        return;
                    }
                }

                // A failed read leaves ConnectedViaUSB false, and only the value 1 sets it.
                ConnectedViaUSB = false;
                byte[]? rr = mb.ReadRegisters(Registers.ReadHolding, addr, RegCheckConnectionViaUSB, 1);
                if (terminate) return;
                if (rr != null && rr.Length > 0)
                {
                    ushort v = modbus.Arr2Short(rr, 0);
                    if (v == 1) ConnectedViaUSB = true;
                }

                //отправить устройству команду перезагрузки в бутлодер 
                ushort[] cmd = GetRebootCommand();

                // A repeat count above the configured retry limit aborts the sequence through the
                // catch block.
                int repeat = mb.WriteMultipleRegisters(addr, HR_MSG_CMD, (ushort)cmd.Length, cmd, 0);
                if (repeat > Config.Instance.RepeatCntOnError) throw new Exception(Resources.exEraseErr);

                // reconnect, if need
                if (ConnectedViaUSB)
                {
                    // On a USB link the serial port is closed, kept shut for 3 seconds and
                    // reopened with the same settings before the bootloader polling starts.
                    mb.SetUSBConnectState(true);
                    mb.Close();
                    Thread.Sleep(3000);
                    opened = mb.Open(lstPorts.Text, int.Parse(lstBaudrate.Text), int.Parse(lstDataBits.Text), int2Parity(lstParity.SelectedIndex), int2StopBits(lstStopBits.SelectedIndex));

                    if (!opened) { MsgBox.Show(this, Resources.msgModbusOpenErr + " - " + mb.modbusStatus, Resources.msgOpenError, MessageBoxButtons.OK, MessageBoxIcon.Error); return; }
                    Logger.toLog(mb.modbusStatus);
                }
                else
                {
                    mb.SetUSBConnectState(false);
                }
                if (terminate) return;

                //ждать, когда устройство будет в режиме бутлодера
                if (!cbBroadcast.Checked)
                {
                    // Polls until BootloaderTimeoutSec elapses; over TCP, each pass reconnects
                    // with 1-second send and receive timeouts before reading.
                    bool boot = false;
                    DateTime start = DateTime.Now;
                    Thread.Sleep(mb.OverTcp ? 1000 : 100);
                    while (((DateTime.Now - start).TotalSeconds < Config.Instance.BootloaderTimeoutSec))
                    {
                        Logger.toLog(Resources.msgCheckMode, addr);

                        opened = true;
                        // make sure we are connected
                        if (mb.OverTcp)
                        {
                            mb.Close();
                            opened = mb.OpenTcp(edIpAddr.Text.Trim(), (int)edIpPort.Value);
                            if (opened) { mb.tcp.ReceiveTimeout = 1000; mb.tcp.SendTimeout = 1000; }
                        }
                        if (opened)
                        {
                            rr = mb.ReadRegisters(Registers.ReadHolding, addr, RegCheckBootloadMode, 1);
                            if (terminate) return;
                            if ((rr != null) && (rr.Length > 0))
                            {
                                ushort v = modbus.Arr2Short(rr, 0);
                                // Any value of 32767 or more counts as bootloader mode; a failed
                                // read only logs the status, and the loop goes on.
                                if (v >= 32767)
                                {
                                    boot = true;
                                    break;
                                }
                            }
                            else Logger.toLog(mb.modbusStatus);
                        }
                        Thread.Sleep(mb.OverTcp ? 200 : 100);
                        // DoEvents keeps the form responsive and lets the Cancel button set
                        // terminate during the wait.
                        Application.DoEvents();
                    }

                    //нет ответа
                    if (!boot)
                    {
                        // With no bootloader reply before the timeout, an error is shown and the
                        // handler returns; finally closes the link.
                        Logger.toLog(Resources.msgBootloaderErr);
                        MsgBox.Show(this, Resources.msgBootloaderErr, Resources.msgDownloadErr, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                }
                else        //if broadcast
                {
                    // Broadcast gets no replies, so the code writes 0 to RegProlongate15, then
                    // sends a broadcast read every 500 ms for 5 seconds without checking any
                    // answer.
                    Logger.toLog(Resources.msgProlongate1);
                    mb.WriteSingleRegister(addr, RegProlongate15, 0);
                    if (terminate) return;

                    // wait 5 seconds
                    DateTime start = DateTime.Now;
                    do
                    {
                        if (terminate) return;
                        Thread.Sleep(500);
                        if (terminate) return;
                        Application.DoEvents();
                        mb.ReadRegistersBroadcast(Registers.ReadHolding, addr, RegCheckBootloadMode, 1);
                    }
                    while (((DateTime.Now - start).TotalMilliseconds < 5000));
                }

                //поставить нормальный таймаут на чтение
                if (mb.OverTcp)
                {
                    // Longer timeouts for the erase and data stages: TCP reopens with ten times
                    // ReadWriteTimeout, serial uses twice it for reads and 1000 ms for writes; a
                    // failed TCP reopen throws with the status text.
                    mb.Close();
                    if (mb.OpenTcp(edIpAddr.Text.Trim(), (int)edIpPort.Value))
                    {
                        mb.tcp.ReceiveTimeout = Config.Instance.ReadWriteTimeout * 10;
                        mb.tcp.SendTimeout = Config.Instance.ReadWriteTimeout * 10;
                    }
                    else throw new Exception(mb.modbusStatus);
                }
                else
                {
                    mb.sp.ReadTimeout = Config.Instance.ReadWriteTimeout * 2;
                    mb.sp.WriteTimeout = 1000;
                }

                //отправить команду 1
                currentstate = 0;
                eraseTime = 0;

                // One erase tick per started 65535 bytes: 200000 bytes give 200000 / 65535 + 1 = 4
                // ticks and AllEraseTime 4 * 0.6 = 2.4 seconds.
                int blocks_to_erase = (tmp.Length / 65535) + 1;
                AllEraseTime = blocks_to_erase * blockEraseTime;

                UpdateLabels(false);
                Application.DoEvents();

                cmd = GetEraseCommand(tmp.Length);

                repeat = mb.WriteMultipleRegisters(addr, HR_MSG_CMD, (ushort)cmd.Length, cmd, 0);
                if (repeat > Config.Instance.RepeatCntOnError) throw new Exception(Resources.exEraseErr);

                prBar.Visible = true;
                prBar.Minimum = 0;
                prBar.Maximum = blocks_to_erase;
                prBar.Value = 0;
                prBar.Step = 1;
                prBar.Refresh();

                Thread.Sleep(500);
                DateTime checkTime = DateTime.Now;

                // The loop only waits out the estimated erase time and does not read an erase
                // result.
                for (int i = 1; i <= blocks_to_erase; i++)
                {
                    // Setting one past the target and stepping back makes the bar draw the value
                    // at once instead of animating to it; at the last tick, Maximum is raised by
                    // one for the same step and then restored. With 4 ticks, i = 1..3 take the
                    // first branch and i = 4 the second.
                    if (i < prBar.Maximum)
                    {
                        prBar.Value = i + 1;
                        prBar.Value--;
                    }
                    else
                    {
                        prBar.Maximum++;
                        prBar.Value = prBar.Maximum;
                        prBar.Value--;
                        prBar.Maximum--;
                    }
                    prBar.Refresh();
                    if (terminate) return;

                    Thread.Sleep((int)(blockEraseTime * 1000));

                    // At least once per second, a one-register read of HR_RO_SF_VERSION is sent,
                    // addressed or broadcast, and its result is ignored.
                    if ((DateTime.Now - checkTime).TotalSeconds >= 1)
                    {
                        if (!cbBroadcast.Checked) mb.ReadRegisters(Registers.ReadHolding, addr, HR_RO_SF_VERSION, 1);
                        else mb.ReadRegistersBroadcast(Registers.ReadHolding, addr, HR_RO_SF_VERSION, 1);
                        checkTime = DateTime.Now;
                    }

                    eraseTime++;
                    if (terminate) return;
                    UpdateLabels(false);
                    Application.DoEvents();
                }

                Application.DoEvents();
                Thread.Sleep(500);
                Application.DoEvents();
                if (terminate) return;

                //отправлять данные
                prBar.Visible = true;
                prBar.Minimum = 0;
                // The block count is recomputed from the bytes read, and the worker stops when
                // blockNumber reaches it.
                allblocks = tmp.Length / maxdatalen + 1;
                prBar.Maximum = allblocks;
                prBar.Value = 0;
                prBar.Invalidate();
                currentstate = 1;
                transfered = 0;
                UpdateLabels(false);
                Exception? bootEx = null;
                // The lambda's out argument writes into the captured local bootEx, so the UI
                // thread sees a worker failure once the worker stores it and raises terminate.
                BootThread = new Thread(() => DoBootProcess(addr, tmp, out bootEx));
                BootThread.Start();

                // Every 10 ms the UI thread copies transfered to the bar and labels and pumps
                // messages, so Cancel stays clickable.
                while (BootThread.IsAlive)
                {
                    Thread.Sleep(10);
                    if (prBar.Value != transfered)
                    {
                        prBar.Value = transfered;
                        UpdateLabels(true);
                    }
                    Application.DoEvents();
                    // Both Cancel and a worker failure set terminate; bootEx tells them apart,
                    // rethrowing into catch for a failure and returning quietly for a cancel.
                    if (terminate)
                    {
                        if (bootEx != null) throw bootEx;
                        return;
                    }
                }
                // Catches a failure stored after the last poll, just as the worker ended.
                if (bootEx != null) throw bootEx;

                Thread.Sleep(500);
                Application.DoEvents();
                if (terminate) return;

                //отправить команду для проверки контролЬной суммы
                currentstate = 2;
                UpdateLabels(false);

                cmd = GetVerifyCommand(tmp);

                byte[]? data = null;

                // The verify command expects an answer; a failed attempt is retried once before
                // throwing, and errorCnt adds only the repeat count of the last attempt.
                repeat = mb.WriteMultipleRegistersWithAnswer(addr, HR_MSG_CMD, (ushort)cmd.Length, cmd, 8, ref data);

                if (repeat > Config.Instance.RepeatCntOnError || data == null || data.Length == 0)
                {
                    repeat = mb.WriteMultipleRegistersWithAnswer(addr, HR_MSG_CMD, (ushort)cmd.Length, cmd, 8, ref data);
                    if (repeat > Config.Instance.RepeatCntOnError || data == null || data.Length == 0) throw new Exception(Resources.exVerifyErr);
                }
                errorCnt += repeat;

                Thread.Sleep(1000);
                Application.DoEvents();
                if (terminate) return;

                // Broadcast mode skips the result check and goes straight to the start command.
                if (!cbBroadcast.Checked)
                {
                    byte[]? r = null;

                    int tryes = 0;

                    // tryes steps by 3, so at most five reads at 0, 3, 6, 9 and 12 with 3-second
                    // pauses, about 15 seconds; a break on VERIFY_RESULT_OK leaves tryes below 15.
                    for (tryes = 0; tryes < 15; tryes += 3)
                    {
                        r = mb.ReadRegisters(Registers.ReadHolding, addr, RegCMDResult, 1);
                        if ((r != null) && (r.Length > 0))
                        {
                            ushort v = modbus.Arr2Short(r, 0);
                            if (v == VERIFY_RESULT_OK) break;
                        }

                        Thread.Sleep(3000);
                        Application.DoEvents();
                        if (terminate) return;
                    }

                    // All five reads missed the OK value: the update error box is shown, the bar
                    // is cleared and the stage returns to ready.
                    if (tryes >= 15)
                    {
                        currentstate = 3;
                        UpdateLabels(false);
                        MsgBox.Show(this, Resources.msgUpdateErr, Resources.msgUpdateErr, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        prBar.Value = 0;
                        currentstate = -1;
                        UpdateLabels(false);
                        return;
                    }

                }

                //переход на новую прошивку
                cmd = GetStartCommand();

                // Only after the start command goes out within the retry limit is success reported
                // and the stage reset to ready.
                repeat = mb.WriteMultipleRegisters(addr, HR_MSG_CMD, (ushort)cmd.Length, cmd, 0);
                errorCnt += repeat;
                if (repeat > Config.Instance.RepeatCntOnError) throw new Exception(Resources.exVerifyErr);

                currentstate = 3;
                UpdateLabels(false);
                MsgBox.Show(this, Resources.msgUpdateOk, Resources.msgSuccess, MessageBoxButtons.OK, MessageBoxIcon.Information);
                prBar.Value = 0;
                currentstate = -1;
                UpdateLabels(false);
            }
            catch (Exception ex)
            {
                // Any exception, including a rethrown worker error or a short-file header read, is
                // logged and shown before finally runs.
                Logger.toLog(ex.Message);
                MsgBox.Show(this, ex.Message, Resources.msgUpdateErr, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Closes the link on every exit path and restores the download controls, with
                // btStopUpdate disabled again.
                mb.Close();
                prBar.Value = 0;
                Logger.toLog(Resources.msgStopDownload);

                btDownload.Enabled = true;
                btStopUpdate.Enabled = false;
                btSelBinFile.Enabled = true;
                edBinFile.Enabled = true;
                rbInternalMemory.Enabled = true;
                rbExternalMemory.Enabled = true;
                edBinFile.Enabled = true; btSelBinFile.Enabled = true;
                btConnect.Enabled = true;
            }
        }

        // процесс скачивания данных в контроллер..выполняется в отдельном потоке.
        private void DoBootProcess(byte addr, byte[] tmp, out Exception? exception)
        {
            // Runs on BootThread and sends blocks 0 to allblocks - 1 in order, each expecting an
            // answer, stopping early when terminate is set.
            exception = null;
            try
            {
                int blockNumber = 0;
                while (!terminate)
                {
                    ushort[] cmd = GetDataCommand(tmp, blockNumber);

                    int repeat = 0;
                    byte[]? data = null;
                    repeat = mb.WriteMultipleRegistersWithAnswer(addr, HR_MSG_CMD, (ushort)cmd.Length, cmd, 8, ref data);
                    // A block fails when its retries exceed the limit or no answer comes back; its
                    // number goes into the message.
                    if (repeat > Config.Instance.RepeatCntOnError || data == null || data.Length == 0)
                        throw new Exception(Resources.exTransf + " " + blockNumber.ToString());
                    errorCnt += repeat;
                    if (repeat > Config.Instance.RepeatCntOnError) throw new Exception(Resources.exTransf + " " + blockNumber.ToString());
                    // Counts acknowledged blocks for the UI polling loop.
                    transfered++;

                    blockNumber++;
                    if (blockNumber >= allblocks) break;
                }
            }
            catch (Exception e)
            {
                // Only a failure raised while not cancelled is reported; it sets terminate, so
                // both this loop and the UI loop stop, while an error after a cancel is dropped.
                if (!terminate)
                {
                    exception = e;
                    terminate = true;
                }
            }
        }

        /// <summary>
        /// Download becomes available as soon as a path is present; whether the file exists is
        /// checked only when the download starts.
        /// </summary>
        private void edBinFile_TextChanged(object? sender, EventArgs e)
        {
            btDownload.Enabled = (edBinFile.Text.Trim().Length > 0);
        }

        // переводит int в обозначение паритета
        static Parity int2Parity(int idx)
        {
            // The index follows the parity item order in LoadListboxes; any other index, including
            // -1 for no selection, falls back to None.
            switch (idx)
            {
                case 0: return Parity.None;
                case 1: return Parity.Odd;
                case 2: return Parity.Even;
                case 3: return Parity.Mark;
                case 4: return Parity.Space;
                default: return Parity.None;
            }
        }

        // переводит int в обозначение кол-ва стопбитов
        static StopBits int2StopBits(int idx)
        {
            // The index follows the stop-bit item order; any other index returns StopBits.None.
            switch (idx)
            {
                case 0: return StopBits.One;
                case 1: return StopBits.OnePointFive;
                case 2: return StopBits.Two;
                default: return StopBits.None;
            }
        }

        /// <summary>
        /// Saves the command timeout to Config each time the box changes.
        /// </summary>
        private void edReadTm_ValueChanged(object? sender, EventArgs e)
        {
            Config.Instance.CommandTimeout = (int)edCommandTm.Value;
        }

        /// <summary>
        /// Only signals the cancel: the running handler or worker notices terminate at its next
        /// check and does its own cleanup.
        /// </summary>
        private void btStopUpdate_Click(object? sender, EventArgs e)
        {
            btStopUpdate.Enabled = false;
            terminate = true;
            btDownload.Enabled = true;
            Logger.toLog(Resources.msgCanceledByUser);
        }

        /// <summary>
        /// Keeps Config.HardwareId in step with the hidden HW box, including when code sets its
        /// value.
        /// </summary>
        private void edUpdateHW_ValueChanged(object? sender, EventArgs e)
        {
            Config.Instance.HardwareId = (ushort)edUpdateHW.Value;
        }

        /// <summary>
        /// Shows only the RTU settings; both panels share one position since the constructor.
        /// </summary>
        private void rbRTU_CheckedChanged(object? sender, EventArgs e)
        {
            panTCP.Visible = false; panRTU.Visible = true;
        }

        /// <summary>
        /// Shows only the TCP gateway settings in the shared panel position.
        /// </summary>
        private void rbTcp_CheckedChanged(object? sender, EventArgs e)
        {
            panRTU.Visible = false; panTCP.Visible = true;
        }

        /// <summary>
        /// Wired to rbInternalMemory; together with rbExternalMemory_CheckedChanged it keeps the
        /// two options opposite and picks the download button caption.
        /// </summary>
        private void rbFirmware_CheckedChanged(object? sender, EventArgs e)
        {
            rbExternalMemory.Checked = !rbInternalMemory.Checked;

            if (rbInternalMemory.Checked) btDownload.Text = Resources.lUpdateIntMemory;
            else if (rbExternalMemory.Checked) btDownload.Text = Resources.lUpdateExtMemory;
        }

        /// <summary>
        /// In broadcast mode the button toggles: while a scan runs it reads Cancel, and a second
        /// click, delivered through the scan's Application.DoEvents, sets terminate so the first
        /// call returns. In single-device mode the button is disabled instead, so there is no
        /// cancel.
        /// </summary>
        private void btConnect_Click(object? sender, EventArgs e)
        {
            if (btConnect.Text == Resources.btCancelCheck)
            {
                btConnect.Text = Resources.btCheckHW;
                btConnect.Image = Resources.check;
                terminate = true;
                // After a cancelled broadcast scan, the device list is enabled if anything was
                // found; otherwise the count is reset.
                if (cbBroadcast.Checked && FoundDevsDict.Count > 0)
                {
                    btOpenDeviceList.Enabled = true;
                }
                else foundCount = 0;
            }
            else
            {
                if (cbBroadcast.Checked)
                {
                    btOpenDeviceList.Enabled = false;
                }
                // Each scan starts from an empty dictionary, so Add below never meets an address
                // left from an earlier run.
                FoundDevsDict.Clear();
                terminate = false;
                Logger.toLog(Resources.logCheckHW + " " + (cbBroadcast.Checked ? "(" + Resources.cBroadcastM + ")" : "(" + Resources.cNormalM + " slaveid=" + edSlaveAdr.Value.ToString() + ")"));

                if (cbBroadcast.Checked)
                {
                    btConnect.Text = Resources.btCancelCheck;
                    btConnect.Image = Resources.cancel2;
                }
                else btConnect.Enabled = false;
                btConnect.Refresh();

                edDevHw.Text = "";
                edDevHw.Refresh();

                try
                {
                    if (mb.IsOpen()) mb.Close();
                    mb.OverTcp = rbTcp.Checked;
                    bool opened;
                    if (rbTcp.Checked)
                    {
                        mb.Close();
                        opened = mb.OpenTcp(edIpAddr.Text.Trim(), (int)edIpPort.Value);
                    }
                    else opened = mb.Open(lstPorts.Text, int.Parse(lstBaudrate.Text), int.Parse(lstDataBits.Text),
                        int2Parity(lstParity.SelectedIndex), int2StopBits(lstStopBits.SelectedIndex));

                    if (opened)
                    {
                        byte from_addr, to_addr;
                        if (cbBroadcast.Checked)
                        {
                            // Broadcast scans addresses 1 to 247 one at a time with addressed
                            // reads; otherwise only the slave address is read.
                            from_addr = 1;
                            to_addr = 247;

                            lCheck.Visible = true;
                            lCheck2.Visible = true;
                            lFind.Visible = true;
                            lFind2.Visible = true;

                            edDevHw.Visible = false;
                            lCurHW.Visible = false;
                            foundCount = 0;

                            lCheck2.Text = from_addr.ToString();
                            lCheck2.Refresh();

                            lFind2.Text = foundCount.ToString();
                            lFind2.Refresh();
                        }
                        else { from_addr = (byte)edSlaveAdr.Value; to_addr = from_addr; }

                        // The lower-bound test ends the loop if the byte wraps: with slave 255,
                        // addr++ becomes 0, which fails addr >= 255.
                        for (byte addr = from_addr; addr >= from_addr && addr <= to_addr; addr++)
                        {
                            lCheck2.Text = addr.ToString();
                            lCheck2.Refresh();
                            Application.DoEvents();
                            if (terminate) return;
                            // Input registers 31..34 are read here; the words at byte offsets 0, 2
                            // and 4 are used as hardware id, software and FS.
                            byte[]? temp = mb.ReadRegisters(Registers.ReadInput, addr, 31, 4);
                            if ((temp != null) && (temp.Length > 0))
                            {
                                short hwid = (short)modbus.Arr2Short(temp, 0);
                                short sw = (short)modbus.Arr2Short(temp, 2);
                                short fs = (short)modbus.Arr2Short(temp, 4);

                                Logger.toLog(Resources.msgFindDev, addr, sw, hwid, fs);

                                edDevHw.Text = string.Format("{0}/{1}/{2}", sw, hwid, fs);

                                foundCount++;
                                lFind2.Text = foundCount.ToString(); lFind2.Refresh();
                                // add data to dictionary
                                FoundDevsDict.Add(addr, edDevHw.Text);
                            }
                            else
                            {
                                // could be in bootloader
                                Application.DoEvents(); if (terminate) return;
                                // Fallback to the read-only holding registers, whose word order is
                                // the reverse of the first read.
                                temp = mb.ReadRegisters(Registers.ReadHolding, addr, HR_RO_SF_VERSION, 3);
                                if ((temp == null) || (temp.Length == 0))
                                {
                                    // In a broadcast scan a silent address is skipped; in
                                    // single-device mode the link is closed and the read error
                                    // shown.
                                    if (cbBroadcast.Checked) continue;
                                    string ss = mb.modbusStatus; mb.Close();
                                    MsgBox.Show(this, string.Format(Resources.msgHWReadErr, addr) + "'\r\n" + ss, Resources.msgReadError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    return;
                                }
                                else
                                {
                                    short sw = (short)modbus.Arr2Short(temp, 4);
                                    short hwid = (short)modbus.Arr2Short(temp, 2);
                                    short fs = (short)modbus.Arr2Short(temp, 0);

                                    Logger.toLog(Resources.msgFindDev, addr, sw, hwid, fs);
                                    edDevHw.Text = string.Format("{0}/{1}/{2}", sw, hwid, fs);
                                    foundCount++;
                                    lFind2.Text = foundCount.ToString(); lFind2.Refresh();
                                    // add data to dictionary
                                    FoundDevsDict.Add(addr, edDevHw.Text);
                                }
                            }
                        }
                    }
                    else
                    {
                        Logger.toLog(Resources.logCannotOpenCon + " - " + mb.modbusStatus);
                        MsgBox.Show(this, Resources.logCannotOpenCon + " - " + mb.modbusStatus, Resources.msgOpenError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    // The device-list button is enabled after a completed broadcast scan with
                    // results.
                    if (cbBroadcast.Checked && FoundDevsDict.Count > 0) btOpenDeviceList.Enabled = true;
                }
                catch (Exception ex)
                {
                    MsgBox.Show(this, ex.Message, Resources.msgUpdateErr, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    // Restores the check button and hides the address counter whatever happened;
                    // lFind2 keeps showing the last count.
                    btConnect.Enabled = true;
                    btConnect.Text = Resources.btCheckHW;
                    btConnect.Image = Resources.check;
                    lCheck.Visible = false;
                    lCheck2.Visible = false;
                    foundCount = 0;
                    mb.Close();
                }
            }
        }

        private void edRetryCnt_ValueChanged(object? sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sets terminate before the form closes, so loops running under DoEvents can return.
        /// </summary>
        private void FwUpdateF_FormClosing(object? sender, FormClosingEventArgs e)
        {
            terminate = true;
        }

        private void rbExternalMemory_CheckedChanged(object? sender, EventArgs e)
        {
            rbInternalMemory.Checked = !rbExternalMemory.Checked;
        }

        private void rbLeonis_CheckedChanged(object? sender, EventArgs e)
        {
        }

        private void rbLMaster_CheckedChanged(object? sender, EventArgs e)
        {
            // Choosing master clears the Leonis option and sets the hardware id from
            // MainVar._hardwareIdMaster; choosing Leonis leaves the id as it was, because its
            // handler is empty.
            if (rbLMaster.Checked) { rbLeonis.Checked = false; edUpdateHW.Value = MainVar._hardwareIdMaster; }
        }

        /// <summary>
        /// Opens the found-devices dialog modally; the using declaration disposes it when the
        /// handler ends.
        /// </summary>
        private void btOpenDeviceList_Click(object? sender, EventArgs e)
        {
            using FwUpdateFoundDeviceListF dlg = new FwUpdateFoundDeviceListF();
            dlg.Text = Resources.btOpenDeviceList;
            dlg.ShowDialog();
        }

        #endregion

        /// <summary>
        /// Disposes the component container when managed resources are being released, then the
        /// base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: creates each control, places it in the settings, hardware, connect
        /// and download groups, and wires the event handlers. The defaults set here hold until
        /// SetParams overrides them: RTU selected with the TCP panel hidden, internal memory
        /// selected but hidden, Download and Cancel disabled, slave address 1 and IP port 502.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FwUpdateF));
            this.gb1 = new GroupBox();
            this.edRetryCnt = new NumericUpDown();
            this.label9 = new Label();
            this.panTCP = new Panel();
            this.edIpPort = new NumericUpDown();
            this.label13 = new Label();
            this.edIpAddr = new TextBox();
            this.label14 = new Label();
            this.panRTU = new Panel();
            this.lstBaudrate = new ComboBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.lstPorts = new ComboBox();
            this.label3 = new Label();
            this.lstParity = new ComboBox();
            this.label4 = new Label();
            this.lstStopBits = new ComboBox();
            this.label5 = new Label();
            this.lstDataBits = new ComboBox();
            this.rbTcp = new RadioButton();
            this.rbRTU = new RadioButton();
            this.cbBroadcast = new CheckBox();
            this.edSlaveAdr = new NumericUpDown();
            this.label7 = new Label();
            this.edCommandTm = new NumericUpDown();
            this.gbFlow = new GroupBox();
            this.cbXON = new CheckBox();
            this.cbRTS = new CheckBox();
            this.cbDTR = new CheckBox();
            this.label8 = new Label();
            this.edDevHw = new TextBox();
            this.lCurHW = new Label();
            this.edUpdateHW = new NumericUpDown();
            this.label11 = new Label();
            this.gbBin = new GroupBox();
            this.lError = new Label();
            this.lStage2 = new Label();
            this.lStage2Lab = new Label();
            this.lStage = new Label();
            this.labErrCnt = new Label();
            this.btStopUpdate = new Button();
            this.prBar = new ProgressBar();
            this.btDownload = new Button();
            this.lWrr = new Label();
            this.rbExternalMemory = new RadioButton();
            this.rbInternalMemory = new RadioButton();
            this.lBinF = new Label();
            this.btSelBinFile = new Button();
            this.edBinFile = new TextBox();
            this.gbConnect = new GroupBox();
            this.btOpenDeviceList = new Button();
            this.lFind2 = new Label();
            this.lCheck2 = new Label();
            this.lCheck = new Label();
            this.btConnect = new Button();
            this.lFind = new Label();
            this.rbLMaster = new RadioButton();
            this.rbLeonis = new RadioButton();
            this.gbHW = new GroupBox();
            this.gb1.SuspendLayout();
            ((ISupportInitialize)(this.edRetryCnt)).BeginInit();
            this.panTCP.SuspendLayout();
            ((ISupportInitialize)(this.edIpPort)).BeginInit();
            this.panRTU.SuspendLayout();
            ((ISupportInitialize)(this.edSlaveAdr)).BeginInit();
            ((ISupportInitialize)(this.edCommandTm)).BeginInit();
            this.gbFlow.SuspendLayout();
            ((ISupportInitialize)(this.edUpdateHW)).BeginInit();
            this.gbBin.SuspendLayout();
            this.gbConnect.SuspendLayout();
            this.gbHW.SuspendLayout();
            this.SuspendLayout();
            // 
            // gb1
            // 
            this.gb1.Controls.Add(this.edRetryCnt);
            this.gb1.Controls.Add(this.label9);
            this.gb1.Controls.Add(this.panTCP);
            this.gb1.Controls.Add(this.panRTU);
            this.gb1.Controls.Add(this.rbTcp);
            this.gb1.Controls.Add(this.rbRTU);
            this.gb1.Controls.Add(this.cbBroadcast);
            this.gb1.Controls.Add(this.edSlaveAdr);
            this.gb1.Controls.Add(this.label7);
            this.gb1.Controls.Add(this.edCommandTm);
            this.gb1.Controls.Add(this.gbFlow);
            this.gb1.Controls.Add(this.label8);
            this.gb1.Dock = DockStyle.Top;
            this.gb1.Location = new Point(0, 0);
            this.gb1.Name = "gb1";
            this.gb1.Size = new Size(714, 191);
            this.gb1.TabIndex = 2;
            this.gb1.TabStop = false;
            this.gb1.Text = "Port/Slave Settings";
            // 
            // edRetryCnt
            // 
            this.edRetryCnt.Increment = new decimal(new int[] { 10, 0, 0, 0 });
            this.edRetryCnt.Location = new Point(483, 103);
            this.edRetryCnt.Name = "edRetryCnt";
            this.edRetryCnt.Size = new Size(47, 20);
            this.edRetryCnt.TabIndex = 38;
            this.edRetryCnt.Value = new decimal(new int[] { 3, 0, 0, 0 });
            this.edRetryCnt.ValueChanged += new EventHandler(this.edRetryCnt_ValueChanged);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new Point(314, 106);
            this.label9.Name = "label9";
            this.label9.Size = new Size(71, 13);
            this.label9.TabIndex = 39;
            this.label9.Text = "Retry counter";
            // 
            // panTCP
            // 
            this.panTCP.Controls.Add(this.edIpPort);
            this.panTCP.Controls.Add(this.label13);
            this.panTCP.Controls.Add(this.edIpAddr);
            this.panTCP.Controls.Add(this.label14);
            this.panTCP.Location = new Point(537, 21);
            this.panTCP.Name = "panTCP";
            this.panTCP.Size = new Size(239, 139);
            this.panTCP.TabIndex = 37;
            this.panTCP.Visible = false;
            // 
            // edIpPort
            // 
            this.edIpPort.Location = new Point(88, 33);
            this.edIpPort.Maximum = new decimal(new int[] { 32000, 0, 0, 0 });
            this.edIpPort.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.edIpPort.Name = "edIpPort";
            this.edIpPort.Size = new Size(131, 20);
            this.edIpPort.TabIndex = 34;
            this.edIpPort.Value = new decimal(new int[] { 502, 0, 0, 0 });
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new Point(7, 35);
            this.label13.Name = "label13";
            this.label13.Size = new Size(41, 13);
            this.label13.TabIndex = 33;
            this.label13.Text = "IP port:";
            // 
            // edIpAddr
            // 
            this.edIpAddr.AcceptsReturn = true;
            this.edIpAddr.Location = new Point(88, 6);
            this.edIpAddr.Name = "edIpAddr";
            this.edIpAddr.Size = new Size(131, 20);
            this.edIpAddr.TabIndex = 32;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new Point(7, 9);
            this.label14.Name = "label14";
            this.label14.Size = new Size(60, 13);
            this.label14.TabIndex = 31;
            this.label14.Text = "IP address:";
            // 
            // panRTU
            // 
            this.panRTU.Controls.Add(this.lstBaudrate);
            this.panRTU.Controls.Add(this.label1);
            this.panRTU.Controls.Add(this.label2);
            this.panRTU.Controls.Add(this.lstPorts);
            this.panRTU.Controls.Add(this.label3);
            this.panRTU.Controls.Add(this.lstParity);
            this.panRTU.Controls.Add(this.label4);
            this.panRTU.Controls.Add(this.lstStopBits);
            this.panRTU.Controls.Add(this.label5);
            this.panRTU.Controls.Add(this.lstDataBits);
            this.panRTU.Location = new Point(19, 49);
            this.panRTU.Name = "panRTU";
            this.panRTU.Size = new Size(233, 141);
            this.panRTU.TabIndex = 36;
            // 
            // lstBaudrate
            // 
            this.lstBaudrate.DropDownStyle = ComboBoxStyle.DropDownList;
            this.lstBaudrate.FormattingEnabled = true;
            this.lstBaudrate.Location = new Point(92, 30);
            this.lstBaudrate.Name = "lstBaudrate";
            this.lstBaudrate.Size = new Size(131, 21);
            this.lstBaudrate.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(8, 7);
            this.label1.Name = "label1";
            this.label1.Size = new Size(29, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Port:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(8, 32);
            this.label2.Name = "label2";
            this.label2.Size = new Size(61, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Baud Rate:";
            // 
            // lstPorts
            // 
            this.lstPorts.DropDownStyle = ComboBoxStyle.DropDownList;
            this.lstPorts.FormattingEnabled = true;
            this.lstPorts.Location = new Point(92, 4);
            this.lstPorts.Name = "lstPorts";
            this.lstPorts.Size = new Size(131, 21);
            this.lstPorts.TabIndex = 0;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(8, 87);
            this.label3.Name = "label3";
            this.label3.Size = new Size(36, 13);
            this.label3.TabIndex = 14;
            this.label3.Text = "Parity:";
            // 
            // lstParity
            // 
            this.lstParity.DropDownStyle = ComboBoxStyle.DropDownList;
            this.lstParity.FormattingEnabled = true;
            this.lstParity.Location = new Point(92, 84);
            this.lstParity.Name = "lstParity";
            this.lstParity.Size = new Size(131, 21);
            this.lstParity.TabIndex = 3;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(8, 114);
            this.label4.Name = "label4";
            this.label4.Size = new Size(52, 13);
            this.label4.TabIndex = 16;
            this.label4.Text = "Stop Bits:";
            // 
            // lstStopBits
            // 
            this.lstStopBits.DropDownStyle = ComboBoxStyle.DropDownList;
            this.lstStopBits.FormattingEnabled = true;
            this.lstStopBits.Location = new Point(92, 111);
            this.lstStopBits.Name = "lstStopBits";
            this.lstStopBits.Size = new Size(131, 21);
            this.lstStopBits.TabIndex = 4;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(8, 60);
            this.label5.Name = "label5";
            this.label5.Size = new Size(53, 13);
            this.label5.TabIndex = 18;
            this.label5.Text = "Data Bits:";
            // 
            // lstDataBits
            // 
            this.lstDataBits.DropDownStyle = ComboBoxStyle.DropDownList;
            this.lstDataBits.FormattingEnabled = true;
            this.lstDataBits.Location = new Point(92, 57);
            this.lstDataBits.Name = "lstDataBits";
            this.lstDataBits.Size = new Size(131, 21);
            this.lstDataBits.TabIndex = 2;
            // 
            // rbTcp
            // 
            this.rbTcp.AutoSize = true;
            this.rbTcp.Location = new Point(157, 24);
            this.rbTcp.Name = "rbTcp";
            this.rbTcp.Size = new Size(91, 17);
            this.rbTcp.TabIndex = 1;
            this.rbTcp.Text = "TCP Gateway";
            this.rbTcp.UseVisualStyleBackColor = true;
            this.rbTcp.CheckedChanged += new EventHandler(this.rbTcp_CheckedChanged);
            // 
            // rbRTU
            // 
            this.rbRTU.AutoSize = true;
            this.rbRTU.Checked = true;
            this.rbRTU.Location = new Point(30, 24);
            this.rbRTU.Name = "rbRTU";
            this.rbRTU.Size = new Size(48, 17);
            this.rbRTU.TabIndex = 0;
            this.rbRTU.TabStop = true;
            this.rbRTU.Text = "RTU";
            this.rbRTU.UseVisualStyleBackColor = true;
            this.rbRTU.CheckedChanged += new EventHandler(this.rbRTU_CheckedChanged);
            // 
            // cbBroadcast
            // 
            this.cbBroadcast.AutoSize = true;
            this.cbBroadcast.Location = new Point(317, 19);
            this.cbBroadcast.Name = "cbBroadcast";
            this.cbBroadcast.Size = new Size(104, 17);
            this.cbBroadcast.TabIndex = 7;
            this.cbBroadcast.Text = "Broadcast Mode";
            this.cbBroadcast.UseVisualStyleBackColor = true;
            this.cbBroadcast.CheckedChanged += new EventHandler(this.cbBroadcast_CheckedChanged);
            // 
            // edSlaveAdr
            // 
            this.edSlaveAdr.Location = new Point(483, 45);
            this.edSlaveAdr.Maximum = new decimal(new int[] { 255, 0, 0, 0 });
            this.edSlaveAdr.Name = "edSlaveAdr";
            this.edSlaveAdr.Size = new Size(47, 20);
            this.edSlaveAdr.TabIndex = 2;
            this.edSlaveAdr.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.label7.Location = new Point(314, 48);
            this.label7.Name = "label7";
            this.label7.Size = new Size(92, 13);
            this.label7.TabIndex = 25;
            this.label7.Text = "Slave Address:";
            // 
            // edCommandTm
            // 
            this.edCommandTm.Increment = new decimal(new int[] { 10, 0, 0, 0 });
            this.edCommandTm.Location = new Point(483, 73);
            this.edCommandTm.Maximum = new decimal(new int[] { 20000, 0, 0, 0 });
            this.edCommandTm.Name = "edCommandTm";
            this.edCommandTm.Size = new Size(47, 20);
            this.edCommandTm.TabIndex = 3;
            this.edCommandTm.ValueChanged += new EventHandler(this.edReadTm_ValueChanged);
            // 
            // gbFlow
            // 
            this.gbFlow.Controls.Add(this.cbXON);
            this.gbFlow.Controls.Add(this.cbRTS);
            this.gbFlow.Controls.Add(this.cbDTR);
            this.gbFlow.Location = new Point(531, 23);
            this.gbFlow.Name = "gbFlow";
            this.gbFlow.Size = new Size(116, 88);
            this.gbFlow.TabIndex = 20;
            this.gbFlow.TabStop = false;
            this.gbFlow.Text = "Flow Control";
            this.gbFlow.Visible = false;
            // 
            // cbXON
            // 
            this.cbXON.AutoSize = true;
            this.cbXON.Location = new Point(19, 64);
            this.cbXON.Name = "cbXON";
            this.cbXON.Size = new Size(81, 17);
            this.cbXON.TabIndex = 2;
            this.cbXON.Text = "XON/XOFF";
            this.cbXON.UseVisualStyleBackColor = true;
            // 
            // cbRTS
            // 
            this.cbRTS.AutoSize = true;
            this.cbRTS.Location = new Point(19, 42);
            this.cbRTS.Name = "cbRTS";
            this.cbRTS.Size = new Size(74, 17);
            this.cbRTS.TabIndex = 1;
            this.cbRTS.Text = "RTS/CTS";
            this.cbRTS.UseVisualStyleBackColor = true;
            // 
            // cbDTR
            // 
            this.cbDTR.AutoSize = true;
            this.cbDTR.Location = new Point(19, 20);
            this.cbDTR.Name = "cbDTR";
            this.cbDTR.Size = new Size(77, 17);
            this.cbDTR.TabIndex = 0;
            this.cbDTR.Text = "DTR/DSR";
            this.cbDTR.UseVisualStyleBackColor = true;
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new Point(314, 76);
            this.label8.Name = "label8";
            this.label8.Size = new Size(116, 13);
            this.label8.TabIndex = 11;
            this.label8.Text = "Command  timeout (ms)";
            // 
            // edDevHw
            // 
            this.edDevHw.Location = new Point(609, 23);
            this.edDevHw.Name = "edDevHw";
            this.edDevHw.ReadOnly = true;
            this.edDevHw.Size = new Size(93, 20);
            this.edDevHw.TabIndex = 40;
            // 
            // lCurHW
            // 
            this.lCurHW.AutoSize = true;
            this.lCurHW.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.lCurHW.Location = new Point(467, 26);
            this.lCurHW.Name = "lCurHW";
            this.lCurHW.Size = new Size(119, 13);
            this.lCurHW.TabIndex = 33;
            this.lCurHW.Text = "Device SW/HW/FS";
            // 
            // edUpdateHW
            // 
            this.edUpdateHW.Enabled = false;
            this.edUpdateHW.Location = new Point(412, 13);
            this.edUpdateHW.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.edUpdateHW.Name = "edUpdateHW";
            this.edUpdateHW.Size = new Size(49, 20);
            this.edUpdateHW.TabIndex = 6;
            this.edUpdateHW.Visible = false;
            this.edUpdateHW.ValueChanged += new EventHandler(this.edUpdateHW_ValueChanged);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Enabled = false;
            this.label11.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.label11.Location = new Point(316, 15);
            this.label11.Name = "label11";
            this.label11.Size = new Size(90, 13);
            this.label11.TabIndex = 32;
            this.label11.Text = "HW for update";
            this.label11.Visible = false;
            // 
            // gbBin
            // 
            this.gbBin.Controls.Add(this.lError);
            this.gbBin.Controls.Add(this.lStage2);
            this.gbBin.Controls.Add(this.lStage2Lab);
            this.gbBin.Controls.Add(this.lStage);
            this.gbBin.Controls.Add(this.labErrCnt);
            this.gbBin.Controls.Add(this.btStopUpdate);
            this.gbBin.Controls.Add(this.prBar);
            this.gbBin.Controls.Add(this.btDownload);
            this.gbBin.Controls.Add(this.lWrr);
            this.gbBin.Dock = DockStyle.Bottom;
            this.gbBin.Location = new Point(0, 329);
            this.gbBin.Name = "gbBin";
            this.gbBin.Size = new Size(714, 110);
            this.gbBin.TabIndex = 3;
            this.gbBin.TabStop = false;
            // 
            // lError
            // 
            this.lError.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.lError.Location = new Point(670, 52);
            this.lError.Name = "lError";
            this.lError.Size = new Size(23, 12);
            this.lError.TabIndex = 26;
            this.lError.Text = "0";
            this.lError.TextAlign = ContentAlignment.TopRight;
            // 
            // lStage2
            // 
            this.lStage2.AutoSize = true;
            this.lStage2.Location = new Point(293, 51);
            this.lStage2.Name = "lStage2";
            this.lStage2.Size = new Size(13, 13);
            this.lStage2.TabIndex = 24;
            this.lStage2.Text = "0";
            // 
            // lStage2Lab
            // 
            this.lStage2Lab.AutoSize = true;
            this.lStage2Lab.Location = new Point(170, 51);
            this.lStage2Lab.Name = "lStage2Lab";
            this.lStage2Lab.Size = new Size(22, 13);
            this.lStage2Lab.TabIndex = 23;
            this.lStage2Lab.Text = "--- :";
            // 
            // lStage
            // 
            this.lStage.AutoSize = true;
            this.lStage.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(204)));
            this.lStage.ForeColor = Color.Navy;
            this.lStage.Location = new Point(75, 51);
            this.lStage.Name = "lStage";
            this.lStage.Size = new Size(11, 13);
            this.lStage.TabIndex = 22;
            this.lStage.Text = "-";
            // 
            // labErrCnt
            // 
            this.labErrCnt.AutoSize = true;
            this.labErrCnt.Location = new Point(16, 51);
            this.labErrCnt.Name = "labErrCnt";
            this.labErrCnt.Size = new Size(41, 13);
            this.labErrCnt.TabIndex = 21;
            this.labErrCnt.Text = "Stage :";
            // 
            // btStopUpdate
            // 
            this.btStopUpdate.Enabled = false;
            this.btStopUpdate.Image = Resources.cancel2;
            this.btStopUpdate.Location = new Point(317, 15);
            this.btStopUpdate.Name = "btStopUpdate";
            this.btStopUpdate.Size = new Size(250, 30);
            this.btStopUpdate.TabIndex = 2;
            this.btStopUpdate.Text = "Cancel Update";
            this.btStopUpdate.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btStopUpdate.UseVisualStyleBackColor = true;
            this.btStopUpdate.Click += new EventHandler(this.btStopUpdate_Click);
            // 
            // prBar
            // 
            this.prBar.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.prBar.Location = new Point(19, 74);
            this.prBar.Name = "prBar";
            this.prBar.Size = new Size(683, 21);
            this.prBar.Step = 1;
            this.prBar.TabIndex = 19;
            // 
            // btDownload
            // 
            this.btDownload.Enabled = false;
            this.btDownload.Image = Resources.memory;
            this.btDownload.Location = new Point(21, 15);
            this.btDownload.Name = "btDownload";
            this.btDownload.Size = new Size(250, 30);
            this.btDownload.TabIndex = 1;
            this.btDownload.Text = "Update Internal Memory";
            this.btDownload.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btDownload.UseVisualStyleBackColor = true;
            this.btDownload.Click += new EventHandler(this.btDownload_Click);
            // 
            // lWrr
            // 
            this.lWrr.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.lWrr.Location = new Point(545, 51);
            this.lWrr.Name = "lWrr";
            this.lWrr.Size = new Size(126, 20);
            this.lWrr.TabIndex = 25;
            this.lWrr.Text = "Write retries :";
            this.lWrr.TextAlign = ContentAlignment.TopRight;
            // 
            // rbExternalMemory
            // 
            this.rbExternalMemory.AutoSize = true;
            this.rbExternalMemory.Enabled = false;
            this.rbExternalMemory.Location = new Point(146, 25);
            this.rbExternalMemory.Name = "rbExternalMemory";
            this.rbExternalMemory.Size = new Size(106, 17);
            this.rbExternalMemory.TabIndex = 26;
            this.rbExternalMemory.Text = "External Memory ";
            this.rbExternalMemory.UseVisualStyleBackColor = true;
            this.rbExternalMemory.Visible = false;
            this.rbExternalMemory.CheckedChanged += new EventHandler(this.rbExternalMemory_CheckedChanged);
            // 
            // rbInternalMemory
            // 
            this.rbInternalMemory.AutoSize = true;
            this.rbInternalMemory.Checked = true;
            this.rbInternalMemory.Enabled = false;
            this.rbInternalMemory.Location = new Point(30, 25);
            this.rbInternalMemory.Name = "rbInternalMemory";
            this.rbInternalMemory.Size = new Size(100, 17);
            this.rbInternalMemory.TabIndex = 25;
            this.rbInternalMemory.TabStop = true;
            this.rbInternalMemory.Text = "Internal Memory";
            this.rbInternalMemory.UseVisualStyleBackColor = true;
            this.rbInternalMemory.Visible = false;
            this.rbInternalMemory.CheckedChanged += new EventHandler(this.rbFirmware_CheckedChanged);
            // 
            // lBinF
            // 
            this.lBinF.AutoSize = true;
            this.lBinF.Location = new Point(27, 60);
            this.lBinF.Name = "lBinF";
            this.lBinF.Size = new Size(44, 13);
            this.lBinF.TabIndex = 17;
            this.lBinF.Text = "BIN file:";
            // 
            // btSelBinFile
            // 
            this.btSelBinFile.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.btSelBinFile.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            this.btSelBinFile.Location = new Point(676, 55);
            this.btSelBinFile.Name = "btSelBinFile";
            this.btSelBinFile.Size = new Size(24, 23);
            this.btSelBinFile.TabIndex = 1;
            this.btSelBinFile.Text = "...";
            this.btSelBinFile.UseVisualStyleBackColor = true;
            this.btSelBinFile.Click += new EventHandler(this.btSelBinFile_Click);
            // 
            // edBinFile
            // 
            this.edBinFile.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.edBinFile.Location = new Point(90, 57);
            this.edBinFile.Name = "edBinFile";
            this.edBinFile.ReadOnly = true;
            this.edBinFile.Size = new Size(585, 20);
            this.edBinFile.TabIndex = 0;
            this.edBinFile.TextChanged += new EventHandler(this.edBinFile_TextChanged);
            // 
            // gbConnect
            // 
            this.gbConnect.Controls.Add(this.btOpenDeviceList);
            this.gbConnect.Controls.Add(this.edDevHw);
            this.gbConnect.Controls.Add(this.lFind2);
            this.gbConnect.Controls.Add(this.lCurHW);
            this.gbConnect.Controls.Add(this.lCheck2);
            this.gbConnect.Controls.Add(this.lCheck);
            this.gbConnect.Controls.Add(this.btConnect);
            this.gbConnect.Controls.Add(this.rbExternalMemory);
            this.gbConnect.Controls.Add(this.rbInternalMemory);
            this.gbConnect.Controls.Add(this.lBinF);
            this.gbConnect.Controls.Add(this.edBinFile);
            this.gbConnect.Controls.Add(this.btSelBinFile);
            this.gbConnect.Controls.Add(this.lFind);
            this.gbConnect.Dock = DockStyle.Bottom;
            this.gbConnect.Location = new Point(0, 239);
            this.gbConnect.Name = "gbConnect";
            this.gbConnect.Size = new Size(714, 90);
            this.gbConnect.TabIndex = 4;
            this.gbConnect.TabStop = false;
            // 
            // btOpenDeviceList
            // 
            this.btOpenDeviceList.Enabled = false;
            this.btOpenDeviceList.Location = new Point(591, 18);
            this.btOpenDeviceList.Name = "btOpenDeviceList";
            this.btOpenDeviceList.Size = new Size(109, 30);
            this.btOpenDeviceList.TabIndex = 41;
            this.btOpenDeviceList.Text = "Found devices";
            this.btOpenDeviceList.UseVisualStyleBackColor = true;
            this.btOpenDeviceList.Visible = false;
            this.btOpenDeviceList.Click += new EventHandler(this.btOpenDeviceList_Click);
            // 
            // lFind2
            // 
            this.lFind2.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.lFind2.Location = new Point(562, 32);
            this.lFind2.Name = "lFind2";
            this.lFind2.Size = new Size(23, 17);
            this.lFind2.TabIndex = 30;
            this.lFind2.Text = "0";
            this.lFind2.TextAlign = ContentAlignment.MiddleRight;
            this.lFind2.Visible = false;
            // 
            // lCheck2
            // 
            this.lCheck2.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.lCheck2.Location = new Point(562, 17);
            this.lCheck2.Name = "lCheck2";
            this.lCheck2.Size = new Size(23, 17);
            this.lCheck2.TabIndex = 28;
            this.lCheck2.Text = "0";
            this.lCheck2.TextAlign = ContentAlignment.MiddleRight;
            this.lCheck2.Visible = false;
            // 
            // lCheck
            // 
            this.lCheck.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.lCheck.Location = new Point(467, 15);
            this.lCheck.Name = "lCheck";
            this.lCheck.Size = new Size(94, 20);
            this.lCheck.TabIndex = 27;
            this.lCheck.Text = "Checked addr :";
            this.lCheck.TextAlign = ContentAlignment.MiddleRight;
            this.lCheck.Visible = false;
            // 
            // btConnect
            // 
            this.btConnect.Image = Resources.check;
            this.btConnect.Location = new Point(317, 17);
            this.btConnect.Name = "btConnect";
            this.btConnect.Size = new Size(144, 30);
            this.btConnect.TabIndex = 25;
            this.btConnect.Text = "Check HW";
            this.btConnect.TextImageRelation = TextImageRelation.ImageBeforeText;
            this.btConnect.UseVisualStyleBackColor = true;
            this.btConnect.Click += new EventHandler(this.btConnect_Click);
            // 
            // lFind
            // 
            this.lFind.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.lFind.Location = new Point(467, 30);
            this.lFind.Name = "lFind";
            this.lFind.Size = new Size(94, 20);
            this.lFind.TabIndex = 29;
            this.lFind.Text = "Find :";
            this.lFind.TextAlign = ContentAlignment.MiddleRight;
            this.lFind.Visible = false;
            // 
            // rbLMaster
            // 
            this.rbLMaster.AutoSize = true;
            this.rbLMaster.Location = new Point(148, 13);
            this.rbLMaster.Name = "rbLMaster";
            this.rbLMaster.Size = new Size(94, 17);
            this.rbLMaster.TabIndex = 34;
            this.rbLMaster.Text = "Leonis Master ";
            this.rbLMaster.UseVisualStyleBackColor = true;
            this.rbLMaster.CheckedChanged += new EventHandler(this.rbLMaster_CheckedChanged);
            // 
            // rbLeonis
            // 
            this.rbLeonis.AutoSize = true;
            this.rbLeonis.Checked = true;
            this.rbLeonis.Location = new Point(32, 13);
            this.rbLeonis.Name = "rbLeonis";
            this.rbLeonis.Size = new Size(56, 17);
            this.rbLeonis.TabIndex = 33;
            this.rbLeonis.TabStop = true;
            this.rbLeonis.Text = "Leonis";
            this.rbLeonis.UseVisualStyleBackColor = true;
            this.rbLeonis.CheckedChanged += new EventHandler(this.rbLeonis_CheckedChanged);
            // 
            // gbHW
            // 
            this.gbHW.Controls.Add(this.rbLMaster);
            this.gbHW.Controls.Add(this.label11);
            this.gbHW.Controls.Add(this.rbLeonis);
            this.gbHW.Controls.Add(this.edUpdateHW);
            this.gbHW.Dock = DockStyle.Bottom;
            this.gbHW.Location = new Point(0, 202);
            this.gbHW.Name = "gbHW";
            this.gbHW.Size = new Size(714, 37);
            this.gbHW.TabIndex = 5;
            this.gbHW.TabStop = false;
            // 
            // FwUpdateF
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(714, 439);
            this.Controls.Add(this.gbHW);
            this.Controls.Add(this.gbConnect);
            this.Controls.Add(this.gbBin);
            this.Controls.Add(this.gb1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(560, 225);
            this.Name = "FwUpdateF";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Firmware Update";
            this.FormClosing += new FormClosingEventHandler(this.FwUpdateF_FormClosing);
            this.FormClosed += new FormClosedEventHandler(this.MainF_FormClosed);
            this.Load += new EventHandler(this.MainF_Load);
            this.gb1.ResumeLayout(false);
            this.gb1.PerformLayout();
            ((ISupportInitialize)(this.edRetryCnt)).EndInit();
            this.panTCP.ResumeLayout(false);
            this.panTCP.PerformLayout();
            ((ISupportInitialize)(this.edIpPort)).EndInit();
            this.panRTU.ResumeLayout(false);
            this.panRTU.PerformLayout();
            ((ISupportInitialize)(this.edSlaveAdr)).EndInit();
            ((ISupportInitialize)(this.edCommandTm)).EndInit();
            this.gbFlow.ResumeLayout(false);
            this.gbFlow.PerformLayout();
            ((ISupportInitialize)(this.edUpdateHW)).EndInit();
            this.gbBin.ResumeLayout(false);
            this.gbBin.PerformLayout();
            this.gbConnect.ResumeLayout(false);
            this.gbConnect.PerformLayout();
            this.gbHW.ResumeLayout(false);
            this.gbHW.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
