/*
 * Drives one device over a serial port by running each operation (info, message and file writes,
 * reads, erases, settings) on its own BackgroundWorker, started through the public methods. Each
 * worker opens the shared port, exchanges opcode-tagged packets, reports status through one
 * ProgressChanged stream and closes the port. Every exchange follows one pattern: attach a packet
 * handler that sets captured local flags, send a request up to five times, spin until a flag is
 * set or a one-shot System.Timers.Timer sets a timeout flag, then detach the handlers. Results
 * come back as property changes (firmware records, serial number, settings), through the
 * MessageFileRead event, or as tagged progress text. The write, verify and settings paths read
 * Application, which GetInfo fills from the device's system info reply.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using Scroll_Msg_Editor.Message_Structures;
using Scroll_Msg_Editor.GALLATRO_Devices;
using static Scroll_Msg_Editor.GALLATRO_Devices.FirmwareDatas;
namespace Scroll_Msg_Editor.Main_View
{
    /// <summary>
    /// Exposes device state as bindable properties. PropertyChanged is raised on whichever thread
    /// assigns a property, which during GetInfo is the thread that delivers serial packets.
    /// </summary>
    class GALLATRODevice : INotifyPropertyChanged
    {
        #region Public Properties
        /// <summary>
        /// Each time a different non-null port object is assigned, a new PortsChanged handler is
        /// attached to it. The handler raises DeviceDisconnected when a removal event lists a port
        /// equal to PortInfo. Assigning the same object again attaches nothing, and handlers
        /// attached to earlier port objects stay on those objects.
        /// </summary>
        public SerialPortTools.GALLATROSerialPort SerialPort
        {
            get { return _SerialPort; }
            set
            {
                if (_SerialPort != value)
                {
                    _SerialPort = value;
                    if (_SerialPort != null)
                    {
                        _SerialPort.PortsChanged += (sender, e) =>
                        {
                            // Only removal events are examined; arrival events are ignored even
                            // when they list this port.
                            if (e.EventType == SerialPortTools.MonitorEvent.Removal)
                            {
                                bool Found = false;
                                foreach (SerialPortTools.PortInfo p in e.ChangePorts)
                                {
                                    if (p == PortInfo)
                                    {
                                        Found = true;
                                        break;
                                    }
                                }
                                // DeviceDisconnected fires at most once per removal event, however
                                // many matching entries the event holds, because the loop stops at
                                // the first match.
                                if (Found)
                                {
                                    DeviceDisconnected?.Invoke(this, new EventArgs());
                                }
                            }
                        };
                    }
                }
            }
        }
        /// <summary>
        /// Supplies the port name that Connect and GetInfoDoWorkHandler copy into SerialPort.Port
        /// before opening, so it has to be set before any worker runs.
        /// </summary>
        public SerialPortTools.PortInfo PortInfo { get; set; }
        /// <summary>
        /// Joins the port name and the bus-reported description with ": ", so "COM3" and "USB
        /// Serial Device" give "COM3: USB Serial Device".
        /// </summary>
        public string PortName { get { return PortInfo.PortName + ": " + PortInfo.BusReportedDeviceDescription; } }
        public bool InfoSet { get; set; }
        /// <summary>
        /// Looks up the product name from the application firmware's product code. Any exception,
        /// for example while Application is still null, is swallowed and yields an empty string. A
        /// lookup that returns null yields null through the ?. operator rather than an empty
        /// string.
        /// </summary>
        public string Name
        {
            get
            {
                string name = "";
                try
                {
                    name = new sysinfo().get_prod((sysinfo.prod)Application.ProductCode.Value)?.Name;
                }
                catch (Exception) { }
                return name;
            }
        }
        /// <summary>
        /// Notifies only when the value actually changes, so repeated GetInfo runs on the same
        /// device raise no further SerialNumber notifications.
        /// </summary>
        public int SerialNumber
        {
            get { return _SerialNumber; }
            set
            {
                if (_SerialNumber != value)
                {
                    _SerialNumber = value;
                    OnPropertyChanged("SerialNumber");
                }
            }
        }
        /// <summary>
        /// Setting a different firmware record also signals Name, whose value is derived from it,
        /// and replaces Settings with a default-constructed settings object of the type that
        /// matches the product code. Product codes other than the three listed leave Settings as it
        /// was.
        /// </summary>
        public Firmware Application
        {
            get { return _Application; }
            set
            {
                if (_Application != value)
                {
                    _Application = value;
                    OnPropertyChanged("Application");
                    OnPropertyChanged("Name");
                    // Reads the new value's product code. This choice of settings type mirrors the
                    // one in GetSettingsFileDoWorkHandler, which builds the same three types from
                    // received bytes, so the two need to stay in step.
                    if(Application.ProductCode.Value == (int)sysinfo.prod.MCS_G4_APP)
                        Settings = new G4Settings();
                    else if(Application.ProductCode.Value == (int)sysinfo.prod.MCS_MATRIX_APP)
                        Settings = new MatrixSettings();
                    else if (Application.ProductCode.Value == (int)sysinfo.prod.MCS_MATRIX_FIX_APP)
                        Settings = new MatrixFixedSettings();
                }
            }

        }
        /// <summary>
        /// Filled from the first firmware record of the system info reply; notifies only on change.
        /// </summary>
        public Firmware PrimaryBootloader
        {
            get { return _PrimaryBootloader; }
            set
            {
                if(_PrimaryBootloader != value)
                {
                    _PrimaryBootloader = value;
                    OnPropertyChanged("PrimaryBootloader");
                }
            }

        }
        /// <summary>
        /// Filled from the second firmware record of the system info reply; notifies only on
        /// change.
        /// </summary>
        public Firmware SecondaryBootloader
        {
            get { return _SecondaryBootloader; }
            set
            {
                if (_SecondaryBootloader != value)
                {
                    _SecondaryBootloader = value;
                    OnPropertyChanged("SecondaryBootloader");
                }
            }
        }
        /// <summary>
        /// Holds the settings object that SetSettings sends and that GetSettings replaces with one
        /// built from the device's reply. Its concrete type follows the application product code.
        /// </summary>
        public ISettings Settings
        {
            get { return _Settings; }
            set
            {
                if (_Settings != value)
                {
                    _Settings = value;
                    OnPropertyChanged("Settings");
                }
            }
        }
        #endregion Public Properties

        #region Events
        /// <summary>
        /// Raised synchronously by OnPropertyChanged on the calling thread, which may be a worker
        /// or serial thread rather than the UI thread.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        //Major status indicator - BIG
        public event ProgressChangedEventHandler ProgressChanged;
        //Event to indicate a file has been read and returned from device
        public event EventHandler<MessageReceivedEventArgs> MessageFileRead;
        //Event to indicate a device has been disconnected for any reason
        public event EventHandler DeviceDisconnected;
        #endregion Events

        #region Private Fields
        private int _SerialNumber;
        private Firmware _Application;
        private Firmware _PrimaryBootloader;
        private Firmware _SecondaryBootloader;
        /// <summary>
        /// One worker per operation. Each public method checks only its own worker's IsBusy, so two
        /// different operations can run at the same time on the shared port, while a second request
        /// for the same operation is ignored until the first finishes.
        /// </summary>
        private BackgroundWorker GetInfoWorker;
        private BackgroundWorker WriteMessageFileWorker;
        private BackgroundWorker WriteFile2Worker;
        private BackgroundWorker WriteMessageWorker;
        private BackgroundWorker ReadFile2Worker;
        private BackgroundWorker ReadMessageFileWorker;
        private BackgroundWorker EraseMessageFileWorker;
        private BackgroundWorker EraseFile2Worker;
        private BackgroundWorker SetSettingsFileWorker;
        private BackgroundWorker GetSettingsFileWorker;
        /// <summary>
        /// Backing field for Settings, replaced by the Application setter and by the settings reply
        /// handler.
        /// </summary>
        private ISettings _Settings;
        /// <summary>
        /// Shared by every worker: each operation opens it at the start and closes it at the end,
        /// and all packet handlers attach to this one object.
        /// </summary>
        private SerialPortTools.GALLATROSerialPort _SerialPort;
        #endregion Private Fields

        #region CTOR
        //Setup all the worker threads for reading/writing/erasing
        public GALLATRODevice()
        {
            // Each worker forwards its ProgressChanged with this device as the sender, so
            // listeners see a single progress stream whichever operation is running.
            // BackgroundWorker raises ProgressChanged through the synchronization context captured
            // when RunWorkerAsync is called, so when an operation is started from a UI thread
            // these forwards run on that thread.
            GetInfoWorker = new BackgroundWorker();
            GetInfoWorker.DoWork += GetInfoDoWorkHandler;
            GetInfoWorker.ProgressChanged += (sender, e) => { ProgressChanged?.Invoke(this, e); };
            // Both flags are needed: ReportProgress throws InvalidOperationException unless
            // WorkerReportsProgress is set, and CancelAsync throws unless
            // WorkerSupportsCancellation is set.
            GetInfoWorker.WorkerReportsProgress = true;
            GetInfoWorker.WorkerSupportsCancellation = true;
            WriteMessageFileWorker = new BackgroundWorker();
            WriteMessageFileWorker.DoWork += WriteMessageFileDoWorkHandler;
            WriteMessageFileWorker.ProgressChanged += (sender, e) => { ProgressChanged?.Invoke(this, e); };
            WriteMessageFileWorker.WorkerReportsProgress = true;
            WriteMessageFileWorker.WorkerSupportsCancellation = true;
            WriteFile2Worker = new BackgroundWorker();
            WriteFile2Worker.DoWork += WriteFile2DoWorkHandler;
            WriteFile2Worker.ProgressChanged += (sender, e) => { ProgressChanged?.Invoke(this, e); };
            WriteFile2Worker.WorkerReportsProgress = true;
            WriteFile2Worker.WorkerSupportsCancellation = true;
            WriteMessageWorker = new BackgroundWorker();
            WriteMessageWorker.DoWork += WriteMessageDoWorkHandler;
            WriteMessageWorker.ProgressChanged += (sender, e) => { ProgressChanged?.Invoke(this, e); };
            WriteMessageWorker.WorkerReportsProgress = true;
            WriteMessageWorker.WorkerSupportsCancellation = true;
            ReadMessageFileWorker = new BackgroundWorker();
            ReadMessageFileWorker.DoWork += ReadMessageFileDoWorkHandler;
            ReadMessageFileWorker.ProgressChanged += (sender, e) => { ProgressChanged?.Invoke(this, e); };
            ReadMessageFileWorker.WorkerReportsProgress = true;
            ReadMessageFileWorker.WorkerSupportsCancellation = true;
            ReadFile2Worker = new BackgroundWorker();
            ReadFile2Worker.DoWork += ReadFile2DoWorkHandler;
            ReadFile2Worker.ProgressChanged += (sender, e) => { ProgressChanged?.Invoke(this, e); };
            ReadFile2Worker.WorkerReportsProgress = true;
            ReadFile2Worker.WorkerSupportsCancellation = true;
            EraseMessageFileWorker = new BackgroundWorker();
            EraseMessageFileWorker.DoWork += EraseMessageFileDoWorkHandler;
            EraseMessageFileWorker.ProgressChanged += (sender, e) => { ProgressChanged?.Invoke(this, e); };
            EraseMessageFileWorker.WorkerReportsProgress = true;
            EraseMessageFileWorker.WorkerSupportsCancellation = true;
            EraseFile2Worker = new BackgroundWorker();
            EraseFile2Worker.DoWork += EraseFile2DoWorkHandler;
            EraseFile2Worker.ProgressChanged += (sender, e) => { ProgressChanged?.Invoke(this, e); };
            EraseFile2Worker.WorkerReportsProgress = true;
            EraseFile2Worker.WorkerSupportsCancellation = true;
            GetSettingsFileWorker = new BackgroundWorker();
            GetSettingsFileWorker.DoWork += GetSettingsFileDoWorkHandler;
            GetSettingsFileWorker.ProgressChanged += (sender, e) => { ProgressChanged?.Invoke(this, e); };
            GetSettingsFileWorker.WorkerReportsProgress = true;
            GetSettingsFileWorker.WorkerSupportsCancellation = true;
            SetSettingsFileWorker = new BackgroundWorker();
            SetSettingsFileWorker.DoWork += SetSettingsFileDoWorkHandler;
            SetSettingsFileWorker.ProgressChanged += (sender, e) => { ProgressChanged?.Invoke(this, e); };
            SetSettingsFileWorker.WorkerReportsProgress = true;
            SetSettingsFileWorker.WorkerSupportsCancellation = true;
        }
        #endregion CTOR

        #region Private Methods
        //Raise an event with the name of a property changed
        private void OnPropertyChanged(string PropertyName) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName)); }
        #region DoWorkers
        //*********************************************************************************
        //
        //This is the Device Info retrieval function
        private void GetInfoDoWorkHandler(object sender, DoWorkEventArgs e)
        {
            //local handle for more legible code
            var host = sender as BackgroundWorker;
            // Status text starts with a three-character tag followed by the message; the whole
            // string reaches listeners as the UserState of the progress event.
            host.ReportProgress(0, "*I*Getting device info...");
            //Open the actual port first...
            host.ReportProgress(0, "*I*Connecting...");
            // The port name is copied from PortInfo on every run, so changing PortInfo between
            // runs points the next connection at the new port.
            SerialPort.Port = PortInfo.PortName;
            try
            {
                // When cancellation is already pending the open is skipped, and the request loop
                // below also exits at once.
                if(!host.CancellationPending)
                    SerialPort.Open();
            }
            catch (Exception) 
            {
                // The exception itself is discarded; only the fixed Connection Error text is
                // reported, at 100 percent.
                host.ReportProgress(100, "*E*Connection Error"); //No connection, no info
            }
            // Set from the packet handler and polled by the request loop below after each 250 ms
            // sleep.
            bool HaveInfo = false;
            //Grab a request from the device
            EventHandler<SerialPortTools.SerialDataEventArgs> evtHandler = (snd, ee) =>
            {
                // system_info_rx holds three 23-byte firmware records: primary bootloader at 13,
                // secondary at 36 and application at 59. Each record is client, product, major,
                // minor, 11 bytes of date text and 8 bytes of time text. The serial number
                // follows at 82..84.
                if (ee.Data[0] == (byte)pkt.system_info_rx)  //Only check for current info
                {
                    // Marks the reply as received so the request loop stops after its current
                    // sleep.
                    HaveInfo = true;
                    int Client = ee.Data[13];
                    int Product = ee.Data[14];
                    int Major = ee.Data[15];
                    int Minor = ee.Data[16];
                    byte[] DateBytes = new byte[11];
                    System.Array.Copy(ee.Data, 17, DateBytes, 0, 11);
                    // The 11 date bytes and the 8 time bytes are decoded as text and joined with
                    // one space before Convert.ToDateTime parses them using the current culture.
                    string date = System.Text.Encoding.Default.GetString(DateBytes);
                    byte[] Time = new byte[8];
                    System.Array.Copy(ee.Data, 28, Time, 0, 8);
                    date += " " + System.Text.Encoding.Default.GetString(Time);
                    DateTime? BuildDate;
                    // A date that does not parse gives a null BuildDate instead of failing the
                    // whole reply.
                    try { BuildDate = Convert.ToDateTime(date); }
                    catch (Exception) { BuildDate = null; }
                    // ProductCode takes the product byte first and the client byte second, the
                    // reverse of their order in the packet.
                    PrimaryBootloader = new Firmware(new ProductCode(Product, Client), new Version(Major, Minor), BuildDate);
                    // Every offset of the second record is 23 more than in the first: client 13
                    // becomes 36, date 17 becomes 40, time 28 becomes 51.
                    Client = ee.Data[36];
                    Product = ee.Data[37];
                    Major = ee.Data[38];
                    Minor = ee.Data[39];
                    DateBytes = new byte[11];
                    System.Array.Copy(ee.Data, 40, DateBytes, 0, 11);
                    date = System.Text.Encoding.Default.GetString(DateBytes);
                    Time = new byte[8];
                    System.Array.Copy(ee.Data, 51, Time, 0, 8);
                    date += " " + System.Text.Encoding.Default.GetString(Time);
                    try { BuildDate = Convert.ToDateTime(date); }
                    catch (Exception) { BuildDate = null; }
                    SecondaryBootloader = new Firmware(new ProductCode(Product, Client), new Version(Major, Minor), BuildDate);
                    // Third record, again 23 further on: client 59, date 63, time 74. Assigning
                    // Application below also replaces Settings with a default object for the
                    // reported product.
                    Client = ee.Data[59];
                    Product = ee.Data[60];
                    Major = ee.Data[61];
                    Minor = ee.Data[62];
                    DateBytes = new byte[11];
                    System.Array.Copy(ee.Data, 63, DateBytes, 0, 11);
                    date = System.Text.Encoding.Default.GetString(DateBytes);
                    Time = new byte[8];
                    System.Array.Copy(ee.Data, 74, Time, 0, 8);
                    date += " " + System.Text.Encoding.Default.GetString(Time);
                    try { BuildDate = Convert.ToDateTime(date); }
                    catch (Exception) { BuildDate = null; }
                    Application = new Firmware(new ProductCode(Product, Client), new Version(Major,Minor), BuildDate);
                    // Three bytes, least significant first: 0x10, 0x27, 0x00 give 0x10 + 0x2700 +
                    // 0 = 10000. The largest possible value is 16777215.
                    SerialNumber = ee.Data[82] + (ee.Data[83] << 8) + (ee.Data[84] << 16);
                }
            };
            // Attached after the port has been opened and removed again at the end of the method,
            // so only replies during this operation are parsed.
            SerialPort.GALLATROPacketReceived += evtHandler;
            EventHandler<SerialPortTools.ErrorEventArgs> errHandler = (snd, ee) =>
            {
                // Port errors are reported only while this worker is still running.
                if(host.IsBusy)
                {
                    host.ReportProgress(100, "*E*" + ee.Message); //No connection, no info
                }
            };
            SerialPort.ErrorOccurred += errHandler;
            //Wait for the response or we give up
            int x = 0;
            // At most five requests 250 ms apart, about 1.25 s in all; the loop ends early once
            // HaveInfo is set or cancellation is requested.
            while (!HaveInfo && x < 5 && !host.CancellationPending)
            {
                ++x;
                host.ReportProgress(0, "*C*Requesting information (" + x.ToString() + ")...");
                //Send the desired packet
                SerialPort.SendGALLATROPacket(new byte[] { (byte)pkt.system_info_req });
                //Wait a bit
                Thread.Sleep(250);
            }
            // Cancellation takes precedence over the unresponsive message; a successful reply
            // reports neither and goes straight to cleanup.
            if (host.CancellationPending)
            {
                host.ReportProgress(100, "*I*Request Cancelled");
            }
            else if (!HaveInfo)
            {
                host.ReportProgress(100, "*E*Device Unresponsive");
            }

            //Cleanup -- Close port
            if (SerialPort.isOpen)
            {
                // Closing only when the port is open means a failed connection goes straight to
                // handler removal.
                host.ReportProgress(0, "*I*Disconnecting...");
                SerialPort.Close();
            }
            // Detaching both handlers keeps them from firing during later operations, which attach
            // their own handlers to the same port object.
            SerialPort.GALLATROPacketReceived -= evtHandler;
            SerialPort.ErrorOccurred -= errHandler;
            //100% Done
            host.ReportProgress(100, "*I*Complete");
        }
        //********************************************************************************
        //
        // This handler attempts to write the file using the highly Damaged protocol
        private void WriteMessageFileDoWorkHandler(object sender, DoWorkEventArgs e)
        {
            //local handle for more legible code
            var host = sender as BackgroundWorker;

            // Expects the MessageFile that WriteMessageFile passes to RunWorkerAsync.
            MessageFile msgFile = e.Argument as MessageFile;
            host.ReportProgress(0);
            //Open the port
            if (!Connect(host))
                return;
            // Records whether a firmware image was appended; together with a successful pass it
            // decides whether the device is restarted at the end.
            bool AppendApp = false;
            // The message file bytes are wrapped in a flash structure block typed MessageFile.
            // This block, possibly with firmware appended, is what Erase, Write and Verify work
            // on.
            byte[] encoded = FlashStructure.GetFlashStructureBlock(msgFile.ToBytes(), FlashStructure.Type.MessageFile);
            //Check if this device is running outdated firmware -- If so, Update To Latest with Message Data
            if (!FirmwareDatas.IsLatestFirmware(Application.ProductCode, Application.Version))
            {
                // When the device reports older application firmware and a newer image is
                // available for its product code, the image is appended as a second block typed
                // MCS_G4. A null image leaves only the message block.
                byte[] LatestData = FirmwareDatas.GetLatestFirmware(Application.ProductCode);
                if (LatestData != null)
                {
                    encoded = FlashStructure.AppendFlashStructureBlock(encoded, LatestData, FlashStructure.Type.MCS_G4);
                    AppendApp = true;
                }
            }
            
            // Each pass erases, writes and then verifies. Only a verification failure leads to
            // another pass; an erase failure, a write failure or cancellation closes the port and
            // returns at once.
            bool success = false;
            int tries = 5;
            // tries-- > 0 tests before decrementing: starting at 5 it admits passes with tries
            // equal to 5, 4, 3, 2 and 1, so at most five passes run.
            while (!success && (tries-- > 0))
            {
                //Erase the device
                if (!Erase(host))
                {
                    host.ReportProgress(100, "*E*Erase Failure");
                    SerialPort.Close();
                    return;
                }
                // Cancellation is tested between steps; inside a step it is seen only where the
                // helper polls CancellationPending itself.
                if (host.CancellationPending)
                {
                    host.ReportProgress(100, "*I*Cancelling...");
                    SerialPort.Close();
                    return;
                }
                //Write the new file
                if (!Write(host, encoded))
                {
                    host.ReportProgress(100, "*E*Write Failure");
                    SerialPort.Close();
                    return;
                }
                if (host.CancellationPending)
                {
                    host.ReportProgress(100, "*I*Cancelling...");
                    SerialPort.Close();
                    return;
                }
                // Packs the version as Major * 100 + Minor before comparing with MinVersion. For
                // example, Major 3 and Minor 2 give 302. That is below 386, so verification is
                // skipped and the pass counts as a success.
                int Version = Application.Version.Major * 100 + Application.Version.Minor;
                int MinVersion = 386; //3.86
                // 3.86 packs to 386, the lowest version that is verified; 3.85 packs to 385 and
                // skips verification.
                if (Version >= MinVersion)
                {
                    //Verify the write
                    host.ReportProgress(100, "*I*Verifying...");
                    // The length sent is that of the whole encoded block, including the firmware
                    // image when one was appended.
                    success = Verify(host, encoded.Length);
                    if (!success)
                    {
                        host.ReportProgress(100, "*E*Verification Failure");
                    }
                }
                else //Don't try to verify because older firmware doesn't support that feature
                {
                    // Older firmware counts as success after a single write, which ends the loop.
                    success = true;
                }


            }
            //Restart if we need to
            if (AppendApp && success)
            {
                // The restart is sent only when a firmware image went out with the file and a pass
                // succeeded.
                Restart(host);
            }
            //Cleanup -- Close port
            if (SerialPort.isOpen)
            {
                // Reached after the loop whatever its outcome; after five failed verifications the
                // run still ends with Complete, preceded by one Verification Failure message per
                // pass.
                host.ReportProgress(0, "*I*Disconnecting...");
                SerialPort.Close();
            }
            host.ReportProgress(100, "*I*Complete");
        }
        //Write function for the v1.21 software and firmware
        //There are no retries and no checking that the data got there OK
        //This may only work for the Matrix VTOR
        //(I only tested against this version, don't know about others yet)
        private void WriteMessageDoWorkHandler(object sender, DoWorkEventArgs e)
        {
            //local handle for more legible code
            var host = sender as BackgroundWorker;

            // Expects a Message argument. Its bytes go out as they are, with no flash structure
            // wrapping and no erase or verify step.
            Message msg = e.Argument as Message;
            host.ReportProgress(0);
            //Open the port
            if (!Connect(host))
                return;
            var encoded = msg.ToBytes();
            // WriteMessage returns false when a header or frame goes unacknowledged, including
            // when cancellation interrupts a frame's retries, but true when cancellation stops it
            // between frames; testing cancellation first reports either case as Cancelling.
            bool success = WriteMessage(host, encoded);
            if (host.CancellationPending)
            {
                host.ReportProgress(100, "*I*Cancelling...");
            }
            else if(success)
            {
                host.ReportProgress(100, "*I*Write Complete");
            }
            else
            {
                host.ReportProgress(100, "*E*Write Failure");
            }
            //Cleanup -- Close port
            if (SerialPort.isOpen)
            {
                host.ReportProgress(0, "*I*Disconnecting...");
                SerialPort.Close();
            }
            host.ReportProgress(100, "*I*Complete");
        }
        //v1.21 code -- Same issues as with write message
        private void ReadMessageFileDoWorkHandler(object sender, DoWorkEventArgs e)
        {
            //local handle for more legible code
            var host = sender as BackgroundWorker;

            host.ReportProgress(0);
            //Open the actual port first...
            if (!Connect(host))
                return;
            //This controls access to the file parsers
            bool Timeout = false;
            // One-shot timer whose Elapsed handler sets Timeout; it bounds both the wait for the
            // header and the gap between good data frames.
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.Elapsed += (sndr, ee) => { Timeout = true; };
            List<byte> data = new List<byte>();
            // Filesize comes from the header, and framecheck is the frame number expected next,
            // reset to 0 by each header.
            int Filesize = 0;
            byte framecheck = 0;
            bool HaveHdrNACK = false;
            bool HaveHdr = false;
            bool HaveData = false;
            //debug
            List<string> strings = new List<string>();

            // Runs on the thread that raises packet events and talks to the waiting loops only
            // through the captured locals above.
            EventHandler<SerialPortTools.SerialDataEventArgs> evtHandler = (snd, ee) =>
            {
                //NACK Response to Header Request
                if ((ee.Data[0] == (byte)pkt.NACK) && (ee.Data[1] == (byte)pkt.file_req))
                {
                    // A NACK naming file_req means the device refused the request; the request
                    // loop then stops without sending again.
                    strings.Add("NACK");
                    HaveHdrNACK = true;
                }
                //Header Response
                if (ee.Data[0] == (byte)pkt.file_hdrrx)  //Formerly pkt.file_hdr.rx
                {
                    strings.Add("Header");
                    HaveHdr = true;
                    // Two bytes, least significant first, so at most 65535: 0x2C, 0x01 give 44 +
                    // 256 = 300. The header is acknowledged at once so the device starts sending
                    // frames.
                    Filesize = ee.Data[1] + (ee.Data[2] << 8);
                    int version = ee.Data[3];
                    framecheck = 0;
                    SerialPort.SendGALLATROPacket(new byte[] { (byte)pkt.ACK, (byte)pkt.file_hdrrx });
                }
                //Extract a single frame of data
                else if (ee.Data[0] == (byte)pkt.file_datarx)  //Formerly pkt.file_data.rx
                {
                    strings.Add("Data");
                    //Check that the frame matches the expected count
                    if (ee.Data[1] != framecheck)
                    {
                        // A frame with an unexpected number, such as a repeat of one already
                        // stored, is NACKed and its bytes are dropped, so data is never appended
                        // twice.
                        SerialPort.SendGALLATROPacket(new byte[] { (byte)pkt.NACK, (byte)pkt.file_datarx }); //Data not received - please repeat
                    }
                    else
                    {
                        strings.Add("Good");
                        // Stop then Start restarts the one-shot count from zero, giving another
                        // full second for the next good frame.
                        timer.Stop();
                        timer.Start();//Every time we receive a good packet start/restart the timer
                        //this means we have to have received data every timeout seconds
                        ++framecheck;
                        // The payload is everything after the opcode and frame number, so a
                        // 202-byte packet adds 200 bytes.
                        for (int i = 0; i < ee.Data.Length - 2/*1 for pkt, 1 for frame id*/; ++i)
                        {
                            data.Add(ee.Data[i + 2]);
                        }

                        SerialPort.SendGALLATROPacket(new byte[] { (byte)pkt.ACK, (byte)pkt.file_datarx });
                        //Done?
                        if (data.Count >= Filesize)
                        {
                            strings.Add("Done");
                            // Completion uses >=, so a last frame that runs past Filesize still
                            // completes; the extra bytes stay in data and reach ToMessageFile.
                            HaveData = true;
                        }
                    }
                }
            };
            SerialPort.GALLATROPacketReceived += evtHandler;
            EventHandler<SerialPortTools.ErrorEventArgs> errHandler = (snd, ee) => { host.ReportProgress(100, "*E*" + ee.Message); };
            SerialPort.ErrorOccurred += errHandler;
            //Make the request
            int x = 0;
            // At most five requests, each followed by a wait of up to 1 s; the loop also ends on a
            // header, a NACK or cancellation.
            while (!HaveHdr && x < 5 && !host.CancellationPending && !HaveHdrNACK)
            {
                ++x;
                host.ReportProgress(0, "*C*Sending file request (" + x.ToString() + ")...");
                SerialPort.SendGALLATROPacket(new byte[] { (byte)pkt.file_req });
                //Wait a bit for a response -- This is hard set at 1s
                //MAJOR CHANGE -- We have to have received at least one frame every 1 second or we give up
                Timeout = false;
                timer.Interval = 1000; //Set timeout value 1s
                timer.AutoReset = false;
                timer.Start();
                // Spins without sleeping until the header flag or the timer's flag is set. A NACK
                // does not end this inner wait; only the timeout does, after which the outer
                // condition sees the NACK.
                while (!HaveHdr && !Timeout)
                {

                }
            }
            //Check if we were cancelled
            if (host.CancellationPending)
            {
                host.ReportProgress(100, "*I*Request Cancelled");
            }
            else if (!HaveHdr && !HaveHdrNACK)
            {
                host.ReportProgress(100, "*E*Device Unresponsive");
            }
            else if (HaveHdrNACK) //This NACK is received when the File Version is not supported
            {
                // Reached when the device answered the request with a NACK instead of a header.
                host.ReportProgress(100, "*I*File Version Not Supported");
            }
            //Wait for all the data to arrive
            else if (HaveHdr)
            {
                //Major change -- Setup timeout to "have data receive every X seconds" (X currently hard set to 1s)
                Timeout = false;
                // A fresh 1 s window starts here and every good frame restarts it, so the read
                // fails only when 1 s passes with no good frame.
                timer.Interval = 1000; //Set timeout value 1s
                timer.AutoReset = false;
                timer.Start();
                int oldpct = 0;
                while (!HaveData && !Timeout)
                {
                    // Math.Max avoids division by zero when the header reported size 0. With 150
                    // of 300 bytes received this gives 50.
                    int pct = (data.Count * 100) / Math.Max(Filesize, 1);

                    // Progress is reported only when the whole percent changes, not on every turn
                    // of the spin.
                    if (pct != oldpct)
                    {
                        oldpct = pct;
                        host.ReportProgress(oldpct);
                    }
                }
                //Check for Error Conditions
                if (!HaveData)
                {
                    host.ReportProgress(100, "*E*Device Unresponsive");
                }
                else
                {
                    //Try to instantiate message file
                    MessageFile msg = data.ToArray().ToMessageFile();
                    // A null result from ToMessageFile is reported as an invalid file, and no
                    // event is raised.
                    if (msg != null)
                    {
                        // MessageFileRead is invoked directly on this worker thread rather than
                        // through ProgressChanged, so its listeners run off the UI thread.
                        MessageFileRead?.Invoke(this, new MessageReceivedEventArgs(msg));
                        //Done
                        host.ReportProgress(100, "*I*Read Succeeded");
                    }
                    else
                    {
                        host.ReportProgress(100, "*E*File Invalid");
                    }
                }
            }
            //Cleanup -- Close port
            if (SerialPort.isOpen)
            {
                host.ReportProgress(0, "*I*Disconnecting...");
                SerialPort.Close();
            }
            // Handlers are removed after the port closes so that no packets from this read reach
            // later operations.
            SerialPort.GALLATROPacketReceived -= evtHandler;
            SerialPort.ErrorOccurred -= errHandler;
            host.ReportProgress(100, "*I*Complete");
        }
        //See Above  -- THIS CODE NOT MODIFIED
        private void WriteFile2DoWorkHandler(object sender, DoWorkEventArgs e)
        {
            //local handle for more legible code
            var host = sender as BackgroundWorker;

            // The argument is the two-element array built by WriteFile2: a boxed UInt32 address
            // followed by the file. The (uint) unbox works only because the address was boxed as
            // exactly that type.
            var args = e.Argument as object[];
            host.ReportProgress(0);
            //Open the port
            if (!Connect(host))
                return;
            uint FileAddress = (uint)args[0];
            GALLATRO_Devices.GALLATROFile msgFile = args[1] as GALLATRO_Devices.GALLATROFile;
            host.ReportProgress(0, "*I*Erasing previous file...");
            // Erases exactly the encoded length starting at FileAddress, so the erased range
            // matches the bytes Write2 sends next.
            bool success = EraseFile(host, FileAddress, (uint)msgFile.Encoded.Length);
            if (host.CancellationPending)
            {
                host.ReportProgress(100, "*I*Cancelling...");
                SerialPort.Close();
                return;
            }
            else if (!success)
            {
                host.ReportProgress(100, "*E*Write Failure");
                SerialPort.Close();
                return;
            }
            //Write the new file
            host.ReportProgress(0, "*I*Writing file...");
            var data = msgFile.Encoded;
            // Write2 sends the encoded bytes in 200-byte frames after a header that carries both
            // the address and the length.
            success = Write2(host, FileAddress, data);
            if (host.CancellationPending)
            {
                host.ReportProgress(100, "*I*Cancelling...");
            }
            else if (!success)
            {
                host.ReportProgress(100, "*E*Write Failure");

            }
            //Cleanup -- Close port
            if (SerialPort.isOpen)
            {
                // This worker reports 100 when disconnecting and ends with a bare 100, where the
                // other workers send Disconnecting at 0 and finish with Complete.
                host.ReportProgress(100, "*I*Disconnecting...");
                SerialPort.Close();
            }
            host.ReportProgress(100);
        }
        //See Above -- Not modified
        private void ReadFile2DoWorkHandler(object sender, DoWorkEventArgs e)
        {
            //local handle for more legible code
            var host = sender as BackgroundWorker;

            // Convert.ToUInt32 accepts the boxed UInt32 that ReadFile2 passes.
            uint FileAddress = Convert.ToUInt32(e.Argument);
            host.ReportProgress(0);
            //Open the actual port first...
            if (!Connect(host))
                return;
            //This controls access to the file parsers
            bool Timeout = false;
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.Elapsed += (sndr, ee) => { Timeout = true; };
            var data = new List<byte>();
            int Filesize = 0;
            byte framecheck = 0;
            bool HaveHdrNACK = false;
            bool HaveHdr = false;
            bool HaveData = false;
            //debug
            List<string> strings = new List<string>();

            EventHandler<SerialPortTools.SerialDataEventArgs> evtHandler = (snd, ee) =>
            {
                //NACK Response to Header Request
                if ((ee.Data[0] == (byte)pkt.NACK) && (ee.Data[1] == (byte)pkt.file2_req))
                {
                    strings.Add("NACK");
                    // A NACK naming file2_req ends the request loop without more retries and is
                    // reported as an unsupported file version.
                    HaveHdrNACK = true;
                }
                //Header Response
                if (ee.Data[0] == (byte)pkt.file2_hdrrx)  //Formerly pkt.file_hdr.rx
                {
                    strings.Add("Header");
                    HaveHdr = true;
                    // Four bytes, least significant first, starting at offset 5; offsets 1 to 4
                    // are not read. 0x00, 0x10, 0x00, 0x00 give 4096.
                    Filesize = ee.Data[5] + (ee.Data[6] << 8) + (ee.Data[7] << 16) + (ee.Data[8] << 24);
                    framecheck = 0;
                    SerialPort.SendGALLATROPacket(new byte[] { (byte)pkt.ACK, (byte)pkt.file2_hdrrx });
                }
                //Extract a single frame of data
                else if (ee.Data[0] == (byte)pkt.file2_datarx)  //Formerly pkt.file_data.rx
                {
                    strings.Add("Data");
                    //Check that the frame matches the expected count
                    if (ee.Data[1] != framecheck)
                    {
                        SerialPort.SendGALLATROPacket(new byte[] { (byte)pkt.NACK, (byte)pkt.file2_datarx }); //Data not received - please repeat
                    }
                    else
                    {
                        strings.Add("Good");
                        timer.Stop();
                        timer.Start();//Every time we receive a good packet start/restart the timer
                        //this means we have to have received data every timeout seconds
                        ++framecheck;
                        for (int i = 0; i < ee.Data.Length - 2/*1 for pkt, 1 for frame id*/; ++i)
                        {
                            data.Add(ee.Data[i + 2]);
                        }

                        SerialPort.SendGALLATROPacket(new byte[] { (byte)pkt.ACK, (byte)pkt.file2_datarx });
                        //Done?
                        if (data.Count >= Filesize)
                        {
                            strings.Add("Done");
                            HaveData = true;
                        }
                    }
                }
            };
            SerialPort.GALLATROPacketReceived += evtHandler;
            EventHandler<SerialPortTools.ErrorEventArgs> errHandler = (snd, ee) => { host.ReportProgress(100, "*E*" + ee.Message); };
            SerialPort.ErrorOccurred += errHandler;
            //Make the request
            int x = 0;
            while (!HaveHdr && x < 5 && !host.CancellationPending && !HaveHdrNACK)
            {
                ++x;
                host.ReportProgress(0, "*C*Sending file request (" + x.ToString() + ")...");
                // The request carries the flash address least significant byte first after the
                // opcode: 0x00020000 goes out as 0x00, 0x00, 0x02, 0x00.
                SerialPort.SendGALLATROPacket(new byte[] { (byte)pkt.file2_req,
                    (byte)FileAddress, (byte)(FileAddress >> 8), (byte)(FileAddress >> 16), (byte)(FileAddress >> 24)});
                //Wait a bit for a response -- This is hard set at 1s
                //MAJOR CHANGE -- We have to have received at least one frame every 1 second or we give up
                Timeout = false;
                timer.Interval = 1000; //Set timeout value 1s
                timer.AutoReset = false;
                timer.Start();
                while (!HaveHdr && !Timeout)
                {

                }
            }
            //Check if we were cancelled
            if (host.CancellationPending)
            {
                host.ReportProgress(100, "*I*Request Cancelled");
            }
            else if (!HaveHdr && !HaveHdrNACK)
            {
                host.ReportProgress(100, "*E*Device Unresponsive");
            }
            else if (HaveHdrNACK) //This NACK is received when the File Version is not supported
            {
                host.ReportProgress(100, "*I*File Version Not Supported");
            }
            else if (HaveHdr)
            {
                //Major change -- Setup timeout to "have data receive every X seconds" (X currently hard set to 1s)
                Timeout = false;
                timer.Interval = 1000; //Set timeout value 1s
                timer.AutoReset = false;
                timer.Start();
                int oldpct = 0;
                while (!HaveData && !Timeout)
                {
                    int pct = (data.Count * 100) / Math.Max(Filesize, 1);

                    if (pct != oldpct)
                    {
                        oldpct = pct;
                        host.ReportProgress(oldpct);
                    }
                }
                //Check for Error Conditions
                if (!HaveData)
                {
                    host.ReportProgress(100, "*E*Device Unresponsive");
                }
                else
                {
                    //Wrap the received data to decode it
                    GALLATRO_Devices.GALLATROFile file = new GALLATRO_Devices.GALLATROFile { Encoded = data.ToArray() };
                    //Try to instantiate message file
                    MessageFile msg = file.Data.ToMessageFile();
                    // The received bytes are taken as the encoded form, and the decoded Data is
                    // what gets parsed: the reverse of WriteFile2, which sets Data and sends
                    // Encoded.
                    if (msg != null)
                    {
                        MessageFileRead?.Invoke(this, new MessageReceivedEventArgs(msg));
                        //Done
                        host.ReportProgress(100, "*I*Read Succeeded");
                    }
                    else
                    {
                        host.ReportProgress(100, "*E*File Invalid");
                    }
                }
            }
            //Cleanup -- Close port
            if (SerialPort.isOpen)
            {
                host.ReportProgress(0, "*I*Disconnecting...");
                SerialPort.Close();
            }
            SerialPort.GALLATROPacketReceived -= evtHandler;
            SerialPort.ErrorOccurred -= errHandler;
            host.ReportProgress(100, "*I*Complete");
        }
        //See Above -- v1.21 modified
        private void EraseMessageFileDoWorkHandler(object sender, DoWorkEventArgs e)
        {
            //local handle for more legible code
            var host = sender as BackgroundWorker;

            //Erase the device
            host.ReportProgress(0);
            //Open the port
            if (!Connect(host))
                return;
            // The Boolean result is not used; Erase reports its own success or failure through
            // progress messages.
            Erase(host);
            if (host.CancellationPending)
            {
                host.ReportProgress(100, "*I*Cancelling...");
            }
            //Cleanup -- Close port
            if (SerialPort.isOpen)
            {
                host.ReportProgress(0, "*I*Disconnecting...");
                SerialPort.Close();
            }
            host.ReportProgress(100, "*I*Complete");
        }
        //See above -- Not modified
        private void EraseFile2DoWorkHandler(object sender, DoWorkEventArgs e)
        {
            //local handle for more legible code
            var host = sender as BackgroundWorker;


            host.ReportProgress(0);
            //Open the port
            if (!Connect(host))
                return;
            // Unboxes the UInt32 that EraseFile2 passes.
            uint addr = (uint)e.Argument;
            // Passes 0xFFFFFFFF as the size, the largest value the 32-bit size field can hold,
            // instead of a file length.
            EraseFile(host, addr, 0xFFFFFFFF);
            if (host.CancellationPending)
            {
                host.ReportProgress(100, "*I*Cancelling...");
            }
            //Cleanup -- Close port
            if (SerialPort.isOpen)
            {
                host.ReportProgress(0, "*I*Disconnecting...");
                SerialPort.Close();
            }
            host.ReportProgress(100, "*I*Complete");
        }
        //See Above -- Major changes for v1.21 firmware
        //No retries, sloppy checking, major refactor needed
        private void GetSettingsFileDoWorkHandler(object sender, DoWorkEventArgs e)
        {
            //local handle for more legible code
            var host = sender as BackgroundWorker;
            host.ReportProgress(0, "*I*Getting Settings...");
            //Open the actual port first...
            if (!Connect(host))
                return;
            //This controls access to the file parsers
            bool Timeout = false;
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.Elapsed += (sndr, ee) => { Timeout = true; };
            // Set by the packet handler once a settings reply arrives; ends both the outer and the
            // inner wait loops.
            bool HaveSettings = false;

            EventHandler<SerialPortTools.SerialDataEventArgs> evtHandler = (snd, ee) =>
            {
                //Settings response
                if (ee.Data[0] == (int)pkt.settings_rx)
                {
                    // The payload after the opcode goes to the settings constructor for the
                    // application's product code. For any other product code HaveSettings is still
                    // set but Settings stays unchanged, and the run is still reported as
                    // retrieved.
                    HaveSettings = true;
                    byte[] settingsBytes = new byte[ee.Data.Length - 1];
                    Array.Copy(ee.Data, 1, settingsBytes, 0, settingsBytes.Length);
                    // Relies on Application having been set, normally by a GetInfo run, since the
                    // product code chooses the settings type.
                    if (Application.ProductCode.Value == (int)sysinfo.prod.MCS_G4_APP)
                        Settings = new G4Settings(settingsBytes);
                    else if (Application.ProductCode.Value == (int)sysinfo.prod.MCS_MATRIX_APP)
                        Settings = new MatrixSettings(settingsBytes);
                    else if (Application.ProductCode.Value == (int)sysinfo.prod.MCS_MATRIX_FIX_APP)
                        Settings = new MatrixFixedSettings(settingsBytes);
                }
            };
            SerialPort.GALLATROPacketReceived += evtHandler;
            EventHandler<SerialPortTools.ErrorEventArgs> errHandler = (snd, ee) => { host.ReportProgress(100, "*E*" + ee.Message); };
            SerialPort.ErrorOccurred += errHandler;
            //Make the request
            int x = 0;
            // At most five requests, each waiting up to 1 s for the reply.
            while (!HaveSettings && x < 5 && !host.CancellationPending)
            {
                ++x;
                host.ReportProgress(0, "*C*Sending settings request (" + x.ToString() + ")...");
                SerialPort.SendGALLATROPacket(new byte[] { (byte)pkt.settings_req});
                //Wait a bit for a response -- This is hard set at 1s
                Timeout = false;
                timer.Interval = 1000;
                timer.AutoReset = false;
                timer.Start();
                while (!HaveSettings && !Timeout)
                {

                }
            }
            //Check if we were cancelled
            if (host.CancellationPending)
            {
                host.ReportProgress(100, "*I*Cancelling...");
            }
            else if (!HaveSettings)
            {
                host.ReportProgress(100, "*E*Device Unresponsive");
            }
            else if (HaveSettings)
            {
                //Done
                host.ReportProgress(100, "*I*Settings Retrieved");
            }
            //Cleanup -- Close port
            if (SerialPort.isOpen)
            {
                host.ReportProgress(0, "*I*Disconnecting...");
                SerialPort.Close();
            }
            SerialPort.GALLATROPacketReceived -= evtHandler;
            SerialPort.ErrorOccurred -= errHandler;
            host.ReportProgress(100, "*I*Complete");
        }
        //See Above -- v1.21 modified
        private void SetSettingsFileDoWorkHandler(object sender, DoWorkEventArgs e)
        {
            //local handle for more legible code
            var host = sender as BackgroundWorker;

            host.ReportProgress(0, "*I*Setting Settings...");
            //Open the actual port first...
            if (!Connect(host))
                return;
            //This controls access to the file parsers
            bool Timeout = false;
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.Elapsed += (sndr, ee) => { Timeout = true; };
            bool HaveSettingsACK = false;
            //Wait for the ACK
            EventHandler<SerialPortTools.SerialDataEventArgs> evtHandler = (snd, ee) =>
            {
                //ACK Response to the settings
                if ((ee.Data[0] == (byte)pkt.ACK) && (ee.Data[1] == (byte)pkt.settings_rx))
                {
                    // The device acknowledges with an ACK whose second byte is settings_rx, the
                    // same opcode used to send the settings.
                    HaveSettingsACK = true;
                }
            };
            SerialPort.GALLATROPacketReceived += evtHandler;
            EventHandler<SerialPortTools.ErrorEventArgs> errHandler = (snd, ee) => { host.ReportProgress(100, "*E*" + ee.Message); };
            SerialPort.ErrorOccurred += errHandler;
            //Make the request
            int x = 0;
            while (!HaveSettingsACK && x < 5 && !host.CancellationPending)
            {
                ++x;
                host.ReportProgress(0, "*C*Sending settings (" + x.ToString() + ")...");
                // The packet is the settings_rx opcode followed by Settings.Length bytes from
                // Settings.ToArray(), so a 40-byte settings object gives a 41-byte packet. It is
                // rebuilt on every retry.
                byte[] commandBytes = new byte[1 + Settings.Length];
                commandBytes[0] = (byte)pkt.settings_rx;
                Array.Copy(Settings.ToArray(), 0, commandBytes, 1, Settings.Length);
                SerialPort.SendGALLATROPacket(commandBytes);
                //Wait a bit for a response -- This is hard set at 1s
                Timeout = false;
                timer.Interval = 1000;
                timer.AutoReset = false;
                timer.Start();
                // Spins until the ACK arrives or the 1 s timer fires; only then does the outer
                // loop resend.
                while (!HaveSettingsACK && !Timeout)
                {

                }
            }
            //Check if we were cancelled
            if (host.CancellationPending)
            {
                host.ReportProgress(100, "*I*Cancelling...");
            }
            else if (!HaveSettingsACK)
            {
                host.ReportProgress(100, "*E*Device Unresponsive");
            }
            else if (HaveSettingsACK)
            {
                //Done
                host.ReportProgress(100, "*I*Settings Sent");
            }
            //Cleanup -- Close port
            if (SerialPort.isOpen)
            {
                host.ReportProgress(0, "*I*Disconnecting...");
                SerialPort.Close();
            }
            SerialPort.GALLATROPacketReceived -= evtHandler;
            SerialPort.ErrorOccurred -= errHandler;
            host.ReportProgress(100, "*I*Complete");
        }
        #endregion DoWorkers
        #region Plumbing
        //Generic connection - v1.21
        private bool Connect(BackgroundWorker host)
        {
            // Shared open sequence used by every worker except GetInfo, which repeats the same
            // steps inline.
            host.ReportProgress(0, "*I*Connecting...");
            // The port name is copied from PortInfo on every call, so the next connection follows
            // any change to PortInfo.
            SerialPort.Port = PortInfo.PortName;
            //Open the actual port first...
            try
            {
                if (!host.CancellationPending)
                    SerialPort.Open();
            }
            catch (Exception)
            {
                host.ReportProgress(100, "*E*Connection Error"); //No connection, no info
            }
            // Success is judged by isOpen afterwards rather than by the absence of an exception,
            // so an open skipped because of pending cancellation also returns false.
            return (SerialPort.isOpen);
        }
        /// <summary>
        /// Sends data with the file_hdrrx and file_datarx opcodes: a header with the 32-bit length,
        /// then 200-byte frames numbered from 0, each sent up to five times until an ACK for that
        /// frame number arrives, then up to 5 s waiting for a file_saved packet. Returns false on a
        /// header NACK, a missing header ACK or an unacknowledged frame, and true once the frame
        /// loop ends, including when cancellation stops it between frames.
        /// </summary>
        private bool Write(BackgroundWorker host, byte[] data)
        {
            Stopwatch watch = new Stopwatch();
            // ops collects labelled stopwatch readings for each step as a trace; it is local and
            // goes away when the method returns.
            ConcurrentQueue<OpTime> ops = new ConcurrentQueue<OpTime>();
            ops.Enqueue(new OpTime("Start", watch.ElapsedMilliseconds));
            watch.Start();
            //Timeout timer
            bool Timeout = false;
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.AutoReset = false;
            timer.Elapsed += (sndr, ee) =>
            {
                Timeout = true;
                ops.Enqueue(new OpTime("      Timeout", watch.ElapsedMilliseconds));
            };
            //Are we done yet...
            bool HaveHdrACK = false;
            bool HaveHdrNACK = false;
            bool HaveDataACK = false;
            // 1000 lies outside the byte range 0 to 255, so this marker can never equal a real
            // frame number.
            int DataACKFrame = 1000;
            bool HaveDataNACK = false;
            int DataNACKFrame = 1000;
            bool isComplete = false;
            EventHandler<SerialPortTools.SerialDataEventArgs> evtHandler = (snd, ee) =>
            {
                //Header ACK
                if ((ee.Data[0] == (byte)pkt.ACK) && (ee.Data[1] == (byte)pkt.file_hdrrx))
                {
                    HaveHdrACK = true;
                    ops.Enqueue(new OpTime("Header ACK", watch.ElapsedMilliseconds));
                }
                //Or a valid NACK
                else if ((ee.Data[0] == (byte)pkt.NACK) && (ee.Data[1] == (byte)pkt.file_hdrrx))
                {
                    HaveHdrNACK = true;
                    ops.Enqueue(new OpTime("  Header NACK", watch.ElapsedMilliseconds));
                }
                //Data ACK
                if ((ee.Data[0] == (byte)pkt.ACK) && (ee.Data[1] == (byte)pkt.file_datarx))
                {
                    DataACKFrame = ee.Data[2];
                    HaveDataACK = true;
                    ops.Enqueue(new OpTime("Data ACK: " + ee.Data[2].ToString(), watch.ElapsedMilliseconds));
                    // Returning after a data ACK or NACK means such packets are never also tested
                    // as file_saved.
                    return;
                }
                //Send it again, they didn't get it
                else if ((ee.Data[0] == (byte)pkt.NACK) && (ee.Data[1] == (byte)pkt.file_datarx))
                {
                    DataNACKFrame = ee.Data[2];
                    // The NACK is recorded, but the send loop resends only after a timeout, not on
                    // a NACK.
                    HaveDataNACK = true;
                    ops.Enqueue(new OpTime("  Data NACK: " + ee.Data[2].ToString() + " (" + ee.Data[3].ToString() + ")", watch.ElapsedMilliseconds));
                    return;
                }
                //Check for isComplete packet
                if ((ee.Data[0] == (byte)pkt.file_saved))
                    isComplete = true;


            };
            SerialPort.GALLATROPacketReceived += evtHandler;
            EventHandler<SerialPortTools.ErrorEventArgs> errHandler = (snd, ee) => { host.ReportProgress(100, "*E*" + ee.Message); };
            SerialPort.ErrorOccurred += errHandler;
            //Make the request
            int x = 0;

            while (!HaveHdrACK && x < 5 && !host.CancellationPending && !HaveHdrNACK)
            {
                ++x;
                host.ReportProgress(0, "*C*Sending file header (" + x.ToString() + ")...");
                // Opcode, then the length least significant byte first: 450 bytes gives 0xC2,
                // 0x01, 0x00, 0x00.
                byte[] cmd_hdr = new byte[] { (byte)pkt.file_hdrrx,
                    (byte)(data.Length),
                    (byte)(data.Length >> 8),
                    (byte)(data.Length >> 16),
                    (byte)(data.Length >> 24)};
                SerialPort.SendGALLATROPacket(cmd_hdr);
                ops.Enqueue(new OpTime("Header Req", watch.ElapsedMilliseconds));
                //Wait a bit for a response
                timer.Interval = 500; //Set timeout value
                Timeout = false;
                timer.Start();
                // Only an ACK ends this wait early; a NACK is acted on after the 500 ms timeout,
                // when the outer condition stops retrying.
                while (!HaveHdrACK && !Timeout)
                {
                }
            }
            ops.Enqueue(new OpTime("Header Req Success", watch.ElapsedMilliseconds));
            if (HaveHdrNACK)
            {
                host.ReportProgress(100, "*C*NACK");
                SerialPort.GALLATROPacketReceived -= evtHandler;
                SerialPort.ErrorOccurred -= errHandler;
                return false;
            }
            else if (!HaveHdrACK)
            {
                host.ReportProgress(100, "*I*Device Unresponsive");
                SerialPort.GALLATROPacketReceived -= evtHandler;
                SerialPort.ErrorOccurred -= errHandler;
                return false;
            }
            else
            {
                byte framecheck = 0;
                int index = 0, count = 0;
                int pct = 0;
                //Now send all the data
                while (index < data.Length && !host.CancellationPending)
                {
                    // Frames hold up to 200 data bytes: 450 bytes go as frames 0, 1 and 2 of 200,
                    // 200 and 50 bytes, with progress reports of 44, 88 and 100.
                    count = 200; //Magic number discovered in older sourcecode
                    if ((index + count) > data.Length)
                        count = data.Length - index;
                    var DataInFrame = new byte[count + 2/* opcode and frame number */];
                    DataInFrame[0] = (byte)pkt.file_datarx;
                    // framecheck is a byte, so frame numbers wrap to 0 after 255 and data beyond
                    // 51200 bytes reuses earlier numbers.
                    DataInFrame[1] = framecheck;
                    Array.Copy(data, index, DataInFrame, 2, count); //Copy the next chunk of file bytes
                    HaveDataACK = false;
                    HaveDataNACK = false;
                    // Clearing the flags and the marker before each frame keeps an ACK for the
                    // previous frame from counting for this one.
                    DataACKFrame = 1000;
                    x = 0;
                    while (!HaveDataACK && x < 5 && !host.CancellationPending)
                    {
                        ++x;
                        host.ReportProgress(pct, "*C*Sending file data (frame: " + framecheck + ")(Rq: " + x.ToString() + ")...");
                        SerialPort.SendGALLATROPacket(DataInFrame);
                        ops.Enqueue(new OpTime("Data Send " + framecheck.ToString(), watch.ElapsedMilliseconds));
                        //Wait a bit for a response -- Make sure the ACK corresponds to the frame we sent
                        timer.Stop();
                        timer.Interval = 500; //Set timeout value
                        Timeout = false;
                        timer.Start();
                        // An ACK for another frame number is cleared and the wait goes on, so only
                        // an ACK that matches framecheck ends it before the timeout.
                        while (!Timeout)
                        {
                            if (HaveDataACK)
                            {
                                if (DataACKFrame == framecheck) //We have the right frame
                                {
                                    break;
                                }
                                else //Reset and try again
                                {
                                    HaveDataACK = false;
                                    DataACKFrame = 1000;
                                }

                            }
                        }
                        string whileCondition ="Send while: ";
                        whileCondition += HaveDataACK ? "A" : "";
                        whileCondition += HaveDataNACK ? "N" : "";
                        whileCondition += Timeout ? "T" : "";
                        ops.Enqueue(new OpTime(whileCondition, watch.ElapsedMilliseconds));
                        if (Timeout) //Looks redundant but this skips NACK if timeout just occurred
                        {
                            HaveDataNACK = false;
                        }
                    }
                    // Five sends without a matching ACK, or cancellation during the retries, end
                    // the whole write.
                    if (!HaveDataACK)
                    {
                        host.ReportProgress(100, "*E*Device Unresponsive");
                        SerialPort.GALLATROPacketReceived -= evtHandler;
                        SerialPort.ErrorOccurred -= errHandler;
                        return false;
                    }
                    index += count; //Bump to next chunk
                    // Percent of bytes sent so far, using integer division: 200 of 450 gives 44.
                    pct = (index * 100/*for percent*/) / data.Length;
                    host.ReportProgress(pct);
                    ++framecheck;
                }
                //Done -- Wait for save to complete or not...

                Timeout = false;
                // Waits up to 5 s for file_saved, polling every millisecond. isComplete is not
                // checked afterwards, so the method returns true whether or not the packet
                // arrived.
                timer.Interval = 5000; //Set timeout value (arbitrary)
                timer.Start();
                while (!isComplete && !Timeout)
                {
                    System.Threading.Thread.Sleep(1);
                }



                SerialPort.GALLATROPacketReceived -= evtHandler;
                SerialPort.ErrorOccurred -= errHandler;
                return true;
            }
        }
        /// <summary>
        /// Asks the device to check what it stored: sends verify_req with the 32-bit length up to
        /// five times at 500 ms until an ACK or NACK, then waits for verify_done while verify_busy
        /// packets keep extending the deadline. Returns true only when verify_done arrives.
        /// </summary>
        private bool Verify(BackgroundWorker host, int length)
        {
            //Timeout timer
            bool Timeout = false;
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.AutoReset = false;
            timer.Elapsed += (sndr, ee) => { Timeout = true; };
            //Are we done yet...
            bool haveACK = false;
            bool haveNACK = false;
            bool isBusy = false;
            bool isDone = false;
            // Each packet sets at most one flag, tested in order ACK, NACK, busy, done; the wait
            // loops below read the flags.
            EventHandler<SerialPortTools.SerialDataEventArgs> evtHandler = (snd, ee) =>
            {
                //Header ACK
                if ((ee.Data[0] == (byte)pkt.ACK) && (ee.Data[1] == (byte)pkt.verify_req))
                {
                    haveACK = true;
                }
                //Or a valid NACK
                else if ((ee.Data[0] == (byte)pkt.NACK) && (ee.Data[1] == (byte)pkt.verify_req))
                {
                    haveNACK = true;
                }
                else if(ee.Data[0] == (byte)pkt.verify_busy)
                {
                    isBusy = true;
                }
                else if(ee.Data[0] == (byte)pkt.verify_done)
                {
                    isDone = true;
                }
            };
            SerialPort.GALLATROPacketReceived += evtHandler;
            EventHandler<SerialPortTools.ErrorEventArgs> errHandler = (snd, ee) => { host.ReportProgress(100, "*E*" + ee.Message); };
            SerialPort.ErrorOccurred += errHandler;
            //Make the request
            int x = 0;
            while (!haveACK && x < 5 && !host.CancellationPending && !haveNACK)
            {
                ++x;
                host.ReportProgress(0, "*C*Sending verify request (" + x.ToString() + ")...");
                // Same layout as the Write header: opcode, then the length least significant byte
                // first.
                byte[] cmd_hdr = new byte[] { (byte)pkt.verify_req,
                    (byte)(length),
                    (byte)(length >> 8),
                    (byte)(length >> 16),
                    (byte)(length >> 24)};
                SerialPort.SendGALLATROPacket(cmd_hdr);
                //Wait a bit for a response
                timer.Interval = 500; //Set timeout value
                Timeout = false;
                timer.Start();
                // Unlike the header wait in Write, this wait also ends early on a NACK, and it
                // sleeps 1 ms per turn.
                while (!haveACK && !haveNACK && !Timeout)
                {
                    System.Threading.Thread.Sleep(1);
                }
            }
            if (haveNACK)
            {
                host.ReportProgress(100, "*C*NACK");
                SerialPort.GALLATROPacketReceived -= evtHandler;
                SerialPort.ErrorOccurred -= errHandler;
                return false;
            }
            else if (!haveACK)
            {
                host.ReportProgress(100, "*I*Device Unresponsive");
                SerialPort.GALLATROPacketReceived -= evtHandler;
                SerialPort.ErrorOccurred -= errHandler;
                return false;
            }
            else
            {
                //Every busy packet restarts the 1s timeout
                while (!isDone && !host.CancellationPending)
                {
                    // Each busy packet clears the flag and opens a new 1 s window; setting
                    // Interval resets the count and Start re-enables the one-shot timer. Until the
                    // first busy packet, the 500 ms timer still running from the request bounds
                    // the wait, so a device that goes silent after its ACK fails within about 500
                    // ms.
                    if(isBusy)
                    {
                        isBusy = false;
                        Timeout = false;
                        timer.Interval = 1000;
                        timer.Start();
                    }
                    else if(Timeout)
                    {
                        break;
                    }

                    
                    System.Threading.Thread.Sleep(1);
                }
                SerialPort.GALLATROPacketReceived -= evtHandler;
                SerialPort.ErrorOccurred -= errHandler;
                // Cancellation leaves isDone false, so a cancelled verify returns false.
                return isDone;
            }
        }
        /// <summary>
        /// Same framing and retry rules as Write but with the file2 opcodes and a header that
        /// carries a 32-bit flash address before the 32-bit length. Every packet sent and received
        /// is traced as a progress 254 message, and no saved packet is awaited. Failures set
        /// success to false instead of returning early, so the handlers are always removed.
        /// </summary>
        private bool Write2(BackgroundWorker host, uint fileAddress, byte[] data)
        {
            bool success = true;
            //Timeout timer
            bool Timeout = false;
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.AutoReset = false;
            timer.Elapsed += (sndr, ee) => { Timeout = true; };
            //Are we done yet...
            bool HaveHdrACK = false;
            bool HaveHdrNACK = false;
            bool HaveDataACK = false;
            int DataACKFrame = 1000;
            bool HaveDataNACK = false;
            int DataNACKFrame = 1000;
            EventHandler<SerialPortTools.SerialDataEventArgs> evtHandler = (snd, ee) =>
             {
                 // Runs for every packet on the port while attached, not only for file2 replies,
                 // so the trace shows all traffic.
                 host.ReportProgress(254/*don't track pct*/, "*C*RX: " + PacketToString(ee.Data));
                 //Header ACK
                 if ((ee.Data[0] == (byte)pkt.ACK) && (ee.Data[1] == (byte)pkt.file2_hdrrx))
                 {
                     HaveHdrACK = true;
                 }
                 //Or a valid NACK
                 else if ((ee.Data[0] == (byte)pkt.NACK) && (ee.Data[1] == (byte)pkt.file2_hdrrx))
                 {
                     HaveHdrNACK = true;
                 }
                 //Data ACK
                 if ((ee.Data[0] == (byte)pkt.ACK) && (ee.Data[1] == (byte)pkt.file2_datarx))
                 {
                     DataACKFrame = ee.Data[2];
                     HaveDataACK = true;
                     return;
                 }
                 //Send it again, they didn't get it
                 else if ((ee.Data[0] == (byte)pkt.NACK) && (ee.Data[1] == (byte)pkt.file2_datarx))
                 {
                     DataNACKFrame = ee.Data[2];
                     HaveDataNACK = true;
                     //No check on saved because we verify in another step after write
                     return;
                 }
             };
            SerialPort.GALLATROPacketReceived += evtHandler;
            EventHandler<SerialPortTools.ErrorEventArgs> errHandler = (snd, ee) => { host.ReportProgress(100, "*E*" + ee.Message); };
            SerialPort.ErrorOccurred += errHandler;
            //Make the request
            int x = 0;

            while (!HaveHdrACK && x < 5 && !host.CancellationPending && !HaveHdrNACK)
            {
                ++x;
                // For address 0x00010000 and 300 bytes the header is file2_hdrrx, 0x00, 0x00,
                // 0x01, 0x00, 0x2C, 0x01, 0x00, 0x00.
                byte[] cmd_hdr = new byte[] { (byte)pkt.file2_hdrrx, 
                    (byte)fileAddress,
                    (byte)(fileAddress >> 8),
                    (byte)(fileAddress >> 16),
                    (byte)(fileAddress >> 24),
                    (byte)(data.Length),
                    (byte)(data.Length >> 8),
                    (byte)(data.Length >> 16),
                    (byte)(data.Length >> 24),
                };
                SerialPort.SendGALLATROPacket(cmd_hdr);
                // The logged range ends at the last byte: 0x00010000 with 300 bytes logs
                // 0x00010000 - 0x0001012B. fileAddress + data.Length adds a uint and an int, so it
                // is computed as a long.
                host.ReportProgress(254/*don't track pct*/, "*C*TX: " + PacketToString(cmd_hdr) + " 0x"+fileAddress.ToString("X8") + " - 0x"+(fileAddress+data.Length - 1).ToString("X8"));
                //Wait a bit for a response
                timer.Interval = 500; //Set timeout value
                Timeout = false;
                timer.Start();
                while (!HaveHdrACK && !Timeout)
                {
                }
            }
            if (HaveHdrNACK)
            {
                host.ReportProgress(100, "*C*NACK");
                success = false;
            }
            else if (!HaveHdrACK)
            {
                host.ReportProgress(100, "*I*Device Unresponsive");
                success = false;
            }
            else
            {
                byte framecheck = 0;
                int index = 0, count = 0;
                int pct = 0;
                //Now send all the data
                while (index < data.Length && !host.CancellationPending)
                {
                    count = 200; //Magic number discovered in older sourcecode
                    if ((index + count) > data.Length)
                        count = data.Length - index;
                    var DataInFrame = new byte[count + 2/* opcode and frame number */];
                    DataInFrame[0] = (byte)pkt.file2_datarx;
                    DataInFrame[1] = framecheck;
                    Array.Copy(data, index, DataInFrame, 2, count); //Copy the next chunk of file bytes
                    HaveDataACK = false;
                    HaveDataNACK = false;
                    DataACKFrame = 1000;
                    x = 0;
                    while (!HaveDataACK && x < 5 && !host.CancellationPending)
                    {
                        ++x;
                        SerialPort.SendGALLATROPacket(DataInFrame);
                        // Each frame's trace line shows the flash range it covers: the second
                        // 200-byte frame from 0x00010000 logs 0x000100C8 - 0x0001018F.
                        host.ReportProgress(254/*don't track pct*/, "*C*TX: " + PacketToString(DataInFrame) + " 0x" + (fileAddress+index).ToString("X8") + " - 0x" + (fileAddress + index + count - 1).ToString("X8"));
                        //Wait a bit for a response -- Make sure the ACK corresponds to the frame we sent
                        timer.Stop();
                        timer.Interval = 500; //Set timeout value
                        Timeout = false;
                        timer.Start();
                        // As in Write, only an ACK carrying the current frame number ends the wait
                        // before the 500 ms timeout.
                        while (!Timeout)
                        {
                            if (HaveDataACK)
                            {
                                if (DataACKFrame == framecheck) //We have the right frame
                                {
                                    break;
                                }
                                else //Reset and try again
                                {
                                    HaveDataACK = false;
                                    DataACKFrame = 1000;
                                }

                            }
                        }
                        if (Timeout) 
                        {
                            HaveDataNACK = false;
                        }
                    }
                    if (!HaveDataACK)
                    {
                        host.ReportProgress(100, "*E*Device Unresponsive");
                        success = false;
                        // Break instead of return, so the handlers are still removed below.
                        break;
                    }
                    index += count; //Bump to next chunk
                    pct = (index * 100/*for percent*/) / data.Length;
                    host.ReportProgress(pct);
                    ++framecheck;
                }
            }
            // These handlers are detached so a later call does not leave them reacting to the next
            // operation's packets and port errors.
            SerialPort.GALLATROPacketReceived -= evtHandler;
            SerialPort.ErrorOccurred -= errHandler;
            return success;
        }
        /// <summary>
        /// Sends a Message with the msg_hdrrx and msg_datarx opcodes: a header with a file count of
        /// 1 and a 16-bit length, then 200-byte frames, each sent up to five times until an ACK for
        /// its frame number arrives. NACKs are not recognised and there is no wait for a save; it
        /// returns true once the frame loop ends.
        /// </summary>
        private bool WriteMessage(BackgroundWorker host, byte[] data)
        {
            Stopwatch watch = new Stopwatch();
            ConcurrentQueue<OpTime> ops = new ConcurrentQueue<OpTime>();
            ops.Enqueue(new OpTime("Start", watch.ElapsedMilliseconds));
            watch.Start();
            //Timeout timer
            bool Timeout = false;
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.AutoReset = false;
            timer.Elapsed += (sndr, ee) =>
            {
                Timeout = true;
                ops.Enqueue(new OpTime("      Timeout", watch.ElapsedMilliseconds));
            };
            //Are we done yet...
            bool HaveHdrACK = false;
            bool HaveDataACK = false;
            int DataACKFrame = 1000;
            EventHandler<SerialPortTools.SerialDataEventArgs> evtHandler = (snd, ee) =>
            {
                //Header ACK
                if ((ee.Data[0] == (byte)pkt.ACK) && (ee.Data[1] == (byte)pkt.msg_hdrrx))
                {
                    HaveHdrACK = true;
                    ops.Enqueue(new OpTime("Header ACK", watch.ElapsedMilliseconds));
                }
                //Data ACK
                if ((ee.Data[0] == (byte)pkt.ACK) && (ee.Data[1] == (byte)pkt.msg_datarx))
                {
                    DataACKFrame = ee.Data[2];
                    HaveDataACK = true;
                    ops.Enqueue(new OpTime("Data ACK: " + ee.Data[2].ToString(), watch.ElapsedMilliseconds));
                    return;
                }
            };
            SerialPort.GALLATROPacketReceived += evtHandler;
            EventHandler<SerialPortTools.ErrorEventArgs> errHandler = (snd, ee) => { host.ReportProgress(100, "*E*" + ee.Message); };
            SerialPort.ErrorOccurred += errHandler;
            //Make the request
            int x = 0;
            while (!HaveHdrACK && x < 5 && !host.CancellationPending)
            {
                ++x;
                host.ReportProgress(0, "*C*Sending message header (" + x.ToString() + ")...");
                // Only the low two bytes of the length go in the header: 450 bytes gives 0xC2,
                // 0x01.
                byte[] cmd_hdr = new byte[] { (byte)pkt.msg_hdrrx, 0x01/*1 file for now*/,
                    (byte)(data.Length),
                    (byte)(data.Length >> 8)};
                SerialPort.SendGALLATROPacket(cmd_hdr);
                ops.Enqueue(new OpTime("Header Req", watch.ElapsedMilliseconds));
                //Wait a bit for a response
                timer.Interval = 500; //Set timeout value
                Timeout = false;
                timer.Start();
                while (!HaveHdrACK && !Timeout)
                {
                }
            }
            ops.Enqueue(new OpTime("Header Req Success", watch.ElapsedMilliseconds));
            if (!HaveHdrACK)
            {
                host.ReportProgress(100, "*I*Device Unresponsive");
                SerialPort.GALLATROPacketReceived -= evtHandler;
                SerialPort.ErrorOccurred -= errHandler;
                return false;
            }
            else
            {
                byte framecheck = 0;
                int index = 0, count = 0;
                int pct = 0;
                //Now send all the data
                while (index < data.Length && !host.CancellationPending)
                {
                    count = 200; //Magic number discovered in older sourcecode
                    if ((index + count) > data.Length)
                        count = data.Length - index;
                    var dataForFrame = new byte[count + 2/* opcode and frame number */];
                    dataForFrame[0] = (byte)pkt.msg_datarx;
                    dataForFrame[1] = framecheck;
                    Array.Copy(data, index, dataForFrame, 2, count); //Copy the next chunk of file bytes
                    HaveDataACK = false;
                    DataACKFrame = 1000;
                    x = 0;
                    // Retries follow the same 500 ms, five-attempt rule as Write; an ACK for
                    // another frame number is cleared and waited past.
                    while (!HaveDataACK && x < 5 && !host.CancellationPending)
                    {
                        ++x;
                        host.ReportProgress(pct, "*C*Sending message data (frame: " + framecheck.ToString() + ")(Rq: " + x.ToString() + ")...");
                        SerialPort.SendGALLATROPacket(dataForFrame);
                        ops.Enqueue(new OpTime("Data Send " + framecheck.ToString(), watch.ElapsedMilliseconds));
                        //Wait a bit for a response -- Make sure the ACK corresponds to the frame we sent
                        timer.Stop();
                        timer.Interval = 500; //Set timeout value
                        Timeout = false;
                        timer.Start();
                        while (!Timeout)
                        {
                            if (HaveDataACK)
                            {
                                if (DataACKFrame == framecheck) //We have the right frame
                                {
                                    break;
                                }
                                else //Reset and try again
                                {
                                    HaveDataACK = false;
                                    DataACKFrame = 1000;
                                }

                            }
                        }
                        string whileCondition ="Send while: ";
                        whileCondition += HaveDataACK ? "A" : "";
                        whileCondition += Timeout ? "T" : "";
                        ops.Enqueue(new OpTime(whileCondition, watch.ElapsedMilliseconds));
                    }
                    if (!HaveDataACK)
                    {
                        host.ReportProgress(100, "*E*Device Unresponsive");
                        SerialPort.GALLATROPacketReceived -= evtHandler;
                        SerialPort.ErrorOccurred -= errHandler;
                        return false;
                    }
                    index += count; //Bump to next chunk
                    pct = (index * 100/*for percent*/) / data.Length;
                    host.ReportProgress(pct);
                    ++framecheck;
                }
            }
            ops.Enqueue(new OpTime("Done", watch.ElapsedMilliseconds));
            //Done -- Don't wait for save to complete but trust it did
            SerialPort.GALLATROPacketReceived -= evtHandler;
            SerialPort.ErrorOccurred -= errHandler;
            return true;
        }
        //Send commands and wait for ACK/NACK -- Check for timeouts as well
        private bool Erase(BackgroundWorker host)
        {
            // Sends file_erase up to five times until it is acknowledged, then waits for
            // erase_done. Returns false when no ACK comes, no done packet comes, or the done
            // packet reports an error.
            host.ReportProgress(255, "*I*Erasing Flash...");
            //Timeout timer
            bool Timeout = false;
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.AutoReset = false;
            timer.Elapsed += (sndr, ee) => { Timeout = true; };
            //Are we done yet...
            bool HaveEraseACK = false;
            bool HaveDone = false;
            bool HaveError = false;
            EventHandler<SerialPortTools.SerialDataEventArgs> evtHandler = (snd, ee) =>
            {
                if ((ee.Data[0] == (byte)pkt.ACK) && (ee.Data[1] == (byte)pkt.file_erase))
                {
                    HaveEraseACK = true;
                }
                if ((ee.Data[0] == (byte)pkt.erase_busy))
                {
                    // Setting Interval on a running System.Timers.Timer resets its count, so each
                    // busy packet grants another full second.
                    timer.Interval = 1000; //Still busy -- restart the timeout
                    return;
                }
                if (ee.Data[0] == (byte)pkt.erase_done)
                {
                    // The second byte of erase_done is an error flag: 0 means success and any
                    // other value is reported as a memory erase error.
                    HaveError = (ee.Data[1] > 0);
                    HaveDone = true;
                }
            };
            SerialPort.GALLATROPacketReceived += evtHandler;
            EventHandler<SerialPortTools.ErrorEventArgs> errHandler = (snd, ee) => { host.ReportProgress(100, "*E*" + ee.Message); };
            SerialPort.ErrorOccurred += errHandler;
            //Make the request
            int x = 0;
            while (!HaveEraseACK && x < 5 && !host.CancellationPending)
            {
                ++x;
                host.ReportProgress(255, "*C*Sending file request (" + x.ToString() + ")...");
                SerialPort.SendGALLATROPacket(new byte[] { (byte)pkt.file_erase }); //Resend that command until done
                //Wait a bit for a response
                timer.Interval = 1000; //Set timeout value
                Timeout = false;
                timer.Start();
                // No NACK is recognised here, so an unacknowledged request waits the full second
                // before it is sent again.
                while (!HaveEraseACK && !Timeout)
                {
                }
            }
            //Check for Error Conditions
            if (!HaveEraseACK)
            {
                host.ReportProgress(100, "*E*Device Unresponsive");
                SerialPort.GALLATROPacketReceived -= evtHandler;
                SerialPort.ErrorOccurred -= errHandler;
                return false;
            }
            //Wait for the mem erase to complete, this can take a long time
            //3 erase modes can be executed, individual block, single sector, all sectors
            if (HaveEraseACK)
            {
                // The done wait starts with a 1 s window that busy packets keep extending, so a
                // long erase succeeds as long as busy packets arrive less than 1 s apart.
                Timeout = false;
                timer.Interval = 1000; //Set timeout value
                timer.Start();
                while (!HaveDone && !Timeout)
                {

                }
                //Check for Error Conditions
                if (!HaveDone)
                {
                    host.ReportProgress(100, "*E*Device Unresponsive");
                    SerialPort.GALLATROPacketReceived -= evtHandler;
                    SerialPort.ErrorOccurred -= errHandler;
                    return false;
                }
                //Check for erase success
                else if (HaveError)
                {
                    host.ReportProgress(100, "*E*Memory Erase Error");
                    SerialPort.GALLATROPacketReceived -= evtHandler;
                    SerialPort.ErrorOccurred -= errHandler;
                    return false;
                }
                else
                {
                    host.ReportProgress(100, "*I*Erase Done");
                }
            }
            SerialPort.GALLATROPacketReceived -= evtHandler;
            SerialPort.ErrorOccurred -= errHandler;
            return true;
        }
        //See Above -- v1.21 modified
        private bool EraseFile(BackgroundWorker host, uint fileAddress, uint fileSize)
        {
            // Erases a flash range with file2_erase: the request carries address and size, is sent
            // up to five times until an ACK or NACK, and then erase_done is awaited while busy
            // packets extend the deadline and report progress. Failures set success to false so
            // the handlers are always removed.
            bool success = true;
            //Timeout timer
            bool Timeout = false;
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.AutoReset = false;
            timer.Elapsed += (sndr, ee) => { Timeout = true; };
            //Are we done yet...
            bool HaveEraseACK = false;
            bool HaveEraseNACK = false;
            bool HaveDone = false;
            bool HaveError = false;
            bool HaveBusy = false;
            UInt16 offset = 0;
            UInt16 size = 0;
            byte percent = 0;
            EventHandler<SerialPortTools.SerialDataEventArgs> evtHandler = (snd, ee) =>
            {
                if ((ee.Data[0] == (byte)pkt.ACK) && (ee.Data[1] == (byte)pkt.file2_erase))
                {
                    HaveEraseACK = true;
                }
                if ((ee.Data[0] == (byte)pkt.NACK) && (ee.Data[1] == (byte)pkt.file2_erase))
                {
                    HaveEraseNACK = true;
                }
                if((ee.Data[0] == (byte)pkt.file2_erase_busy))//Still busy -- restart the timeout and take the progress
                {
                    timer.Interval = 1000;
                    // Busy packets carry the current offset and the total size as 16-bit values,
                    // least significant byte first, used only for the progress display.
                    offset = (UInt16)(ee.Data[1] + (ee.Data[2] << 8));
                    size = (UInt16)(ee.Data[3] + (ee.Data[4] << 8));
                    HaveBusy = true;
                }
                else if (ee.Data[0] == (byte)pkt.file2_erase_done)
                {
                    HaveError = (ee.Data[1] > 0);
                    HaveDone = true;
                }

                // Every received packet is traced, including ones unrelated to the erase.
                host.ReportProgress(254, "*C*RX: " + PacketToString(ee.Data));
            };
            SerialPort.GALLATROPacketReceived += evtHandler;
            EventHandler<SerialPortTools.ErrorEventArgs> errHandler = (snd, ee) => { host.ReportProgress(100, "*E*" + ee.Message); };
            SerialPort.ErrorOccurred += errHandler;
            //Make the request
            int x = 0;
            while (!HaveEraseNACK && !HaveEraseACK && x < 5 && !host.CancellationPending)
            {
                ++x;
                // Address and size each go least significant byte first: address 0x00020000 and
                // size 4096 give 0x00, 0x00, 0x02, 0x00, 0x00, 0x10, 0x00, 0x00.
                byte[] cmd_hdr = new byte[] { (byte)pkt.file2_erase, 
                    (byte)fileAddress,
                    (byte)(fileAddress >> 8),
                    (byte)(fileAddress >> 16),
                    (byte)(fileAddress >> 24),
                    (byte)fileSize,
                    (byte)(fileSize >> 8),
                    (byte)(fileSize >> 16),
                    (byte)(fileSize >> 24),
                    };
                SerialPort.SendGALLATROPacket(cmd_hdr); 
                host.ReportProgress(254, "*C*TX: " + PacketToString(cmd_hdr));
                //Wait a bit for a response
                timer.Interval = 1000; //Set timeout value
                Timeout = false;
                timer.Start();
                // Unlike Erase, this wait ends early on a NACK as well as an ACK and sleeps 1 ms
                // per turn.
                while (!HaveEraseNACK && !HaveEraseACK && !Timeout)
                {
                    System.Threading.Thread.Sleep(1);
                }
            }
            //Check for Error Conditions
            if (HaveEraseNACK)
            {
                host.ReportProgress(100, "*E*NACK Received");
                success = false;
            }
            else if (!HaveEraseACK)
            {
                host.ReportProgress(100, "*E*Device Unresponsive (1)");
                success = false;
            }
            //Wait for the mem erase to complete, this can take a long time
            //3 erase modes can be executed, individual block, single sector, all sectors
            else
            {
                Timeout = false;
                timer.Interval = 1000; //Set timeout value
                timer.Start();
                while (!HaveDone && !Timeout)
                {
                    if (HaveBusy) 
                    {
                        HaveBusy = false;
                        // Percent from the latest busy packet: offset 320 of size 1280 gives 25. A
                        // value of 100 is not stored, so the displayed figure stays below 100
                        // until erase_done arrives.
                        byte smallpercent = (byte)((offset * 100) / size);
                        if (smallpercent != percent && smallpercent != 100)
                        {
                            percent = smallpercent;
                        }
                        // Reported once for every busy packet the loop sees, even when the percent
                        // has not changed.
                        host.ReportProgress(percent, "*C*Erase prog (" + percent.ToString() + ")...");
                    }
                }
                //Check for Error Conditions
                if (!HaveDone)
                {
                    host.ReportProgress(100, "*E*Device Unresponsive (2)");
                    success = false;
                }
                //Check for erase success
                else if (HaveError)
                {
                    host.ReportProgress(100, "*E*Memory Erase Error");
                    success = false;
                }
                else
                {
                    host.ReportProgress(100, "*I*Erase Done");
                }
            }
            // Detached so these handlers do not outlive the erase.
            SerialPort.GALLATROPacketReceived -= evtHandler;
            SerialPort.ErrorOccurred -= errHandler;
            return success;
        }
        //See Above -- v1.21 modified
        private bool Restart(BackgroundWorker host)
        {
            // Sends restart up to five times, each waiting up to 1 s for an ACK naming restart,
            // and returns whether it came; WriteMessageFileDoWorkHandler does not use the result.
            host.ReportProgress(0, "*I*Restarting Device...");
            //Timeout timer
            bool Timeout = false;
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.AutoReset = false;
            timer.Elapsed += (sndr, ee) => { Timeout = true; };
            //Are we done yet...
            bool HaveResetACK = false;
            EventHandler<SerialPortTools.SerialDataEventArgs> evtHandler = (snd, ee) =>
            {
                if ((ee.Data[0] == (byte)pkt.ACK) && (ee.Data[1] == (byte)pkt.restart))
                {
                    HaveResetACK = true;
                }
            };
            SerialPort.GALLATROPacketReceived += evtHandler;
            EventHandler<SerialPortTools.ErrorEventArgs> errHandler = (snd, ee) => { host.ReportProgress(100, "*E*" + ee.Message); };
            SerialPort.ErrorOccurred += errHandler;
            //Make the request
            int x = 0;
            while (!HaveResetACK && x < 5 && !host.CancellationPending)
            {
                ++x;
                host.ReportProgress(0, "*C*Sending device reset (" + x.ToString() + ")...");
                SerialPort.SendGALLATROPacket(new byte[] { (byte)pkt.restart });
                //Wait a bit for a response
                timer.Interval = 1000; //Set timeout value
                Timeout = false;
                timer.Start();
                while (!HaveResetACK && !Timeout)
                {
                }
            }
            //Check for Error Conditions
            if (!HaveResetACK)
            {
                host.ReportProgress(100, "*E*Device Unresponsive");
                SerialPort.GALLATROPacketReceived -= evtHandler;
                SerialPort.ErrorOccurred -= errHandler;
                return false;
            }
            //Done
            host.ReportProgress(100, "*I*Done");
            SerialPort.GALLATROPacketReceived -= evtHandler;
            SerialPort.ErrorOccurred -= errHandler;
            return true;
        }
        #endregion Plumbing
        #region Tools
        private string PacketToString(byte[] data)
        {
            // Enum.ToString gives the member name, or the number when the byte matches no pkt
            // member. ACK and NACK packets also name the opcode they answer, giving text such as
            // "ACK, file_hdrrx".
            string str = ((pkt)data[0]).ToString();
            if(data[0] == (byte)pkt.ACK || data[0] == (byte)pkt.NACK)
            {
                str += ", " + ((pkt)data[1]).ToString();
            }
            return str;
        }
        #endregion Tools
        #endregion Private Methods

        #region Public Methods
        public void GetInfo()
        {
            // Starts only when the worker is idle; a call while it runs is ignored without any
            // feedback.
            if (!GetInfoWorker.IsBusy)
                GetInfoWorker.RunWorkerAsync();
        }
        public void CancelGetInfo()
        {
            // Only GetInfo has a public cancel; the other workers support cancellation, but no
            // public method requests it.
            if (GetInfoWorker.IsBusy)
                GetInfoWorker.CancelAsync();
        }

        public void UpdateAll()
        {
            // Raises change notifications for every displayed value, unchanged or not, so bound
            // views read them all again.
            OnPropertyChanged("Name");
            OnPropertyChanged("SerialNumber");
            OnPropertyChanged("Application");
            OnPropertyChanged("PrimaryBootloader");
            OnPropertyChanged("SecondaryBootloader");
            OnPropertyChanged("BuildDate");
        }
        public void WriteMessageFile(MessageFile file)
        {
            if (!WriteMessageFileWorker.IsBusy)
                WriteMessageFileWorker.RunWorkerAsync(file);
        }
        public void WriteFile2(MessageFile file, UInt32 flashLocation)
        {
            if (!WriteFile2Worker.IsBusy)
            {
                // The file's bytes are assigned to Data, while the worker erases and writes the
                // length and bytes of Encoded.
                GALLATRO_Devices.GALLATROFile msgFile = new GALLATRO_Devices.GALLATROFile();
                msgFile.Data = file.ToBytes();
                // The address goes first, boxed as UInt32, and the file second;
                // WriteFile2DoWorkHandler unboxes them in that order.
                WriteFile2Worker.RunWorkerAsync(new object[] { flashLocation, msgFile });
            }
        }
        public void WriteMessage(Message message)
        {
            if (!WriteMessageWorker.IsBusy)
                WriteMessageWorker.RunWorkerAsync(message);
        }
        public void ReadMessageFile()
        {
            if (!ReadMessageFileWorker.IsBusy)
                ReadMessageFileWorker.RunWorkerAsync();
        }
        public void ReadFile2(UInt32 fileAddress)
        {
            if (!ReadFile2Worker.IsBusy)
                ReadFile2Worker.RunWorkerAsync(fileAddress);
        }
        public void EraseMessageFile()
        {
            if (!EraseMessageFileWorker.IsBusy)
                EraseMessageFileWorker.RunWorkerAsync();
        }
        public void EraseFile2(UInt32 flashLocation)
        {
            if (!EraseFile2Worker.IsBusy)
                EraseFile2Worker.RunWorkerAsync(flashLocation);
        }
        public void GetSettings()
        {
            if (!GetSettingsFileWorker.IsBusy)
                GetSettingsFileWorker.RunWorkerAsync();
        }
        public void SetSettings()
        {
            // Sends whatever Settings holds when the worker builds each packet, normally an object
            // filled by GetSettings and then edited.
            if (!SetSettingsFileWorker.IsBusy)
                SetSettingsFileWorker.RunWorkerAsync();
        }
        #endregion Public Methods

        /// <summary>
        /// Labelled stopwatch reading in milliseconds used for the send traces; ToString gives text
        /// such as "Header ACK( 12ms)".
        /// </summary>
        private class OpTime
        {
            public OpTime(string Operation, long StopWatch)
            {
                this.Operation = Operation;
                this.StopWatch = StopWatch;
            }
            public string Operation { get; set; }
            public long StopWatch { get; set; }
            public override string ToString()
            {
                return Operation + "( " + StopWatch.ToString() + "ms)";
            }

        }

       
    }
}
