using System;
using System.IO;
using System.IO.Ports;

namespace SerialPortTools
{
    /// <summary>
    /// Keeps its own reference to the open BaseStream so it can be closed even if Close is never
    /// called. Open and Dispose are hidden with "new", so a call through a SerialPort reference
    /// runs the base versions.
    /// </summary>
    public class SafeSerialPort : SerialPort
    {
        private Stream theBaseStream;

        public SafeSerialPort(String portName, Int32 baudRate) : base(portName, baudRate)
        { }

        public SafeSerialPort()
        { }

        /// <summary>
        /// Calls base class Dispose and special cases the BaseStream. You must call SerialPort.Dispose() to make 
        /// sure the BaseStream gets cleaned up even if you don't call Close.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (this.Container != null))
            {
                this.Container.Dispose();
            }

            try
            {
                // Finalization of the stream was suppressed in Open. Re-registering it hands
                // cleanup back to the GC. Errors while closing are ignored.
                if (theBaseStream?.CanRead??false)
                {
                    theBaseStream.Close();
                    GC.ReRegisterForFinalize(theBaseStream);
                }
            }
            catch { }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Save the BaseStream value before calling Open so we can avoid calling BaseStream again which will create 
        /// a new stream if the SerialPort was closed.
        /// </summary>
        public new void Open()
        {
            // Open failures are swallowed, so callers must check IsOpen afterwards.
            try
            {
                base.Open();
                theBaseStream = this.BaseStream;
                GC.SuppressFinalize(this.BaseStream);
            }
            catch
            {
                
            }
        }

        public new void Dispose()
        {
            this.Dispose(true);
        }
    }
}
