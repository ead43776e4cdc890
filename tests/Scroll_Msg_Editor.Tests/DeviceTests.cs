using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Scroll_Msg_Editor.Main_View;
using Scroll_Msg_Editor.Message_Structures;
using SerialPortTools;
using SignDevice;
using Xunit;

namespace Scroll_Msg_Editor.Tests
{
    /// <summary>
    /// Each device job through GALLATRODevice and GALLATROSerialPort against the sign stand-in.
    /// One class, so one xunit collection: they run one at a time.
    /// </summary>
    public class DeviceTests
    {
        /// <summary>
        /// Each device built here gets a fresh port; tests that share or watch a port build their
        /// own.
        /// </summary>
        private static GALLATRODevice Device(string path)
        {
            return new PortInfo { PortName = path }.ToGALLATRODevice(new GALLATROSerialPort());
        }

        /// <summary>
        /// Starts a job and waits until its progress texts hold every one of those given.
        /// </summary>
        private static List<string> Run(GALLATRODevice device, Action start, params string[] until)
        {
            // An empty list would make the loop below end at once without ever starting the job,
            // so the wait falls back to "*I*Complete".
            if (until.Length == 0)
                until = new[] { "*I*Complete" };
            // Progress then reaches the handler on the thread pool, with no context to post to.
            SynchronizationContext.SetSynchronizationContext(null);
            // Progress texts are enqueued on pool threads while this thread checks them, hence the
            // concurrent queue.
            var log = new ConcurrentQueue<string>();
            // A UserState that is not a string is logged as null, which is why the error checks
            // skip nulls.
            ProgressChangedEventHandler record = (sender, e) => log.Enqueue(e.UserState as string);
            device.ProgressChanged += record;
            try
            {
                var watch = Stopwatch.StartNew();
                while (!until.All(log.Contains))
                {
                    // A worker that has only just finished ignores the call, so start again until
                    // the job reports.
                    if (log.IsEmpty)
                        start();
                    Assert.True(watch.Elapsed < TimeSpan.FromSeconds(60), "waited for " + string.Join(", ", until) + " in: " + string.Join(" | ", log));
                    Thread.Sleep(20);
                }
            }
            finally
            {
                // The same device runs several jobs in a row, so a handler left behind would keep
                // logging into a finished job's queue.
                device.ProgressChanged -= record;
            }
            return log.ToList();
        }

        private static MessageFile Read(GALLATRODevice device, Action start)
        {
            MessageFile read = null;
            // read stays null unless the event hands over a file, so an erased device yields null.
            EventHandler<MessageReceivedEventArgs> keep = (sender, e) => read = e.File;
            device.MessageFileRead += keep;
            Run(device, start);
            device.MessageFileRead -= keep;
            return read;
        }

        [Fact]
        public void InfoGivesProductSerialNameAndSettings()
        {
            // The serial number 0x012345 fills all three serial bytes of the info packet, so every
            // one of them is checked.
            using (var sign = new SignStandIn(0x0D07, 0x012345))
            {
                GALLATRODevice device = Device(sign.PortPath);
                Run(device, device.GetInfo);

                Assert.Equal(0x0D07, device.Application.ProductCode.Value);
                Assert.Equal(new Main_View.Version(3, 90), device.Application.Version);
                Assert.Equal(0x012345, device.SerialNumber);
                Assert.Equal("MCS-G4", device.Name);
                Assert.IsType<G4Settings>(device.Settings);
            }
            // With nothing on the sign's end, the job must report "*E*Device Unresponsive" and
            // still reach "*I*Complete".
            using (var line = new PtyPair())
            {
                GALLATRODevice device = Device(line.HostPath);
                Run(device, device.GetInfo, "*E*Device Unresponsive", "*I*Complete");
            }
        }

        [Fact]
        public void G4WritesReadsAndErasesTheMessageFile()
        {
            using (var sign = new SignStandIn(0x0D07, 1))
            {
                GALLATRODevice device = Device(sign.PortPath);
                Run(device, device.GetInfo);
                MessageFile file = Samples.EightMessages();

                List<string> log = Run(device, () => device.WriteMessageFile(file));
                Assert.DoesNotContain(log, line => line != null && line.StartsWith("*E*"));
                MessageFile read = Read(device, device.ReadMessageFile);
                // Comparing ToBytes output covers the block framing on the way in and the 200-byte
                // frames on the way out.
                Assert.Equal(file.ToBytes(), read.ToBytes());

                Run(device, device.EraseMessageFile);
                Assert.Null(Read(device, device.ReadMessageFile));
            }
            // Firmware before 3.86 has no verify, so the write asks for none.
            using (var sign = new SignStandIn(0x0D07, 1) { Application = (3, 0) })
            {
                GALLATRODevice device = Device(sign.PortPath);
                Run(device, device.GetInfo);
                MessageFile file = Samples.TwoMessages();

                List<string> log = Run(device, () => device.WriteMessageFile(file));
                Assert.DoesNotContain(log, line => line != null && line.StartsWith("*E*"));
                Assert.Equal(file.ToBytes(), sign.MessageFile);
            }
        }

        [Fact]
        public void FlashDeviceWritesReadsAndErasesAtItsAddress()
        {
            using (var sign = new SignStandIn(0x0D19, 2))
            {
                var port = new GALLATROSerialPort();
                GALLATRODevice device = new PortInfo { PortName = sign.PortPath }.ToGALLATRODevice(port);
                MessageFile file = Samples.EightMessages();

                // This write ends without "*I*Complete": it is done once the port is closed.
                Run(device, () => device.WriteFile2(file, 16384), "*I*Disconnecting...");
                // The read starts only after the write's disconnect has closed the port, waiting
                // up to five seconds.
                SpinWait.SpinUntil(() => !port.isOpen, 5000);
                Assert.Equal(file.ToBytes(), Read(device, () => device.ReadFile2(16384)).ToBytes());

                Run(device, () => device.EraseFile2(16384));
                // Once the entry at 16384 is gone, File2Req is NACKed and null comes back.
                Assert.Null(Read(device, () => device.ReadFile2(16384)));
            }
        }

        [Fact]
        public void MatrixTakesTheSelectedMessage()
        {
            using (var sign = new SignStandIn(0x0D01, 3))
            {
                GALLATRODevice device = Device(sign.PortPath);
                Message message = Samples.TwoMessages().Messages[0];

                Run(device, () => device.WriteMessage(message));

                Assert.Equal(message.ToBytes(), sign.Message);
            }
        }

        [Fact]
        public void AFinishedJobLeavesNoHandlerOnTheSharedPort()
        {
            using (var sign = new SignStandIn(0x0D07, 7))
            {
                var port = new GALLATROSerialPort();
                GALLATRODevice device = new PortInfo { PortName = sign.PortPath }.ToGALLATRODevice(port);
                Run(device, device.GetInfo);
                Run(device, () => device.WriteMessageFile(Samples.TwoMessages()));

                // This device reuses the port that has just run two jobs but names a path with
                // nothing behind it. Its GetInfo must still end in the unresponsive error and then
                // complete.
                GALLATRODevice missing = new PortInfo { PortName = "/dev/no-such-sign" }.ToGALLATRODevice(port);
                Run(missing, missing.GetInfo, "*E*Device Unresponsive", "*I*Complete");
            }
        }

        private static void GetSettings(GALLATRODevice device)
        {
            Run(device, device.GetInfo);
            // The settings are kept so the wait below can tell when GetSettings has replaced the
            // object.
            ISettings before = device.Settings;
            Run(device, device.GetSettings);
            // The packet handler lets the job go on just before it sets the new settings.
            SpinWait.SpinUntil(() => device.Settings != before, 5000);
        }

        [Fact]
        public void SettingsAreReadFromAndWrittenToTheDevice()
        {
            using (var sign = new SignStandIn(0x0D07, 4))
            {
                // The last two bytes, 0x2C and 0x01, read little-endian as 0x012C = 300 for
                // UnusedTimeout.
                sign.Settings = new byte[] { 7, 2, 0, 1, 0x2C, 0x01 };
                GALLATRODevice device = Device(sign.PortPath);
                GetSettings(device);

                var settings = Assert.IsType<G4Settings>(device.Settings);
                Assert.Equal(7, settings.Address);
                Assert.Equal(G4Settings.ModeEnum.MatrixController, settings.Mode);
                Assert.Equal(G4Settings.InvertEnum.Invert, settings.Orientation);
                Assert.Equal(300, settings.UnusedTimeout);
                settings.Address = 9;
                Run(device, device.SetSettings);
                Assert.Equal(settings.ToArray(), sign.Settings);
            }
            using (var sign = new SignStandIn(0x0D01, 5))
            {
                byte[] bytes = new byte[30];
                bytes[0x00] = 1;
                bytes[0x05] = 80;
                bytes[0x06] = 20;
                // Bytes 7 and 8, 0xE8 and 0x03, read little-endian as 0x03E8 = 1000 for
                // DownwardOpenMaxTime. All 30 bytes must also read back unchanged.
                bytes[0x07] = 0xE8;
                bytes[0x08] = 0x03;
                bytes[0x1C] = 42;
                bytes[0x1D] = 0x04;
                sign.Settings = bytes;
                GALLATRODevice device = Device(sign.PortPath);
                GetSettings(device);

                var settings = Assert.IsType<MatrixSettings>(device.Settings);
                Assert.Equal(bytes, settings.ToArray());
                Assert.Equal("Open Upward", settings.Orientation.Name);
                Assert.Equal(1000, settings.DownwardOpenMaxTime);
                settings.NightBrightness = 60;
                Run(device, device.SetSettings);
                Assert.Equal(settings.ToArray(), sign.Settings);
            }
        }

        [Fact]
        public void UnpluggingTheListedDeviceIsNoticed()
        {
            string folder = Path.Combine(Path.GetTempPath(), "by-id-" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("SERIAL_BY_ID_DIR", folder);
            try
            {
                using (var sign = new SignStandIn(0x0D07, 6))
                {
                    var port = new GALLATROSerialPort();
                    int first = 0, second = 0;
                    // Two subscribers check that each one hears of a change once, not once per
                    // subscriber.
                    port.PortsChanged += (sender, e) => Interlocked.Increment(ref first);
                    port.PortsChanged += (sender, e) => Interlocked.Increment(ref second);
                    string link = Path.Combine(folder, "usb-GALLATRO_MCS-G4-if00");
                    File.CreateSymbolicLink(link, sign.PortPath);
                    // Single() fails unless that one link is the only port listed.
                    GALLATRODevice device = ImprovedSerialPort.GetPortInfos().Single().ToGALLATRODevice(port);
                    Run(device, device.GetInfo);
                    Assert.Equal(6, device.SerialNumber);
                    // Each subscriber hears of the new port once.
                    SpinWait.SpinUntil(() => first > 0, 5000);
                    // The pause gives any extra PortsChanged time to arrive before the counts are
                    // compared.
                    Thread.Sleep(300);
                    Assert.Equal((1, 1), (first, second));
                    var unplugged = new ManualResetEventSlim();
                    device.DeviceDisconnected += (sender, e) => unplugged.Set();

                    File.Delete(link);

                    Assert.True(unplugged.Wait(TimeSpan.FromSeconds(10)));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("SERIAL_BY_ID_DIR", null);
                Directory.Delete(folder, true);
            }
        }
    }
}
