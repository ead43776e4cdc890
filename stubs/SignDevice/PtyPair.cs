// Part of the stand-in for the sign: a linked pair of pseudo-terminals made by Debian's socat, one
// end for the editor (HostPath) and one for the sign (SignPath); what is written to one is read
// from the other, as over the USB serial line.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace SignDevice
{
    public sealed class PtyPair : IDisposable
    {
        private readonly Process socat;
        private readonly string folder;

        public string HostPath { get; }
        public string SignPath { get; }

        public PtyPair()
        {
            folder = Path.Combine(Path.GetTempPath(), "sign-" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            HostPath = Path.Combine(folder, "host");
            SignPath = Path.Combine(folder, "sign");
            socat = Process.Start(new ProcessStartInfo("socat",
                "pty,raw,echo=0,link=" + HostPath + " pty,raw,echo=0,link=" + SignPath) { UseShellExecute = false });
            var watch = Stopwatch.StartNew();
            while (!(File.Exists(HostPath) && File.Exists(SignPath)))
            {
                if (socat.HasExited || watch.ElapsedMilliseconds > 5000)
                    throw new InvalidOperationException("socat made no pty pair");
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            if (!socat.HasExited)
                socat.Kill();
            socat.WaitForExit();
            socat.Dispose();
            Directory.Delete(folder, true);
        }
    }
}
