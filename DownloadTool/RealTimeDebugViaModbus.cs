/*
 * Runs a real-time debug session over a Modbus link, serial or TCP, to the device at slaveAdr.
 * RealTimeDebugStart reopens the connection from Config settings, optionally verifies hardware id
 * and configuration CRC and writes a password to register 150, writes the active scheme id, then
 * starts DebugProcess on a background thread. That thread polls the count and RAM registers, reads
 * the debug data in blocks of at most 120 registers, and sends commands queued by
 * RealTimeDebugSendCMD, splitting long ones into blocks as well. RealTimeDebugStop ends the
 * thread, switches debugging off on the device and closes the connection.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace DownloadTool
{
    public class RealTimeDebugViaModbus
    {
        private const ushort HR_REG_ADR_REAL_TIME_DEBUG_ACTIVE_SCHEME_ID = 20670;
        private const ushort HR_REG_ADR_REAL_TIME_DEBUG_CONFIG_CRC = 20671;
        private const ushort HR_REG_ADR_REAL_TIME_DEBUG_CMD = 20672;

        private const ushort IR_REG_ADR_REAL_TIME_DEBUG_REGS_COUNT = 100;
        private const ushort IR_REG_ADR_REAL_TIME_DEBUG_USED_RAM = 101;
        private const ushort IR_REG_ADR_REAL_TIME_DEBUG_DATA = 102;

        private const ushort HR_APP_HW_VERSION = 1000;

        /// <summary>
        /// Caps the register count of every block request, both reads of debug data and writes of
        /// commands.
        /// </summary>
        private const int MAX_WRITE_REGS_BLOCK_SIZE = 120;

        private modbus mb = null;
        private bool terminate = false;
        private bool broadcast = false;
        private byte slaveAdr = 0x01;

        private bool isTcp = false;

        private int errorCnt = 0;
        /// <summary>
        /// Config.baudid and Config.databits index these arrays, e.g. baudid 1 selects 115200 and
        /// databits 3 selects 8.
        /// </summary>
        private string[] baudrates = new string[] { "230400", "115200", "57600", "38400", "19200", "9600", "4800", "2400", "1200", "600", "300", "100" };
        private string[] dataBits = new string[] { "5", "6", "7", "8" };

        private ushort realTimeDebugRegsCount = 0;
        private ushort realTimeDebugUsedRAM = 0;

        private readonly ConcurrentQueue<List<ushort>> _queue = new ConcurrentQueue<List<ushort>>();
        readonly AutoResetEvent _signal = new AutoResetEvent(false);
        Thread DebugThread = null;

        /// <summary>
        /// Only stores the settings; the connection is opened by RealTimeDebugStart.
        /// </summary>
        public RealTimeDebugViaModbus(modbus _mb, byte _slave, bool _broadcast, bool _isTcp)
        {
            mb = _mb;
            slaveAdr = _slave;
            broadcast = _broadcast;
            isTcp = _isTcp;
        }

        #region ParityCase
        /// <summary>
        /// Maps indexes 0 to 4 to None, Odd, Even, Mark, Space; any other index gives None.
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
        #endregion

        #region StopBitCase
        /// <summary>
        /// Maps 0, 1, 2 to One, OnePointFive, Two; any other index gives StopBits.None.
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
        #endregion

        #region Arr2Ushort
        /// <summary>
        /// The register count is the byte just before modbus.dataOffset halved, e.g. 240 gives 120
        /// registers, each built from a byte pair by Arr2Short. Any exception returns null.
        /// </summary>
        private ushort[] byteArr2Ushort(byte[] arr)
        {
            try
            {
                ushort[] parsedData = new ushort[arr[modbus.dataOffset - 1] / 2];

                for (int i = 0; i < parsedData.Length; i++)
                {
                    parsedData[i] = modbus.Arr2Short(arr, i * 2);
                }

                return parsedData;
            }
            catch
            {
            }
            return null;
        }
        #endregion

        /// <summary>
        /// addr is the slave address captured at start; the loop polls, reads data, waits, then
        /// sends queued commands until terminate is set.
        /// </summary>
        private void DebugProcess(byte addr, out Exception exception)
        {
            exception = null;

            try
            {
                while (!terminate)
                {
                    // One request fetches both registers, count at 100 and used RAM at 101.
                    byte[] cmdRes = mb.ReadRegisters(Registers.ReadInput, addr, IR_REG_ADR_REAL_TIME_DEBUG_REGS_COUNT, 2); // realTimeDebug regs count
                    if ((cmdRes != null) && (cmdRes.Length != 0))
                    {
                        realTimeDebugRegsCount = modbus.Arr2Short(cmdRes, 0);
                        realTimeDebugUsedRAM = modbus.Arr2Short(cmdRes, 2);
                        // The RAM value is shown divided by ten, e.g. 123 becomes 12.3.
                        MainForm.MainF.Invoke((MethodInvoker)(() => { MainForm.MainF.MainF_LogicScheme_RealTimeDebugUsedRAMCallback((realTimeDebugUsedRAM / 10.0).ToString()); }));
                    }
                    else
                    {
                        // After a failed poll the loop pauses 100 ms and retries without sending
                        // queued commands.
                        Thread.Sleep(100);
                        continue;
                    }

                    if (realTimeDebugRegsCount != 0)
                    {
                        // Reads the data in blocks; a count of 250 gives blocks of 120, 120 and 10
                        // registers at addresses 102, 222 and 342.
                        int remaining = realTimeDebugRegsCount;
                        int bufferIndex = 0;
                        ushort[] realTimeDebugData = new ushort[remaining];

                        while (remaining > 0)
                        {
                            System.Threading.Thread.Sleep(1);
                            int length = MAX_WRITE_REGS_BLOCK_SIZE;

                            if (remaining < MAX_WRITE_REGS_BLOCK_SIZE)
                                length = remaining;

                            ushort startRegAddress = (ushort)(IR_REG_ADR_REAL_TIME_DEBUG_DATA + MAX_WRITE_REGS_BLOCK_SIZE * bufferIndex);

                            cmdRes = mb.ReadRegisters(Registers.ReadInput, addr, startRegAddress, (ushort)length); // reanTimeDebug Data
                            // A failed block leaves remaining above zero, so the partial data is
                            // dropped below.
                            if ((cmdRes == null) || (cmdRes.Length == 0)) break;

                            ushort[] dataBuf = byteArr2Ushort(cmdRes);

                            // Buffer.BlockCopy offsets are in bytes, so register offsets are
                            // doubled: block 1 lands at byte 240 of the destination.
                            Buffer.BlockCopy(dataBuf, 0, realTimeDebugData, MAX_WRITE_REGS_BLOCK_SIZE * bufferIndex * 2, length * 2);
                            
                            //continue reading
                           
                            remaining -= length;
                            bufferIndex++;
                        }
                        // Only a complete set reaches the form; on failure continue skips the wait
                        // and the command sending, so the next poll starts at once.
                        if (remaining == 0)
                        {
                            //complete!
                            MainForm.MainF.Invoke((MethodInvoker)(() => { MainForm.MainF.MainF_LogicScheme_RealTimeDebugNewDataCallback(realTimeDebugData); }));
                        }
                        else
                        {
                            //FAIL
                            continue;
                        }
                    }

                    // Sets the polling period; RealTimeDebugSendCMD signals the event so commands
                    // need not wait the full 300 ms.
                    _signal.WaitOne(TimeSpan.FromMilliseconds(300.0));
                    List<ushort> cmd;
                    while (_queue.TryDequeue(out cmd))
                    {
                        ushort[] arr = cmd.ToArray();
                        int res = 0;
                        Thread.Sleep(10);
                        // Change-active-scheme writes only arr[1], trying up to three times with
                        // 10 ms between attempts.
                        if (arr[0] == (ushort)eLogicSchemeRTDebugCMD.CMD_CHANGE_ACTVE_SCHEME)
                        {
                            res = 0;
                            for (var i = 0; i < 3; i++)
                            {
                                res = mb.WriteSingleRegister(addr, HR_REG_ADR_REAL_TIME_DEBUG_ACTIVE_SCHEME_ID, arr[1]);
                                if (res == 0)
                                    break;
                                else
                                    System.Threading.Thread.Sleep(10);
                            }
                        }
                        else
                        {
                            // For commands longer than one block, the command code in arr[0] is
                            // replaced by 0 during the block writes and written alone afterwards,
                            // so the command register holds 0 until every block has been written.
                            ushort firstCmd = 0;
                            if (arr.Length > MAX_WRITE_REGS_BLOCK_SIZE)
                            {
                                firstCmd = arr[0];
                                arr[0] = 0;
                            }

                            int remaining = arr.Length;
                            int bufferIndex = 0;
                            while (remaining > 0)
                            {
                                System.Threading.Thread.Sleep(1);
                                int length = MAX_WRITE_REGS_BLOCK_SIZE;

                                if (remaining < MAX_WRITE_REGS_BLOCK_SIZE)
                                    length = remaining;

                                ushort[] bufferForWrite = new ushort[length];
                                // Copies this block out of arr; a 130-register command goes as 120
                                // registers at 20672 and then 10 at 20792.
                                Buffer.BlockCopy(arr, MAX_WRITE_REGS_BLOCK_SIZE * bufferIndex * 2, bufferForWrite, 0, length * 2);

                                ushort startRegAddress = (ushort)(HR_REG_ADR_REAL_TIME_DEBUG_CMD + MAX_WRITE_REGS_BLOCK_SIZE * bufferIndex);

                                res = 0;
                                for (var i = 0; i < 3; i++)
                                {
                                    // Up to three attempts per block with no pause between them.
                                    res = mb.WriteMultipleRegisters(addr, startRegAddress, (ushort)bufferForWrite.Length, bufferForWrite, 8);
                                    if (res == 0)
                                        break;
                                }

                                // A block that fails all attempts stops the command; the remaining
                                // blocks and the deferred command code are not sent.
                                if (res != 0) break;

                                //continue writing
                                remaining -= length;
                                bufferIndex++;
                            }

                            if (res == 0)
                            {
                                if (firstCmd != 0)
                                {
                                    arr[0] = firstCmd;
                                    //first command complete
                                    res = 0;
                                    for (var i = 0; i < 3; i++)
                                    {
                                        res = mb.WriteSingleRegister(addr, HR_REG_ADR_REAL_TIME_DEBUG_CMD, arr[0]);
                                        if (res == 0)
                                            break;
                                    }
                                }
                            }

                        }

                        // Only a successful command updates the status text; a failed one is
                        // dropped without a message and the next queued command follows.
                        if (res == 0)
                        {
                            System.Diagnostics.Debug.WriteLine("Sent cmd: {0}\n", arr[0]);
                            MainForm.MainF.Invoke((MethodInvoker)(() => { MainForm.MainF.MainF_LogicScheme_RealTimeDebugStatusInfoCallback(Properties.Resources.lStatusInfoTextChangesApplied); }));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors during shutdown are ignored; otherwise the loop stops and the message is
                // shown asynchronously, only if the form still has a window handle.
                if (!terminate)
                {
                    exception = e;
                    terminate = true;
                    if (MainForm.MainF.IsHandleCreated)
                        MainForm.MainF.BeginInvoke((MethodInvoker)(() => MsgBox.Show(MainForm.MainF, string.Format(Properties.Resources.logReadDevEx, e.Message), Properties.Resources.msgRealTimeDebugErr, MessageBoxButtons.OK, MessageBoxIcon.Error)));
                }
            }
        }

        /// <summary>
        /// Broadcast sessions are refused. Returns false if the link cannot be opened, a check
        /// fails, the user declines the hardware warning or a write fails three times; true once
        /// the thread is started.
        /// </summary>
        public bool RealTimeDebugStart(int activeSchemeID, int logicConfigCRC)
        {
            if (broadcast) return false;
            try
            {
                terminate = false;
                errorCnt = 0;

                byte addr = slaveAdr;

                // Any open connection is closed so the port is reopened with the current Config
                // values.
                if (mb.IsOpen())
                    mb.Close();

                mb.OverTcp = isTcp;

                bool res;

                if (isTcp)
                {
                    mb.Close();
                    res = mb.OpenTcp(Config.Instance.IpAddr, Config.Instance.IpPort);
                }
                else
                    res = mb.Open(Config.Instance.ComName, Int32.Parse(baudrates[Config.Instance.baudid]), Int32.Parse(dataBits[Config.Instance.databits]), int2Parity(Config.Instance.parity), int2StopBits(Config.Instance.stopbits));

                // The open failure message includes mb.modbusStatus.
                if (!res)
                {
                    mb.Close();
                    MessageBox.Show(Properties.Resources.msgModbusOpenErr + " - " + mb.modbusStatus,
                        Properties.Resources.msgOpenError,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                int writeErrors = 0, attempt = 0;

                // A logicConfigCRC of -1 skips the hardware check, the CRC check and the password
                // write.
                if (logicConfigCRC != -1)
                {
                    //read HW version
                    ushort ver = 0;
                    short type = 0;
                    attempt = 0;
                    // Three input registers from 1000: hardware version, application version and
                    // device type, all logged.
                    byte[] cmdRes = mb.ReadRegisters(Registers.ReadInput, addr, HR_APP_HW_VERSION, 3);
                    if ((cmdRes != null) && (cmdRes.Length != 0))
                    {
                        ver = modbus.Arr2Short(cmdRes, 0);
                        short app_ver = (short)modbus.Arr2Short(cmdRes, 2);
                        type = (short)modbus.Arr2Short(cmdRes, 4);
                        Logger.toLog(Properties.Resources.msgFindDev, addr, type, ver, app_ver);
                    }
                    else
                    {
                        mb.Close();
                        throw new Exception(string.Format(Properties.Resources.msgHWReadErr, addr) + "\r\n" + mb.modbusStatus);
                    }

                    // A mismatch asks the user whether to continue; the default button is No.
                    if (ver != Config.Instance.HardwareId)
                    {
                        if (MsgBox.Show(MainForm.MainF,
                            string.Format(Properties.Resources.msgHWIdentical, Config.Instance.HardwareId, ver),
                            Properties.Resources.msgMismatchHW,
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Warning,
                            MessageBoxDefaultButton.Button2) == DialogResult.No)
                        {
                            mb.Close();
                            return false;
                        }
                    }

                    //read logicConfigCRC
                    ushort regValue = 0;
                    // The device's stored configuration CRC at 20671 must equal logicConfigCRC, so
                    // only values 0 to 65535 can match.
                    cmdRes = mb.ReadRegisters(Registers.ReadHolding, addr, HR_REG_ADR_REAL_TIME_DEBUG_CONFIG_CRC, 1);
                    if ((cmdRes != null) && (cmdRes.Length != 0))
                    {
                        regValue = modbus.Arr2Short(cmdRes, 0);
                    }
                    else
                    {
                        mb.Close();
                        throw new Exception(string.Format(Properties.Resources.msgLogicConfigCRCReadErr, addr) + "\r\n" + mb.modbusStatus);
                    }

                    if (logicConfigCRC != regValue)
                    {
                        MessageBox.Show(Properties.Resources.msgRealTimeDebugCRCMismatchErr, Properties.Resources.msgRealTimeDebugErr,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);

                        mb.Close();
                        return false;
                    }

                    attempt = 0;
                    // attempt reaches 3 only when all three password writes to register 150
                    // failed; a success breaks out earlier.
                    for (attempt = 0; attempt < 3; attempt++)
                    {
                        writeErrors = mb.WriteSingleRegister(addr, 150, MainVar.WR_APP_EN_CONFIG_WRITE_PASSWORD);
                        if (writeErrors == 0)
                            break;
                        else
                            System.Threading.Thread.Sleep(10);
                    }
                    if (attempt == 3)
                    {
                        mb.Close();
                        return false;
                    }
                    Thread.Sleep(10);
                }

                attempt = 0;
                // Writing the scheme id uses the same three-attempt pattern; failure closes the
                // connection.
                for (attempt = 0; attempt < 3; attempt++)
                {
                    writeErrors = mb.WriteSingleRegister(addr, HR_REG_ADR_REAL_TIME_DEBUG_ACTIVE_SCHEME_ID, (ushort)activeSchemeID);
                    if (writeErrors == 0) 
                        break;
                    else
                        System.Threading.Thread.Sleep(10);
                }
                if (attempt == 3)
                {
                    mb.Close();
                    return false;
                }
                   
                Application.DoEvents();

                Exception Ex = null;
                // addr is captured by the lambda, so the thread keeps using the address chosen at
                // start.
                DebugThread = new Thread(() => DebugProcess(addr, out Ex));
                DebugThread.Start();
                return true;
            }
            catch (Exception ex)
            {
                // The hardware and CRC read failures thrown above land here after the connection
                // was already closed.
                MsgBox.Show(null, string.Format(Properties.Resources.logReadDevEx, ex.Message), Properties.Resources.btReadDevConf, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Join waits for the aborted thread to finish before the writes below, so they do not
        /// overlap its Modbus traffic. Sends 0xFFFF to the scheme register and 0 to register 150
        /// without checking results, closes the link and always returns true.
        /// </summary>
        public bool RealTimeDebugStop()
        {
            terminate = true;
            DebugThread.Abort();
            DebugThread.Join();

            Thread.Sleep(10);
            //write command DEBUG OFF
            mb.WriteSingleRegister(slaveAdr, HR_REG_ADR_REAL_TIME_DEBUG_ACTIVE_SCHEME_ID, 0xFFFF);

            Thread.Sleep(10);
            mb.WriteSingleRegister(slaveAdr, 150, 0);

            mb.Close();
            return true;
        }

        /// <summary>
        /// Callable from any thread; commands are sent in enqueue order on the worker's next pass.
        /// </summary>
        public void RealTimeDebugSendCMD(List<ushort> cmd)
        {
            _queue.Enqueue(cmd);
            _signal.Set();
        }
    }
}
