/*
 * Wraps a SafeSerialPort with a SerialPortMonitor so that a chosen device can be followed as it is
 * plugged in and out. The monitor's MonitoredPortChanged events pass through
 * MonitoredDeviceChangedHandler, which points the port at the new COM name, opens it when
 * auto-connect is set, closes it on removal and then forwards the event. Incoming bytes are
 * drained in Receive and raised as DataReceived in chunks. The line-setting properties reopen an
 * open port after a change, and Dispose shuts down both the port and the monitor's watchers.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

namespace SerialPortTools
{
    public class ImprovedSerialPort
    {
        private MonitorDevice? _MonitorDevice = null;

        private SerialPortMonitor SerialMonitor; //not an auto property.

        /// <summary>
        /// Typed as SafeSerialPort, so the Open and Dispose calls made through this field bind to
        /// its hiding versions, and that Open swallows exceptions.
        /// </summary>
        public SafeSerialPort SerialPort; //not an auto property.

        /// <summary>
        /// A new name is ignored while the port is open; the port must be closed first for a new
        /// COM name to take effect.
        /// </summary>
        public string Port
        {
            get
            {
                return SerialPort.PortName;
            }
            set
            {
                if (!SerialPort.IsOpen)
                {
                    SerialPort.PortName = value;
                }
            }
        }

        /// <summary>
        /// Setting the same value does nothing; a changed value on an open port closes and reopens
        /// it. StopBits, Parity and DataBits follow the same pattern.
        /// </summary>
        public int BaudRate
        {
            get
            {
                return SerialPort.BaudRate;
            }
            set
            {
                if (SerialPort.BaudRate != value)
                {
                    SerialPort.BaudRate = value;

                    if (SerialPort.IsOpen)
                    {
                        this.SerialPort.Close();
                        this.SerialPort.Open();
                    }
                }
            }
        }

        public StopBits StopBits
        {
            get
            {
                return this.SerialPort.StopBits;
            }
            set
            {
                if (this.SerialPort.StopBits != value)
                {
                    this.SerialPort.StopBits = value;

                    if (this.SerialPort.IsOpen)
                    {
                        this.SerialPort.Close();
                        this.SerialPort.Open();
                    }
                }
            }
        }

        public Parity Parity
        {
            get
            {
                return this.SerialPort.Parity;
            }
            set
            {
                if (this.SerialPort.Parity != value)
                {
                    this.SerialPort.Parity = value;

                    if (this.SerialPort.IsOpen)
                    {
                        this.SerialPort.Close();
                        this.SerialPort.Open();
                    }
                }
            }
        }

        public int DataBits
        {
            get
            {
                return this.SerialPort.DataBits;
            }
            set
            {
                if (this.SerialPort.DataBits != value)
                {
                    this.SerialPort.DataBits = value;

                    if (this.SerialPort.IsOpen)
                    {
                        this.SerialPort.Close();
                        this.SerialPort.Open();
                    }
                }
            }
        }

        public bool isOpen
        {
            get
            {
                return this.SerialPort.IsOpen;
            }
        }

        /// <summary>
        /// Assigning null only clears the stored device and leaves the monitor's search as it was.
        /// A non-null value goes to SetDeviceMonitor, which scans the ports at once, so
        /// MonitoredDeviceChangedHandler may set Port and open the port before this setter returns.
        /// </summary>
        public MonitorDevice? MonitorDevice
        {
            get { return this._MonitorDevice; }
            set
            {
                this._MonitorDevice = value;

                if (value.HasValue)
                {
                    this.SerialMonitor.SetDeviceMonitor(this._MonitorDevice?.Name, this._MonitorDevice.Value.Type);
                }
            }
        }

        public virtual event EventHandler<SerialDataEventArgs> DataReceived;

        /// <summary>
        /// Each add also hooks the forwarding handler onto the monitor's event, taking it off first
        /// so that it is there once.
        /// </summary>
        public event EventHandler<PortsChangedArgs> PortsChanged
        {
            add
            {
                this._PortsChanged += value;

                if (this.SerialMonitor != null)
                {
                    this.SerialMonitor.PortsChanged -= PortsChangedHandler;
                    this.SerialMonitor.PortsChanged += PortsChangedHandler;
                }
            }
            remove
            {
                this._PortsChanged -= value;
            }
        }

        private event EventHandler<PortsChangedArgs> _PortsChanged;

        /// <summary>
        /// Relays the monitor's event with the monitor, not this object, as sender.
        /// </summary>
        private void PortsChangedHandler(object sender, PortsChangedArgs e)
        {
            this._PortsChanged?.Invoke(sender, e);
        }

        public event EventHandler<MonitoredPortChangedArgs> MonitoredDeviceChanged
        {
            add
            {
                this._MonitoredPortChanged += value;

                // Rescanning right after subscribing reports the device's current state at once,
                // as Insertion or Removal, to every subscriber, not only the new one, and runs the
                // open or close logic again.
                this.SerialMonitor.CheckMonitoredPortandFireEvent();
            }
            remove
            {
                this._MonitoredPortChanged -= value;
            }
        }

        private event EventHandler<MonitoredPortChangedArgs> _MonitoredPortChanged;

        public ImprovedSerialPort()
        {
            this.SerialMonitor = new SerialPortMonitor();

            this.SerialMonitor.MonitoredPortChanged += MonitoredDeviceChangedHandler;

            this.SerialPort = new SafeSerialPort();

            this.SerialPort.DataReceived += Receive;
        }

        /// <summary>
        /// MonitorDevice is assigned last, after the line settings, so an auto-connect open on a
        /// device that is already present uses those settings.
        /// </summary>
        public ImprovedSerialPort(MonitorDevice monitordevice, 
                                int baudrate, StopBits stopbits, Parity parity, int databits)
        {
            this.SerialPort = new SafeSerialPort();

            this.BaudRate = baudrate;
            this.StopBits = stopbits;
            this.Parity = parity;
            this.DataBits = databits;
            this.SerialPort.DataReceived += Receive;

            this.SerialMonitor = new SerialPortMonitor();

            this.SerialMonitor.MonitoredPortChanged += MonitoredDeviceChangedHandler;

            this.MonitorDevice = monitordevice;
        }

        /// <summary>
        /// Because SafeSerialPort.Open swallows exceptions, a failed open is detected by reading
        /// IsOpen again; a port that is already open returns true without being reopened.
        /// </summary>
        public bool Open()
        {
            if (!this.SerialPort.IsOpen)
            {
                this.SerialPort.Open();

                if (this.SerialPort.IsOpen)
                {
                    return true;
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// A closed port gives false with no bytes written; exceptions from Write itself, such as a
        /// timeout, are not caught here.
        /// </summary>
        public bool Send(byte[] data)
        {
            if (this.SerialPort.IsOpen)
            {
                this.SerialPort.Write(data, 0, data.Length);
                return true;
            }
            else
            {
                this.Close();
                return false;
            }
        }

        /// <summary>
        /// Dispose runs SafeSerialPort's override, which closes the base stream saved at Open
        /// before the base class disposal.
        /// </summary>
        public void Close()
        {
            this.SerialPort.Dispose();
            this.SerialPort.Close();
        }

        public virtual void Dispose()
        {
            this.SerialPort.Dispose();
            this.SerialPort.Close();

            this.SerialMonitor.CleanUp();
        }

        /// <summary>
        /// Each entry is the WMI DeviceID of a port, not its COM name; GetPortInfos gives PortName
        /// when that is needed.
        /// </summary>
        public static string[] GetPorts()
        {
            List<string> ports=new List<string>();
            var portinfos=GetPortInfos();

            foreach(var port in portinfos)
            {
                ports.Add(port.DeviceID);
            }

            return ports.ToArray();
        }

        /// <summary>
        /// Runs a fresh WMI query on every call, so the result reflects the ports present at that
        /// moment.
        /// </summary>
        public static PortInfo[] GetPortInfos()
        {
            return SerialPortMonitor.GetAvailableSerialPorts();
        }

        /// <summary>
        /// Events are ignored, and not forwarded, while no device is set. On Insertion the Port
        /// setter takes the new COM name only if the port is closed; the forward comes last, so
        /// subscribers see the port already opened or closed.
        /// </summary>
        private void MonitoredDeviceChangedHandler(object sender, MonitoredPortChangedArgs e)
        {
            if (this._MonitorDevice.HasValue)
            {
                if (e.EventType == MonitorEvent.Insertion)
                {
                    this.Port = e.SerialPort.HasValue ? e.SerialPort.Value.PortName : null;

                    if (this._MonitorDevice.Value.AutoConnect)
                    {
                        this.Open();
                    }
                }
                else if (e.EventType == MonitorEvent.Removal)
                {
                    this.Close();
                }

                this._MonitoredPortChanged?.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Reads byte by byte until BytesToRead is zero and raises DataReceived whenever the buffer
        /// passes 1000 bytes, so 2500 waiting bytes arrive as chunks of 1001, 1001 and 498. Any
        /// exception while reading ends the pass silently, and bytes gathered but not yet raised
        /// are dropped.
        /// </summary>
        protected virtual void Receive(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {

                List<byte> temp = new List<byte>();

                while (this.SerialPort.BytesToRead > 0)
                {
                    byte data = (byte)this.SerialPort.ReadByte();

                    temp.Add(data);

                    if (temp.Count > 1000)
                    {
                        this.DataReceived?.Invoke(this, new SerialDataEventArgs(temp.ToArray()));
                        temp.Clear();
                    }
                }

                if (temp.Count > 0)
                {
                    this.DataReceived?.Invoke(this, new SerialDataEventArgs(temp.ToArray()));
                }
            }
            catch
            { }
        }
    }
}
