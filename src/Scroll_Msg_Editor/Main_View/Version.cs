using System;

namespace Scroll_Msg_Editor.Main_View
{
    /// <summary>
    /// Represents a version pair used to identify protocol/firmware versions.
    /// </summary>
    internal struct Version
    {
        /// <summary>
        /// Primary (major) version number.
        /// </summary>
        public int Major { get; set; }

        /// <summary>
        /// Secondary (minor) version number.
        /// </summary>
        public int Minor { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Version"/> struct.
        /// </summary>
        /// <param name="Major">The major version number.</param>
        /// <param name="Minor">The minor version number.</param>
        public Version(int Major, int Minor)
        {
            // Any int is accepted for either part, including negatives; nothing bounds or checks
            // them.
            this.Major = Major;
            // Ordering compares Major first and uses Minor only on a tie, so 2V0 is greater than
            // 1V9.
            this.Minor = Minor;
        }

        /// <summary>
        /// Returns a human-readable representation of the version (e.g. "1V2").
        /// </summary>
        /// <returns>Formatted version string.</returns>
        public override string ToString() => Major.ToString() + "V" + Minor.ToString();

        /// <summary>
        /// Equality operator comparing two <see cref="Version"/> instances.
        /// </summary>
        public static bool operator ==(Version c1, Version c2) => c1.Equals(c2);

        /// <summary>
        /// Inequality operator comparing two <see cref="Version"/> instances.
        /// </summary>
        public static bool operator !=(Version c1, Version c2) => !c1.Equals(c2);

        /// <summary>
        /// Greater-than operator comparing two <see cref="Version"/> instances.
        /// </summary>
        public static bool operator >(Version c1, Version c2) => (c1.Major > c2.Major) || ((c1.Major == c2.Major) && (c1.Minor > c2.Minor));

        /// <summary>
        /// Less-than operator comparing two <see cref="Version"/> instances.
        /// </summary>
        public static bool operator <(Version c1, Version c2) => (c1.Major < c2.Major) || ((c1.Major == c2.Major) && (c1.Minor < c2.Minor));

        /// <summary>
        /// Greater-than-or-equal operator comparing two <see cref="Version"/> instances.
        /// </summary>
        public static bool operator >=(Version c1, Version c2) => (c1 == c2) || (c1 > c2);

        /// <summary>
        /// Less-than-or-equal operator comparing two <see cref="Version"/> instances.
        /// </summary>
        public static bool operator <=(Version c1, Version c2) => (c1 == c2) || (c1 < c2);

        /// <summary>
        /// Attempts to determine equality via <see cref="Major"/> and <see cref="Minor"/>.
        /// Returns false if the object type is incompatible.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The cast throws for null or for any boxed type other than Version. The catch turns
            // that into false, so comparing with an unrelated object returns false instead of
            // throwing.
            try
            {
                // Both parts are compared as numbers, so 1V2 and 1V20 differ even though the text
                // starts the same.
                return this.Major == ((Version)obj).Major && this.Minor == ((Version)obj).Minor;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Derives a hash code from major and minor values.
        /// </summary>
        public override int GetHashCode() => unchecked(17 * 23 + Major.GetHashCode()) * 23 + Minor.GetHashCode();
    }
}
