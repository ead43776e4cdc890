/*
 * Finds the newest firmware image for each supported device family in a Firmware folder beside the
 * executable, packs it into one byte image, and answers which version a device should have. On
 * first use of FirmwareDatas, the static FirmwareUpgrades list is filled by Build, which picks one
 * file per search pattern by version and hands its path to setup_flash. setup_flash loads the eHex
 * lines, splits them into flash regions, and lays out a checksummed header followed by the region
 * bytes. IsLatestFirmware and GetLatestFirmware then look up that list by product code.
 */
using Scroll_Msg_Editor.Main_View;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Scroll_Msg_Editor.GALLATRO_Devices
{
    class FirmwareDatas
    {

        /// <summary>
        /// One search pattern per device family, and Build keeps at most one firmware per pattern.
        /// This field must stay above FirmwareUpgrades, because static initializers run in text
        /// order and Build reads it.
        /// </summary>
        private static string[] FirmwareSearch = { "GALLATRO2_MCS-G4*.eHex",
                                                    "GALLATRO2_MCS-MATRIX*.eHex"};

        /// <summary>
        /// Built once, when the class is first touched, so files added to the folder later are not
        /// seen until the program restarts.
        /// </summary>
        public static List<FirmwareData> FirmwareUpgrades = new List<FirmwareData>(Build());
        /// <summary>
        /// Returns the header plus region data, or null when the file does not load or no region
        /// holds data; SrcInfo is null only when the load itself fails.
        /// </summary>
        private static byte[] setup_flash(string FirmwareFile, out eHex.SourceInfo SrcInfo)
        {
            byte[] rtn = null;
            eHex.FlashLines lines = new eHex.FlashLines(524288);

            // Eight regions, matching the eight 6-byte slots in the header.
            eHex.FlashRegion[] FR = new eHex.FlashRegion[8];
            for (byte i = 0; i < 8; i++)
            {
                FR[i] = new eHex.FlashRegion();
            }

            eHex.SourceInfo src = eHex.load_ehex(Path.GetFileNameWithoutExtension(FirmwareFile), File.ReadAllLines(FirmwareFile), ref lines, 0x4000, 0x37fff);
            if (src != null)
            {
                eHex.allocate_regions(lines, FR, (32 * 1024));
                if (FR != null)
                {
                    uint DataLen = 0;
                    for (byte i = 0; i < FR.Length; i++)
                    {
                        // Regions starting below 0x6000 are blanked to zero length, so they are
                        // neither counted nor copied, though their empty slot is still written.
                        if (FR[i].Start < 0x6000)
                        {
                            FR[i].Start = 0;
                            FR[i].End = 0;
                        }
                        if (FR[i].Start != FR[i].End)
                        {
                            DataLen += FR[i].End - FR[i].Start;
                        }
                    }
                    if (DataLen > 0)
                    {
                        // Adds 56 header bytes and a 2-byte trailing checksum. For example, one
                        // region from 0x6000 to 0x6100 gives 256 data bytes and a 314-byte image,
                        // with data at 56 to 311 and the checksum at 312 and 313.
                        DataLen += 4 + 54;
                        rtn = new byte[DataLen];
                        rtn[0] = src.App.Client;     // Client Code
                        rtn[1] = src.App.Product;      // Product Code
                        rtn[2] = src.App.Minor;           // Minor Version
                        rtn[3] = src.App.Major;           // Major Version
                        rtn[4] = src.PriBoot.Client;     // Client Code
                        rtn[5] = src.PriBoot.Product;      // Product Code
                        // Region bytes go after the 54 header bytes and the 2-byte header
                        // checksum, in region order.
                        uint index = 56;
                        for (byte i = 0; i < FR.Length; i++)
                        {
                            // Each slot holds Start then End as 24-bit little-endian values, and a
                            // blanked region writes six zero bytes. Slot i occupies bytes 6+6i to
                            // 11+6i, so the last slot ends at byte 53.
                            rtn[6 + (i * 6) + 0] = (byte)FR[i].Start;
                            rtn[6 + (i * 6) + 1] = (byte)(FR[i].Start >> 8);
                            rtn[6 + (i * 6) + 2] = (byte)(FR[i].Start >> 16);
                            rtn[6 + (i * 6) + 3] = (byte)FR[i].End;
                            rtn[6 + (i * 6) + 4] = (byte)(FR[i].End >> 8);
                            rtn[6 + (i * 6) + 5] = (byte)(FR[i].End >> 16);

                            if (FR[i].Start != FR[i].End)
                            {
                                // End is exclusive.
                                for (uint j = FR[i].Start; j < FR[i].End; j++)
                                {
                                    rtn[index++] = lines.data[j];
                                }
                            }
                        }
                        ushort crc = new ushort();
                        // The header checksum covers bytes 0 to 53 and is stored low byte first.
                        for (uint i = 0; i < 54; i++)
                        {
                            crc = crc_ccitt_update(crc, rtn[i]);
                        }
                        rtn[54] = (byte)crc;
                        rtn[55] = (byte)(crc >> 8);

                        crc = 0;
                        // The data checksum covers everything from 56 up to the trailer and is
                        // stored low byte first in the last two bytes.
                        for (uint i = 56; i < rtn.Length - 2; i++)
                        {
                            crc = crc_ccitt_update(crc, rtn[i]);
                        }
                        rtn[rtn.Length - 2] = (byte)crc;
                        rtn[rtn.Length - 1] = (byte)(crc >> 8);

                    }
                    else
                    {
                        rtn = null;
                    }

                }
                SrcInfo = src;
                return rtn;
            }
            SrcInfo = null;
            return null;
        }

        /// <summary>
        /// For each pattern, reads every matching file's source info and keeps the one with the
        /// highest App.Version; on equal versions the first file listed stays, since the comparison
        /// is strict.
        /// </summary>
        private static List<FirmwareData> Build()
        {
            List<FirmwareData> _firmwares = new List<FirmwareData>();

            string FirmwareFolder = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Files");
            FirmwareFolder = Path.Combine(FirmwareFolder, "Firmware");
            if (Directory.Exists(FirmwareFolder))
            {
                for (int i = 0; i < FirmwareSearch.Length; i++)
                {

                    string[] fs = Directory.GetFiles(FirmwareFolder, FirmwareSearch[i], SearchOption.TopDirectoryOnly);
                    eHex.SourceInfo _MaxVersion = null;
                    eHex.SourceInfo[] temp = new eHex.SourceInfo[fs.Length];
                    for (int j = 0; j < fs.Length; j++)
                    {
                        temp[j] = eHex.load_si(fs[j]);
                        if (_MaxVersion == null || _MaxVersion.App.Version < temp[j].App.Version)
                        {
                            _MaxVersion = temp[j];
                        }
                    }

                    if (_MaxVersion != null) // found one to use
                    {
                        // The file is found again by Description plus ".eHex", so this works only
                        // when Description equals the file's name without extension.
                        string p = Path.Combine(FirmwareFolder, _MaxVersion.Description + ".eHex");
                        eHex.SourceInfo SrcInfo;
                        FirmwareData Temp = new FirmwareData();
                        // A file that loads but has no region data still gets an entry, with Data
                        // null.
                        Temp.Data = setup_flash(p, out SrcInfo);
                        // A file that does not load is left out.
                        if (SrcInfo == null)
                            continue;
                        // Date and Time are written as "Mmm dd yyyy" and "hh:mm:ss" with English
                        // month names, so they are read in the invariant culture, whatever the
                        // machine's.
                        Temp.Firmware = new Scroll_Msg_Editor.Main_View.Firmware(new ProductCode(SrcInfo.App.Product, SrcInfo.App.Client), new Scroll_Msg_Editor.Main_View.Version(SrcInfo.App.Major, SrcInfo.App.Minor), Convert.ToDateTime(SrcInfo.App.Date + " " + SrcInfo.App.Time, CultureInfo.InvariantCulture));
                        Temp.FileName = p;
                        _firmwares.Add(Temp);
                    }


                }



            }
            return _firmwares;
        }

        /// <summary>
        /// Single throws when no entry or more than one entry matches, and the catch then reports
        /// the device as up to date.
        /// </summary>
        public static bool IsLatestFirmware(ProductCode device, Scroll_Msg_Editor.Main_View.Version Version)
        {
            try
            {
                FirmwareData Latest = FirmwareUpgrades.Single(x => x.Firmware.ProductCode == device);
                return Version >= Latest.Firmware.Version;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Returns null when no entry or several entries match the product code, and also when the
        /// matching entry has no data.
        /// </summary>
        public static byte[] GetLatestFirmware(ProductCode device)
        {
            try
            {
                FirmwareData Latest = FirmwareUpgrades.Single(x => x.Firmware.ProductCode == device);
                return Latest.Data;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// One byte step of CRC-CCITT in its reflected, low-bit-first form; callers start from 0
        /// and feed bytes in order. In this form, running it over data followed by its own CRC, low
        /// byte first, ends at 0, which GALLATROFile.Decode relies on.
        /// </summary>
        public static ushort crc_ccitt_update(ushort crc, byte data)
        {
            data ^= ((byte)crc);
            data ^= ((byte)(data << 4));

            return (ushort)(((data << 8) | ((byte)(crc >> 8))) ^ ((byte)(data >> 4)) ^ ((ushort)(data << 3)));
        }

        
    }
    /// <summary>
    /// Pairs the version and product code read from a firmware file with the packed image from
    /// setup_flash and the file's path.
    /// </summary>
    class FirmwareData
    {
        public Scroll_Msg_Editor.Main_View.Firmware Firmware
        {
            get;
            set;
        }
        public byte[] Data
        {
            get;
            set;
        }
        public string FileName
        {
            get;
            set;
        }
    }

   
}
