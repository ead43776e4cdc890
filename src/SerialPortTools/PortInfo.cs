/*
 * Holds the WMI details of one serial port and gives it value equality over all seven string
 * fields, which SerialPortMonitor uses to find added and removed ports between two scans.
 */
using System;

namespace SerialPortTools
{
    public struct PortInfo
    {
        public string Caption { get; set; }
        public string Description { get; set; }
        public string DeviceID { get; set; }
        public string Name { get; set; }
        public string PortName { get; set; }
        public string PNPDeviceID { get; set; }
        public string BusReportedDeviceDescription { get; set; }

        /// <summary>
        /// Both operators box their operands and defer to Equals.
        /// </summary>
        public static bool operator ==(PortInfo c1, PortInfo c2)
        {
            return c1.Equals(c2);
        }

        public static bool operator !=(PortInfo c1, PortInfo c2)
        {
            return !c1.Equals(c2);
        }

        /// <summary>
        /// Compares every field with ordinal string equality, so two ports that differ in any
        /// field, even only in letter case, are unequal; a null or non-PortInfo argument fails the
        /// unboxing cast and yields false.
        /// </summary>
        public override bool Equals(object obj)
        {
            try
            {
                PortInfo converted = (PortInfo)obj;

                bool answer = true;

                if (this.Caption != converted.Caption) { answer = false;}
                if (this.Description != converted.Description) { answer = false; }
                if (this.DeviceID != converted.DeviceID) { answer = false; }
                if (this.Name != converted.Name) { answer = false; }
                if (this.PortName != converted.PortName) { answer = false; }
                if (this.PNPDeviceID != converted.PNPDeviceID) { answer = false; }
                if (this.BusReportedDeviceDescription != converted.BusReportedDeviceDescription) { answer = false; }

                return answer;
            }
            catch
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-add chain wrap around on overflow instead of throwing. A
            // null field hashes as 0.
            return unchecked(((((((17 * 23 + (this.Caption?.GetHashCode() ?? 0)) * 23 + (this.Description?.GetHashCode() ?? 0)) * 23 + (this.DeviceID?.GetHashCode() ?? 0)) * 23 + (this.Name?.GetHashCode() ?? 0)) * 23 + (this.PortName?.GetHashCode() ?? 0)) * 23 + (this.PNPDeviceID?.GetHashCode() ?? 0)) * 23 + (this.BusReportedDeviceDescription?.GetHashCode() ?? 0));
        }
    }
}
