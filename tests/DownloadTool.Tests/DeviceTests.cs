/*
 * Drives device features of the main window over Modbus TCP against the controller.py script. A
 * class fixture starts the script once on a free loopback port and stops it after the class's last
 * test. The test constructor points the shared Config at that port before each test, and one test
 * repoints it at a server of its own. Dialogs are answered by a timer while an action runs, and
 * private click handlers and fields are reached by reflection. Covers the RTC, master RS485
 * settings, firmware download, real-time debug, the BACnet search form and Modbus framing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DownloadTool;
using Xunit;

namespace DownloadTool.Tests
{
    /// <summary>Starts the controller stand-in (stubs/controller) on a free loopback port.</summary>
    public sealed class ControllerStandIn : IDisposable
    {
        public readonly int Port;
        public readonly string ImageFile = Path.GetTempFileName();
        private readonly Process process;

        public ControllerStandIn()
        {
            // FwUpdateF takes ports up to 32000.
            for (Port = 15000 + new Random().Next(10000); ; Port++)
            {
                // Starts from a random port between 15000 and 24999 and counts up until a listener
                // can open and close on it.
                try { var l = new TcpListener(IPAddress.Loopback, Port); l.Start(); l.Stop(); break; }
                catch (SocketException) { }
            }
            // Walks up from the test binaries' folder until one holds
            // stubs/controller/controller.py.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "controller", "controller.py"))) dir = Path.GetDirectoryName(dir);
            // The script gets the port, the temp file that the firmware test later compares with
            // its image, and a 1.5-second reboot time.
            process = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" --port {1} --image \"{2}\" --reboot-seconds 1.5",
                Path.Combine(dir, "stubs", "controller", "controller.py"), Port, ImageFile)) { UseShellExecute = false, RedirectStandardOutput = true });
            // Waits for the script's first line of output before any test connects.
            process.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            // Runs after the class's last test: kills the script and deletes the image file.
            process.Kill();
            File.Delete(ImageFile);
        }
    }

    public class DeviceTests : IClassFixture<ControllerStandIn>
    {
        private readonly ControllerStandIn controller;

        public DeviceTests(ControllerStandIn controller)
        {
            this.controller = controller;
            // xUnit makes a new test class instance for each test, so these settings are set again
            // before every test, even after a test that changed IpPort.
            Config c = Config.Instance;
            c.UseGateway = true;
            c.IpAddr = "127.0.0.1";
            c.IpPort = controller.Port;
            c.slaveId = 1;
            c.Broadcast = false;
            c.RepeatCntOnError = 3;
            c.HardwareId = MainVar._hardwareIdMaster;
        }

        /// <summary>Answers every message box with the given result while the action runs; returns their captions.</summary>
        private static List<string> AnsweringDialogs(DialogResult answer, Action action, Action<Form> other = null)
        {
            var captions = new List<string>();
            // A WinForms timer ticks on the UI thread from any running message loop, including a
            // modal dialog's own loop, so it can answer boxes that block the action.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    // Message boxes are found by type name, and setting DialogResult on a modal
                    // form closes it. Every other modal form goes to the callback on each tick.
                    if (f.GetType().Name.Contains("MessageBox")) { captions.Add(f.Text); f.DialogResult = answer; }
                    else if (f.Modal && other != null) other(f);
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Dispose(); }
            return captions;
        }

        private static void Click(object form, string handler)
        {
            // Calls a private event handler as a click would, with a null sender.
            form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        private static T Field<T>(object o, string name)
        {
            // Reads a private instance field by name.
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        private modbus Connect()
        {
            var mb = new modbus { OverTcp = true };
            Assert.True(mb.OpenTcp("127.0.0.1", controller.Port));
            return mb;
        }

        [Fact]
        public void RtcIsReadAndWrittenThroughTheMainWindow()
        {
            using (var form = new MainForm())
            {
                form.Show();
                var mb = Connect();
                // Seconds since 1970 at this moment a year ago.
                uint yearAgo = (uint)(DateTime.Now.AddYears(-1) - new DateTime(1970, 1, 1)).TotalSeconds;
                // Writes seven registers to unit 1 before the RTC form opens; the time goes in as
                // its low 16-bit word, then its high word.
                mb.WriteMultipleRegisters(1, 0xFF72, 7, new ushort[] { 10, 7, 0xA41, 0, (ushort)yearAgo, (ushort)(yearAgo >> 16), 0x5E3D }, 0);
                mb.Close();
                using (MasterReadWriteRtcF rtc = form.CreateRtcForm())
                {
                    rtc.Show();
                    Click(rtc, "btReadRTC_Click");
                    // The read must show last year, which shows the form got the value written
                    // above.
                    Assert.Equal(DateTime.Now.Year - 1, DateTime.Parse(Field<Label>(rtc, "lbCurrentDateTime").Text).Year);
                    // Writing shows two message boxes, both answered Yes; after that the clock
                    // must read back within 3 seconds of now.
                    List<string> captions = AnsweringDialogs(DialogResult.Yes, () => Click(rtc, "btWriteRTC_Click"));
                    Assert.Equal(2, captions.Count);
                    Click(rtc, "btReadRTC_Click");
                    Assert.True(Math.Abs((DateTime.Parse(Field<Label>(rtc, "lbCurrentDateTime").Text) - DateTime.Now).TotalSeconds) < 3);
                }
            }
        }

        [Fact]
        public void MasterSettingsAreKeptWithTheProject()
        {
            string file = Path.Combine(Path.GetTempPath(), "DownloadToolMaster.lcfg");
            using (var form = new MainForm())
            {
                form.Show();
                bool stored = false;
                // The callback fills the settings form's fields and saves it from inside the modal
                // loop; OpenMasterSettings must then report the settings stored.
                AnsweringDialogs(DialogResult.OK, () => stored = form.OpenMasterSettings(), f =>
                {
                    var m = f as MasterSettingsF;
                    if (m == null) return;
                    m.baudID = 4;
                    m.parity = 2;
                    m.stopbits = 1;
                    m.responseTimeout = 250;
                    Click(m, "btSaveAndClose_Click");
                });
                Assert.True(stored);
                Assert.True(form.SaveProject(file));
            }
            using (var form = new MainForm())
            {
                // A fresh window that loads the file must show the same four RS485 values.
                Assert.True(form.LoadProject(file));
                Assert.Equal(new[] { 4, 2, 1, 250 }, new[] { form.MainDevice.RS485Baudrate, form.MainDevice.RS485Parity, form.MainDevice.RS485StopBits, form.MainDevice.RS485Timeout });
            }
            File.Delete(file);
        }

        [Fact]
        public void FirmwareUpdateLeavesTheImageOnTheController()
        {
            byte[] image = new byte[1234];
            // Seed 7 gives the same image on every run, and a few bytes are then set at fixed
            // offsets.
            new Random(7).NextBytes(image);
            "Leo3_5".Select((c, i) => image[592 + i] = (byte)c).ToList();
            image[598] = 0x41; image[599] = 0x0A;   // HW id
            image[600] = 2; image[601] = 0;         // FW version
            image[602] = 0xD2; image[603] = 0x04; image[604] = 0; image[605] = 0;
            string bin = Path.Combine(Path.GetTempPath(), "DownloadToolFw.bin");
            File.WriteAllBytes(bin, image);
            using (var main = new MainForm())
            using (var fw = new FwUpdateF())
            {
                fw.Show();
                Field<TextBox>(fw, "edBinFile").Text = bin;
                List<string> captions = AnsweringDialogs(DialogResult.Yes, () => Click(fw, "btDownload_Click"));
                // The last message box must be the success message, and the controller's image
                // file must then match the file byte for byte.
                Assert.Equal(Properties.Resources.msgSuccess, captions.Last());
            }
            Assert.Equal(image, File.ReadAllBytes(controller.ImageFile));
            File.Delete(bin);
        }

        [Fact]
        public void RealTimeDebugStartsSendsCommandsAndStops()
        {
            using (var form = new MainForm())
            {
                form.Show();
                var debug = new RealTimeDebugViaModbus(new modbus(), 1, false, true);
                Assert.True(debug.RealTimeDebugStart(2, -1));
                debug.RealTimeDebugSendCMD(new List<ushort> { 3, 7, 100, 200 });
                var mb = Connect();
                byte[] regs = null;
                // Polls up to 50 times, 100 ms apart, pumping window messages, until the sixth
                // register (bytes 10 and 11) reads 200, the last command word.
                for (int i = 0; i < 50; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                    regs = mb.ReadRegisters(Registers.ReadHolding, 1, 20670, 6);
                    if (modbus.Arr2Short(regs, 10) == 200) break;
                }
                // The block holds 2 and 0 ahead of the four command words.
                Assert.Equal(new ushort[] { 2, 0, 3, 7, 100, 200 }, Enumerable.Range(0, 6).Select(i => modbus.Arr2Short(regs, 2 * i)));
                Assert.True(debug.RealTimeDebugStop());
                // After stopping, the first register of the block must read 0xFFFF.
                Assert.Equal(0xFFFF, modbus.Arr2Short(mb.ReadRegisters(Registers.ReadHolding, 1, 20670, 1), 0));
                mb.Close();
            }
        }

        [Fact]
        public void RealTimeDebugTellsWhenTheDeviceRepliesWithTooFewRegisters()
        {
            // A device that answers every read with one register, whatever the count, and echoes writes.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var server = new Thread(() =>
            {
                try
                {
                    using (TcpClient c = listener.AcceptTcpClient())
                    {
                        NetworkStream s = c.GetStream();
                        byte[] req = new byte[12];
                        // Requests are read as 12-byte frames; the loop ends when a read returns
                        // fewer bytes, for example when the connection closes.
                        while (s.Read(req, 0, 12) == 12)
                        {
                            // Byte 7 of a Modbus TCP frame is the function code. Writes with code
                            // 6 are echoed whole; any other request gets a header with length 5
                            // and one register holding 4, whatever count it asked for.
                            byte[] reply = req[7] == 6 ? req : new byte[] { req[0], req[1], 0, 0, 0, 5, req[6], req[7], 2, 0, 4 };
                            s.Write(reply, 0, reply.Length);
                        }
                    }
                }
                catch (IOException) { }
            }) { IsBackground = true };
            server.Start();
            // Port 0 lets the system choose the port. Config points at this server only for this
            // test, because the constructor sets it again before the next one.
            Config.Instance.IpPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            using (var form = new MainForm())
            {
                form.Show();
                var debug = new RealTimeDebugViaModbus(new modbus(), 1, false, true);
                List<string> captions = AnsweringDialogs(DialogResult.OK, () =>
                {
                    Assert.True(debug.RealTimeDebugStart(2, -1));
                    for (int i = 0; i < 20; i++) { Application.DoEvents(); Thread.Sleep(100); }
                });
                // Exactly one error message must appear during the two seconds of message pumping.
                Assert.Equal(new[] { Properties.Resources.msgRealTimeDebugErr }, captions);
                Assert.True(debug.RealTimeDebugStop());
            }
            listener.Stop();
        }

        [Fact]
        public void BacnetSearchLetsGoOfTheClientWhenClosed()
        {
            var client = new System.IO.BACnet.BacnetClient();
            using (var search = new Forms.BACnetMSTPDeviceSearchF(client))
            {
                search.Show();
                // The event field is non-null only while a handler is subscribed, so the form must
                // subscribe when shown and unsubscribe when closed.
                Assert.NotNull(Field<Delegate>(client, "OnIam"));
                search.Close();
            }
            Assert.Null(Field<Delegate>(client, "OnIam"));
        }

        [Fact]
        public void ModbusFramingCrcExceptionsAndSegmentedReplies()
        {
            byte[] crc = new byte[2];
            modbus.GetCRC(new byte[] { 1, 3, 0, 0, 0, 1 }, 8, ref crc);
            Assert.Equal(new byte[] { 0x84, 0x0A }, crc);

            var mb = Connect();
            // A read of 126 registers is above the Modbus limit of 125, so the reply is exception
            // 03 and the read returns no bytes.
            Assert.Empty(mb.ReadRegisters(Registers.ReadHolding, 1, 0, 126));
            Assert.Equal("Read exception 03", mb.modbusStatus);
            mb.Close();

            // A server that sends its reply in two segments.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var server = new Thread(() =>
            {
                using (TcpClient c = listener.AcceptTcpClient())
                {
                    NetworkStream s = c.GetStream();
                    byte[] req = new byte[12];
                    s.Read(req, 0, 12);
                    // The MBAP length 7 covers the unit, function, byte count and four data bytes,
                    // but only the first nine bytes are sent now.
                    s.Write(new byte[] { req[0], req[1], 0, 0, 0, 7, 1, 4, 4 }, 0, 9);
                    s.Flush();
                    // The 150 ms pause splits the reply, so the client must keep reading until all
                    // the declared bytes arrive.
                    Thread.Sleep(150);
                    s.Write(new byte[] { 0x12, 0x34, 0x56, 0x78 }, 0, 4);
                    // Keeps the connection open while the client finishes reading.
                    Thread.Sleep(300);
                }
            });
            server.Start();
            var segmented = new modbus { OverTcp = true };
            Assert.True(segmented.OpenTcp("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
            byte[] reply = segmented.ReadRegisters(Registers.ReadInput, 1, 0, 2);
            // Registers are read big-endian: bytes 0x12 and 0x34 give 0x1234.
            Assert.Equal(new ushort[] { 0x1234, 0x5678 }, new[] { modbus.Arr2Short(reply, 0), modbus.Arr2Short(reply, 2) });
            segmented.Close();
            server.Join();
            listener.Stop();
        }
    }
}
