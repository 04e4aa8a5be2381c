/*
 * Implements a Modbus master that talks to slave devices either through a serial port with
 * CRC-checked RTU frames or through a TCP socket with the MBAP header. A caller opens one
 * transport with Open or OpenTcp and sets OverTcp, which picks the frame layout and the static
 * data offset used by the decoding helpers, while Write and Read pick the transport by which of
 * tcp and sp is non-null. Requests are built by BuildMessage or by the multi-register writers,
 * sent through Write, which pauses for an estimated transmission time, and collected by
 * waitSlaveAnswer through Read. Each reply is then scanned for a frame whose address, function,
 * CRC and contents match, or for an exception frame. Results come back as arrays or failure counts
 * with text in modbusStatus, which Write also sets to signal a failed send, and the write methods
 * resend up to Config.Instance.RepeatCntOnError more times.
 */
using System;
using System.IO.Ports;
using System.Net.Sockets;
using System.Windows.Forms;

namespace DownloadTool
{
    /// <summary>
    /// Holds one transport at a time: Open drops the TCP client and OpenTcp closes and drops the
    /// serial port. OverTcp is set separately from either, so the caller has to keep it in line
    /// with the open transport, because the flag decides the frame layout while the tcp and sp
    /// fields decide where bytes go.
    /// </summary>
    public class modbus
    {
        /// <summary>
        /// Serial transport, null while TCP is in use; Write, Read and SmartSleep2 fall back to it
        /// only when tcp is null, and several request methods discard its buffers before sending.
        /// </summary>
        public SerialPort sp = null;
        /// <summary>
        /// Chooses the frame layout and what IsOpen checks; it is changed only through OverTcp so
        /// that dataOffset stays in step.
        /// </summary>
        private bool overTcp = false;
        /// <summary>
        /// Taken by ReadRegisters, ReadRegistersBroadcast, WriteSingleRegister and WriteCoil so
        /// that a request and the bytes read for its reply are not mixed with another of these
        /// calls; SendFc3, the multi-register writers, sendRequest and writeRequest6 do not take
        /// it.
        /// </summary>
        private object mb_Lock = new object();
        private System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();

        /// <summary>
        /// Setting it also rewrites the static dataOffset, so the latest setting on any instance
        /// decides how Arr2Short and Arr2Bytes index reply data.
        /// </summary>
        public bool OverTcp
        {
            get { return overTcp; }
            set
            {
                overTcp = value;
                // Example: a serial read reply 01 03 04 00 64 00 78 plus two CRC bytes has
                // address, function and byte count before the data, so data starts at 3; over TCP
                // seven MBAP bytes come first, so the same data starts at 7 + 2 = 9.
                if (value) dataOffset = 9; else dataOffset = 3;
            }
        }

        /// <summary>
        /// TCP transport; while it is non-null, Write and Read use it even if sp also exists.
        /// </summary>
        public TcpClient tcp = null;
        /// <summary>
        /// Set from Connected after OpenTcp and cleared by Close; IsOpen reports this flag and does
        /// not probe the socket.
        /// </summary>
        private bool tcpConnect = false;
        /// <summary>
        /// Text of the last outcome. Callers set it to "" right before Write, so a non-empty value
        /// afterwards means Write caught a send exception.
        /// </summary>
        public string modbusStatus;
        public bool waitResponse;
        public bool terminated;
        /// <summary>
        /// When true, Write skips the pacing sleep after each send.
        /// </summary>
        private bool usbConnect = false;
        /// <summary>
        /// MBAP transaction id of the last request; CreateTcpHeader advances it and
        /// CheckTCPPacketNumber matches replies against it.
        /// </summary>
        private ushort tr_id = 0;

        public bool isData;
        public byte data1;

        public void SetUSBConnectState(bool state)
        {
            usbConnect = state;
        }

        /// <summary>
        /// Opens the serial port with the given settings and returns true on success or when it is
        /// already open; on failure the exception text goes to modbusStatus and false is returned.
        /// </summary>
        public bool Open(string portName, int baudRate, int databits, Parity parity, StopBits stopBits)
        {
            if (tcp != null)
            {
                // Any TCP client is dropped so that Write and Read, which prefer tcp, fall through
                // to the serial port.
                Close();
                tcp = null;
            }
            if (sp == null)
                sp = new SerialPort();

            if (!sp.IsOpen)
            {
                // Only the text before the first space is kept, so a display name such as "COM3
                // (USB Serial)" opens "COM3".
                portName = portName.Split(' ')[0];
                sp.PortName = portName;
                sp.BaudRate = baudRate;
                sp.DataBits = databits;
                sp.Parity = parity;
                sp.StopBits = stopBits;
                // A serial read that waits longer than ReadWriteTimeout throws TimeoutException,
                // which ends the byte-by-byte loops in readEx, ClearInBuffer and waitSlaveAnswer.
                sp.ReadTimeout = Config.Instance.ReadWriteTimeout;
                sp.WriteTimeout = 1000;
                try
                {
                    sp.Open();
                    Logger.toLog(sp.PortName + " port is open");
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error opening " + portName + ": " + ex.Message;
                    return false;
                }
                modbusStatus = portName + " opened successfully";
                return true;
            }
            else
            {
                // An already open port keeps its earlier settings; the new arguments are ignored.
                modbusStatus = "";
                return true;
            }
        }

        /// <summary>
        /// Connects a TcpClient with a two-second limit and returns the connection state; a second
        /// call while connected returns true without reconnecting.
        /// </summary>
        public bool OpenTcp(string Addr, int port)
        {
            if (sp != null)
            {
                // The serial port is closed and dropped so that no later call falls back to it.
                sp.Close();
                sp = null;
            }
            if (tcp == null)
            {
                tcp = new TcpClient();
                // Both timeouts are ten times ReadWriteTimeout in milliseconds, for example 500
                // gives 5000 ms; Read uses ReceiveTimeout as its own polling limit.
                tcp.ReceiveTimeout = Config.Instance.ReadWriteTimeout * 10;
                tcp.SendTimeout = Config.Instance.ReadWriteTimeout * 10;
            }
            if (!tcpConnect)
            {
                try
                {
                    IAsyncResult result = tcp.BeginConnect(Addr, port, null, null);
                    // BeginConnect runs in the background and WaitOne caps the wait at two
                    // seconds; an unfinished connect is treated as failure through the thrown
                    // exception.
                    bool success = result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(2));
                    if (!success)
                    {
                        throw new Exception("Failed to connect.");
                    }
                    tcpConnect = tcp.Connected;
                    if (tcpConnect)
                        Logger.toLog(Addr + ":" + port + " is open");
                }
                catch (Exception ex)
                {
                    modbusStatus = "Error opening " + Addr + ":" + port + " " + ex.Message;
                    // The failed client is closed and dropped so the next OpenTcp creates a fresh
                    // one.
                    tcp.Close();
                    tcp = null;
                    return false;
                }
                if (tcpConnect)
                    modbusStatus = Addr + ":" + port + " opened successfully";
                else
                    modbusStatus = Addr + ":" + port + " open error";

                return tcpConnect;
            }
            else
                return true;
        }

        /// <summary>
        /// Closes whichever transport exists, serial first. Serial returns true only when an open
        /// port was closed; a port that was not open gives false.
        /// </summary>
        public bool Close()
        {
            if (sp != null)
            {
                if (sp.IsOpen)
                {
                    try
                    {
                        sp.Close();
                        Logger.toLog("COM port is close");
                    }
                    catch (Exception ex)
                    {
                        modbusStatus = "Error closing " + sp.PortName + ": " + ex.Message;
                        return false;
                    }
                    modbusStatus = sp.PortName + " closed successfully";
                    return true;
                }
                else
                {
                    modbusStatus = sp.PortName + " is not open";
                    return false;
                }

            }
            else
            {
                // The TCP branch closes the stream and client, ignores errors from either, resets
                // tcpConnect and tcp, and returns false in every case.
                if (tcp != null)
                {
                    if (tcp != null)
                    {
                        try
                        {
                            tcp.GetStream().Close();
                            tcp.Close();
                        }
                        catch { }
                        tcpConnect = false;
                        tcp = null;

                        return false;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// For TCP this is the tcpConnect flag; for serial it asks the port itself; with no port it
        /// is false.
        /// </summary>
        public bool IsOpen()
        {
            if (OverTcp) //TCP port
                return tcpConnect;
            else if (sp != null) return sp.IsOpen;
            return false;
        }

        /// <summary>
        /// Computes the Modbus CRC-16 (start 0xFFFF, reflected polynomial 0xA001) over the first
        /// len - 2 bytes of message, leaving room for the CRC at the end, and stores it low byte
        /// first in CRC[0], high byte in CRC[1]. Example: for an 8-byte request the CRC covers
        /// bytes 0 to 5 and is meant for bytes 6 and 7.
        /// </summary>
        public static void GetCRC(byte[] message, int len, ref byte[] CRC)
        {
            //Function expects a modbus message of any length as well as a 2 byte CRC array in which to 
            //return the CRC values:

            ushort CRCFull = 0xFFFF;
            byte CRCHigh = 0xFF, CRCLow = 0xFF;
            char CRCLSB;

            // len includes the two CRC bytes, so passing a frame's full length checks or builds
            // exactly the bytes before its CRC.
            for (int i = 0; i < len - 2; i++)
            {
                CRCFull = (ushort)(CRCFull ^ message[i]);

                for (int j = 0; j < 8; j++)
                {
                    CRCLSB = (char)(CRCFull & 0x0001);
                    // The 0x7FFF mask keeps the top bit zero after the shift before the polynomial
                    // is applied when the bit shifted out was 1.
                    CRCFull = (ushort)((CRCFull >> 1) & 0x7FFF);

                    if (CRCLSB == 1)
                        CRCFull = (ushort)(CRCFull ^ 0xA001);
                }
            }
            // The Modbus wire order sends the low CRC byte first, which is why CRC[0] holds the
            // low byte.
            CRC[1] = CRCHigh = (byte)((CRCFull >> 8) & 0xFF);
            CRC[0] = CRCLow = (byte)(CRCFull & 0xFF);
        }

        /// <summary>
        /// заполняет заголовок tcp пакета
        /// </summary>
        private void CreateTcpHeader(ref byte[] message, byte addr, ushort len)
        {
            //Create Header 
            tr_id++;
            // The id wraps back to 1 when it reaches 0xFFFF, so ids cycle through 1 to 0xFFFE and
            // never repeat a just-used value on the next request.
            if (!(tr_id < 0xFFFF))
                tr_id = 1;
            // The transaction id goes out big-endian in bytes 0 and 1; CheckTCPPacketNumber
            // compares exactly these two bytes in the reply.
            message[0] = (byte)(tr_id >> 8);
            message[1] = (byte)(tr_id);
            //Protocol Id 
            message[2] = 0;
            message[3] = 0;
            //Length is Number of bytes + 1 (for Unit-ID) 
            message[4] = (byte)(len >> 8);
            // len counts the unit id plus the PDU; callers pass 6 for a plain request, and the
            // multi-register writers overwrite bytes 4 and 5 afterwards with their longer length.
            message[5] = (byte)(len);
            //Unit Identifier 
            message[6] = addr;
        }

        /// <summary>
        /// Fills a request whose PDU is function, start and a 16-bit count or value, both
        /// big-endian. Over TCP it writes the 7-byte MBAP header and fills 12 bytes; over serial it
        /// fills bytes 0 to 5 and writes the CRC into the last two bytes of the array, so the array
        /// must already have its final size.
        /// </summary>
        private void BuildMessage(byte address, byte type, ushort start, ushort registers, ref byte[] message)
        {
            if (OverTcp)
            {
                // The MBAP length 6 is unit id, function and four bytes of start and count.
                CreateTcpHeader(ref message, address, 6);
                message[7] = type;
                message[8] = (byte)(start >> 8);
                message[9] = (byte)start;
                message[10] = (byte)(registers >> 8);
                message[11] = (byte)registers;

            }
            else
            {
                //Array to receive CRC bytes:
                byte[] CRC = new byte[2];
                message[0] = address;
                message[1] = type;
                message[2] = (byte)(start >> 8);
                message[3] = (byte)start;
                message[4] = (byte)(registers >> 8);
                message[5] = (byte)registers;

                // The CRC covers every byte before the last two, including any bytes the caller
                // placed there before this call; the multi-register writers rely on that for their
                // data.
                GetCRC(message, message.Length, ref CRC);
                message[message.Length - 2] = CRC[0];
                message[message.Length - 1] = CRC[1];
            }
        }

        /// <summary>
        /// Like BuildMessage but also writes each data word big-endian after the count; the array
        /// must hold 8 + 2 × registers bytes for serial or 12 + 2 × registers for TCP.
        /// </summary>
        private void BuildMessage2(byte address, byte type, ushort start, ushort registers, ushort[] data, ref byte[] message)
        {
            if (OverTcp)
            {
                // Example: with 3 registers the MBAP length is 6 + 6 = 12, covering unit id,
                // function, start, count and six data bytes.
                CreateTcpHeader(ref message, address, (ushort)(6 + registers * 2));
                message[7] = type;
                message[8] = (byte)(start >> 8);
                message[9] = (byte)start;
                message[10] = (byte)(registers >> 8);
                message[11] = (byte)registers;
                for (int i = 0; i < registers; i++)
                {
                    message[12 + i * 2] = (byte)(data[i] >> 8);
                    message[13 + i * 2] = (byte)data[i];
                }

            }
            else
            {
                //Array to receive CRC bytes:
                byte[] CRC = new byte[2];
                message[0] = address;
                message[1] = type;
                message[2] = (byte)(start >> 8);
                message[3] = (byte)start;
                message[4] = (byte)(registers >> 8);
                message[5] = (byte)registers;
                for (int i = 0; i < registers; i++)
                {
                    message[6 + i * 2] = (byte)(data[i] >> 8);
                    message[7 + i * 2] = (byte)data[i];
                }
                // The CRC is taken after the data loop so it covers the data words.
                GetCRC(message, message.Length, ref CRC);
                message[message.Length - 2] = CRC[0];
                message[message.Length - 1] = CRC[1];
            }
        }

        /// <summary>
        /// Over TCP every reply passes, since the transport carries no CRC. Over serial the last
        /// two of the first len bytes must equal the CRC of the bytes before them; fewer than 3
        /// bytes fail at once.
        /// </summary>
        public bool CheckResponse(byte[] response, int len)
        {
            if (OverTcp)
                return true;
            //Perform a basic CRC check:
            if (len < 3) return false;
            byte[] CRC = new byte[2];

            // GetCRC works on len - 2 bytes, so a 9-byte frame is checked over bytes 0 to 7
            // against bytes 7 and 8... more exactly, bytes 0 to 6 against bytes 7 and 8.
            GetCRC(response, len, ref CRC);
            if ((CRC[0] == response[len - 2]) && (CRC[1] == response[len - 1]))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Collects bytes one at a time until a read fails or times out or 256 bytes are stored, so
        /// it always waits out one full read timeout after the last byte. resp must hold 256 bytes;
        /// len is 0 when the first read gets nothing.
        /// </summary>
        private void GetResponse(ref byte[] resp, out int len)
        {
            byte[] temp = readEx();
            len = 0;
            if (temp != null)
            {
                resp[0] = temp[0];
                len++;
                do
                {
                    temp = readEx();
                    if (temp == null) break;
                    resp[len] = temp[0];
                    len++;
                } while (len < 256);

                string str = "";
                for (int i = 0; i < len; i++)
                    str += resp[i].ToString("X2") + " ";
                Logger.toLog("<- " + str);
            }
            else
                Logger.toLog("No response...");
        }

        /// <summary>
        /// Sends a holding-register read and decodes the reply words into values; values must have
        /// room for (len - 5) / 2 entries. Returns false when the port is closed, the exchange
        /// throws or the CRC check fails.
        /// </summary>
        public bool SendFc3(byte address, ushort start, ushort registers, ref short[] values)
        {
            if (IsOpen())
            {
                if (sp != null)
                {
                    // Stale bytes in either serial buffer are dropped so the reply read next
                    // belongs to this request.
                    sp.DiscardOutBuffer();
                    sp.DiscardInBuffer();
                }
                //Array to hold response, maximum of 256 bytes allowed:
                byte[] response = new byte[256];
                //Array to hold request, 8 bytes in length:
                byte[] message = new byte[8 + (OverTcp?4:0)];
                //Build outgoing modbus message:
                BuildMessage(address, (byte)Registers.ReadHolding, start, registers, ref message);
                //Send modbus message to Serial Port:
                int len;
                
                try
                {
                    // Send exceptions are caught inside Write and only set modbusStatus, so this
                    // catch sees failures raised while reading or logging.
                    Write(message, 0, message.Length);
                    string str = "-> ";
                    for (int i = 0; i < message.Length; i++)
                        str += message[i].ToString("X2") + " ";
                    Logger.toLog(str);

                    GetResponse(ref response, out len);
                }
                catch (Exception err)
                {
                    modbusStatus = "Error in read event: " + err.Message;
                    return false;
                }
                //Evaluate message:
                if (CheckResponse(response, len))
                {
                    // Each value is two big-endian bytes starting at index 3. Example: a 9-byte
                    // reply 01 03 04 00 64 00 78 plus CRC gives (9 - 5) / 2 = 2 values, 0x0064 =
                    // 100 and 0x0078 = 120.
                    for (int i = 0; i < (len - 5) / 2; i++)
                    {
                        values[i] = response[(2 * i + 3)];
                        values[i] <<= 8;
                        values[i] += response[(2 * i + 4)];
                    }
                    modbusStatus = "Read successful";
                    return true;
                }
                else
                {
                    modbusStatus = "CRC error";
                    return false;
                }
            }
            else
            {
                modbusStatus = "Serial port not open";
                return false;
            }
        }
        
        /// <summary>
        /// Returns a one-element array with the next byte, or null when Read returned anything
        /// other than 1 or threw, for example on a read timeout.
        /// </summary>
        public byte[] readEx()
        {
            try
            {
                byte[] temp = new byte[1];
                if (Read(temp, 0, 1) ==  1)
                    return temp;
                else
                    return null;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Чтение до таймаута (например для очистки порта)
        /// </summary>
        public void ClearInBuffer()
        {
            // Reads and discards incoming bytes until a read returns 0 or throws; over serial the
            // timeout is cut to 100 ms for the duration so the drain ends soon after the line goes
            // quiet.
            byte[] temp = new byte[1];
            int tOut = 1000;
            if (sp != null)
            {
                // The previous serial timeout is saved and restored afterwards, so Open's
                // ReadTimeout setting survives the drain.
                tOut = sp.ReadTimeout;
                sp.ReadTimeout = 100;
            }
            try
            {
                while (Read(temp, 0, 1) > 0)  ;
            }
            catch { }
            
            if (sp != null)
                sp.ReadTimeout = tOut;
        }

        /// <summary>
        /// Writes the frame as hex bytes prefixed by "-&gt;" for sent or "&lt;-" for received, only
        /// when logging is enabled in Config.
        /// </summary>
        void BufToLog(byte[] message, bool toSlave)
        {
            if (!Config.Instance.useLog)
                return;
            string str = toSlave ? "-> " : "<- ";
            for (int i = 0; i < message.Length; i++)
                str = string.Format("{0} {1:X2}", str, message[i]);
            Logger.toLog(str);
        }

        /// <summary>
        /// Sends over TCP when a client exists, else over serial. Exceptions are logged and put
        /// into modbusStatus rather than thrown, which is why callers test modbusStatus right after
        /// calling it.
        /// </summary>
        void Write(byte[] buf, int offset, int len)
        {
            try
            {
                DateTime dtStart = DateTime.Now;
                if (tcp != null)
                {
                    tcp.Client.Send(buf, offset, len, SocketFlags.None);
                }
                else if (sp != null)
                {
                    sp.Write(buf, offset, len);
                }
                DateTime dtEnd = DateTime.Now;
                // Unless usbConnect is set, the call waits for the rest of the estimated
                // transmission time; the dtEnd >= dtStart test skips this when the clock moved
                // backwards.
                if (!usbConnect && dtEnd >= dtStart)
                    SmartSleep2(len, (long)(dtEnd - dtStart).TotalMilliseconds);
            }
            catch (Exception err)
            {
                Logger.toLog("Write exception: {0}", err.Message);
                modbusStatus = "write error: " + err.Message;
            }
        }

        /// <summary>
        /// True only when the socket reports connected and, if Poll says it is readable, a one-byte
        /// peek still returns data; a peek of 0 bytes means the remote side closed. Any exception
        /// reads as disconnected.
        /// </summary>
        bool IsTcpConnected
        {
            get
            {
                try
                {
                    if (tcp != null && tcp.Client != null && tcp.Client.Connected)
                    {
                        // Poll with SelectRead is true both when data is waiting and when the
                        // connection has closed, so the peek is what tells the two apart.
                        if (tcp.Client.Poll(0, SelectMode.SelectRead))
                        {
                            byte[] buff = new byte[1];
                            if (tcp.Client.Receive(buff, SocketFlags.Peek) == 0)
                            {
                                //Socket closed
                                return false;
                            }
                            return true;
                        }
                        return true;
                    }
                    return false;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns the number of bytes read into buf. Over TCP it returns 0 when disconnected and
        /// otherwise polls every 10 ms until data arrives or ReceiveTimeout passes; over serial the
        /// port's own timeout applies; with no transport it returns 0.
        /// </summary>
        int Read(byte[] buf, int offset, int len)
        {
            if (tcp != null)
            {
                if (!IsTcpConnected)
                    return 0;
                NetworkStream ns = tcp.GetStream();
                DateTime dtStart = DateTime.Now;
                do
                {
                    if (ns.DataAvailable)
                        return ns.Read(buf, offset, len);
                    System.Threading.Thread.Sleep(10);
                }
                while ((DateTime.Now - dtStart).TotalMilliseconds < tcp.ReceiveTimeout);
                // The timeout is thrown, not returned as 0, so loops that stop on 0 end through
                // their catch blocks instead.
                throw new Exception("Read timeout");

            }
            else if (sp != null)
            {
                return sp.Read(buf, offset, len);
            }
            return 0;
        }

        /// <summary>
        /// Maps a function code to a readable label; codes not listed give "Unknown func=" with the
        /// code in hex.
        /// </summary>
        string funcToName(byte func)
        {
            switch (func)
            {
                case (byte)Registers.ReadCoils: return "Read Coils";
                case (byte)Registers.ReadDI: return "Read DI";
                case (byte)Registers.ReadHolding: return "Read Holding";
                case (byte)Registers.ReadInput: return "Read Input";
                case (byte)Registers.WriteSingleCoil: return "Write Single Coil";
                case (byte)Registers.WriteHolding: return "Write Holding";
                case (byte)Registers.WriteMultiCoils: return "Write Multi Coils";
                case (byte)Registers.WriteMultiHolding: return "Write Multi Holding";
            }
            return "Unknown func=" + func.ToString("X2");
        }

        /// <summary>
        /// Reads count registers or bits with function func and returns the validated reply frame:
        /// over serial trimmed to exactly one frame, over TCP the full frame with its MBAP header.
        /// An empty array means no answer, a CRC failure or a slave exception; null means an
        /// exception was thrown while handling the reply.
        /// </summary>
        public byte[] ReadRegisters(Registers func, byte slaveId, ushort register, ushort count)
        {
            lock (mb_Lock)
            {
                byte[] message = new byte[8 + (OverTcp?4:0)];
                // A count of 0 is sent as 1, so the request and expected reply length never
                // describe zero registers.
                if (count == 0) count = 1;
                BuildMessage(slaveId, (byte)func, register, count, ref message);

                try
                {
                    {
                        BufToLog(message, true);
                        modbusStatus = "";
                        Write(message, 0, message.Length);
                        do
                        {
                            // Over serial the expected reply is address, function, byte count, 2 ×
                            // count data bytes and two CRC bytes; for count 2 that is 9 bytes.
                            byte[] answer = waitSlaveAnswer(count * 2 + 5);
                            if (answer != null)
                            {
                                BufToLog(answer, false);
                                if (!OverTcp)
                                {
                                    // When the block is at least 12 bytes and starts with the 8
                                    // request bytes, that echo of the request is removed so the
                                    // scan starts at the reply.
                                    if (answer.Length >= 12)
                                    {
                                        bool resend = true;
                                        for (int cmdLen = 0; cmdLen < 8; cmdLen++)
                                            if (answer[cmdLen] != message[cmdLen])
                                            {
                                                resend = false;
                                                break;
                                            }
                                        if (resend)
                                        {
                                            int l = answer.Length - 8;
                                            byte[] b2 = new byte[l];
                                            for (int i = 0; i < l; i++)
                                                b2[i] = answer[i + 8];
                                            answer = b2;
                                        }
                                    }

                                    bool ok = false;
                                    // Same length as requested from waitSlaveAnswer; a normal
                                    // frame must have at least this many bytes and its CRC is
                                    // checked over exactly this many.
                                    int cLen = count * 2 + 5;
                                    while (true)//считывать до того как будет получен последний байт
                                    { 
                                        // A normal reply needs the right slave, the right
                                        // function, a CRC valid over cLen bytes and a byte count
                                        // of 2 × count; extra trailing bytes are cut off so the
                                        // caller gets one frame.
                                        if (answer[0] == slaveId)
                                        {
                                            if (answer[1] == (byte)func)
                                                if (answer.Length >= cLen)
                                                    ok = CheckResponse(answer, cLen);
                                            if (ok)
                                            {
                                                if (answer[2] == count * 2)
                                                {
                                                    if (answer.Length > cLen)
                                                    {
                                                        byte[] b2 = new byte[cLen];
                                                        for (int i = 0; i < cLen; i++)
                                                            b2[i] = answer[i];
                                                        answer = b2;
                                                    }
                                                    break;
                                                }
                                                else ok = false;
                                            }
                                            // An exception reply is the function with bit 0x80
                                            // set, a code and a CRC, 5 bytes in all; only the
                                            // standard codes 1 to 4 are accepted.
                                            if (answer[1] == ((byte)func | 0x80))
                                                if (answer.Length >= 5)
                                                    ok = CheckResponse(answer, 5);
                                            if (ok)
                                            {
                                                //0x01, 0x02, 0x03, 0x04
                                                if (answer[2] == 1 || answer[2] == 2 || answer[2] == 3 || answer[2] == 4)
                                                {
                                                    if (answer.Length > 5)
                                                    {
                                                        byte[] b2 = new byte[5];
                                                        for (int i = 0; i < 5; i++)
                                                            b2[i] = answer[i];
                                                        answer = b2;
                                                    }
                                                    break;
                                                }
                                                else
                                                    ok = false;
                                            }
                                        }
                                        //сдвинем буфер влево
                                        if (answer.Length > 5)
                                        {
                                            // With no frame at the front, one leading byte is
                                            // dropped and the scan repeats, so stray bytes before
                                            // a frame are skipped while more than 5 bytes remain.
                                            int l = answer.Length - 1;
                                            byte[] b2 = new byte[l];
                                            for (int i = 0; i < l; i++)
                                                b2[i] = answer[i + 1];
                                            answer = b2;
                                            continue;
                                        }
                                        // Reached when 5 or fewer bytes are left without a match;
                                        // the request is not resent.
                                        modbusStatus = "CRC Error";
                                        return new byte[0];
                                    }

                                    // A matched exception frame is reported with its code and
                                    // gives an empty array rather than the frame.
                                    if (answer.Length == 5 && answer[1] == ((byte)func | 0x80))
                                    {
                                        modbusStatus = "Slave device send error " + answer[2].ToString("x2");
                                        return new byte[0];
                                    }
                                }
                                else //TCP
                                {
                                    // A reply whose transaction id differs from the request is
                                    // dropped and the loop waits for another reply without
                                    // resending; the loop ends only on a match or when nothing
                                    // more arrives.
                                    if (!CheckTCPPacketNumber(message,answer))
                                        continue;
                                    //42 00 00 00 00 05 01        03                00
                                    if (answer.Length == 9 && (answer[7] & 0x80) == 0x80)
                                    {
                                        // A 9-byte reply with bit 0x80 set in the function byte is
                                        // an exception: 7 MBAP bytes, the function and the
                                        // exception code at index 8.
                                        modbusStatus = "Read exception " + answer[8].ToString("X2");
                                        return new byte[0];
                                    }
                                }
                                modbusStatus = "Response is OK";
                                return answer;
                            }
                            // Reached only when waitSlaveAnswer returned null.
                            break;
                        }
                        while (true);
                    }
                    modbusStatus = "No answer";
                    return new byte[0];
                }
                catch (Exception err)
                {
                    // Only exceptions that escape the helpers land here, which is the single case
                    // returning null instead of an empty array.
                    modbusStatus = err.Message;
                    return null;
                }
            }
        }

        /// <summary>
        /// отправка пакета с запросом, но не ждем ответ и не проверяем его
        /// </summary>
        public bool ReadRegistersBroadcast(Registers func, byte slaveId, ushort register, ushort count)
        {
            // Sends a read request and returns without reading anything; success means Write left
            // modbusStatus empty.
            lock (mb_Lock)
            {
                byte[] message = new byte[8 + (OverTcp ? 4 : 0)];
                if (count == 0) count = 1;
                BuildMessage(slaveId, (byte)func, register, count, ref message);

                try
                {
                    BufToLog(message, true);
                    modbusStatus = "";
                    Write(message, 0, message.Length);
                    return modbusStatus == "";
                }
                catch (Exception err)
                {
                    modbusStatus = err.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// Matches a reply to a request by the MBAP transaction id in bytes 0 and 1; null or
        /// shorter arrays never match.
        /// </summary>
        bool CheckTCPPacketNumber(byte[] request, byte[] answer)
        {
            if (request == null || answer == null || request.Length < 2 || answer.Length < 2)
                return false;
            return request[0] == answer[0] && request[1] == answer[1];
        }

        /// <summary>
        /// Pauses before a resend for CommandTimeout milliseconds, or 4 ms when that setting is
        /// zero or negative. The pause is skipped once err exceeds RepeatCntOnError, since no
        /// further attempt follows.
        /// </summary>
        void WaitCommandTimeout(int err)
        {
            if (err <= Config.Instance.RepeatCntOnError)
                PreciseSleep(Config.Instance.CommandTimeout <= 0 ? 4 : Config.Instance.CommandTimeout);
        }

        /// <summary>
        /// Writes one holding register and returns the number of failed attempts, so 0 means
        /// success on the first try. Example with RepeatCntOnError 2: three failures give 3, a
        /// success on the second try gives 1. Slave id 0 is a broadcast: no reply is read, and a
        /// send failure returns 1 at once.
        /// </summary>
        public int WriteSingleRegister(byte slaveId, ushort register, ushort data)
        {
            sw.Stop();
            sw.Reset();

            lock (mb_Lock)
            {
                int err = 0;
                byte[] message = new byte[8 + (OverTcp ? 4 : 0)
                    ];
                // The register value travels in the count slot of BuildMessage, since a
                // single-register write carries address and value in those four bytes.
                BuildMessage(slaveId, (byte)Registers.WriteHolding, register, data, ref message);
                do
                {
                    try
                    {
                        BufToLog(message, true);
                        modbusStatus = "";
                        Write(message, 0, message.Length);

                        // A send failure is retried at once without the CommandTimeout pause;
                        // continue in a do-while still goes through the attempt-count check.
                        if (modbusStatus != "")
                        {
                            if (slaveId == 0)//slaveId==0
                                return 1;
                            err++;
                            continue;
                        }
                        if (slaveId > 0)//не широковещательный запрос
                        {
                            bool retry = false;
                            while (true)//считывать до того как будет получен последний байт
                            {
                                // A normal serial reply echoes the request's 8 bytes.
                                byte[] answer = waitSlaveAnswer(8);
                                if (answer != null)
                                {
                                    BufToLog(answer, false);
                                    if (!OverTcp)
                                    {
                                        //FF 06 00 36 00 01 E1 B6
                                        //FF 06 00 36 00 01 E1 B6 00 3D
                                        //FF 06 00 36 00 01 E1 B6 
                                        //8 байт вернул печеньку или 5 байт, если слейв прислал ошибку, если что-либо еще
                                        //прислал то проигнорим ответ: считаем, что не вернул вообще ничего
                                         bool ok = false;
                                        while (true)
                                        {
                                          if (answer[0] == slaveId)
                                            {
                                                if (answer[1] == (byte)Registers.WriteHolding)
                                                    if (answer.Length >= 8)
                                                        ok = CheckResponse(answer, 8);
                                                if (ok)
                                                {
                                                    // Bytes 2 to 5 of the reply must equal the register
                                                    // address and value sent, so an echo of some other
                                                    // write is not taken as success.
                                                    if (answer[2] == message[2] && answer[3] == message[3] && answer[4] == message[4] && answer[5] == message[5])
                                                    {
                                                        if (answer.Length > 8)
                                                        {
                                                            byte[] b2 = new byte[8];
                                                            for (int i = 0; i < 8; i++)
                                                                b2[i] = answer[i];
                                                            answer = b2;
                                                        }
                                                        break;
                                                    }
                                                    else ok = false;
                                                }
                                                if (answer[1] == ((byte)Registers.WriteHolding | 0x80))
                                                    if (answer.Length >= 5)
                                                        ok = CheckResponse(answer, 5);
                                                if (ok)
                                                {
                                                    //0x01, 0x02, 0x03, 0x04
                                                    if (answer[2] == 1 || answer[2] == 2 || answer[2] == 3 || answer[2] == 4)
                                                    {
                                                        if (answer.Length > 5)
                                                        {
                                                            byte[] b2 = new byte[5];
                                                            for (int i = 0; i < 5; i++)
                                                                b2[i] = answer[i];
                                                            answer = b2;
                                                        }
                                                        break;
                                                    }
                                                    else
                                                        ok = false;
                                                }
                                            }
                                            //сдвинем буфер влево
                                            if (answer.Length > 5)
                                            {
                                                int l = answer.Length - 1;
                                                byte[] b2 = new byte[l];
                                                for (int i = 0; i < l; i++)
                                                    b2[i] = answer[i + 1];
                                                answer = b2;
                                                continue;
                                            }
                                            // Nothing matched and at most 5 bytes are left; ok
                                            // stays false, which leads to a resend below.
                                            break;
                                        }

                                        // A reply that cannot be matched counts as a failed
                                        // attempt and the request is sent again after the pause.
                                        if (!ok)
                                        {
                                            modbusStatus = "CRC Error";
                                            err++;
                                            WaitCommandTimeout(err);
                                            retry = true;
                                            break;
                                        }

                                        // Over serial a valid exception frame is also a failed
                                        // attempt, with its code in modbusStatus, and is resent.
                                        if (answer.Length == 5 && (answer[1] & 0x80) == 0x80)
                                        {
                                            modbusStatus = "Write error " + answer[2].ToString("X2");
                                            err++;
                                            WaitCommandTimeout(err);
                                            retry = true;
                                            break;
                                        }
                                    }
                                    else //TCP
                                    {
                                        // A mismatched transaction id waits for another reply
                                        // without counting an error; the frame layout is not
                                        // checked further over TCP.
                                        if (!CheckTCPPacketNumber(message, answer))
                                            continue;
                                        if (answer.Length == 9 && (answer[7] & 0x80) == 0x80)
                                        {
                                            modbusStatus = "Write error " + answer[8].ToString("X2");
                                            err++;
                                            WaitCommandTimeout(err);
                                            retry = true;
                                            break;
                                        }
                                    }

                                    modbusStatus = "Write is OK";
                                    return err;
                                }
                                break;
                            }
                            if (retry)
                                continue;
                            // No reply at all counts as a failed attempt and leads to a resend.
                            modbusStatus = "No answer";
                            err++;
                            WaitCommandTimeout(err);
                            continue;
                        }
                        modbusStatus = "Broadcast write is OK";
                        return err;
                    }
                    catch (Exception err2)
                    {
                        // Exception text is kept in modbusStatus; broadcasts return at once, other
                        // writes pause and try again.
                        modbusStatus = err2.Message;
                        err++;
                        if (slaveId > 0)
                        {
                            WaitCommandTimeout(err);
                            continue;
                        }
                        return err;
                    }
                }
                while (err <= Config.Instance.RepeatCntOnError);
                // Reached after the final attempt failed, so the result is RepeatCntOnError + 1.
                return err;
            }
        }
        //  запись группы регистров
        //answerLen - ожидаемая длина ответа
        public int WriteMultipleRegisters(byte address, ushort start, ushort regCnt, ushort[] values, int answerLen)
        {
            // Same retry and return rules as WriteSingleRegister, but the serial buffers are
            // cleared first and a closed port returns 1 before sending.
            sw.Stop();
            sw.Reset();

            int err = 0;
            if (IsOpen())
            {
                if (sp != null)
                {
                    sp.DiscardOutBuffer();
                    sp.DiscardInBuffer();
                }

                // rbuf moves the byte count and data past the six extra bytes a TCP frame has in
                // front of the function, compared with a serial frame's address byte.
                int rbuf = OverTcp ? 6: 0;

                // Example with regCnt 2: serial is 7 + 4 + 2 CRC = 13 bytes, TCP is 7 MBAP + 6 + 4
                // = 17 bytes; the byte count sits at index 6 or 12.
                int messageLength = regCnt * 2 + 9 + (OverTcp ? 4 : 0);
                byte[] message = new byte[messageLength];

                // Byte count and data are written before BuildMessage, which fills only the bytes
                // in front of them and then computes the serial CRC over everything but the last
                // two bytes, so the data is covered.
                message[6 + rbuf] = (byte)(regCnt * 2);
                for (int i = 0; i < regCnt; i++)
                {
                    message[rbuf+7 + i * 2] = (byte)(values[i] >> 8);
                    message[rbuf+8 + i * 2] = (byte)(values[i]);
                }
                BuildMessage(address, (byte)Registers.WriteMultiHolding, start, regCnt, ref message);
                // BuildMessage wrote an MBAP length of 6; it is replaced by the real length, unit
                // id + function + 4 + byte count + data = 7 + 2 × regCnt, 11 for two registers.
                if (OverTcp)
                {
                    ushort len = (ushort)(7 + regCnt * 2);
                    message[4] = (byte)(len >> 8);
                    message[5] = (byte)(len);
                }
                do
                {
                    try
                    {
                        BufToLog(message, true);
                        modbusStatus = "";
                        Write(message, 0, message.Length);

                        if (modbusStatus != "")
                        {
                            // With address 0 no reply is read, and a failed send returns 1 at
                            // once.
                            if (address == 0)
                                return 1;
                            err++;
                            continue;
                        }
                        if (address > 0)//не широковещательный запрос
                        {
                            bool retry = false;
                            while (true)//считывать до того как будет получен последний байт
                            {
                                // answerLen is passed straight through, so the caller decides how
                                // many serial bytes are read; a normal reply to this write is 8
                                // bytes.
                                byte[] answer = waitSlaveAnswer(answerLen);
                                if (answer != null)
                                {
                                    BufToLog(answer, false);
                                    if (!OverTcp)
                                    {

                                        bool ok = false;
                                        while (true)
                                        {
                                            if (answer[0] == address)
                                            {
                                                if (answer[1] == (byte)Registers.WriteMultiHolding)
                                                    if (answer.Length >= 8)
                                                        ok = CheckResponse(answer, 8);
                                                if (ok)
                                                {
                                                    // Bytes 2 to 5 of the reply must equal the start
                                                    // address and register count sent.
                                                    if (answer[2] == message[2] && answer[3] == message[3] && answer[4] == message[4] && answer[5] == message[5])
                                                    {
                                                        if (answer.Length > 8)
                                                        {
                                                            byte[] b2 = new byte[8];
                                                            for (int i = 0; i < 8; i++)
                                                                b2[i] = answer[i];
                                                            answer = b2;
                                                        }
                                                        break;
                                                    }
                                                    else ok = false;
                                                }
                                                if (answer[1] == ((byte)Registers.WriteMultiHolding | 0x80))
                                                    if (answer.Length >= 5)
                                                        ok = CheckResponse(answer, 5);
                                                if (ok)
                                                {
                                                    //0x01, 0x02, 0x03, 0x04
                                                    if (answer[2] == 1 || answer[2] == 2 || answer[2] == 3 || answer[2] == 4)
                                                    {
                                                        if (answer.Length > 5)
                                                        {
                                                            byte[] b2 = new byte[5];
                                                            for (int i = 0; i < 5; i++)
                                                                b2[i] = answer[i];
                                                            answer = b2;
                                                        }
                                                        break;
                                                    }
                                                    else
                                                        ok = false;
                                                }
                                            }
                                            //сдвинем буфер влево
                                            if (answer.Length > 5)
                                            {
                                                int l = answer.Length - 1;
                                                byte[] b2 = new byte[l];
                                                for (int i = 0; i < l; i++)
                                                    b2[i] = answer[i + 1];
                                                answer = b2;
                                                continue;
                                            }
                                            break;
                                        }

                                        if (!ok)
                                        {
                                            modbusStatus = "CRC Error";
                                            err++;
                                            WaitCommandTimeout(err);
                                            retry = true;
                                            break;
                                        }

                                        if (answer.Length == 5 && (answer[1] & 0x80) == 0x80)
                                        {
                                            modbusStatus = "Write error " + answer[2].ToString("X2");
                                            err++;
                                            WaitCommandTimeout(err);
                                            retry = true;
                                            break;
                                        }
                                    }
                                    else //TCP
                                    {
                                        if (!CheckTCPPacketNumber(message, answer))
                                            continue;
                                        //42 00 00 00 00 05 01        03                00
                                        if (answer.Length == 9 && (answer[7] & 0x80) == 0x80)
                                        {
                                            modbusStatus = "Write error " + answer[8].ToString("X2");
                                            err++;
                                            WaitCommandTimeout(err);
                                            retry = true;
                                            break;
                                        }
                                    }

                                    modbusStatus = "MultiWrite is OK";
                                    return err;
                                }
                                break;
                            }
                            if (retry)
                                continue;
                            modbusStatus = "No answer";
                            err++;
                            WaitCommandTimeout(err);

                            continue;
                        }
                        modbusStatus = "Broadcast multiwrite is OK";
                        return err;
                    }
                    catch (Exception err2)
                    {
                        modbusStatus = "Error in write event: " + err2.Message;
                        err++;
                        if (address > 0)
                        {
                            WaitCommandTimeout(err);
                            continue;
                        }
                        return err;
                    }
                }
                while (err <= Config.Instance.RepeatCntOnError);
                // Reached after every attempt failed, so the result is RepeatCntOnError + 1.
                return err;
            }
            else
            {
                // Returns 1, the same value as a single failed attempt.
                modbusStatus = "Serial port not open";
                return ++err;
            }
        }

        //  запись группы регистров
        //answerLen - ожидаемая длина ответа
        public int WriteMultipleRegistersWithAnswer(byte address, ushort start, ushort regCnt, ushort[] values, int answerLen, ref byte[] answer)
        {
            // Same as WriteMultipleRegisters, and the frame read for the last attempt is also
            // handed back through answer.
            sw.Stop();
            sw.Reset();

            int err = 0;
            if (IsOpen())
            {
                if (sp != null)
                {
                    sp.DiscardOutBuffer();
                    sp.DiscardInBuffer();
                }

                byte[] message;
                int rbuf = OverTcp ? 6 : 0;

                int messageLength = regCnt * 2 + 9 + (OverTcp ? 4 : 0);
                message = new byte[messageLength];

                message[6 + rbuf] = (byte)(regCnt * 2);
                for (int i = 0; i < regCnt; i++)
                {
                    message[rbuf + 7 + i * 2] = (byte)(values[i] >> 8);
                    message[rbuf + 8 + i * 2] = (byte)(values[i]);
                }
                BuildMessage(address, (byte)Registers.WriteMultiHolding, start, regCnt, ref message);
                if (OverTcp)
                {
                    ushort len = (ushort)(7 + regCnt * 2);
                    message[4] = (byte)(len >> 8);
                    message[5] = (byte)(len);
                }
                do
                {
                    try
                    {
                        BufToLog(message, true);
                        modbusStatus = "";
                        Write(message, 0, message.Length);

                        if (modbusStatus != "")
                        {
                            if (address == 0)
                                return 1;
                            err++;
                            continue;
                        }
                        if (address > 0)//не широковещательный запрос
                        {
                            bool retry = false;
                            while (true)//считывать до того как будет получен последний байт
                            {
                                // answer is overwritten on every read, so on return it holds the
                                // trimmed frame on success, null when nothing arrived, or the
                                // leftover bytes of the last failed scan.
                                answer = waitSlaveAnswer(answerLen);
                                if (answer != null)
                                {
                                    BufToLog(answer, false);
                                    if (!OverTcp)
                                    {
                                        //FF 10 00 04 00 02 04 00 64 00 78 AB D9

                                        bool ok = false;
                                        while (true)
                                        {
                                            //FF 10 00 04 00 02  - ответит на любые записи начиная с 0004 там 4 байт+бите CRC 
                                            if (answer[0] == address)
                                            {
                                                if (answer[1] == (byte)Registers.WriteMultiHolding)
                                                    if (answer.Length >= 8)
                                                        ok = CheckResponse(answer, 8);
                                                if (ok)
                                                {
                                                    // A match on start address and count only; the reply
                                                    // carries no data to compare.
                                                    if (answer[2] == message[2] && answer[3] == message[3] && answer[4] == message[4] && answer[5] == message[5])
                                                    {
                                                        if (answer.Length > 8)
                                                        {
                                                            byte[] b2 = new byte[8];
                                                            for (int i = 0; i < 8; i++)
                                                                b2[i] = answer[i];
                                                            answer = b2;
                                                        }
                                                        break;
                                                    }
                                                    else ok = false;
                                                }
                                                if (answer[1] == ((byte)Registers.WriteMultiHolding | 0x80))
                                                    if (answer.Length >= 5)
                                                        ok = CheckResponse(answer, 5);
                                                if (ok)
                                                {
                                                    //0x01, 0x02, 0x03, 0x04
                                                    if (answer[2] == 1 || answer[2] == 2 || answer[2] == 3 || answer[2] == 4)
                                                    {
                                                        if (answer.Length > 5)
                                                        {
                                                            byte[] b2 = new byte[5];
                                                            for (int i = 0; i < 5; i++)
                                                                b2[i] = answer[i];
                                                            answer = b2;
                                                        }
                                                        break;
                                                    }
                                                    else
                                                        ok = false;
                                                }
                                            }
                                            //сдвинем буфер влево
                                            if (answer.Length > 5)
                                            {
                                                int l = answer.Length - 1;
                                                byte[] b2 = new byte[l];
                                                for (int i = 0; i < l; i++)
                                                    b2[i] = answer[i + 1];
                                                answer = b2;
                                                continue;
                                            }
                                            break;
                                        }

                                        // On a retry answer keeps the unmatched bytes until the
                                        // next read replaces them.
                                        if (!ok)
                                        {
                                            modbusStatus = "CRC Error";
                                            err++;
                                            WaitCommandTimeout(err);
                                            retry = true;
                                            break;
                                        }

                                        if (answer.Length == 5 && (answer[1] & 0x80) == 0x80)
                                        {
                                            modbusStatus = "Write error " + answer[2].ToString("X2");
                                            err++;
                                            WaitCommandTimeout(err);
                                            retry = true;
                                            break;
                                        }
                                    }
                                    else //TCP
                                    {
                                        if (!CheckTCPPacketNumber(message, answer))
                                            continue;
                                        //42 00 00 00 00 05 01 10      00 03             00
                                        if (answer.Length == 9 && (answer[7] & 0x80) == 0x80)
                                        {
                                            modbusStatus = "Write error " + answer[8].ToString("X2");
                                            err++;
                                            WaitCommandTimeout(err);
                                            retry = true;
                                            break;
                                        }
                                    }

                                    modbusStatus = "MultiWrite is OK";
                                    return err;
                                }
                                break;
                            }
                            if (retry)
                                continue;
                            modbusStatus = "No answer";
                            err++;
                            WaitCommandTimeout(err);

                            continue;
                        }
                        // For a broadcast answer is left as it was before the call.
                        modbusStatus = "Broadcast multiwrite is OK";
                        return err;
                    }
                    catch (Exception err2)
                    {
                        modbusStatus = "Error in write event: " + err2.Message;
                        err++;
                        if (address > 0)
                        {
                            WaitCommandTimeout(err);
                            continue;
                        }
                        return err;
                    }
                }
                while (err <= Config.Instance.RepeatCntOnError);
                return err;
            }
            else
            {
                modbusStatus = "Serial port not open";
                return ++err;
            }
        }

        /// <summary>
        /// Sleeps so that send plus sleep lasts about 11000 × bytesCount / baudRate milliseconds,
        /// with Config.Instance.baudIP standing in for the rate over TCP. Any exception, for
        /// example a zero rate, is logged and no sleep happens.
        /// </summary>
        void SmartSleep2(int bytesCount, long timePassed)
        {
            try
            {
                int baudRate = OverTcp ? Config.Instance.baudIP : sp.BaudRate;
                // Integer arithmetic: 8 bytes at 9600 gives 88000 / 9600 = 9 ms; with 2 ms already
                // passed the sleep is 7 ms.
                long waitTime = 11000 * (long)bytesCount / baudRate;
                long sleepTime;
                if (waitTime > timePassed)
                    sleepTime = waitTime - timePassed;
                else
                    sleepTime = 0;
                // For more than one byte the total is raised to at least MinBlockTimeoutMs, and
                // then the whole minimum is slept, not the remainder. Example: with a minimum of
                // 20, 2 + 7 < 20 gives a 20 ms sleep.
                if ((bytesCount > 1) && (timePassed + sleepTime < Config.Instance.MinBlockTimeoutMs))
                    sleepTime = Config.Instance.MinBlockTimeoutMs;
                PreciseSleep(sleepTime);
            }
            catch (Exception err)
            {
                Logger.toLog("SmartSleep exception: " + err.Message);
            }
        }
        /// <summary>
        /// One stopwatch per thread, created lazily, so concurrent PreciseSleep calls do not share
        /// timing state.
        /// </summary>
        [ThreadStatic] static System.Diagnostics.Stopwatch _sw = null;
        /// <summary>
        /// Busy-waits for ms milliseconds instead of yielding the thread; 0 returns at once and a
        /// negative value ends after the first check.
        /// </summary>
        public static void PreciseSleep(long ms)
        {
            if (ms == 0)
                return;
            if (_sw == null)
                _sw = new System.Diagnostics.Stopwatch();
            else
                _sw.Stop();
            _sw.Start();
            // Spins on the stopwatch, keeping the CPU busy for the whole delay.
            while (_sw.ElapsedMilliseconds < ms)
            {
            }
            _sw.Stop();
            _sw.Reset();
        }

        /// <summary>
        /// Switches one coil and returns the reply frame; an empty array means no answer or a
        /// failed CRC, and null means an exception was thrown.
        /// </summary>
        public byte[] WriteCoil(byte slaveId, ushort register, bool isON)
        {
            lock (mb_Lock)
            {
                byte[] message = new byte[8+ (OverTcp ? 4 : 0)];
                ushort data;
                // The Modbus values for a single coil are 0xFF00 for on and 0x0000 for off.
                if (isON)
                    data = 0xff00;
                else
                    data = 0;
                BuildMessage(slaveId, (byte)Registers.WriteSingleCoil, register, data, ref message);
                try
                {
                    BufToLog(message, true);
                    modbusStatus = "";
                    Write(message, 0, message.Length);
                    System.Threading.Thread.Sleep(10);
                    // A length of 0 makes waitSlaveAnswer collect over serial until a read times
                    // out, so this call always waits one full read timeout.
                    byte[] answer = waitSlaveAnswer(0);
                    if (answer != null)
                    {
                        BufToLog(answer, false);
                        // The CRC is checked over the whole block, so over serial any stray byte
                        // before or after the frame fails the check; over TCP it always passes.
                        if (!CheckResponse(answer, answer.Length))
                        {
                            modbusStatus = "CRC Error";
                            return new byte[0];
                        }
                        modbusStatus = "Write is OK";
                        return answer;
                    }
                    modbusStatus = "No answer";
                    return new byte[0];
                }
                catch (Exception err)
                {
                    modbusStatus = err.Message;
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns the bytes received for one reply, or null when the port is closed or nothing
        /// arrived. Read exceptions, including timeouts, are swallowed, and the bytes gathered so
        /// far are returned.
        /// </summary>
        byte[] waitSlaveAnswer(int needcnt)
        {
            if (!IsOpen())
            {
                modbusStatus = "Port is not open";
                return null;
            }

            byte[] recBytes = new byte[4096];
            byte[] temp = new byte[1];
            int readCount = 0;
            
            try
            {
                if (OverTcp)
                {
                    // Over TCP the estimated transfer time is waited first. Example: 9 bytes at
                    // baudIP 115200 gives 99000 / 115200 = 0 ms, which is then raised to
                    // MinBlockTimeoutMs since more than one byte is expected.
                    SmartSleep2(needcnt,0);

                    // A reply may arrive in several segments: read until the MBAP length is complete.
                    int tcpLen = 6, got = 1;
                    while (readCount < tcpLen && got > 0)
                    {
                        got = Read(recBytes, readCount, tcpLen - readCount);
                        readCount = readCount + got;
                        // Once the 6 header bytes are in, the target grows to 6 plus the MBAP
                        // length field, capped at the buffer size. Example: a length field of 00
                        // 07 gives 13 bytes in total.
                        if (readCount >= 6) tcpLen = Math.Min(recBytes.Length, 6 + ((recBytes[4] << 8) | recBytes[5]));
                    }

                }
                else
                {
                    if (needcnt > 0)
                    {
                        // A serial read may return fewer bytes than asked, so the rest is read one
                        // byte at a time until needcnt bytes are stored or a read throws.
                        readCount = readCount + Read(recBytes, 0, needcnt);
                        while (readCount < needcnt)
                        {
                            readCount = readCount + Read(temp, 0, 1);
                            recBytes[readCount - 1] = temp[0];
                        }
                    }
                    else
                        while (readCount < recBytes.Length)
                        {
                            if (sp.BytesToRead < 0)
                            {
                                SmartSleep2(1, 0);
                                if (sp.BytesToRead < 0)//таймаут - выход
                                    break;
                            }
                            // With needcnt 0 bytes are read one at a time until a read throws,
                            // usually the serial read timeout, or 4096 bytes are stored.
                            readCount = readCount + Read(temp, 0, 1);
                            recBytes[readCount - 1] = temp[0];
                        }
                }
            }
            catch (Exception)
            {
            }

            sw.Stop();
            sw.Start();

            // readCount stays 0 when the first read failed, which gives null rather than an empty
            // array.
            if (readCount > 0)
            {
                byte[] buf = new byte[readCount];
                Array.Copy(recBytes, buf, readCount);
                return buf;
            }
            return null;
        }

        //regType 3 or 4
        public byte[] sendRequest(byte slaveId, ushort register, ushort count, int regType)
        {
            // Sends a register read and returns the reply without the lock that ReadRegisters
            // takes. An empty array means no answer, a failed CRC or a serial exception frame;
            // null means an exception was thrown.
            byte[] message = new byte[8+(OverTcp ? 4 : 0)];
            byte func = (byte)Registers.ReadHolding;
            // Only a value equal to Registers.ReadInput selects an input-register read; any other
            // value gives a holding-register read.
            if (regType == (int)Registers.ReadInput)
                func = (byte)Registers.ReadInput;
            if (count == 0) count = 1;
            BuildMessage(slaveId, func, register, count, ref message);

            try
            {
                BufToLog(message, true);
                modbusStatus = "";
                Write(message, 0, message.Length);
                System.Threading.Thread.Sleep(10);
                // With needcnt 0 the whole serial block up to the read timeout is taken, and its
                // CRC is checked over its full length.
                byte[] answer = waitSlaveAnswer(0);

                if (answer != null)
                {
                    BufToLog(answer, false);
                    if (!CheckResponse(answer, answer.Length))
                    {
                        modbusStatus = "CRC Error";
                        return new byte[0];
                    }
                    if (!OverTcp)
                    {
                        // The 5-byte exception frame is detected only over serial; over TCP an
                        // exception frame comes back as a normal answer.
                        if (answer.Length == 5 && answer[1] == (func | 0x80))
                        {
                            modbusStatus = "Slave device send error " + answer[2].ToString("x2");
                            return new byte[0];
                        }
                    }
                    modbusStatus = "Response is OK";
                    return answer;
                }
                modbusStatus = "No answer";
                return new byte[0];
            }
            catch (Exception err)
            {
                modbusStatus = err.Message;
                return null;
            }
        }

        /// <summary>
        /// Writes one holding register once, without retries or the lock, and returns the reply;
        /// empty and null results mean the same as in sendRequest.
        /// </summary>
        public byte[] writeRequest6(byte slaveId, ushort register, ushort data)
        {
            byte[] message = new byte[8 + (OverTcp ? 4 : 0)];
            BuildMessage(slaveId, (byte)Registers.WriteHolding, register, data, ref message);
            try
            {
                BufToLog(message, true);
                modbusStatus = "";
                Write(message, 0, message.Length);
                System.Threading.Thread.Sleep(10);
                byte[] answer = waitSlaveAnswer(0);
                if (answer != null)
                {
                    BufToLog(answer, false);
                    if (!CheckResponse(answer, answer.Length))
                    {
                        modbusStatus = "CRC Error";
                        return new byte[0];
                    }
                    if (!OverTcp)
                    {
                        if (answer.Length == 5 && answer[1] == ((byte)Registers.WriteHolding | 0x80))
                        {
                            modbusStatus = "Slave device send error " + answer[2].ToString("x2");
                            return new byte[0];
                        }
                    }
                    modbusStatus = "Write is OK";
                    return answer;
                }
                modbusStatus = "No answer";
                return new byte[0];
            }
            catch (Exception err)
            {
                modbusStatus = err.Message;
                return null;
            }
        }

        /// <summary>
        /// Index of the first data byte in a reply: 3 for serial, 9 for TCP. OverTcp keeps it
        /// updated, and the static helpers below read it.
        /// </summary>
        internal static int dataOffset = 3;
        /// <summary>
        /// Returns the big-endian word at byte offset start within the reply data, or 0 when the
        /// reply is too short. Example: serial reply 01 03 04 00 64 00 78 plus CRC gives 100 for
        /// start 0 and 120 for start 2.
        /// </summary>
        public static ushort Arr2Short(byte[] arr, int start)
        {
            //+3 -индекс
            if (arr.Length <= start + dataOffset + 1)
                return 0;
            return (ushort)((arr[start + dataOffset] << 8) + arr[start + dataOffset + 1]);
        }

        /// <summary>
        /// Copies the reply data with the two bytes of each register swapped, so big-endian words
        /// become little-endian. The serial CRC is left out of the length, and a reply no longer
        /// than dataOffset + 1 gives an empty array.
        /// </summary>
        public static byte[] Arr2Bytes(byte[] arr, bool isTcp)
        {
            if (arr.Length <= dataOffset + 1)
                return new byte[0];
            // Example: a 9-byte serial reply gives 9 - 3 - 2 = 4 bytes; the data 00 64 00 78
            // becomes 64 00 78 00.
            byte[] barr = new byte[arr.Length - dataOffset - (isTcp ? 0 : 2)];
            for (int i = 0; i < barr.Length; i++)
            {
                // The loop steps two bytes per pass, the extra i++ providing the second step, and
                // each pass writes one swapped pair.
                barr[i + 1] = arr[i + dataOffset];
                barr[i] = arr[i + dataOffset + 1];
                i++;
            }
            return barr;
        }

        /// <summary>
        /// Reads a big-endian word at an absolute index, with no data offset and no bounds check;
        /// 0x12 0x34 gives 0x1234 = 4660.
        /// </summary>
        public static ushort ToUShort(byte[] arr, int start)
        {
            return (ushort)((arr[start] << 8) + arr[start + 1]);
        }
        
        /// <summary>
        /// Reverses the four bytes before BitConverter, so on a little-endian machine the result is
        /// the big-endian value at start: 00 01 00 02 gives 0x00010002 = 65538.
        /// </summary>
        public static uint ToUInt(byte[] arr, int start)
        {
            byte[] int32 = new byte[4];
            int32[0] = arr[start + 3];
            int32[1] = arr[start + 2];
            int32[2] = arr[start + 1];
            int32[3] = arr[start + 0];
            return BitConverter.ToUInt32(int32, 0);
        }
    }
}
