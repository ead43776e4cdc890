// Stand-in for a sign controller (MCS-G4, MCS-MATRIX flip and fixed, MCS-TSC, MCS-GDU), for the
// tests. It sits on the sign's end of a pty pair, splits what the editor sends into its packets
// and answers them as the device does, framed by the editor's own GALLATROSerialPort, keeping its
// memory in this object: the G4's message file, the TSC and GDU flash by address, the matrix's
// message and the settings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Text;
using SerialPortTools;

namespace SignDevice
{
    public sealed class SignStandIn : IDisposable
    {
        private const byte ACK = 6, NACK = 21, InfoReq = 32, InfoRx = 33, Restart = 34, SettingsReq = 35,
            SettingsRx = 36, FileHdr = 48, FileData = 49, FileReq = 50, FileErase = 51, EraseDone = 53,
            MsgHdr = 54, MsgData = 55, VerifyReq = 58, VerifyDone = 60, FileSaved = 61, File2Hdr = 64,
            File2Data = 65, File2Req = 66, File2Erase = 67, File2EraseBusy = 68, File2EraseDone = 69;
        private const byte MessageFileBlock = 1;

        private readonly PtyPair line;
        private readonly GALLATROSerialPort port;
        private readonly List<byte> inbox = new List<byte>();
        private readonly DateTime built = DateTime.Now;
        private readonly Dictionary<uint, byte[]> flash = new Dictionary<uint, byte[]>();
        private byte[] blocks;
        private byte incomingOpcode;
        private byte[] incoming;
        private uint incomingAddress;
        private int received;
        private int nextFrame;
        private byte[] outgoing;
        private byte outgoingOpcode;
        private int sent;
        private byte outgoingFrame;

        public SignStandIn(int productCode, int serialNumber)
        {
            ProductCode = productCode;
            SerialNumber = serialNumber;
            Settings = new byte[productCode == 0x0D07 ? 6 : 30];
            line = new PtyPair();
            port = new SignPort();
            port.Port = line.SignPath;
            if (!port.Open())
                throw new InvalidOperationException("the sign's end of the line did not open");
            port.SerialPort.DataReceived += ReadFrames;
        }

        public int ProductCode { get; }
        public int SerialNumber { get; }
        /// <summary>The end of the line that the editor opens.</summary>
        public string PortPath => line.HostPath;
        public byte[] Settings { get; set; }
        /// <summary>The application's version; firmware before 3.86 has no verify.</summary>
        public (byte Major, byte Minor) Application { get; set; } = (3, 90);
        /// <summary>The G4's message file, null when erased.</summary>
        public byte[] MessageFile { get; private set; }
        /// <summary>The message last written to a matrix.</summary>
        public byte[] Message { get; private set; }

        public void Dispose()
        {
            port.Dispose();
            line.Dispose();
        }

        private void Send(params byte[] packet) => port.SendGALLATROPacket(packet);

        private static uint UInt32At(byte[] data, int index) => BitConverter.ToUInt32(data, index);

        /// <summary>
        /// The sign's end takes what has come in a whole burst at a time: the port's own reads go
        /// a byte at a time, about a millisecond each here, and a 200-byte frame would then take
        /// the editor's whole wait for its ACK.
        /// </summary>
        private sealed class SignPort : GALLATROSerialPort
        {
            public SignPort()
            {
                SerialPort.DataReceived -= Receive;
            }
        }

        /// <summary>
        /// Splits what has come into the editor's frames: STX, frame number, 16-bit length from
        /// STX to ETX, header CRC, payload, payload CRC, ETX. Each CRC run ends at 0.
        /// </summary>
        private void ReadFrames(object sender, SerialDataReceivedEventArgs e)
        {
            lock (inbox)
            {
                try
                {
                    var burst = new byte[port.SerialPort.BytesToRead];
                    inbox.AddRange(burst.Take(port.SerialPort.Read(burst, 0, burst.Length)));
                }
                catch (InvalidOperationException)
                {
                    return;
                }
                while (inbox.Count > 0)
                {
                    int start = inbox.IndexOf(0x02);
                    inbox.RemoveRange(0, start < 0 ? inbox.Count : start);
                    if (inbox.Count < 6)
                        return;
                    int length = inbox[2] | inbox[3] << 8;
                    bool header = Crc(1, 6) == 0 && length >= 9;
                    if (header && inbox.Count < length)
                        return;
                    if (header && inbox[length - 1] == 0x03 && Crc(1, length - 1) == 0)
                    {
                        byte[] packet = inbox.GetRange(6, length - 9).ToArray();
                        inbox.RemoveRange(0, length);
                        Answer(packet);
                    }
                    else
                        inbox.RemoveAt(0);
                }
            }
        }

        private ushort Crc(int from, int to)
        {
            ushort crc = 0;
            for (int i = from; i < to; i++)
                crc = GALLATROSerialPort.crc_ccitt_update(crc, inbox[i]);
            return crc;
        }

        private void Answer(byte[] p)
        {
            switch (p[0])
            {
                case InfoReq:
                    Send(Info());
                    break;
                case SettingsReq:
                    Send(new[] { SettingsRx }.Concat(Settings).ToArray());
                    break;
                case SettingsRx:
                    Settings = p.Skip(1).ToArray();
                    Send(ACK, SettingsRx);
                    break;
                case Restart:
                    Send(ACK, Restart);
                    break;
                case FileErase:
                    blocks = null;
                    MessageFile = null;
                    Send(ACK, FileErase);
                    Send(EraseDone, 0);
                    break;
                case File2Erase:
                    Erase(UInt32At(p, 1), UInt32At(p, 5));
                    break;
                case FileHdr:
                    Expect(FileData, UInt32At(p, 1), 0);
                    Send(ACK, FileHdr);
                    break;
                case File2Hdr:
                    Expect(File2Data, UInt32At(p, 5), UInt32At(p, 1));
                    Send(ACK, File2Hdr);
                    break;
                case MsgHdr:
                    Expect(MsgData, (uint)(p[2] | p[3] << 8), 0);
                    Send(ACK, MsgHdr);
                    break;
                case FileData:
                case File2Data:
                case MsgData:
                    Store(p);
                    break;
                case VerifyReq:
                    if (Application.CompareTo((3, 86)) >= 0 && BlocksCheck())
                    {
                        Send(ACK, VerifyReq);
                        Send(VerifyDone);
                    }
                    else
                        Send(NACK, VerifyReq);
                    break;
                case FileReq:
                    if (MessageFile == null)
                        Send(NACK, FileReq);
                    else
                    {
                        Send(FileHdr, (byte)MessageFile.Length, (byte)(MessageFile.Length >> 8), 1);
                        Transmit(FileData, MessageFile);
                    }
                    break;
                case File2Req:
                    if (!flash.TryGetValue(UInt32At(p, 1), out byte[] file))
                        Send(NACK, File2Req);
                    else
                    {
                        Send(new[] { File2Hdr }.Concat(p.Skip(1).Take(4)).Concat(BitConverter.GetBytes((uint)file.Length)).ToArray());
                        Transmit(File2Data, file);
                    }
                    break;
                case ACK:
                    // The editor ACKs a header or a frame that it read; each ACK brings the next
                    // frame.
                    if (p[1] == FileHdr || p[1] == FileData || p[1] == File2Hdr || p[1] == File2Data)
                        SendNextFrame();
                    break;
            }
        }

        /// <summary>
        /// system_info_rx: primary boot, secondary boot and application records at 13, 36 and 59
        /// (client, product, major, minor, 11 bytes of date, 8 of time), the serial number at 82.
        /// </summary>
        private byte[] Info()
        {
            var info = new byte[85];
            info[0] = InfoRx;
            Record(info, 13, 1, 0);
            Record(info, 36, 2, 0);
            Record(info, 59, Application.Major, Application.Minor);
            info[82] = (byte)SerialNumber;
            info[83] = (byte)(SerialNumber >> 8);
            info[84] = (byte)(SerialNumber >> 16);
            return info;
        }

        private void Record(byte[] info, int index, byte major, byte minor)
        {
            info[index] = (byte)(ProductCode >> 8);
            info[index + 1] = (byte)ProductCode;
            info[index + 2] = major;
            info[index + 3] = minor;
            Encoding.ASCII.GetBytes(built.ToString("MMM dd yyyy", CultureInfo.InvariantCulture), 0, 11, info, index + 4);
            Encoding.ASCII.GetBytes(built.ToString("HH:mm:ss", CultureInfo.InvariantCulture), 0, 8, info, index + 15);
        }

        private void Erase(uint address, uint size)
        {
            ulong end = (ulong)address + size;
            var erased = flash.Keys.Where(key => key >= address && key < end).ToList();
            erased.ForEach(key => flash.Remove(key));
            Send(ACK, File2Erase);
            int total = Math.Max(erased.Count, 1);
            Send(File2EraseBusy, (byte)erased.Count, (byte)(erased.Count >> 8), (byte)total, (byte)(total >> 8));
            Send(File2EraseDone, 0);
        }

        private void Expect(byte opcode, uint length, uint address)
        {
            incomingOpcode = opcode;
            incoming = new byte[length];
            incomingAddress = address;
            received = 0;
            nextFrame = 0;
        }

        /// <summary>
        /// Takes the expected frame and ACKs it with its number; a repeated frame is ACKed again
        /// and not stored twice. Once the announced length has come, it is kept.
        /// </summary>
        private void Store(byte[] p)
        {
            byte frame = p[1];
            if (incoming != null && p[0] == incomingOpcode && frame == (byte)nextFrame)
            {
                int count = Math.Min(p.Length - 2, incoming.Length - received);
                Array.Copy(p, 2, incoming, received, count);
                received += count;
                nextFrame++;
                Send(ACK, p[0], frame);
                if (received == incoming.Length)
                    Keep();
            }
            else if (frame == (byte)(nextFrame - 1))
            {
                Send(ACK, p[0], frame);
            }
        }

        private void Keep()
        {
            if (incomingOpcode == FileData)
            {
                blocks = incoming;
                MessageFile = Blocks().Where(block => block[0] == MessageFileBlock).Select(block => block.Skip(5).Take(block.Length - 7).ToArray()).FirstOrDefault();
                Send(FileSaved);
            }
            else if (incomingOpcode == File2Data)
                flash[incomingAddress] = incoming;
            else
                Message = incoming;
            incoming = null;
        }

        /// <summary>
        /// The flash-structure blocks written to a G4: [type][32-bit length][payload][CRC].
        /// </summary>
        private IEnumerable<byte[]> Blocks()
        {
            for (int index = 0; index + 5 <= blocks.Length;)
            {
                int length = (int)Math.Min(UInt32At(blocks, index + 1), (uint)(blocks.Length - index));
                yield return blocks.Skip(index).Take(length).ToArray();
                index += Math.Max(length, 1);
            }
        }

        private bool BlocksCheck()
        {
            return blocks != null && Blocks().All(block =>
            {
                ushort crc = 0;
                foreach (byte b in block)
                    crc = GALLATROSerialPort.crc_ccitt_update(crc, b);
                return block.Length >= 7 && crc == 0;
            });
        }

        private void Transmit(byte opcode, byte[] data)
        {
            outgoingOpcode = opcode;
            outgoing = data;
            sent = 0;
            outgoingFrame = 0;
        }

        private void SendNextFrame()
        {
            if (outgoing == null || sent >= outgoing.Length)
                return;
            int count = Math.Min(200, outgoing.Length - sent);
            Send(new[] { outgoingOpcode, outgoingFrame++ }.Concat(outgoing.Skip(sent).Take(count)).ToArray());
            sent += count;
        }
    }
}
