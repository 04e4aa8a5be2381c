/*
 * Runs a real-time debug session against the in-process device simulation. RealTimeDebugStart
 * optionally checks the hardware id, writes the active scheme id, then starts a background thread
 * running DebugProcess. That thread polls the debug input registers, hands results to the main
 * form through Invoke, and sends the commands that RealTimeDebugSendCMD places in a concurrent
 * queue. The AutoResetEvent wakes the thread early when a command arrives, and the terminate flag
 * ends the loop. RealTimeDebugStop relies on DebugThread set by a successful start.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace DownloadTool
{
    public class RealTimeDebugForSimulation
    {
        /// <summary>
        /// Holding registers of the debug block; writing 0xFFFF to the active scheme id register is
        /// how RealTimeDebugStop switches debugging off.
        /// </summary>
        private const ushort HR_REG_ADR_REAL_TIME_DEBUG_ACTIVE_SCHEME_ID = 20670;
        private const ushort HR_REG_ADR_REAL_TIME_DEBUG_CONFIG_CRC = 20671;
        private const ushort HR_REG_ADR_REAL_TIME_DEBUG_CMD = 20672;

        /// <summary>
        /// Input registers: entry count at 100, used RAM at 101, and the debug entries starting at
        /// 102.
        /// </summary>
        private const ushort IR_REG_ADR_REAL_TIME_DEBUG_REGS_COUNT = 100;
        private const ushort IR_REG_ADR_REAL_TIME_DEBUG_USED_RAM = 101;
        private const ushort IR_REG_ADR_REAL_TIME_DEBUG_DATA = 102;

        private const ushort HR_APP_HW_VERSION = 1000;

        private const int MAX_WRITE_REGS_BLOCK_SIZE = 120;

        private bool terminate = false;
        private ushort realTimeDebugRegsCount = 0;
        private ushort realTimeDebugUsedRAM = 0;

        /// <summary>
        /// Each queued list is one command whose first element is the command code; for the
        /// change-active-scheme command the second element is the new scheme id.
        /// </summary>
        private readonly ConcurrentQueue<List<ushort>> _queue = new ConcurrentQueue<List<ushort>>();
        readonly AutoResetEvent _signal = new AutoResetEvent(false);
        Thread DebugThread = null;

        public RealTimeDebugForSimulation()
        {
        }

        /// <summary>
        /// Loops until terminate: reads count and used RAM, reads count data registers when count
        /// is non-zero, waits up to 300 ms, then sends every queued command. Stop sets terminate
        /// before aborting the thread, so the abort exception caught below produces no message box.
        /// </summary>
        private void DebugProcess(out Exception exception)
        {
            exception = null;

            try
            {
                while (!terminate)
                {
                    realTimeDebugRegsCount = DeviceSimulation.DS_ReadSingleInputReg(IR_REG_ADR_REAL_TIME_DEBUG_REGS_COUNT);
                    realTimeDebugUsedRAM = DeviceSimulation.DS_ReadSingleInputReg(IR_REG_ADR_REAL_TIME_DEBUG_USED_RAM);
                    MainForm.MainF.Invoke((MethodInvoker)(() => { MainForm.MainF.MainF_LogicScheme_RealTimeDebugUsedRAMCallback("?"); }));

                    if (realTimeDebugRegsCount != 0)
                    {
                        //read only data for new function calls
                        ushort[] buf = new ushort[realTimeDebugRegsCount];
                        // The buffer is sized to the count, e.g. a count of 5 reads registers 102
                        // to 106.
                        DeviceSimulation.DS_ReadMultipleInputRegs(IR_REG_ADR_REAL_TIME_DEBUG_DATA, buf, realTimeDebugRegsCount);                        
                        MainForm.MainF.Invoke((MethodInvoker)(() => { MainForm.MainF.MainF_LogicScheme_RealTimeDebugNewDataCallback(buf); }));
                    }

                    // Sets the polling period; RealTimeDebugSendCMD signals the event so a queued
                    // command goes out without waiting the full 300 ms.
                    _signal.WaitOne(TimeSpan.FromMilliseconds(300.0));
                    List<ushort> cmd;
                    while (_queue.TryDequeue(out cmd))
                    {
                        ushort[] arr = cmd.ToArray();
                        // Change-active-scheme writes only arr[1] to the scheme register; any
                        // other command writes the whole array, command code included, starting at
                        // the command register.
                        if (arr[0] == (ushort)eLogicSchemeRTDebugCMD.CMD_CHANGE_ACTVE_SCHEME)
                        {
                            DeviceSimulation.DS_WriteSingleHoldingReg(HR_REG_ADR_REAL_TIME_DEBUG_ACTIVE_SCHEME_ID, arr[1]);
                        }
                        else
                        {
                            DeviceSimulation.DS_WriteMultipleHoldingRegs(HR_REG_ADR_REAL_TIME_DEBUG_CMD, arr, (ushort)arr.Length);
                        }
                        System.Diagnostics.Debug.WriteLine("Sent cmd: {0}\n", arr[0]);

                        MainForm.MainF.Invoke((MethodInvoker)(() => { MainForm.MainF.MainF_LogicScheme_RealTimeDebugStatusInfoCallback(Properties.Resources.lStatusInfoTextChangesApplied); }));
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
        /// A logicConfigCRC of -1 skips the hardware check; otherwise the value read from register
        /// 1000 must equal the configured hardware id or the user must accept the warning, whose
        /// default button is No. Returns true once the thread is started.
        /// </summary>
        public bool RealTimeDebugStart(int activeSchemeID, int logicConfigCRC)
        {
            try
            {
                terminate = false;

                if (logicConfigCRC != -1)
                {
                    ushort ver = DeviceSimulation.DS_ReadSingleInputReg(HR_APP_HW_VERSION);

                    if (ver != Config.Instance.HardwareId)
                    {
                        if (MsgBox.Show(MainForm.MainF,
                            string.Format(Properties.Resources.msgHWIdentical, Config.Instance.HardwareId, ver),
                            Properties.Resources.msgMismatchHW,
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Warning,
                            MessageBoxDefaultButton.Button2) == DialogResult.No)
                        {
                            return false;
                        }
                    }
                }

                DeviceSimulation.DS_WriteSingleHoldingReg(HR_REG_ADR_REAL_TIME_DEBUG_ACTIVE_SCHEME_ID, (ushort)activeSchemeID);
                Application.DoEvents();

                Exception Ex = null;
                DebugThread = new Thread(() => DebugProcess(out Ex));
                DebugThread.Start();
                return true;
            }
            catch (Exception ex)
            {
                MsgBox.Show(null, string.Format(Properties.Resources.logReadDevEx, ex.Message), Properties.Resources.btReadDevConf, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        public bool RealTimeDebugStop()
        {
            terminate = true;
            DebugThread.Abort();

            //write command DEBUG OFF
            DeviceSimulation.DS_WriteSingleHoldingReg(HR_REG_ADR_REAL_TIME_DEBUG_ACTIVE_SCHEME_ID, 0xFFFF);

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
