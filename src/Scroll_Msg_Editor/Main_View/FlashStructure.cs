using Scroll_Msg_Editor.GALLATRO_Devices;

namespace Scroll_Msg_Editor.Main_View
{
    /// <summary>
    /// Helper for wrapping binary payloads in the device's flash structure frames.
    /// </summary>
    class FlashStructure
    {
        /// <summary>
        /// Identifies the type of structure / payload enclosed in a wrapped block.
        /// </summary>
        public enum Type
        {
            /// <summary>No specific structure.</summary>
            None = 0x00,
            /// <summary>Message database payload.</summary>
            MessageFile = 0x01,
            /// <summary>MCS G4 settings payload.</summary>
            MCS_G4 = 0x02,
            /// <summary>MCS Matrix settings payload.</summary>
            MCS_Matrix = 0x03,
        }

        /// <summary>
        /// Wraps the provided <paramref name="data"/> bytes into a flash structure block containing:
        /// [Type][Total Length (uint32)] + original data + CRC (2 bytes, little-endian) computed over header + data.
        /// </summary>
        /// <param name="data">Raw data payload to wrap.</param>
        /// <param name="type">Structure type indicating content classification.</param>
        /// <returns>Byte array representing the wrapped flash structure.</returns>
        public static byte[] GetFlashStructureBlock(byte[] data, FlashStructure.Type type)
        {
            // 1 byte type + 4 bytes length + 2 bytes CRC
            var tempStructure = new byte[data.Length + 1 + 4 + 2];
            tempStructure[0] = (byte)type;
            // The stored length counts the whole block: type byte, 4 length bytes, payload and 2
            // CRC bytes, written little-endian. A 10-byte payload gives 17, stored as 11 00 00 00
            // in hex. An empty payload still yields a 7-byte block.
            tempStructure[1] = (byte)tempStructure.Length;
            tempStructure[2] = (byte)(tempStructure.Length >> 8);
            tempStructure[3] = (byte)(tempStructure.Length >> 16);
            tempStructure[4] = (byte)(tempStructure.Length >> 24);
            // The payload begins at offset 5, right after the header, so changing the header size
            // moves the payload.
            System.Array.Copy(data, 0, tempStructure, 5, data.Length);

            // Compute CRC over all bytes except the CRC fields themselves
            ushort tempCrc = 0x0000;
            // The loop stops two bytes short, so the CRC slots themselves, still zero, are left
            // out. The running value starts from 0x0000.
            for (int cnt = 0; cnt < tempStructure.Length - 2; cnt++)
            {
                tempCrc = FirmwareDatas.crc_ccitt_update(tempCrc, tempStructure[cnt]);
            }

            // Append little-endian CRC
            tempStructure[tempStructure.Length - 2] = (byte)tempCrc;
            // The CRC is stored low byte first, in the last two bytes of the block.
            tempStructure[tempStructure.Length - 1] = (byte)(tempCrc >> 8);

            return (tempStructure);
        }

        /// <summary>
        /// Appends a wrapped flash structure block for <paramref name="appenddata"/> to an existing buffer.
        /// </summary>
        /// <param name="data">Destination buffer containing previously appended blocks.</param>
        /// <param name="appenddata">New raw payload to wrap and append.</param>
        /// <param name="type">Structure type for the new block.</param>
        /// <returns>A new concatenated byte array including the appended block.</returns>
        public static byte[] AppendFlashStructureBlock(byte[] data, byte[] appenddata, FlashStructure.Type type)
        {
            // Each block carries its own length and CRC, so blocks are simply concatenated. The
            // existing buffer is copied unchanged ahead of the new block, and every append
            // allocates and copies the whole buffer again.
            var temp = GetFlashStructureBlock(appenddata, type);
            var tempFile = new byte[data.Length + temp.Length];
            System.Array.Copy(data, 0, tempFile, 0, data.Length);
            System.Array.Copy(temp, 0, tempFile, data.Length, temp.Length);
            return (tempFile);
        }

    }
}
