namespace Scroll_Msg_Editor.Main_View
{
    /// <summary>
    /// Extension helpers for constructing <see cref="GALLATRODevice"/> instances.
    /// </summary>
    internal static class GALLATRODeviceExtensions
    {
        /// <summary>
        /// Creates a new <see cref="GALLATRODevice"/> from a port info and an existing serial port instance.
        /// </summary>
        /// <param name="PortInfo">Port metadata.</param>
        /// <param name="SerialPort">Existing serial port implementation.</param>
        /// <returns>Configured <see cref="GALLATRODevice"/>.</returns>
        public static GALLATRODevice ToGALLATRODevice(this SerialPortTools.PortInfo PortInfo, SerialPortTools.GALLATROSerialPort SerialPort)
        {
            // Only the port info and serial port are set. Every other member of the device keeps
            // what the parameterless constructor leaves it with.
            var tempDevice = new GALLATRODevice();
            tempDevice.PortInfo = PortInfo;
            tempDevice.SerialPort = SerialPort;
            return tempDevice;
        }
    }
}
