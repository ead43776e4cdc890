/*
 * Describes the device to follow: Name is the search text, Type selects how ports are matched
 * against it, and AutoConnect opens the port on insertion.
 */
using System;

namespace SerialPortTools
{
    public struct MonitorDevice
    {
        public string Name { get; set; }
        public MonitorType Type { get; set; }
        public bool AutoConnect { get; set; }

        public MonitorDevice(string name, MonitorType type, bool autoconnect)
        {
            this.Name = name;
            this.Type = type;
            this.AutoConnect = autoconnect;
        }
    }
}
