/*
 * Runs a POS for .NET cash drawer over a serial port at 115200 baud. Open looks for a port whose
 * name matches DevicePath, ignoring case, then opens it, starts the timer and enables the device;
 * Close undoes this in reverse. Each command is sent as STX, the command text, then ETX.
 * OpenDrawerImpl sends CMD_OPEN and DrawerOpened sends GET_STATE; each then polls the port until
 * the reply ends with a newline or TIMEOUT passes. GetMessages rebuilds STX/ETX-framed messages
 * from incoming bytes, keeping any incomplete frame in IncommingBuffer for the next call.
 */
namespace Lorlenia.ServiceObjects
{
    using Lorlenia.Common;
    using Microsoft.PointOfService;
    using Microsoft.VisualBasic;
    using Microsoft.VisualBasic.CompilerServices;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO.Ports;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;

    [ServiceObject(DeviceType.CashDrawer, "Lorlenia_CashDrawerUSB", "Service object for Lorlenia-CashDrawerUSB", 1, 14)]
    public class CashDrawerUSB : Microsoft.PointOfService.BaseServiceObjects.CashDrawerBase
    {
        // Fields
        private const int TIMEOUT = 250;
        [AccessedThroughProperty("MySerialPort")]
        private SerialPort _MySerialPort;
        [AccessedThroughProperty("MyTimer")]
        private System.Timers.Timer _MyTimer;
        /// <summary>
        /// Holds the text of the most recent command, without its STX/ETX framing.
        /// </summary>
        private string LastCommand;
        /// <summary>
        /// Bytes kept between GetMessages calls; after each call it holds only an unfinished frame
        /// that starts with STX, or nothing.
        /// </summary>
        private byte[] IncommingBuffer;

        // Methods
        public CashDrawerUSB()
        {
            // Only the baud rate is set here; Open assigns the port name once DevicePath matches
            // an existing port.
            this.MySerialPort = new SerialPort
            {
                BaudRate = 115200
            };
            this.MyTimer = new System.Timers.Timer
            {
                Interval = 100.0
            };
            // Starts empty rather than null so the first GetMessages call can count and resize it.
            this.IncommingBuffer = new byte[0];
            this.Properties.ServiceObjectVersion = new Version(1, 0, 0);
            this.Properties.DeviceDescription = My.Resources.Resources.IDS_CASHDRAWER_DEVICE_DESCRIPTION + "(" + base.DevicePath + ")";
        }

        public override void Close()
        {
            // Stops the timer before the port is closed; the buffers are discarded only while the
            // port is still open.
            this.MyTimer.Stop();
            if (this.MySerialPort.IsOpen)
            {
                this.MySerialPort.DiscardOutBuffer();
                this.MySerialPort.DiscardInBuffer();
                this.MySerialPort.Close();
            }
            this.Release();
            base.Close();
        }

        public override string CheckHealth(HealthCheckLevel level)
        {
            throw new NotSupportedException();
        }

        public override DirectIOData DirectIO(int command, int data, object obj)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Worked example: with an empty carry-over and input [0x41, STX, 'A', 'B', ETX, STX, 'C'],
        /// the leading byte is dropped and "AB" is returned, leaving [STX, 'C'] for the next call.
        /// An empty frame (STX right before ETX) adds nothing. On any exception, including checked
        /// overflow, the messages collected so far are returned.
        /// </summary>
        private List<string> GetMessages(byte[] buffer)
        {
            checked
            {
                List<string> results = new List<string>();
                try
                {
                    // Grows the carry-over buffer and copies the new bytes onto its end.
                    Array.Resize<byte>(ref this.IncommingBuffer, this.IncommingBuffer.Count<byte>() + buffer.Count<byte>());
                    Array.Copy(buffer, 0, this.IncommingBuffer, this.IncommingBuffer.Count<byte>() - buffer.Count<byte>(), buffer.Count<byte>());
                    while (true)
                    {
                        int index0 = this.IncommingBuffer.FindIndex(item => (item == (byte)ASCII_ControlChars.STX));
                        // A negative index is treated as no STX; no frame can start, so every
                        // buffered byte is thrown away.
                        if (index0 < 0)
                        {
                            Array.Resize<byte>(ref this.IncommingBuffer, 0);
                            break;
                        }
                        // Shifts the buffer left so the STX sits at index 0, discarding any bytes
                        // before it.
                        Array.Copy(this.IncommingBuffer, index0, this.IncommingBuffer, 0, this.IncommingBuffer.Count<byte>() - index0);
                        Array.Resize<byte>(ref this.IncommingBuffer, this.IncommingBuffer.Count<byte>() - index0);
                        index0 = 0;
                        // Byte 0 is STX, so the first ETX found is the end of this frame.
                        int etxIndex = this.IncommingBuffer.FindIndex(item => (item == (byte)ASCII_ControlChars.ETX));
                        if (etxIndex < 0)
                        {
                            // The frame is not finished yet, so it stays buffered until more bytes
                            // arrive.
                            break;
                        }
                        // Counts only the bytes between STX and ETX, e.g. STX at 0 and ETX at 3
                        // gives 2.
                        int length = (etxIndex - index0) - 1;
                        if (length > 0)
                        {
                            byte[] destinationArray = new byte[length];
                            Array.Copy(this.IncommingBuffer, index0 + 1, destinationArray, 0, length);
                            results.Add(Encoding.ASCII.GetString(destinationArray));
                        }
                        // Removes the finished frame, up to and including ETX, and keeps the rest
                        // for the next pass.
                        Array.Copy(this.IncommingBuffer, etxIndex + 1, this.IncommingBuffer, 0, this.IncommingBuffer.Count<byte>() - etxIndex - 1);
                        Array.Resize<byte>(ref this.IncommingBuffer, this.IncommingBuffer.Count<byte>() - etxIndex - 1);
                    }
                }
                catch (Exception exception1)
                {
                    ProjectData.SetProjectError(exception1);
                    Exception ex = exception1;
                    Debug.Print(ex.Message.ToString());
                    ProjectData.ClearProjectError();
                }
                return results;
            }
        }

        protected override void OpenDrawerImpl()
        {
            // The reply is read only to drain it from the port; its content is not checked and the
            // method returns quietly after TIMEOUT.
            this.SendCommand("CMD_OPEN");
            Stopwatch watch = new Stopwatch();
            watch.Start();
            string str = this.MySerialPort.ReadExisting();
            // The loop goes on until the last character received is a newline or the stopwatch
            // passes TIMEOUT.
            while (!(Operators.CompareString(Strings.Right(str, 1), Conversions.ToString('\n'), false) == 0) && (watch.ElapsedMilliseconds <= TIMEOUT))
            {
                str = str + this.MySerialPort.ReadExisting();
            }
        }

        public override void Open()
        {
            // Upper-cased so the compare with upper-cased port names ignores case; the port is
            // then opened with this upper-cased name.
            string lclDevicePath = base.DevicePath.ToUpper();
            bool portFound = false;
            // CapStatus is set even if no port is found later, which lets DrawerOpened write
            // Properties.DrawerOpened.
            base.Properties.CapStatus = true;
            // If the port is already open or DevicePath is blank, portFound stays false, and Open
            // returns without opening anything or throwing.
            if (!this.MySerialPort.IsOpen && lclDevicePath.Trim().Length != 0)
            {
                foreach (string pName in SerialPort.GetPortNames())
                {
                    if (Operators.CompareString(pName.ToUpper(),lclDevicePath, false)
                         == 0)
                    {
                        portFound = true;
                        break;
                    }
                }
            }
            if (portFound)
            {
                try
                {
                    this.MySerialPort.PortName = lclDevicePath;
                    this.MySerialPort.Open();
                    this.MyTimer.Start();
                    // base.Open runs only after the port opens, and DeviceEnabled is set only
                    // after base.Open.
                    base.Open();
                    this.DeviceEnabled = true;
                }
                catch (Exception exception1)
                {
                    ProjectData.SetProjectError(exception1);
                    Exception ex = exception1;
                    // The error is recorded for Visual Basic error handling and then passed on to
                    // the caller.
                    throw ex;
                }
            }
        }

        private void SendCommand(string command)
        {
            this.LastCommand = command;
            // The framing bytes are turned into chars and joined around the command, so the port
            // gets one string.
            this.MySerialPort.Write(ToASCII((byte)ASCII_ControlChars.STX) + command + ToASCII((byte)ASCII_ControlChars.ETX));
        }

        private char ToASCII(byte value)
        {
            // Decodes a single byte as ASCII; Encoding.ASCII turns bytes above 0x7F into '?'.
            return Encoding.ASCII.GetString(new byte[] { value }).First<char>();
        }

        public override string CheckHealthText
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override bool DrawerOpened
        {
            get
            {
                bool results = false;
                // If the port is closed, no command is sent and the drawer is reported closed.
                if (this.MySerialPort.IsOpen)
                {
                    this.SendCommand("GET_STATE");
                    Stopwatch watch = new Stopwatch();
                    watch.Start();
                    string readStr = this.MySerialPort.ReadExisting();

                    while (!(readStr.EndsWith("\n")
                        || (watch.ElapsedMilliseconds > TIMEOUT)))
                    {
                        readStr += this.MySerialPort.ReadExisting();
                    }
                    Debug.Print(readStr);
                    // A reply without a closing newline counts as closed. For example, "HIGH\n"
                    // gives true, while "LOW\n" or a timed-out "HIG" gives false.
                    if (readStr.EndsWith("\n"))
                    {
                        bool found = readStr.EndsWith("HIGH" + '\n');
                        if (found)
                        {
                            results = true;
                        }
                    }
                }
                // The result is written to Properties.DrawerOpened only while CapStatus is true.
                if (this.Properties.CapStatus)
                {
                    this.Properties.DrawerOpened = results;
                }
                return results;
            }
        }

        // Properties
        private SerialPort MySerialPort
        {
            get
            {
                return this._MySerialPort;
            }
            // Synchronized setters lock on the instance, so two assignments cannot run at once.
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._MySerialPort = value;
            }
        }

        private System.Timers.Timer MyTimer
        {
            get
            {
                return this._MyTimer;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                this._MyTimer = value;
            }
        }

        /// <summary>
        /// Byte values of the ASCII control codes; this class uses only STX and ETX from them.
        /// </summary>
        public enum ASCII_ControlChars : byte
        {
            ACK = 6,
            BEL = 7,
            BS = 8,
            CAN = 0x18,
            CR = 13,
            DC1 = 0x11,
            DC2 = 0x12,
            DC3 = 0x13,
            DC4 = 20,
            DEL = 0x7f,
            DLE = 0x10,
            EM = 0x19,
            ENQ = 5,
            EOT = 4,
            ESC = 0x1b,
            ETB = 0x17,
            ETX = 3,
            FF = 12,
            FS = 0x1c,
            GS = 0x1d,
            HT = 9,
            LF = 10,
            NAK = 0x15,
            NUL = 0,
            RS = 30,
            SI = 15,
            SO = 14,
            SOH = 1,
            STX = 2,
            SUB = 0x1a,
            SYN = 0x16,
            US = 0x1f,
            VT = 11
        }

    }
}
