/*
 * Enums for whether a device was inserted or removed, and which identifier kind is used for it.
 */
using System.Management;
using System.Windows;

namespace SerialPortTools
{    
    public enum MonitorEvent
    {
        Insertion,
        Removal,
    }

    public enum MonitorType
    {
        COM,
        PNPDeviceID,
        BusReportedDeviceDescription,
    }
}
