using System;

namespace SerialPortTools
{
    /// <summary>
    /// ChangePorts holds only the ports of this EventType. AllPorts is the full list after the
    /// change.
    /// </summary>
    public class PortsChangedArgs : EventArgs
    {
        /// <summary>
        /// Gets the type of event that occured.
        /// </summary>
        public MonitorEvent EventType { get; internal set; }

        /// <summary>
        /// Gets all the ports that changed.
        /// </summary>
        public PortInfo[] ChangePorts { get; internal set; }

        /// <summary>
        /// Gets all the ports on the system.
        /// </summary>
        public PortInfo[] AllPorts { get; internal set; }

        public PortsChangedArgs(MonitorEvent eventType, PortInfo[] changedports, PortInfo[] allports)
        {
            this.EventType = eventType;            
            this.ChangePorts = changedports;
            this.AllPorts = allports;
        }
    }

    /// <summary>
    /// SerialPort is null for the Removal raised when a full scan finds no match. It is set when
    /// the timer sees the monitored port removed.
    /// </summary>
    public class MonitoredPortChangedArgs : EventArgs
    {
        /// <summary>
        /// Gets the type of event that occured.
        /// </summary>
        public MonitorEvent EventType { get; internal set; }

        /// <summary>
        /// Gets the port information for the monitored port.
        /// </summary>
        public PortInfo? SerialPort { get; internal set; }

        public MonitoredPortChangedArgs(MonitorEvent eventType, PortInfo? serialPort)
        {
            this.EventType = eventType;
            this.SerialPort = serialPort;
        }
    }

    /// <summary>
    /// Each event gets its own array, produced by ToArray on the receive buffer.
    /// </summary>
    public class SerialDataEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the data array of the read data.
        /// </summary>
        public byte[] Data { get; internal set; }

        public SerialDataEventArgs(byte[] data)
        {
            this.Data = data;
        }
    }

    public class ErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the potential error message if one occured.
        /// </summary>
        public string Message { get; internal set; }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        public int ErrorCode { get; internal set; }

        /// <summary>
        /// Gets the exeption if one occured.
        /// </summary>
        public Exception Exception { get; internal set; }

        /// <summary>
        /// The values are stored exactly as passed. The internal setters limit later changes to
        /// this assembly.
        /// </summary>
        public ErrorEventArgs(string Message, int ErrorCode, Exception Exception)
        {
            this.Message = Message;
            this.ErrorCode = ErrorCode;
            this.Exception = Exception;
        }
    }
}
