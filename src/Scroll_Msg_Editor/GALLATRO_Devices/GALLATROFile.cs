/*
 * Wraps a payload in a framed, checksummed container and unwraps it again. Setting Data encodes a
 * fresh frame stamped with the current time; setting Encoded checks both checksums and extracts
 * the payload, filling Version, Flags, Length, Date and Time from the header. The frame is a
 * 25-byte header (length, version, flags, 8-byte Unix time, nine 0xFF bytes, header CRC), then the
 * payload, then a 2-byte payload CRC.
 */
using System;

namespace Scroll_Msg_Editor.GALLATRO_Devices
{
    class GALLATROFile
    {
        [Flags]
        public enum Options
        {
            /// <summary>
            /// The same bit that Decode ORs into the flags byte.
            /// </summary>
            FirstProgram = 0x01
        }

        public byte Version
        {
            get;
            private set;
        }
        public byte Flags
        {
            get;
            private set;
        }
        public int Length
        {
            get;
            private set;
        }
        public string Date
        {
            get;
            private set;
        }
        public string Time
        {
            get;
            private set;
        }

        /// <summary>
        /// Both fields are public, so writing them directly skips the encode and decode that the
        /// properties keep in step.
        /// </summary>
        public byte[] _Encoded;
        public byte[] _Data;

        public byte[] Encoded
        {
            get { return _Encoded; }
            set
            {
                // Compares references, so assigning the same array again after changing its
                // contents does not decode again. Decode runs before the store, so if it throws,
                // both fields keep their old values.
                if (_Encoded != value)
                {
                    _Data = Decode(value);
                    _Encoded = value;
                }

            }
        }
        public byte[] Data
        {
            get { return _Data; }
            set
            {
                // Encode also refreshes Length, Date and Time, while Version and Flags keep
                // whatever the last decode left.
                if (_Data != value)
                {
                    _Data = value;
                    _Encoded = Encode(_Data);

                }
            }
        }

        public GALLATROFile()
        { }

        private byte[] Encode(byte[] data)
        {

            // Example: a 10-byte payload gives a 37-byte frame, with the payload at 25 to 34 and
            // its CRC at 35 and 36.
            Length = data.Length + 27;
            // Formatted in the current culture.
            Date = DateTime.Now.ToString("dd MMM yyyy");
            Time = DateTime.Now.ToString("HH:mm:ss");
            long uts = DateTimeOffset.Now.ToUnixTimeSeconds();
            byte[] rtn = new byte[Length];
            rtn[0] = (byte)(Length);
            rtn[1] = (byte)(Length >> 8);
            rtn[2] = (byte)(Length >> 16);
            rtn[3] = (byte)(Length >> 24);
            rtn[4] = 1;
            rtn[5] = 1;
            for (int i = 0; i < 8; i++)
            {
                rtn[6 + i] = (byte)(uts >> (8 * i));
            }
            for (int i = 14; i < 14 + 9; i++)
            {
                rtn[i] = 0xff;
            }

            ushort crc = new ushort();
            for (int i = 0; i < 23; i++)
            {
                crc = SerialPortTools.GALLATROSerialPort.crc_ccitt_update(crc, rtn[i]);
            }
            rtn[23] = (byte)(crc);
            rtn[24] = (byte)(crc >> 8);
            Array.Copy(data, 0, rtn, 25, data.Length);
            crc = 0;
            for (int i = 0; i < data.Length; i++)
            {
                crc = SerialPortTools.GALLATROSerialPort.crc_ccitt_update(crc, data[i]);
            }
            rtn[Length - 2] = (byte)(crc);
            rtn[Length - 1] = (byte)(crc >> 8);

            return rtn;
        }

        private byte[] Decode(byte[] data)
        {
            // This changes the caller's array in place, before the header checksum is taken.
            data[5] |= 1; //Known to be OK

            ushort crc = new ushort();
            // Running the CRC over the 23 header bytes and their stored CRC yields 0 when the
            // header is intact; the same holds for the payload with its trailing CRC.
            for (int i = 0; i < 25; i++)
            {
                crc = SerialPortTools.GALLATROSerialPort.crc_ccitt_update(crc, data[i]);
            }
            if (crc != 0)
            {
                throw (new ArgumentException("Checksum failure"));

            }

            crc = 0;
            for (int i = 25; i < data.Length; i++)
            {
                crc = SerialPortTools.GALLATROSerialPort.crc_ccitt_update(crc, data[i]);
            }
            if (crc != 0)
            {
                throw (new ArgumentException("Checksum failure"));
            }
            Version = data[4];
            Flags = data[5];
            Length = data[0] + (data[1] << 8) + (data[2] << 16) + (data[3] << 24);
            long uts = 0;
            for (int i = 0; i < 8; i++)
            {
                uts += data[6 + i] << (8 * i);
            }

            Date = DateTimeOffset.FromUnixTimeSeconds(uts).LocalDateTime.ToString("dd MMM yyyy");
            Time = DateTimeOffset.FromUnixTimeSeconds(uts).LocalDateTime.ToString("HH:mm:ss");

            // Input must be at least 27 bytes, and the payload length comes from the array size,
            // not from the stored Length.
            byte[] rtn = new byte[data.Length - 27];
            Array.Copy(data, 25, rtn, 0, rtn.Length);
            return rtn;

        }

        
    }





}
