/*
 * Runs the screen emulation and the real-time debug commands against the simulated device. Frames
 * and register writes arrive asynchronously, so the tests pump Windows messages and poll until the
 * expected value appears or a retry limit runs out.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DownloadTool;
using Utils;
using Xunit;

namespace DownloadTool.Tests
{
    public class SimulationTests
    {
        /// <summary>
        /// Polls up to 100 times, about 20 ms apart with messages pumped, for a background image
        /// that passes ready. If none does, it returns whatever image is there and leaves the
        /// failure to the caller's assert.
        /// </summary>
        private static Bitmap NextFrame(Control panel, Func<Bitmap, bool> ready)
        {
            for (int i = 0; i < 100; i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
                var frame = panel.BackgroundImage as Bitmap;
                if (frame != null && ready(frame)) return frame;
            }
            return panel.BackgroundImage as Bitmap;
        }

        [Fact]
        public void EmulateShowsTheScreensTakesTouchesAndStopCloses()
        {
            using (var form = new MainForm())
            {
                form.Show();
                ViewElement button = form.AddWidget(WidgetType.Button);
                button.PositionX = 50;
                button.PositionY = 60;
                form.StartEmulation();
                Assert.True(form.emulateMode);
                // The first child of the emulation window's first child is the panel the frames
                // are drawn into.
                Control panel = form.EmulationWindow.Controls[0].Controls[0];
                // The point 60,65 lies inside the button placed at 50,60, while 10,300 stays white
                // until it is touched.
                Bitmap frame = NextFrame(panel, f => f.GetPixel(60, 65).ToArgb() != Color.White.ToArgb());
                Assert.NotEqual(Color.White.ToArgb(), frame.GetPixel(60, 65).ToArgb());
                Assert.Equal(Color.White.ToArgb(), frame.GetPixel(10, 300).ToArgb());
                Bitmap shown = frame;

                typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(panel, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 10, 300, 0) });
                frame = NextFrame(panel, f => f.GetPixel(10, 300).ToArgb() != Color.White.ToArgb());
                Assert.NotEqual(Color.White.ToArgb(), frame.GetPixel(10, 300).ToArgb());
                // GDI+ throws ArgumentException when a property of a disposed Bitmap is read,
                // which shows the old frame was disposed once it was replaced.
                Assert.Throws<ArgumentException>(() => shown.Width);   // a replaced frame is let go

                form.StopEmulation();
                Assert.False(form.emulateMode);
                Assert.Null(form.EmulationWindow);
            }
        }

        [Fact]
        public void DebugCommandsWhileEmulatingLandInTheSimulatedRegisters()
        {
            using (var form = new MainForm())
            {
                form.Show();
                Config.Instance.Broadcast = true;
                form.MainF_LogicScheme_RealTimeDebugInit();
                Config.Instance.Broadcast = false;
                // Outside emulation, the debug switch returns false.
                Assert.False(form.MainF_LogicScheme_RealTimeDebugOnOff(4, true, -1));
                form.emulateMode = true;
                form.MainF_LogicScheme_RealTimeDebugInit();
                Assert.True(form.MainF_LogicScheme_RealTimeDebugOnOff(4, true, -1));
                // With emulation on, switching debug on writes 4 into the simulated holding
                // register.
                Assert.Equal(4, DeviceSimulation.DS_ReadSingleHoldingReg(20670));
                form.MainF_LogicScheme_RealTimeDebugSendCMD(new List<ushort> { 3, 5, 10, 20 });
                var regs = new ushort[4];
                // The command reaches the simulated registers asynchronously, so the four
                // registers are read up to 50 times, 50 ms apart, until the last one holds 20.
                for (int i = 0; i < 50 && regs[3] != 20; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                    DeviceSimulation.DS_ReadMultipleHoldingRegs(20672, regs, 4);
                }
                Assert.Equal(new ushort[] { 3, 5, 10, 20 }, regs);
                Assert.True(form.MainF_LogicScheme_RealTimeDebugOnOff(-1, false, -1));
                // Switching debug off writes 0xFFFF to the same register.
                Assert.Equal(0xFFFF, DeviceSimulation.DS_ReadSingleHoldingReg(20670));
            }
        }
    }
}
