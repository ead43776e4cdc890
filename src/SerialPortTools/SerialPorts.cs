/*
 * Two serial-port types pull framed packets out of the incoming byte stream and build the same
 * frames for sending. In each, the Receive override drains the port and passes the raw bytes on
 * through DataReceived in chunks. It also appends them to a ConcurrentQueue read by a background
 * searcher thread, which is started whenever none is running. The searcher is a two-stage state
 * machine kept in fields: stage 0 validates a header starting with STX 0x02, and stage 1 waits for
 * the body, checks ETX 0x03 and a CRC, raises a packet event with the payload and removes the
 * frame. A bad byte is dropped on its own so the search can resync on the next STX.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace SerialPortTools
{
    /// <summary>
    /// Frame from STX: destination, source, flags, 16-bit length, 16-bit frame number, four more
    /// header bytes, header CRC, payload, payload CRC and ETX. Multi-byte fields are low byte
    /// first.
    /// </summary>
    public class NORVENORSerialPort : ImprovedSerialPort
    {
        public byte UnitAddress { get; set; }
        public event EventHandler<NORVENORSerialDataEventArgs> IMSPacketReceived;
        public override event EventHandler<SerialDataEventArgs> DataReceived;
        private Thread PacketSearcherThread;
        /// <summary>
        /// rx_stage is 0 while a header is sought and 1 once one is accepted, with rx_length and
        /// rx_frame taken from it. Because these are fields, they outlive each searcher thread, so
        /// a new thread resumes waiting for the same body.
        /// </summary>
        private ushort rx_stage;
        private ushort rx_length;
        private ushort rx_frame;
        /// <summary>
        /// Filled only by Receive and emptied only by the searcher, so indexes counted from its
        /// head stay valid while the searcher reads them.
        /// </summary>
        private ConcurrentQueue<byte> rx_data;
        private ushort txframe;

        private byte rx_destination,rx_source,rx_flags;

        public NORVENORSerialPort() : base()
        {
            txframe = 0;
        }

        public NORVENORSerialPort(MonitorDevice monitordevice, int baudrate, StopBits stopbits, Parity parity, int databits) : base(monitordevice,baudrate,stopbits,parity,databits)
        {
            txframe = 0;
        }

        /// <summary>
        /// Each byte goes both to the queue for packet search and to the raw chunk for
        /// DataReceived. Any exception ends the read without notice.
        /// </summary>
        protected override void Receive(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                List<byte> rxdata = new List<byte>();

                if (rx_data == null) rx_data = new ConcurrentQueue<byte>();

                while (SerialPort.BytesToRead>0)
                {
                    byte newdata = (byte)SerialPort.ReadByte();
                    rx_data.Enqueue(newdata);

                    // A searcher is started only when none is alive, because one ends as soon as
                    // too few bytes are queued.
                    if (PacketSearcherThread?.IsAlive != true)
                    {
                        PacketSearcherThread = new Thread(rx_IMS_Standard_Search);
                        PacketSearcherThread.Start();
                    }
                    
                    rxdata.Add(newdata);
                    // Raw bytes are passed on every 1001 bytes, so a long burst is not held in one
                    // list.
                    if (rxdata.Count > 1000)
                    {
                        DataReceived?.Invoke(this, new SerialDataEventArgs(rxdata.ToArray()));
                        rxdata.Clear();
                    }
                }

                // Raised even when the last chunk is empty, as long as a handler is attached.
                if (DataReceived != null)
                {
                    DataReceived?.Invoke(this, new SerialDataEventArgs(rxdata.ToArray()));
                }
            }
            catch (Exception)
            {
            }
        }

        private void rx_IMS_Standard_Search()
        {
            byte b;

            ushort tmp_crc;
            byte loop0, data0;

            bool loopvar = true;
            while (loopvar)
            {
                // Testing a header needs 14 bytes: STX plus the 13 header bytes after it.
                if (rx_data.Count > 13)
                {
                    switch (rx_stage)
                    {
                        case 0:
                            if (rx_data.ElementAt(0) == 0x02)
                            {
                                tmp_crc = 0;
                                // The CRC runs over the 11 header fields and the 2 header CRC
                                // bytes. With this update, data followed by its own CRC, low byte
                                // first, yields 0.
                                for (loop0 = 1; loop0 < 14; loop0++)
                                {
                                    data0 = rx_data.ElementAt(loop0);
                                    tmp_crc = crc_ccitt_update(tmp_crc, data0);
                                }
                                if (tmp_crc == 0)
                                {
                                    rx_destination = rx_data.ElementAt(1);
                                    rx_source = rx_data.ElementAt(2);
                                    rx_flags = rx_data.ElementAt(3);
                                    // Low byte first: bytes 0x10 and 0x01 give 16 + 1 * 256 = 272.
                                    rx_length = (ushort)(rx_data.ElementAt(4) + rx_data.ElementAt(5) * 256);
                                    rx_frame = (ushort)(rx_data.ElementAt(6) + rx_data.ElementAt(7) * 256);
                                    // A zero-length header is dropped by discarding its STX, the
                                    // same as a header whose CRC fails.
                                    if (rx_length > 0)
                                        rx_stage = 1;
                                    else
                                        rx_data.TryDequeue(out b);
                                }
                                else
                                    rx_data.TryDequeue(out b);
                            }
                            else
                            {
                                rx_data.TryDequeue(out b);
                            }
                            break;
                        case 1:
                            // The whole frame from STX is rx_length + 17 bytes: STX, 13 header
                            // bytes, payload, 2 CRC bytes and ETX. A 3-byte payload needs 20.
                            if (rx_data.Count >= rx_length + 14 + 3)
                            { //Minimum frame bytes: (C.R.C/XOR*2 + ETX + Data) (4 bytes) + Length + 
                                // ETX is the last of those bytes, at index rx_length + 16, which
                                // is 19 for a 3-byte payload.
                                if (rx_data.ElementAt(rx_length + 14 + 3 - 1) == 0x03) //Check ETX
                                {
                                    //Check CRC
                                    tmp_crc = 0;
                                    // Checks the payload plus its 2 CRC bytes, indexes 14 to
                                    // rx_length + 15, for the same zero result.
                                    for (int d0 = 14; d0 < rx_length + 14 + 3 - 1; d0++)
                                    {
                                        byte loop2 = rx_data.ElementAt(d0);
                                        tmp_crc = crc_ccitt_update(tmp_crc, loop2);
                                    }
                                    if (tmp_crc == 0)
                                    {
                                        byte[] tmp_bytes = new byte[rx_length];

                                        for (ushort d1 = 0; d1 < rx_length; d1++)
                                        {
                                            tmp_bytes[d1] = rx_data.ElementAt(d1 + 14);
                                        }//Copy Contents

                                        // Handlers run synchronously on the searcher thread, not
                                        // on the thread that read the port.
                                        IMSPacketReceived?.Invoke(this, new NORVENORSerialDataEventArgs(rx_destination, rx_source, tmp_bytes));

                                        // Removes exactly the frame. The 0xFF that SendIMSPacket
                                        // puts after ETX stays and is dropped later as a non-STX
                                        // byte.
                                        for (int d2 = 0; d2 < rx_length + 14 + 3; d2++) rx_data.TryDequeue(out b); //Clear Contents
                                        rx_stage = 0;
                                    }
                                    else
                                    {
                                        // Only the STX is dropped, so a real STX inside the
                                        // rejected bytes can still start the next header.
                                        rx_data.TryDequeue(out b); rx_stage = 0; //Error occured dequeue
                                    }
                                }
                                else
                                {
                                    rx_data.TryDequeue(out b); rx_stage = 0; //Error occured dequeue
                                }
                            }
                            else
                            {
                                // Leaves rx_stage at 1 and ends the thread; the next Receive call
                                // starts a new one that keeps waiting for this body.
                                loopvar = false; //Stop Search. Count is behind data.
                            }
                            break;

                    }
                }
                else
                {
                    loopvar = false;
                }
            }
        }

        /// <summary>
        /// Bytes written: two 0xFF, STX, destination, a source byte of 0, flags, length, txframe,
        /// four zero bytes, the CRC of the eleven bytes after STX, the payload, its CRC, ETX and
        /// then 0xFF. That is data.Length + 20 bytes in all, or 23 for a 3-byte payload.
        /// </summary>
        public void SendIMSPacket(byte[] data,byte flags, byte destaddress)
        {
            //0  [0x02] - STX 
            //1 [0x(Dst)] - Destination
            //2 [0x(Src)] - Source
            //3 [0b0000XXXX] - Flags
            //4[0bAAAAAAAA] - Length
            //5[0b(a!=0)AAAAAAa] - Length
            //6[0bxxxxxxxx] - Frames
            //7[0b(a!=0)xxxxxxx] - Frames
            //8[0bxxxxxxxx] - Reserved|Past|Current|Future
            //9[0b(a!=0)xxxxxxxx] - Reserved|Reserved|Past|Current (Number of the currently sent frame)
            //10 [0bxxxxxxxx]
            //11 [0b(a!=0)xxxxxxxx]
            //12 [0bxxxxxxxx]
            //13 [0bxxxxxxxx] - Reserved
            //14 [0bxxxxxxxx] - C.R.C
            //15 [0bxxxxxxxx] - C.R.C 
            //16 -> Data
            //(Data.Length+16) - [0bxxxxxxxx] - C.R.C
            //(Data.Length+17) - [0bxxxxxxxx] - C.R.C
            //(Data.Length+18) - [0x03] - ETX
            //(Data.Length+19) - [0xxx] - XOR


            byte[] tmpdata = new byte[data.Length + 20];

            tmpdata[0] = 0xFF;
            tmpdata[1] = 0xFF;
            tmpdata[2] = 0x02;
            tmpdata[3] = destaddress;
            tmpdata[4] = 0;
            tmpdata[5] = flags;
            // Low byte first, where rx_IMS_Standard_Search reads it at offsets 4 and 5 from STX.
            tmpdata[6] = (byte)(data.Length);
            tmpdata[7] = (byte)(data.Length >> 8);
            tmpdata[8] = (byte)(txframe);
            tmpdata[9] = (byte)(txframe >> 8);
            // txframe counts sent packets and, being a ushort, returns to 0 after 65535 in the
            // default unchecked context.
            txframe++;
            int frametime = 0;
            tmpdata[10] = (byte)(frametime);
            tmpdata[11] = (byte)(frametime >> 8);
            tmpdata[12] = (byte)(frametime >> 16);
            tmpdata[13] = (byte)(frametime >> 24);

            ushort tmpcrc;
            tmpcrc = 0;
            // Covers offsets 1 to 11 from STX. The receiver adds the two CRC bytes written below
            // and expects 0.
            for (ushort loop0 = 3; loop0 < 14; loop0++)
            {
                tmpcrc = crc_ccitt_update(tmpcrc, tmpdata[loop0]);


            }
            tmpdata[14] = (byte)(tmpcrc);
            tmpdata[15] = (byte)(tmpcrc >> 8);

            for (ushort loop0 = 16; loop0 < data.Length + 16; loop0++)
                tmpdata[loop0] = data[loop0 - 16];

            tmpcrc = 0;
            // The payload CRC starts from 0 and covers only data, which the receiver checks
            // together with these two bytes.
            for (ushort loop0 = 0; loop0 < data.Length; loop0++)
            {
                tmpcrc = crc_ccitt_update(tmpcrc, data[loop0]);
            }
            tmpdata[data.Length + 16] = (byte)(tmpcrc);
            tmpdata[data.Length + 17] = (byte)(tmpcrc >> 8);

            tmpdata[data.Length + 18] = 0x03;

            tmpdata[data.Length + 19] = 0xFF;

            try
            {
                // A failed write raises nothing, so the packet is not sent, though txframe has
                // already advanced.
                SerialPort.Write(tmpdata, 0, tmpdata.Length);
            }
            catch (Exception)
            {
            }

        }

        public void SendIMSPacket(byte[] data, byte flags)
        {
            SendIMSPacket(data, flags, UnitAddress);
        }

        /// <summary>
        /// Byte-wise CRC-CCITT update on a 16-bit state, written the same way in both port types.
        /// Both sides start from 0 and append the result low byte first.
        /// </summary>
        public static ushort crc_ccitt_update(ushort crc, byte data)
        {
            data ^= (byte)(crc);
            data ^= (byte)(data << 4);

            return (ushort)((((data << 8) | (byte)(crc >> 8)) ^ (byte)(data >> 4))
                ^ (data<<3));
        }
    
    }

    /// <summary>
    /// Adds the destination and source bytes of a received header to the payload; the one-argument
    /// constructor leaves both at 0.
    /// </summary>
    public class NORVENORSerialDataEventArgs : SerialDataEventArgs
    {
        public byte DestinationAddress { get; set; }
        public byte SourceAddress { get; set; }

        public NORVENORSerialDataEventArgs(byte[] data) : base(data)
        { }

        public NORVENORSerialDataEventArgs(byte DestinationAddress, byte SourceAddress, byte[] data) : base(data)
        {
            this.DestinationAddress = DestinationAddress;
            this.SourceAddress = SourceAddress;
        }
    }

    /// <summary>
    /// Serial port for the frame of SendGALLATROPacket: STX, frame number, 16-bit length, header
    /// CRC, payload, payload CRC, ETX. The length counts every byte from STX to ETX. Failures go to
    /// ErrorOccurred rather than being thrown.
    /// </summary>
    public class GALLATROSerialPort : ImprovedSerialPort
    {
        public event EventHandler<SerialDataEventArgs> GALLATROPacketReceived;

        public override event EventHandler<SerialDataEventArgs> DataReceived;

        /// <summary>
        /// Codes passed: 0 when reading the port fails, 1 from a DataReceived handler, 2 from a
        /// GALLATROPacketReceived handler and 3 when writing fails.
        /// </summary>
        public event EventHandler<ErrorEventArgs> ErrorOccurred;

        private Thread PacketSearcherThread;

        /// <summary>
        /// Advances by one per sent packet and wraps from 255 to 0 in the default unchecked
        /// context.
        /// </summary>
        private byte tx_frame;

        /// <summary>
        /// Same staging as in NORVENORSerialPort, but here rx_length is the whole frame length from
        /// STX to ETX.
        /// </summary>
        protected ushort rx_stage;
        protected ushort rx_length;
        private byte rx_frame;
        protected ConcurrentQueue<byte> rx_data;

        /// <summary>
        /// Milliseconds the searcher waits with 5 or fewer queued bytes before its thread ends.
        /// </summary>
        private const uint ThreadTimeout = 1000;

        public GALLATROSerialPort():base()
        {
        }

        public GALLATROSerialPort(MonitorDevice monitordevice, int baudrate, StopBits stopbits, Parity parity, int databits) : base(monitordevice,baudrate,stopbits,parity,databits)
        {
        }

        protected override void Receive(object sender, SerialDataReceivedEventArgs e)
        {

            try
            {
                List<byte> rxdata = new List<byte>();

                if (rx_data == null) rx_data = new ConcurrentQueue<byte>();

                bool data_to_read;

                try
                {
                    // BytesToRead throws InvalidOperationException when the port is closed; this
                    // ends the read loop instead of reaching the outer catch.
                    data_to_read = (SerialPort.BytesToRead > 0);
                }
                catch (System.InvalidOperationException) { data_to_read = false; }

                while (data_to_read)
                {
                    byte newdata = (byte)SerialPort.ReadByte();
                    rx_data.Enqueue(newdata);

                    if (PacketSearcherThread?.IsAlive != true)
                    {
                        PacketSearcherThread = new Thread(GALLATRO_Packet_Search);
                        PacketSearcherThread.Start();
                    }

                    rxdata.Add(newdata);
                    if (rxdata.Count > 1000)
                    {
                        DataReceivedCall(rxdata.ToArray());
                        rxdata.Clear();
                    }

                    try
                    {
                        data_to_read = (SerialPort.BytesToRead > 0);
                    }
                    catch (System.InvalidOperationException) { data_to_read = false; }
                }

                if (rxdata.Count > 0)
                {
                    DataReceivedCall(rxdata.ToArray());
                    rxdata.Clear();
                }
            }
            catch (Exception ex)
            {
                ErrorOccurred?.Invoke(this, new ErrorEventArgs(ex.Message, 0, ex));
            }
        }

        /// <summary>
        /// Without this catch, a throwing handler would end the Receive loop through the outer
        /// catch as code 0. Here it becomes code 1 and reading goes on.
        /// </summary>
        private void DataReceivedCall(byte[] data)
        {
            try
            {
                DataReceived?.Invoke(this, new SerialDataEventArgs(data));
            }
            catch (Exception ex)
            {
                ErrorOccurred?.Invoke(this, new ErrorEventArgs(ex.Message, 1, ex));
            }
        }

        private void GALLATRO_Packet_Search()
        {
            byte b;

            byte loop0_crc;
            byte data0_crc;

            ushort tmp_crc;

            bool loopvar = true;

            // Marks the start of the idle period; reset on every pass that has more than 5 bytes
            // queued.
            uint t = (uint)Environment.TickCount;

            while (loopvar)
            {
                // Testing a header needs 6 bytes: STX, frame number, two length bytes and two CRC
                // bytes.
                if (rx_data.Count > 5)
                {
                    t = (uint)Environment.TickCount;
                    switch (rx_stage)
                    {
                        case 0:
                            if (rx_data.ElementAt(0) == 0x02)
                            {
                                tmp_crc = 0;
                                // The CRC over offsets 1 to 5 comes out 0 only when the header CRC
                                // matches the frame number and length.
                                for (loop0_crc = 1; loop0_crc < 6; loop0_crc++)
                                {
                                    data0_crc = rx_data.ElementAt(loop0_crc);
                                    tmp_crc = crc_ccitt_update(tmp_crc, data0_crc);
                                }
                                if (tmp_crc == 0)
                                {
                                    rx_frame = rx_data.ElementAt(1);
                                    // Frame length, low byte first, counting STX through ETX.
                                    rx_length = (ushort)((rx_data.ElementAt(2) + rx_data.ElementAt(3) * 256));
                                    // 9 is the size of a frame with no payload: STX, frame, 2
                                    // length, 2 header CRC, 2 payload CRC and ETX. Anything
                                    // shorter drops the STX.
                                    if (rx_length >= 3 + 6)
                                        rx_stage = 1;
                                    else
                                        rx_data.TryDequeue(out b);
                                }
                                else
                                {
                                    rx_data.TryDequeue(out b);
                                }
                            }
                            else
                            {
                                rx_data.TryDequeue(out b);
                            }
                            break;
                        case 1:
                            // Until rx_length bytes are queued, nothing changes and the loop
                            // checks again.
                            if (rx_data.Count >= rx_length)
                            {
                                // ETX is the last byte of the frame, so a 4-byte payload gives
                                // rx_length 13 and ETX at index 12.
                                if (rx_data.ElementAt(rx_length - 1) == 0x03)//ETX
                                {
                                    tmp_crc = 0; //Check CRC
                                    // Runs over frame number, length, header CRC, payload and
                                    // payload CRC, offsets 1 to rx_length - 2. After a valid
                                    // header and its CRC the state is already 0, the same start
                                    // value the payload CRC used, so a good frame ends at 0.
                                    for (ushort i = 1; i < rx_length - 1; i++)
                                    {
                                        byte loop2 = rx_data.ElementAt(i);
                                        tmp_crc = crc_ccitt_update(tmp_crc, loop2);
                                    }
                                    if (tmp_crc == 0)
                                    {
                                        // The payload is rx_length - 9 bytes starting at offset 6,
                                        // so rx_length 13 gives offsets 6 to 9.
                                        byte[] tmp_bytes = new byte[rx_length - 3 - 6];

                                        for (int loop1 = 0; loop1 < rx_length - 3 - 6; loop1++)
                                        {
                                            tmp_bytes[loop1] = rx_data.ElementAt(loop1 + 6);
                                        }//Copy Contents

                                        // Handlers run on the searcher thread, and their
                                        // exceptions go to ErrorOccurred as code 2.
                                        GALLATROPacketReceivedCall(tmp_bytes);

                                        for (int loop1 = 0; loop1 < rx_length; loop1++) rx_data.TryDequeue(out b); //Clear Contents
                                        rx_stage = 0;
                                    }
                                    else
                                    {
                                        // Drops only the STX and returns to header search, so a
                                        // later STX in these bytes can still be found.
                                        rx_data.TryDequeue(out b); rx_stage = 0; //Error occured dequeue
                                    }
                                }
                                else
                                {
                                    rx_data.TryDequeue(out b); rx_stage = 0; //Error occured dequeue
                                }
                            }
                            break;

                    }
                }
                else
                {
                    // Casting TickCount to uint and subtracting unsigned keeps the elapsed time
                    // correct when TickCount wraps from int.MaxValue to a negative value.
                    if (((uint)Environment.TickCount - t) > ThreadTimeout)
                    {
                        loopvar = false;
                    }
                    else
                    {
                        // Sleeping 1 ms while idle stops the thread from spinning until more bytes
                        // arrive or the timeout ends it.
                        Thread.Sleep(1);
                    }
                }
            }
        }

        private void GALLATROPacketReceivedCall(byte[] data)
        {
            try
            {
                GALLATROPacketReceived?.Invoke(this, new SerialDataEventArgs(data));
            }
            catch (Exception ex)
            {
                ErrorOccurred?.Invoke(this, new ErrorEventArgs(ex.Message, 2, ex));
            }
        }

        /// <summary>
        /// Frame written: two 0xFF, STX, tx_frame, a length of data.Length + 9 low byte first, the
        /// CRC of frame number and length, the payload, the CRC of the payload alone and ETX. For a
        /// 4-byte payload the length field is 13 and 15 bytes are written.
        /// </summary>
        public void SendGALLATROPacket(byte[] data)
        {
            //0  [0x02] - STX 
            //1 [0x(Frame Number)] - Frame Number
            //2 [0x(Xmit Length)] - Length-Low
            //3 [0x(Xmit Length)] - Length-High: Length-Low + Length-High * 256
            //4 [0x(Xmit LRC-Low)] - Xmit LRC CRC (1 - 5)
            //5 [0x(Xmit LRC-High)] - Xmit LRC CRC-High
            //6 - [0x(Host LRC-Low)] - Host LRC CRC-Low (6 - Xmit Length + 8)
            //7 - [0x(Host LRC-High)] - Host LRC CRC-High
            //8-Xmit Length-3 - Data
            //Xmit Length-2 - [0x(Host LRC-Low)] - Host LRC CRC-Low
            //Xmit Lenght-1 - [0x(Host LRC-High)] - Host LRC CRC-High
            //Xmit Length - [0x03] - ETX

            List<byte> tmpdata = new List<byte>();
            tmpdata.Add(0xFF);
            tmpdata.Add(0xFF); //Postamble
            tmpdata.Add(0x02); //STX
            tmpdata.Add(tx_frame++);
            tmpdata.Add((byte)(data.Length + 9));
            tmpdata.Add((byte)((data.Length + 9) >> 8));

            ushort tmp_lrc_crc = 0;

            // Index 3 skips the two 0xFF and STX, so the header CRC covers the frame number and
            // both length bytes.
            for (int i = 3; i < tmpdata.Count; i++)
            {
                tmp_lrc_crc = crc_ccitt_update(tmp_lrc_crc, tmpdata[i]);
            }

            tmpdata.Add((byte)(tmp_lrc_crc));
            tmpdata.Add((byte)(tmp_lrc_crc >> 8));

            for (int i = 0; i < data.Length; i++)
            {
                tmpdata.Add(data[i]);
            }

            tmp_lrc_crc = 0;
            // Index 8 is the first payload byte, so this CRC starts from 0 over the payload only.
            for (int i = 8; i < tmpdata.Count; i++)
            {
                tmp_lrc_crc = crc_ccitt_update(tmp_lrc_crc, tmpdata[i]);
            }

            tmpdata.Add((byte)(tmp_lrc_crc));
            tmpdata.Add((byte)(tmp_lrc_crc >> 8));

            tmpdata.Add(0x03); //ETX

            try
            {
                SerialPort.Write(tmpdata.ToArray(), 0, tmpdata.Count);
            }
            catch (Exception ex)
            {
                ErrorOccurred?.Invoke(this, new ErrorEventArgs(ex.Message, 3, ex));
            }
        }

        //Checksum from MCS-004A

        public static ushort crc_ccitt_update(ushort crc, byte data)
        {
            data ^= (byte)(crc);
            data ^= (byte)(data << 4);

            return (ushort)((((data << 8) | (byte)(crc >> 8)) ^ (byte)(data >> 4))
                ^ (data << 3));
        }

        public static byte xor_ccitt_update(byte xor, byte data)
        {

            return (byte)(xor ^ data);
        }
    }
}
