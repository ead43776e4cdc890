/*
 * Records the application's release history as a static array of version entries, each built from
 * a major and minor number, a short date string, an author tag and a list of change notes. The
 * constructor parses the date text into a DateTime as soon as the array is initialised, and
 * GetVersionString formats the numbers for display. Entries are listed oldest first, and the minor
 * number rises by one at each entry.
 */
using System;

public static class AssemblyVersionHistory
{
    /// <summary>
    /// Initialised once, on the first access to AssemblyVersionHistory, and its last element
    /// carries the highest version, 1.21. If any date string fails to parse in the constructor, the
    /// exception surfaces as a TypeInitializationException on that first access.
    /// </summary>
    public static AssemblyVersionInformation[] VersionHistory = new AssemblyVersionInformation[]
    {
        new AssemblyVersionInformation(1, 0, "25APR18", "JQ", new string[]{ "Initial Commit" }),

        new AssemblyVersionInformation(1, 1, "10MAY18", "JQ",
            new string[]{ "Improved Message and SubMessage list boxes", "Added support for updating BRANELOR-G4 application firmware",
            "Recent files can now be used", "Added support for changing BRANELOR-G4 settings", "Added support for changing BRANELOR-Matrix settings" }),

        new AssemblyVersionInformation(1, 2, "17MAY18", "JQ",
            new string[]{ "Removed USB COM filter so all connected devices are shown" }),

        new AssemblyVersionInformation(1, 3, "17MAY18", "JQ",
            new string[]{ "Fixed the software name in the About box" }),

        new AssemblyVersionInformation(1, 4, "19SEP18", "JQ",
            new string[]{ "Added online update ability" }),

        new AssemblyVersionInformation(1, 5, "12OCT18", "JQ",
            new string[]{ "Updated settings to support Matrix UART over CAN", "Added ability to write a message directly to BRANELOR-Matrix" }),

        new AssemblyVersionInformation(1, 6, "24OCT18", "JQ",
            new string[]{ "Under-the-hood changes done" }),

        new AssemblyVersionInformation(1, 7, "23NOV18", "JQ",
            new string[]{ "Added support for the BRANELOR-Matrix-FIX variant" }),

        new AssemblyVersionInformation(1, 8, "14JUN19", "JQ",
            new string[]{ "Message order can now be changed by drag and drop" }),

        new AssemblyVersionInformation(1, 9, "06AUG19", "JQ",
            new string[]{ "Added support for most ISO-8859-15 characters on the BRANELOR-Matrix" }),

        new AssemblyVersionInformation(1, 10, "20NOV19", "JQ",
            new string[]{ "Removed unused message settings" }),

        new AssemblyVersionInformation(1, 11, "10FEB20", "JQ",
            new string[]{ "Added settings for BRANELOR-G4 Unused Timeout" }),

        new AssemblyVersionInformation(1, 12, "12OCT20", "JQ",
            new string[]{ "Added support for BRANELOR-TSC" }),

        new AssemblyVersionInformation(1, 13, "13OCT20", "JQ",
            new string[]{ "Fixed error downloading to the BRANELOR-TSC" }),

        new AssemblyVersionInformation(1, 14, "10NOV20", "JQ",
            new string[]{ "Improved file write to device to reduce possibility of corruption", "Added file verification after download" }),

        new AssemblyVersionInformation(1, 15, "13MAY21", "JQ",
            new string[]{ "Updated the firmware for devices" }),

        new AssemblyVersionInformation(1, 16, "28Jul21", "JQ",
            new string[]{ "Update message file format to include a checksum on each message" }),

        new AssemblyVersionInformation(1, 17, "28Jul21", "JQ",
            new string[]{ "Fixed error reading in newly saved files" }),

        new AssemblyVersionInformation(1, 18, "04Oct21", "JQ",
            new string[]{ "Brightness cannot be set lower the 10% (Anything lower is not visible)" }),

        new AssemblyVersionInformation(1, 19, "22Jul22", "JQ",
            new string[]{ "Attempted to fix a button visibility issue" }),

        new AssemblyVersionInformation(1, 20, "26Oct22", "JQ",
            new string[]{ "Updated BRANELOR-MATRIX and BRANELOR-G4 firmware" }),

        new AssemblyVersionInformation(1, 21, "25APR23", "JQ",
            new string[]{ "Added support for BRANELOR-GDU" }),
    };
}

public class AssemblyVersionInformation
{
    public DateTime Stamp { get; set; }
    public string User { get; set; }
    public int Minor { get; set; }
    public int Major { get; set; }
    /// <summary>
    /// Holds the caller's array itself, not a copy.
    /// </summary>
    public string[] Details { get; set; }

    public AssemblyVersionInformation(int Major, int Minor, string When, string Who, string[] What)
    {
        // Convert.ToDateTime parses with the current culture's rules, so text such as "25APR18"
        // must be readable under that culture; a format it rejects throws a FormatException here.
        this.Stamp = Convert.ToDateTime(When);
        this.Minor = Minor;
        this.Major = Major;
        this.User = Who;
        this.Details = What;
    }

    public string GetVersionString()
    {
        // Joins the numbers with a capital V and no padding: Major 1 and Minor 21 give "1V21", and
        // Minor 5 gives "1V5".
        return this.Major.ToString() + "V" + this.Minor.ToString();
    }
}
