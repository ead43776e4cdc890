/*
 * Builds annotated C-style source text from a serialized message byte array: first a decoded
 * listing of the message fields, then the framed packets that would carry the whole array. The
 * constructor runs WriteCode once and stores the text in MessageCode, which raises PropertyChanged
 * through OnPropertyChanged. WriteCode walks the buffer with one running index, reading
 * length-prefixed name and text fields and optional scroll and flash blocks. It then appends
 * WriteEncoding's output. WriteEncoding wraps a header payload and data chunks of up to 200 bytes
 * with EncodeGALLATROPacket, whose fixed layout decides every offset it prints.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Scroll_Msg_Editor.Message_Code
{
    class MessageCodeViewModel : INotifyPropertyChanged
    {
        #region Properties

        private string _MessageCode;
        /// <summary>
        /// Holds the generated listing. The setter only notifies when the string actually differs,
        /// so assigning an equal value raises nothing.
        /// </summary>
        public string MessageCode
        {
            get { return _MessageCode; }
            set
            {
                if (_MessageCode != value)
                {
                    _MessageCode = value;
                    // Listeners match on this literal, so it has to change along with the property
                    // name.
                    OnPropertyChanged("MessageCode");
                }
            }
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Public Methods

        /// <summary>
        /// WriteCode reads offsets taken from the buffer without bounds checks, so an array shorter
        /// than the layout it describes throws IndexOutOfRangeException out of the constructor.
        /// </summary>
        public MessageCodeViewModel(byte[] MessageData)
        {
            // Nothing can have subscribed yet, so this notification reaches no one; the
            // null-conditional invoke in OnPropertyChanged keeps that from throwing.
            MessageCode = WriteCode(MessageData);
        }

        #endregion

        #region Private Methods

        private void OnPropertyChanged(string Property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Property));
        }

        #endregion

        #region Write Code Function
        /// <summary>
        /// Expected layout: bytes 0-1 are the total length, little-endian; byte 2 is the name
        /// length, followed by the name bytes; then the sub-message count byte, then one
        /// variable-length record per sub-message.
        /// </summary>
        private string WriteCode(byte[] data)
        {
            string CodeText = "";
            int index = 0;
            int i = 0;

            CodeText += "//*****************************************************\n";
            CodeText += "//******************* MESSAGE **********************\n\n";
            // Low byte first. For example, 0x2C, 0x01 gives 44 + 256 = 300. The value is only
            // printed and never used to limit reading.
            int len = (data[0] + (data[1] << 8));
            CodeText += "0x" + data[0].ToString("X2") + ",\t";
            CodeText += "0x" + data[1].ToString("X2") + ",\t";
            CodeText += "\t //Message Length = " + len.ToString();
            CodeText += String.Format("\n\n //*****{0}*****\n", "Message Name");
            CodeText += "0x" + data[2].ToString("X2") + ",\t";
            CodeText += "\t\t //Name Length = " + data[2].ToString() + "\n";

            string nameText = GetEncodingString(data, 3, data[2]);

            // i counts the bytes on the current output line and breaks the line after every tenth
            // byte.
            for (int j = 0; j < data[2]; j++)
            {
                CodeText += "0x" + data[j + 3].ToString("X2") + ",\t";
                i++;

                if (i == 10)
                {
                    i = 0;
                    CodeText += "\n";
                }
            }
            CodeText += "\t\t //Name = " + nameText + "\n";
            // Skips the two length bytes, the name-length byte and the name. A 5-byte name puts
            // index at 8, which is the sub-message count byte.
            index = data[2] + 3;
            byte subMessageCount = data[index++];
            CodeText += "\n0x" + subMessageCount.ToString("X2") + ",\t";
            CodeText += "\t\t //SubMessage Count = " + subMessageCount.ToString() + "\n";
            // Each record holds a text length, the text, four one-byte settings, a scroll flag
            // with an optional 6-byte block, a flash flag with an optional 4-byte block, and a
            // 2-byte display time. index ends just past the display time, where the next record
            // begins.
            for (int j = 0; j < subMessageCount; j++)
            {
                CodeText += "\n //*****SubMessage " + (j + 1).ToString() + "*****\n";
                CodeText += "\n //Text\n";
                byte textLength = data[index++];
                CodeText += "0x" + textLength.ToString("X2") + ",\t";
                CodeText += "\t\t //Text Length = " + textLength.ToString() + "\n";

                string messageText = GetEncodingString(data, index, textLength);

                // Resets the line counter so each text starts a fresh run of ten bytes.
                i = 0;
                for (int k = 0; k < textLength; k++)
                {
                    CodeText += "0x" + data[k + index].ToString("X2") + ",\t";
                    i++;

                    if (i == 10)
                    {
                        i = 0;
                        CodeText += "\n";
                    }
                }
                CodeText += "\t\t //Text = " + messageText + "\n";

                // The loop above reads through k + index without moving index, so the text is
                // skipped here.
                index += textLength;

                // This line reads the byte without advancing; the next line reads the same byte
                // with index++ and then moves on.
                CodeText += "0x" + data[index].ToString("X2") + ",\t";
                CodeText += "\t\t //Font = " + data[index++].ToString() + "\n";

                CodeText += "0x" + data[index].ToString("X2") + ",\t";
                CodeText += "\t\t //Underline = " + data[index++].ToString() + "\n";

                CodeText += "0x" + data[index].ToString("X2") + ",\t";
                CodeText += "\t\t //Horizontal Alignment = " + data[index++].ToString() + "\n";

                CodeText += "0x" + data[index].ToString("X2") + ",\t";
                CodeText += "\t\t //Vertical Alignment = " + data[index++].ToString() + "\n";

                byte scrollBool = data[index++];
                CodeText += "\n //Scroll\n";
                CodeText += "0x" + scrollBool.ToString("X2") + ",\t";
                CodeText += "\t\t //Scroll " + (scrollBool > 0 ? "Enabled" : "Disabled") + "\n";
                // The six scroll bytes (direction, 2-byte period, settings, horizontal and
                // vertical space) exist only when the flag is nonzero. A disabled record is six
                // bytes shorter.
                if (scrollBool > 0)
                {

                    CodeText += "0x" + data[index].ToString("X2") + ",\t";
                    CodeText += "\t\t //Direction = " + data[index++].ToString() + "\n";

                    CodeText += "0x" + data[index].ToString("X2") + ",\t";
                    CodeText += "0x" + data[index + 1].ToString("X2") + ",\t";
                    // C# evaluates operands left to right, so the first index++ yields the low
                    // byte and the second yields the high byte. For example, 0xE8, 0x03 gives 232
                    // + 768 = 1000 ms.
                    CodeText += "\t //Period = " + ((data[index++]) + (data[index++] << 8)).ToString() + "ms\n";

                    CodeText += "0x" + data[index].ToString("X2") + ",\t";
                    CodeText += "\t\t //Settings = " + data[index++].ToString() + "\n";

                    CodeText += "0x" + data[index].ToString("X2") + ",\t";
                    CodeText += "\t\t //Horizontal Space = " + data[index++].ToString() + "\n";

                    CodeText += "0x" + data[index].ToString("X2") + ",\t";
                    CodeText += "\t\t //Vertical Space = " + data[index++].ToString() + "\n";
                }

                byte flashBool = data[index++];
                CodeText += "\n //Flash\n";
                CodeText += "0x" + flashBool.ToString("X2") + ",\t";
                CodeText += "\t\t //Flash " + (flashBool > 0 ? "Enabled" : "Disabled") + "\n";
                // The four bytes for ON and OFF time are read only when flash is enabled.
                if (flashBool > 0)
                {
                    CodeText += "0x" + data[index].ToString("X2") + ",\t";
                    CodeText += "0x" + data[index + 1].ToString("X2") + ",\t";
                    CodeText += "\t //ON Time = " + ((data[index++]) + (data[index++] << 8)).ToString() + "ms\n";

                    CodeText += "0x" + data[index].ToString("X2") + ",\t";
                    CodeText += "0x" + data[index + 1].ToString("X2") + ",\t";
                    CodeText += "\t //OFF Time = " + ((data[index++]) + (data[index++] << 8)).ToString() + "ms\n";
                }

                CodeText += "\n //Sub Message Settings\n";
                CodeText += "0x" + data[index].ToString("X2") + ",\t";
                CodeText += "0x" + data[index + 1].ToString("X2") + ",\t";
                // Display time is always present. It closes the record, and both increments leave
                // index on the next record.
                CodeText += "\t //Display Time = " + ((data[index++]) + (data[index++] << 8)).ToString() + "ms\n";
            }

            // Encodes the whole input array, not the length stored in bytes 0-1.
            CodeText += WriteEncoding(data);

            return CodeText;
        }
        #endregion


        #region Write Encoding Packets
        /// <summary>
        /// Offsets printed below follow EncodeGALLATROPacket: 0-1 padding, 2 start, 3 frame, 4-5
        /// length, 6-7 header CRC, payload from 8, and the last five bytes are the payload CRC, end
        /// and padding.
        /// </summary>
        private string WriteEncoding(byte[] data)
        {
            string CodeText = "";
            CodeText += "\n\n\n//*****************************************************\n";
            CodeText += "//******************* ENCODING *********************\n";

            CodeText += "\n\n//***** Header Packet *****\n";
            // Header payload is msg_hdrrx (0x36), 0x01, then the total data length, little-endian;
            // only its low 16 bits are kept.
            byte[] packet = new byte[] { (byte)Main_View.pkt.msg_hdrrx , 0x01, (byte)data.Length, (byte)(data.Length >> 8) };
            byte[] encodePacket = EncodeGALLATROPacket(packet, 0x00);
            CodeText += "0x" + encodePacket[0].ToString("X2") + ",\t";
            CodeText += "0x" + encodePacket[1].ToString("X2") + ",\t";
            CodeText += "\t //Padding\n";

            CodeText += "0x" + encodePacket[2].ToString("X2") + ",\t";
            CodeText += "\t\t //Start of Packet\n";

            CodeText += "0x" + encodePacket[3].ToString("X2") + ",\t";
            CodeText += "\t\t //Frame\n";

            CodeText += "0x" + encodePacket[4].ToString("X2") + ",\t";
            CodeText += "0x" + encodePacket[5].ToString("X2") + ",\t";
            // The length is the payload length plus 9, which spans start through end without the
            // four padding bytes. The 4-byte header payload gives 13.
            CodeText += "\t //Length = " + ((encodePacket[4]) + (encodePacket[5] << 8)).ToString() + "\n";

            CodeText += "0x" + encodePacket[6].ToString("X2") + ",\t";
            CodeText += "0x" + encodePacket[7].ToString("X2") + ",\t";
            CodeText += "\t //CRC = " + ((encodePacket[6]) + (encodePacket[7] << 8)).ToString() + "\n";

            CodeText += "\n//Payload\n";
            CodeText += "0x" + encodePacket[8].ToString("X2") + ",\t";
            CodeText += "\t\t //pktMessageHdr\n";

            CodeText += "0x" + encodePacket[9].ToString("X2") + ",\t";
            CodeText += "\t\t //Version\n";

            // These are the low 16 bits of the input array length, taken from the header payload.
            CodeText += "0x" + encodePacket[10].ToString("X2") + ",\t";
            CodeText += "0x" + encodePacket[11].ToString("X2") + ",\t";
            CodeText += "\t //Length = " + ((encodePacket[10]) + (encodePacket[11] << 8)).ToString() + "\n\n";

            // Counted from the end because the payload length varies; Length-5 and Length-4 are
            // the payload CRC, low byte first.
            CodeText += "0x" + encodePacket[encodePacket.Length-5].ToString("X2") + ",\t";
            CodeText += "0x" + encodePacket[encodePacket.Length-4].ToString("X2") + ",\t";
            CodeText += "\t //CRC = " + ((encodePacket[encodePacket.Length - 5]) + (encodePacket[encodePacket.Length - 4] << 8)).ToString() + "\n";

            CodeText += "0x" + encodePacket[encodePacket.Length-3].ToString("X2") + ",\t";
            CodeText += "\t\t //End of Packet\n";

            CodeText += "0x" + encodePacket[encodePacket.Length-2].ToString("X2") + ",\t";
            CodeText += "0x" + encodePacket[encodePacket.Length-1].ToString("X2") + ",\t";
            CodeText += "\t //Padding\n";


            // Sequence number carried in each data payload. As a byte it wraps to 0 after 255.
            byte index2 = 0x00;
            int index = 0;
            int temp = 0;
            // An empty array produces no data packets, only the header.
            while (index < data.Length)
            {
                // Chunks are at most 200 bytes, and the last one takes whatever is left.
                temp = 200;
                if (temp > (data.Length - index))
                {
                    temp = data.Length - index;
                }

                packet = new byte[temp + 2];
                // Data payload is msg_datarx (0x37), the packet sequence number, then the chunk.
                // E.g. 450 bytes go out as chunks of 200, 200 and 50, numbered 0, 1 and 2.
                packet[0] = (byte)Main_View.pkt.msg_datarx;
                packet[1] = index2;
                Array.Copy(data, index, packet, 2, temp);
                encodePacket = EncodeGALLATROPacket(packet, 0x00);

                index += temp;
                // Incremented after encoding, so the payload carries the 0-based number while the
                // heading printed below shows it 1-based.
                index2++;

                CodeText += "\n\n//***** Data Packet " + index2.ToString() + " *****\n";
                CodeText += "0x" + encodePacket[0].ToString("X2") + ",\t";
                CodeText += "0x" + encodePacket[1].ToString("X2") + ",\t";
                CodeText += "\t //Padding\n";

                CodeText += "0x" + encodePacket[2].ToString("X2") + ",\t";
                CodeText += "\t\t //Start of Packet\n";

                CodeText += "0x" + encodePacket[3].ToString("X2") + ",\t";
                CodeText += "\t\t //Frame\n";

                CodeText += "0x" + encodePacket[4].ToString("X2") + ",\t";
                CodeText += "0x" + encodePacket[5].ToString("X2") + ",\t";
                CodeText += "\t //Length = " + ((encodePacket[4]) + (encodePacket[5] << 8)).ToString() + "\n";

                CodeText += "0x" + encodePacket[6].ToString("X2") + ",\t";
                CodeText += "0x" + encodePacket[7].ToString("X2") + ",\t";
                CodeText += "\t //CRC = " + ((encodePacket[6]) + (encodePacket[7] << 8)).ToString() + "\n";

                CodeText += "\n//Payload\n";
                CodeText += "0x" + encodePacket[8].ToString("X2") + ",\t";
                CodeText += "\t\t //pktMessageData\n";
                CodeText += "0x" + encodePacket[9].ToString("X2") + ",\t";
                CodeText += "\t\t //Frame\n";
                // i wraps the output every ten bytes. dataPrint makes the Message Data label
                // appear once, at the end of the first full line.
                int i = 0;
                bool dataPrint = false;
                // The chunk starts at offset 10, after the 8-byte header, msg_datarx and the
                // sequence number.
                for (int k = 10; k < encodePacket.Length-5; k++)
                {
                    CodeText += "0x" + encodePacket[k].ToString("X2") + ",\t";
                    i++;

                    if (i == 10)
                    {
                        i = 0;

                        if (!dataPrint)
                        {
                            CodeText += "\t\t//Message Data";
                            dataPrint = true;
                        }

                        CodeText += "\n";
                    }
                }

                // A chunk of fewer than ten bytes never fills a line, so the label is added here
                // instead.
                if (!dataPrint)
                {
                    CodeText += "\t\t//Message Data\n";
                    dataPrint = true;
                }
                CodeText += "\n";
                CodeText += "\n";

                CodeText += "0x" + encodePacket[encodePacket.Length - 5].ToString("X2") + ",\t";
                CodeText += "0x" + encodePacket[encodePacket.Length - 4].ToString("X2") + ",\t";
                CodeText += "\t //CRC = " + ((encodePacket[encodePacket.Length - 5]) + (encodePacket[encodePacket.Length - 4] << 8)).ToString() + "\n";

                CodeText += "0x" + encodePacket[encodePacket.Length - 3].ToString("X2") + ",\t";
                CodeText += "\t\t //End of Packet\n";

                CodeText += "0x" + encodePacket[encodePacket.Length - 2].ToString("X2") + ",\t";
                CodeText += "0x" + encodePacket[encodePacket.Length - 1].ToString("X2") + ",\t";
                CodeText += "\t //Padding\n";
            }

            return CodeText;
        }
        #endregion


        #region Encoding Tools
        /// <summary>
        /// Wraps a payload as 2 padding bytes, the start byte, frame, length, header CRC, payload,
        /// payload CRC, end byte and 2 padding bytes. The packet is always 13 bytes longer than the
        /// payload.
        /// </summary>
        public byte[] EncodeGALLATROPacket(byte[] data, byte frame)
        {
            ushort crc;
            List<byte> packet = new List<byte>();
            packet.Add(0xFF);
            packet.Add(0xFF);
            packet.Add(0x02);
            packet.Add(frame);
            // Only the low 16 bits of payload length + 9 are kept. A 202-byte data payload (200
            // chunk + 2) gives 211, stored as 0xD3, 0x00.
            packet.Add((byte)(data.Length + 9));
            packet.Add((byte)((data.Length + 9) >> 8));
            crc = 0;
            // Starting at 3 skips the padding and start byte, so this CRC covers only the frame
            // and the two length bytes. It starts from 0 and is stored low byte first.
            for (int i = 3; i < packet.Count; i++)
            {
                crc = SerialPortTools.GALLATROSerialPort.crc_ccitt_update(crc, packet[i]);
            }

            packet.Add((byte)crc);
            packet.Add((byte)(crc >> 8));

            for (int i = 0; i < data.Length; i++)
            {
                packet.Add(data[i]);
            }

            crc = 0;
            // Starting at 8 skips the header and its CRC, so this second CRC covers the payload
            // bytes alone.
            for (int i = 8; i < packet.Count; i++)
            {
                crc = SerialPortTools.GALLATROSerialPort.crc_ccitt_update(crc, packet[i]);
            }

            packet.Add((byte)crc);
            packet.Add((byte)(crc >> 8));
            packet.Add(0x03);
            packet.Add(0xFF);
            packet.Add(0xFF);

            return packet.ToArray();
        }

        /// <summary>
        /// Decodes a byte range as ISO-8859-15 and shows each 0x7F byte as '■'. The positions are
        /// recorded first, then overwritten in the decoded characters.
        /// </summary>
        private string GetEncodingString(byte[] data, int index, int length)
        {
            Dictionary<int, char> specialChars = new Dictionary<int, char>();
            for (int k = 0; k < length; k++)
            {
                if (data[index + k] == (byte)(0x7F))
                {
                    specialChars.Add(k, '■');
                }
            }

            // This single-byte encoding yields one character per byte, which is why the byte
            // offset k can index the char array directly.
            char[] temp = Encoding.GetEncoding("iso-8859-15").GetChars(data, index, length);
            foreach (var item in specialChars)
            {
                temp[item.Key] = item.Value;
            }

            return new string(temp);
        }


        #endregion
    }
}
