/*
 * Loads a text flash image into a byte buffer that carries one used flag per 16-byte line, reads
 * build details from the file's leading ';' comment lines, and splits runs of used lines into
 * regions. load_ehex first blanks the FlashMin..FlashMax range through blank_flash_buffer. It then
 * copies the 16 bytes of each [E] row into the buffer and marks that line used, and it blanks the
 * range again on any error. load_si reads only the build details from a file on disk.
 * allocate_regions scans the used flags that load_ehex sets and writes the bounds of each run into
 * a caller-supplied array.
 */
using System;
using System.IO;
using System.Windows;
using System.Collections.Generic;

public class eHex
{
    /// <summary>
    /// A flash image buffer in which byte data[i] belongs to line i/16, and used[i/16] tells
    /// whether any row of the image wrote that line.
    /// </summary>
    public class FlashLines
    {
        public byte[] data;
        public bool[] used;

        public FlashLines(uint Size)
        {
            // Both arrays are created only when Size is a multiple of 16; otherwise they stay
            // null. For example, Size 0x400 gives 1024 bytes and 64 flags.
            if (Size % 16 == 0)
            {
                data = new byte[Size];
                used = new bool[Size / 16];
            }
        }

    }

    /// <summary>
    /// Fills bytes Starting..Ending inclusive with 0xFF and clears the used flag of every line in
    /// that range. When the bounds fail the check it touches nothing and returns false.
    /// </summary>
    static bool blank_flash_buffer(FlashLines fl, uint Starting, uint Ending)
    {
        // The start must be the first byte of a line and the end the last byte of a line, so only
        // whole lines are blanked. For example, 0x100 and 0x1FF pass, but 0x100 and 0x1F0 fail.
        if (Starting % 16 == 0 && (Ending - 15) % 16 == 0 && Starting < Ending && Ending < fl.data.Length)
        {
            for (uint i = Starting; i <= Ending; i++)
            {
                fl.data[i] = 0xff;
                // Only the first byte of each line clears its flag, so each flag is cleared once.
                if ((i % 16) == 0)
                    fl.used[i / 16] = false;
            }

            return true;
        }
        else
            return false;
    }


    /// <summary>
    /// Each value is paired with a Set flag that its setter turns on, so callers can tell a parsed
    /// value from a constructor default.
    /// </summary>
    public class build_info
    {
        byte product;
        public bool ProductSet;

        byte client;
        public bool ClientSet;

        /// <summary>
        /// End is a plain field, so setting it does not raise EndSet; load_ehex sets that flag
        /// itself.
        /// </summary>
        public uint End;
        public bool EndSet;

        byte major;
        public bool MajorSet;

        byte minor;
        public bool MinorSet;

        string time;
        public bool TimeSet;

        string date;
        public bool DateSet;
     
        public build_info()
        {
            major =      0;
            MajorSet =   false;
            minor =      0;
            MinorSet =   false;
            product =    0;
            ProductSet = false;
            End =        0;
            EndSet =     false;
            client =     0;
            ClientSet =  false;
            // The default date and time are blanks 11 and 8 characters wide, which are the widths
            // that datename and timename cut from.
            date = new string(' ', 11);
            DateSet =    false;
            time = new string(' ', 8);
            TimeSet =    false;
        }

        public byte Product { get { return product; } set { product = value; ProductSet = true; } }
        public byte Client { get { return client; } set { client = value; ClientSet = true; } }

        /// <summary>
        /// Puts major in the high byte and minor in the low byte, so major 2 and minor 5 give
        /// 0x0205.
        /// </summary>
        public UInt16 Version { get { return (UInt16)((UInt16)(major << 8) + minor); } }
        public byte Major { get { return major; } set { major = value; MajorSet = true; } }
        public byte Minor { get { return minor; } set { minor = value; MinorSet = true; } }
        public string Time { get { return time; } set { time = value; TimeSet = true; } }
        public string Date { get { return date; } set { date = value; DateSet = true; } }

        /// <summary>
        /// Rebuilds the text form used in the VER comment; major 2 and minor 5 give "2V5".
        /// </summary>
        public string VerStr { get { return Major.ToString() + "V" + Minor.ToString(); } }

        public string timename
        {
            get
            {
                // Drops the character at index 2 and then the character at index 4 of the
                // shortened text, so "12:34:56" becomes "1234:56" and then "123456".
                return Time.Remove(2, 1).Remove(4, 1);
            }
        }


        public string datename
        {
            get
            {
                string wip;
                wip = Date.ToUpper();
                // Takes characters 4-5, then 0-2, then 7-10, so Date needs at least 11 characters
                // or Substring throws. A month-day-year text becomes day, upper-case month and
                // year with no separators.
                wip = wip.Substring(4, 2) + wip.Substring(0, 3) + wip.Substring(7, 4);
                if (wip[0] == ' ')
                    wip = wip.Remove(0, 1); // PSoC5 style
                return wip;
            }
        }

    }

    /// <summary>
    /// Holds the parse result for one image: a description plus one build record for the
    /// application and one for each of the two boot stages.
    /// </summary>
    public class SourceInfo
    {
        public bool Valid;
        public string Description;

        public build_info App;
        public build_info PriBoot;
        public build_info SecBoot;

        public SourceInfo()
        {
            Valid = false;
            App =       new build_info();
            PriBoot =   new build_info();
            SecBoot =   new build_info();
            Description = "";
        }
    }

   /// <summary>
   /// Returns null when the range check fails, when any line fails to parse, or when any of the
   /// application's client, product, major and minor comments is missing. Boot stage fields are
   /// filled when present but are not required. fl must be large enough to hold every address the
   /// rows name.
   /// </summary>
   public static SourceInfo load_ehex(string Description, string[] lines, ref FlashLines fl, uint FlashMin, uint FlashMax)
    {
        bool error = false;
        SourceInfo si = new SourceInfo();
        si.Description = Description;

        try
        {

            if(!blank_flash_buffer(fl, FlashMin, FlashMax))
            {
                MessageBox.Show("Symetrical Range Error 1", "Update Data Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return null;
            }

            uint addr = 0;
            uint count = 0;
            // Counts only comment lines, not all lines.
            foreach(string line in lines)
            {
                bool datarow = false;

                if (line.Length > 0) // Ignore blank lines
                {
                    if (line[0] != ';')
                    {
                        // Lines shorter than three characters make Substring throw, and the outer
                        // catch turns that into an error.
                        if (line.Substring(0, 3) == "[O]")
                            ;
                        else if (line.Substring(0, 3) == "[E]")
                            datarow = true;
                        else if (line.Substring(0, 3) == "[L]")
                            ; // This would be the flash size, which we'll ignore for now.
                        else
                            error = true;  // Unrecognized row.


                        if (datarow && !error)  // Might as well check for existance of data earlier in file.
                                                // Its OK to do this now as it won't set validity unless we have Valid data rows.
                        {
                            try
                            {
                                // Expected row layout: the tag at 0-2, eight hex address digits at
                                // 4-11, and the data from 15 onward.
                                addr = System.Convert.ToUInt32(line.Substring(4, 8), 16);// set this to the correct address of the data
                            }
                            catch
                            {
                                error = true;
                            }
                        }                        

                        if (datarow && !error)  // Might as well check for existance of data earlier in file.
                                                // Its OK to do this now as it won't set validity unless we have Valid data rows.
                        {
                            // Marks the line that contains addr. An address past the end of the
                            // buffer makes this index throw, and the outer catch records the
                            // error.
                            fl.used[addr / 16] = true;
                            for (ushort i = 0; i < 16; i++) // copy 2byte*16
                            {
                                try
                                {

                                    // Byte i is read from columns 15+3i: i=0 uses 15-16 and i=15
                                    // uses 60-61, so a data row needs at least 62 characters. A
                                    // short row or a non-hex pair sets error in the inner catch,
                                    // and the loop still goes on through the rest of the 16 bytes.
                                    fl.data[addr + i] = System.Convert.ToByte(line.Substring(15 + (i * 3), 2), 16);
                                }
                                catch
                                {
                                    error = true;
                                }
                            }
                        }
                    }
                    else // Comments
                    {
                        // Only the first 15 comment lines are parsed; any later comment lines are
                        // counted and skipped.
                        if (count++ < 15)
                        {   // Only check if we appear not to have seen them.
                            // This allows for unusual file insertions and deletions.
                            if ((line.Length > 5))
                            {
                                string wip;

                                // Strips the leading ';' and then any spaces or tabs, leaving
                                // "KEY:\tvalue...".
                                wip = line.Substring(1, line.Length - 1);
                                wip = wip.TrimStart(' ', '\t');
                                if (wip.IndexOf(':') > -1) // Build info there
                                {
                                    string cat = wip.Substring(0, wip.IndexOf(':'));
                                    // The value starts after the first tab. With no tab, IndexOf
                                    // returns -1 and Remove(0, 0) removes nothing, so the whole
                                    // text including the key is kept.
                                    wip = wip.Remove(0, wip.IndexOf('\t') + 1);

                                    // Cuts at a '(' and then at the next tab, so "3V12\tnote"
                                    // leaves "3V12".
                                    if (wip.IndexOf('(') > -1)
                                        wip = wip.Substring(0, wip.IndexOf('('));
                                    if (wip.IndexOf('\t') > -1)
                                        wip = wip.Substring(0, wip.IndexOf('\t'));
                                    string vermj;
                                    switch (cat)
                                    {
                                        case "ACID":    // Application Client ID
                                            // Any conversion exception here leaves the switch and
                                            // the loop for the outer catch, which sets error.
                                            si.App.Client = System.Convert.ToByte(wip);
                                            break;
                                        case "APID":    // Application Product ID
                                            si.App.Product = System.Convert.ToByte(wip);
                                            break;
                                        case "VER":
                                            // Splits at the first 'V': "3V12" gives major 3 and
                                            // minor 12. Without a 'V', IndexOf returns -1 and
                                            // Substring throws; a part above 255 overflows. Either
                                            // case becomes an error.
                                            vermj = wip.Substring(0, wip.IndexOf('V'));
                                            si.App.Major = System.Convert.ToByte(vermj);
                                            vermj = wip.Substring(wip.IndexOf('V') + 1);
                                            si.App.Minor = System.Convert.ToByte(vermj);
                                            break;
                                        case "ABT":
                                            si.App.Time = wip;
                                            break;
                                        case "ABD":
                                            si.App.Date = wip;
                                            break;
                                        case "ABE":
                                            // ABE is the only key whose bad value does not fail
                                            // the load: the value is parsed as hex, and a failure
                                            // just leaves EndSet false.
                                            try
                                            {
                                                si.App.End = System.Convert.ToUInt32(wip, 16);
                                                si.App.EndSet = true;
                                            }
                                            catch
                                            {
                                                si.App.EndSet = false;
                                            }
                                            break;

                                        case "PBCID":    // Primary Boot Client ID
                                            si.PriBoot.Client = System.Convert.ToByte(wip);
                                            break;
                                        case "PBPID":    // Primary Boot Product ID
                                            si.PriBoot.Product = System.Convert.ToByte(wip);
                                            break;
                                        case "SBCID":   // Sec Boot Client ID
                                            si.SecBoot.Client = System.Convert.ToByte(wip);
                                            break;
                                        case "SBPID":    // Sec Boot Product ID
                                            si.SecBoot.Product = System.Convert.ToByte(wip);
                                            break;
                                        case "SVR":
                                            vermj = wip.Substring(0, wip.IndexOf('V'));
                                            si.SecBoot.Major = System.Convert.ToByte(vermj);
                                            vermj = wip.Substring(wip.IndexOf('V') + 1);
                                            si.SecBoot.Minor = System.Convert.ToByte(vermj);
                                            break;
                                        case "SBT":
                                            si.SecBoot.Time = wip;
                                            break;
                                        case "SBD":
                                            si.SecBoot.Date = wip;
                                            break;

                                    }

                                }
                            }
                        }
                    }
                    // Stops at the first bad line, so later rows are not copied.
                    if (error)
                        break;
                }

            } // LOOP




        }
        catch(Exception)
        {
            // This catch also covers index and conversion exceptions raised anywhere in the loop,
            // so each of them leads to the error path below.
            error = true;
        }


        if (error)
        {
            MessageBox.Show("Load Error", "Update Data Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            // Blanks the range again so that no partly loaded image stays in the buffer.
            blank_flash_buffer(fl, FlashMin, FlashMax);

            return null;
        }
        // A set of parsed data rows with no application identity comments still returns null,
        // although its bytes remain in fl.
        if (si.App.ClientSet && si.App.ProductSet && si.App.MajorSet && si.App.MinorSet) // do not check bootloader
            return si;

        return null;
    }

    /// <summary>
    /// Reads only the header comments of a file and never touches a flash buffer. Description comes
    /// from the file name without its extension, so "fw.ehex" gives "fw".
    /// </summary>
    public static SourceInfo load_si(string aFile)
    {
        SourceInfo si = new SourceInfo();
        si.Description = System.IO.Path.GetFileNameWithoutExtension(aFile);

        try
        {   // Use stream to allow reference as variable.
            System.IO.StreamReader fr;

            string str;
            int count = 0;
            using (fr = new System.IO.StreamReader(aFile))
            while (((str = fr.ReadLine()) != null) && (count < 13))
            {
                 count++;
                 // Uses the same key and value parsing as load_ehex but has no ABE case, so End is
                 // never set here.
                 if ((str.Length > 0) && (str[0] == ';') && (str.Length > 5))
                 {
                    string wip;
                    wip = str.Substring(1, str.Length - 1);
                    wip = wip.TrimStart(' ', '\t');
                    if (wip.IndexOf(':') > -1)
                    {
                        string cat = wip.Substring(0, wip.IndexOf(':'));
                        wip = wip.Remove(0, wip.IndexOf('\t') + 1);

                        if (wip.IndexOf('(') > -1)
                            wip = wip.Substring(0, wip.IndexOf('('));
                        if (wip.IndexOf('\t') > -1)
                            wip = wip.Substring(0, wip.IndexOf('\t'));
                        string vermj;
                        switch (cat)
                        {
                            case "ACID":    // Application Client ID
                                si.App.Client = System.Convert.ToByte(wip);
                                break;
                            case "APID":    // Application Product ID
                                si.App.Product = System.Convert.ToByte(wip);
                                break;
                            case "VER":
                                vermj = wip.Substring(0, wip.IndexOf('V'));
                                si.App.Major = System.Convert.ToByte(vermj);
                                vermj = wip.Substring(wip.IndexOf('V') + 1);
                                si.App.Minor = System.Convert.ToByte(vermj);
                                break;
                            case "ABT":
                                si.App.Time = wip;
                                break;
                            case "ABD":
                                si.App.Date = wip;
                                break;

                            case "PBCID":    // Primary Boot Client ID
                                si.PriBoot.Client = System.Convert.ToByte(wip);
                                break;
                            case "PBPID":    // Primary Boot Product ID
                                si.PriBoot.Product = System.Convert.ToByte(wip);
                                break;
                            case "SBCID":   // Sec Boot Client ID
                                si.SecBoot.Client = System.Convert.ToByte(wip);
                                break;
                            case "SBPID":    // Sec Boot Product ID
                                si.SecBoot.Product = System.Convert.ToByte(wip);
                                break;
                            case "SVR":
                                vermj = wip.Substring(0, wip.IndexOf('V'));
                                si.SecBoot.Major = System.Convert.ToByte(vermj);
                                vermj = wip.Substring(wip.IndexOf('V') + 1);
                                si.SecBoot.Minor = System.Convert.ToByte(vermj);
                                break;
                            case "SBT":
                                si.SecBoot.Time = wip;
                                break;
                            case "SBD":
                                si.SecBoot.Date = wip;
                                break;

                        }

                    }
                }
            }
            fr.Close();
        }
        catch
        {
            // Don't care. Just get what we can.
        }

        // A file or parse failure ends the reading early: fields parsed before it keep their
        // values, and later ones keep their defaults with Set flags false. A SourceInfo is
        // returned either way.
        return si;
    }

    /// <summary>
    /// Start is the inclusive and End the exclusive byte address of one run of used lines.
    /// allocate_regions writes neither Allocated nor Source.
    /// </summary>
    public class FlashRegion
    {
        public uint Start;
        public uint End;
        public bool Allocated;
        public SourceInfo Source;

        public FlashRegion()
        {
            Start = 0;
            End = 0;
            Allocated = false;
            Source = new SourceInfo();
        }
    }


    public static bool allocate_regions(FlashLines fl, FlashRegion[] fr, uint start)
    {
        // The scan stops before 0x80000, that is after 32768 lines, so fl.used must hold at least
        // that many flags.
        uint end = 0x80000;
        return allocate_regions(fl, fr, start, end);

    }

    // Assume the last region starts when its ending up, and ends inside the buffer.
    public static bool allocate_regions(FlashLines fl, FlashRegion[] fr, uint start, uint end)
    {

        bool error = false;

        bool IsData = false;
        // Index of the region currently being filled; only entries 0 to 7 are ever written.
        int seg = 0;

        // A region still open at end is closed there after the scan.
        for (uint i = start; i < end; i = i + 16)
        {

            if (fl.used[i / 16])
            {

                if (IsData == false)
                {
                    // A ninth run sets error, but the scan continues. Because IsData stays false,
                    // nothing is written past fr[7], so fr needs eight entries only when eight
                    // runs occur.
                    if (seg > 7)
                        error = true;
                    else
                    {
                        fr[seg].Start = i;
                        IsData = true;
                    }
                }
            }
            else
            {
                if (IsData == true)
                {
                    fr[seg].End = i;
                    seg++;
                    IsData = false;
                }
            }
        }

        if (IsData == true)
            fr[seg].End = end;

        // Entries after the last run found are not reset, so they keep whatever values they held
        // before the call.
        if (error)
        {
            MessageBox.Show("Update Zones Exceeds Capacity.", "Update Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            return false;
        }

        return true;
    }





}
