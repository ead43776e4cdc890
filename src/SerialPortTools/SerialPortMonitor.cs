using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace SerialPortTools
{
    /// <summary>
    /// Monitors the serial ports on the system. This needs to be set up to search for a certain type of connection and port. It searches every time a port changes.
    /// </summary>
    public class SerialPortMonitor
    {
        /// <summary>
        /// Holds the current list of available ports. This is what is compared with after a port change to detect which ports changed.
        /// </summary>
        private PortInfo[] SerialPorts;

        /// <summary>
        /// Holds the string that is used to search. This will either be the COM port, the PNPDeviceID or the Bus Reported Description
        /// </summary>
        private string SearchPort;

        /// <summary>
        /// Holds the enum that is used to determine what type of search is done.
        /// </summary>
        private MonitorType SearchType;

        /// <summary>
        /// Backing delegate for PortsChanged. It is raised from ArrivedRemovedTimerHandler.
        /// </summary>
        private event EventHandler<PortsChangedArgs> _PortsChanged;

        public event EventHandler<PortsChangedArgs> PortsChanged
        {
            add
            {
                this._PortsChanged += value;
            }
            remove
            {
                this._PortsChanged -= value;
            }
        }

        public event EventHandler<MonitoredPortChangedArgs> MonitoredPortChanged;

        /// <summary>
        /// Created in MonitorDeviceChanges and stopped and disposed by CleanUp.
        /// </summary>
        private ManagementEventWatcher arrival,removal;
        private System.Timers.Timer ArrRemTimer;

        /// <summary>
        /// Guards SerialPorts, which the timer handler replaces, so it cannot be locked itself.
        /// </summary>
        private readonly object SerialPortsLock = new object();

        /// <summary>
        /// Incremented once per debounced check.
        /// </summary>
        private int counter = 0;

        /// <summary>
        /// The snapshot is taken before the watchers start, so the first change has a baseline to
        /// compare against.
        /// </summary>
        public SerialPortMonitor()
        {
            //Gets the initial list of serial ports.
            this.SerialPorts = GetAvailableSerialPorts();

            //Sets up the monitors for the port changes.
            MonitorDeviceChanges();
        }

        public SerialPortMonitor(string SearchBy, MonitorType monitortype)
        {
            // This runs before anyone can subscribe, so the check it triggers reaches no handler.
            // Callers learn the state by subscribing, or by calling SetDeviceMonitor again later.
            this.SetDeviceMonitor(SearchBy, monitortype);

            //Gets the initial list of serial ports.
            this.SerialPorts = GetAvailableSerialPorts();

            //Sets up the monitors for the port changes.
            MonitorDeviceChanges();
        }

        /// <summary>
        /// This is used to clean up the object when it is no longer needed.
        /// </summary>
        public void CleanUp()
        {
            this.arrival.Stop();
            this.removal.Stop();
            this.arrival.Dispose();
            this.removal.Dispose();
            this.ArrRemTimer.Stop();
            this.ArrRemTimer.Dispose();
        }

        /// <summary>
        /// Used to set what the system is monitoring for.
        /// </summary>
        /// <param name="SearchBy">The string that will be used to search for the device. This is either the COM port, the PNPDeviceID or the BusReportedDescription.</param>
        /// <param name="Monitortype">The type of search that should be done.</param>
        public void SetDeviceMonitor(string SearchBy, MonitorType Monitortype)
        {
            // A later call replaces the previous search. Only one device is monitored at a time.
            this.SearchPort = SearchBy;
            this.SearchType = Monitortype;

            // An immediate check tells subscribers whether the new target is already present.
            CheckMonitoredPortandFireEvent();
        }

        /// <summary>
        /// Gets the available serial ports based on which serial port class devices are available. This expands on the standard SerialPort.GetPortNames() by providing some more definate information. This information is gathered using
        /// WMI query on Win32_PnPEntity through the class GUID '{4d36e978-e325-11ce-bfc1-08002be10318}'
        /// </summary>
        /// <returns></returns>
        public static PortInfo[] GetAvailableSerialPorts()
        {
            // Every call runs a full WMI query, plus a SetupAPI lookup per port on newer systems.
            using ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2",
           "SELECT * FROM Win32_PnPEntity WHERE ClassGuid = '{4d36e978-e325-11ce-bfc1-08002be10318}'");
            using ManagementObjectCollection recs = searcher.Get();

            List<PortInfo> portinfo = new List<PortInfo>();

            foreach (ManagementObject P in recs) // enumerate all classes and look for the serial ports
            {
                PortInfo temp = new PortInfo();
                temp.Caption = (string)P["Caption"];   // eg. "Prolific USB-to-Serial Comm Port (COM3)"
                temp.Description = (string)P["Description"];
                temp.DeviceID = (string)P["DeviceID"];    // eg "USB\\VID_067B&PID_2303\\5&10A53023&0&2"  
                temp.Name = (string)P["Name"];      // eg "Prolific USB-to-Serial Comm Port (COM3)"                                    
                // The port name is the text between the first parentheses. For "USB Serial Device
                // (COM4)" the split gives ["USB Serial Device ", "COM4", ""], so subs[1] is
                // "COM4".
                string[] subs = temp.Caption.Split('(', ')');
                // A caption with no "(" yields one element, so the index throws and PortName stays
                // null.
                try { temp.PortName = subs[1]; } catch { }    // gets us the COM Port Num as a string
                temp.PNPDeviceID = (string)P["PNPDeviceID"];
                if (SerialPortDeviceInfo.IsOSVistaOrHigher)
                {
                    temp.BusReportedDeviceDescription = SerialPortDeviceInfo.GetBusReportedDescription(temp.PNPDeviceID);
                }
                else
                {
                    // On older systems every port gets this same text, so a
                    // BusReportedDeviceDescription search cannot tell ports apart there.
                    temp.BusReportedDeviceDescription = "Windows version error";
                }
                portinfo.Add(temp);

            }//end foreach
            return portinfo.ToArray();
        }

        /// <summary>
        /// Sets up the device monitor to check for when a device is connected.
        /// </summary>
        private void MonitorDeviceChanges()
        {
            try
            {
                //Watch for changes.
                WqlEventQuery arrivalQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2");
                arrivalQuery.WithinInterval=new TimeSpan(0, 0, 1); //Added to cause a delay.

                WqlEventQuery removalQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 3");

                arrival=new ManagementEventWatcher(arrivalQuery);
                removal = new ManagementEventWatcher(removalQuery);

                arrival.EventArrived += ArrivedRemovedEventHandler;
                removal.EventArrived += ArrivedRemovedEventHandler;

                arrival.Start();
                removal.Start();

                // The timer is single-shot (AutoReset false) and is restarted by each WMI event. A
                // burst of events at 0, 40 and 90 ms gives one check at 190 ms.
                ArrRemTimer = new System.Timers.Timer();
                ArrRemTimer.Elapsed += ArrivedRemovedTimerHandler;
                ArrRemTimer.Interval = 100; //ms.
                ArrRemTimer.AutoReset = false;
            }
            catch (ManagementException)
            {
                throw;
            }
        }

        /// <summary>
        /// Used to check if the device being searched for exist or for when it disappears. This will fire the <see cref="MonitoredPortChanged"/> event.
        /// </summary>
        public void CheckMonitoredPortandFireEvent()
        {
            // Insertion fires once for every matching port, so duplicate descriptions give several
            // events. Removal fires once, with a null port, when nothing matches.
            var ports = GetAvailableSerialPorts();
            bool entryfound = false;

            foreach (var port in ports)
            {
                switch (this.SearchType)
                {
                    case MonitorType.BusReportedDeviceDescription:
                        {
                            if (port.BusReportedDeviceDescription == this.SearchPort)
                            {
                                this.MonitoredPortChanged?.Invoke(this, new MonitoredPortChangedArgs(MonitorEvent.Insertion, port));
                                entryfound = true;
                            }

                            break;
                        }
                    case MonitorType.COM:
                        {
                            if (port.PortName == this.SearchPort)
                            {
                                this.MonitoredPortChanged?.Invoke(this, new MonitoredPortChangedArgs(MonitorEvent.Insertion, port));
                                entryfound = true;
                            }

                            break;
                        }
                    case MonitorType.PNPDeviceID:
                        {
                            if (port.PNPDeviceID == this.SearchPort)
                            {
                                this.MonitoredPortChanged?.Invoke(this, new MonitoredPortChangedArgs(MonitorEvent.Insertion, port));
                                entryfound = true;
                            }

                            break;
                        }
                }
            }

            if(!entryfound)
            {
                this.MonitoredPortChanged?.Invoke(this, new MonitoredPortChangedArgs(MonitorEvent.Removal, null));
            }
        }

        /// <summary>
        /// Handles the arrived and removed events. This starts the timer that is used to verify that a change occured. This is needed due to a bug with the ManagementEventWatcher class. The evebt is fired multiple 
        /// times within a second. To get around this, the timer is used along with resetting the interval to introduce a delay in the verification check.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ArrivedRemovedEventHandler(object sender, EventArrivedEventArgs e)
        {
            // Stopping and starting again restarts the 100 ms countdown, so only the last event in
            // a burst leads to a check.
            ArrRemTimer.Stop();

            ArrRemTimer.Interval = 100;
            ArrRemTimer.Start();
        }

        /// <summary>
        /// This is called after <see cref="ArrivedRemovedEventHandler"/> has occured. It will verify that the change occured and fire the <see cref="PortsChanged"/> event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ArrivedRemovedTimerHandler(object sender, System.Timers.ElapsedEventArgs e)
        {
            // This runs on a thread-pool thread because the timer has no SynchronizingObject.
            // Every event raised here reaches handlers off the UI thread.
            counter++;

            PortInfo[] oldinfo;
            PortInfo[] newinfo;

            //Locks the List so that no other background thread can access it.
            lock (this.SerialPortsLock)
            {
                //Gets the new list of serial ports.
                newinfo = SerialPortMonitor.GetAvailableSerialPorts();

                //Copies the old serial port info.
                oldinfo=this.SerialPorts;

                //Copies the new info into the main list.
                this.SerialPorts = newinfo;
            }

            //Gets the new ports.
            var newports = GetNewPortInfos(oldinfo, newinfo);

            //Gets the removed ports.
            var removedports = GetRemovedPortInfos(oldinfo, newinfo);

            //Checks if there are new ports.
            if(newports.Length>0)
            {
                //Forms the event args.
                var args = new PortsChangedArgs(MonitorEvent.Insertion, newports, this.SerialPorts);
                
                //Sends the event.
                this._PortsChanged?.Invoke(this, args);

                //Checks for the monitored port.
                var port = CheckForMonitoredPort(newports);

                if(port!=null)
                {
                    this.MonitoredPortChanged?.Invoke(this, new MonitoredPortChangedArgs(MonitorEvent.Insertion, port));
                }
            }

            //Checks if there are removed ports.
            if(removedports.Length>0)
            {
                //Forms the event args.
                var args = new PortsChangedArgs(MonitorEvent.Removal, removedports, this.SerialPorts);

                //Sends the event.
                this._PortsChanged?.Invoke(this, args);

                //Checks for the monitored port.
                var port = CheckForMonitoredPort(removedports);

                if(port!=null)
                {
                    this.MonitoredPortChanged?.Invoke(this, new MonitoredPortChangedArgs(MonitorEvent.Removal, port));
                }
            }
        }

        /// <summary>
        /// Returns only the first changed port that matches the search, or null if none matches.
        /// </summary>
        private PortInfo? CheckForMonitoredPort(PortInfo[] changedports)
        {
            foreach(var port in changedports)
            {
                switch (this.SearchType)
                {
                    case MonitorType.COM:
                        {
                            if (port.PortName == this.SearchPort)
                            {
                                return port;
                            }

                            break;
                        }
                    case MonitorType.PNPDeviceID:
                        {
                            if (port.PNPDeviceID == this.SearchPort)
                            {
                                return port;
                            }

                            break;
                        }
                    case MonitorType.BusReportedDeviceDescription:
                        {
                            if (port.BusReportedDeviceDescription == this.SearchPort)
                            {
                                return port;
                            }

                            break;
                        }
                }
            }

            return null;
        }

        /// <summary>
        /// Iterates through the old info and new info comparing PortInfo. If the information in the PortInfo varies, that port info is returned.
        /// </summary>
        /// <param name="oldinfo"></param>
        /// <param name="newinfo"></param>
        /// <returns></returns>
        private PortInfo[] GetNewPortInfos(PortInfo[] oldinfo, PortInfo[] newinfo)
        {
            // Each new entry is compared against every old one with PortInfo ==.
            List<PortInfo> ports = new List<PortInfo>();

            foreach (var port in newinfo) //Iterating through the new info.
            {
                bool existing = false;
                foreach (var nport in oldinfo) //Iterating through the old info.
                {
                    if (port == nport) //Comparing the info.
                    {
                        existing=true;
                        break;
                    }
                }

                if (!existing) //Adds if the port is new.
                {
                    ports.Add(port);
                }
            }

            //Returns the added ports.
            return ports.ToArray();
        }

        /// <summary>
        /// Iterates through the old info and new info comparing PortInfo. If the information in the PortInfo varies, that port info is returned.
        /// </summary>
        /// <param name="oldinfo"></param>
        /// <param name="newinfo"></param>
        /// <returns></returns>
        private PortInfo[] GetRemovedPortInfos(PortInfo[] oldinfo, PortInfo[] newinfo)
        {
            // This is the mirror of GetNewPortInfos: entries in the old snapshot with no equal
            // entry in the new one.
            List<PortInfo> removedports = new List<PortInfo>();

            foreach (var port in oldinfo)
            {
                bool existing = false;
                foreach (var nport in newinfo)
                {
                    if (port == nport)
                    {
                        existing = true;
                        break;
                    }
                }

                if (!existing)
                {
                    removedports.Add(port);
                }
            }

            return removedports.ToArray();
        }
    }
}
