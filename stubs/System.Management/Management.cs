// Stand-in for Windows' WMI (System.Management), written for the tests on Linux. It holds only
// what SerialPortTools.SerialPortMonitor calls. The serial-port query lists the serial devices
// plugged into this machine: one entry per link in /dev/serial/by-id, or in the folder that the
// environment variable SERIAL_BY_ID_DIR names. The device-change watchers watch that folder:
// EventType = 2 (arrival) fires when a link appears, EventType = 3 (removal) when one goes.
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    static class SerialLinks
    {
        public static string Folder => Environment.GetEnvironmentVariable("SERIAL_BY_ID_DIR") ?? "/dev/serial/by-id";
    }

    public class ManagementException : SystemException { }

    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementBaseObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName] => properties.TryGetValue(propertyName, out object value) ? value : null;
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(Dictionary<string, object> properties) : base(properties) { }
    }

    public class ManagementObjectSearcher : ComponentModel.Component
    {
        private readonly string query;

        public ManagementObjectSearcher(string scope, string queryString)
        {
            query = queryString;
        }

        /// <summary>
        /// Answers the Win32_PnPEntity query for the serial-port class: one object per link in the
        /// folder, named "link (device path)" as Windows names a port "USB Serial Device (COM4)".
        /// </summary>
        public ManagementObjectCollection Get()
        {
            var found = new List<ManagementBaseObject>();
            if (query.Contains("Win32_PnPEntity") && Directory.Exists(SerialLinks.Folder))
            {
                foreach (string link in Directory.GetFileSystemEntries(SerialLinks.Folder))
                {
                    var info = new FileInfo(link);
                    string device = info.ResolveLinkTarget(true)?.FullName ?? info.FullName;
                    string caption = info.Name + " (" + device + ")";
                    found.Add(new ManagementObject(new Dictionary<string, object>
                    {
                        ["Caption"] = caption,
                        ["Name"] = caption,
                        ["Description"] = "Serial device " + info.Name,
                        ["DeviceID"] = info.Name,
                        ["PNPDeviceID"] = info.Name,
                    }));
                }
            }
            return new ManagementObjectCollection(found);
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementBaseObject> objects;

        internal ManagementObjectCollection(List<ManagementBaseObject> objects)
        {
            this.objects = objects;
        }

        public ManagementObjectEnumerator GetEnumerator() => new ManagementObjectEnumerator(objects.GetEnumerator());

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose() { }

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private List<ManagementBaseObject>.Enumerator inner;

            internal ManagementObjectEnumerator(List<ManagementBaseObject>.Enumerator inner)
            {
                this.inner = inner;
            }

            public ManagementBaseObject Current => inner.Current;

            object IEnumerator.Current => Current;

            public bool MoveNext() => inner.MoveNext();

            public void Reset() => throw new NotSupportedException();

            public void Dispose() => inner.Dispose();
        }
    }

    public class EventQuery
    {
        public EventQuery(string query)
        {
            QueryString = query;
        }

        public string QueryString { get; }
    }

    public class WqlEventQuery : EventQuery
    {
        public WqlEventQuery(string queryOrEventClassName) : base(queryOrEventClassName) { }

        public TimeSpan WithinInterval { get; set; }
    }

    public class EventArrivedEventArgs : EventArgs { }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    /// <summary>
    /// Watches the link folder for the Win32_DeviceChangeEvent that its query names: EventType = 2
    /// for a link that appears, EventType = 3 for one that goes. A missing folder watches nothing.
    /// </summary>
    public class ManagementEventWatcher : ComponentModel.Component
    {
        private readonly EventQuery query;
        private FileSystemWatcher watcher;

        public ManagementEventWatcher(EventQuery query)
        {
            this.query = query;
        }

        public event EventArrivedEventHandler EventArrived;

        public void Start()
        {
            if (watcher != null || !Directory.Exists(SerialLinks.Folder))
                return;
            watcher = new FileSystemWatcher(SerialLinks.Folder);
            FileSystemEventHandler raise = (sender, e) => EventArrived?.Invoke(this, new EventArrivedEventArgs());
            if (query.QueryString.Contains("EventType = 2"))
                watcher.Created += raise;
            else if (query.QueryString.Contains("EventType = 3"))
                watcher.Deleted += raise;
            watcher.EnableRaisingEvents = true;
        }

        public void Stop()
        {
            watcher?.Dispose();
            watcher = null;
        }

        protected override void Dispose(bool disposing)
        {
            Stop();
            base.Dispose(disposing);
        }
    }
}
