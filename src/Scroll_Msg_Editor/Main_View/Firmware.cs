using System;

namespace Scroll_Msg_Editor.Main_View
{
    /// <summary>
    /// Describes firmware metadata composed of a product code, version and optional date.
    /// </summary>
    internal struct Firmware
    {
        /// <summary>
        /// Combined product/client code for this firmware.
        /// </summary>
        public ProductCode ProductCode { get; set; }

        /// <summary>
        /// Firmware version (Major/Minor).
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// Optional date.
        /// </summary>
        public DateTime? Date { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Firmware"/> struct.
        /// </summary>
        /// <param name="ProductCode">The product/client composite code.</param>
        /// <param name="Version">Firmware version.</param>
        /// <param name="Date">Optional date.</param>
        public Firmware(ProductCode ProductCode, Version Version, DateTime? Date)
        {
            // Order of assignment does not matter here, since a struct constructor only has to set
            // every auto-property before returning.
            this.Version = Version;
            this.ProductCode = ProductCode;
            this.Date = Date;
        }

        /// <summary>
        /// Equality operator comparing all fields.
        /// </summary>
        public static bool operator ==(Firmware c1, Firmware c2) => c1.Equals(c2);

        /// <summary>
        /// Inequality operator comparing all fields.
        /// </summary>
        public static bool operator !=(Firmware c1, Firmware c2) => !c1.Equals(c2);

        /// <summary>
        /// Compares this instance with another object (must be <see cref="Firmware"/>).
        /// Includes version and date comparisons. Returns false if a type mismatch occurs.
        /// </summary>
        public override bool Equals(object obj)
        {
            // A null or non-Firmware argument makes the cast throw, and the catch reports it as
            // not equal.
            try
            {
                // Dates match only when both are null or both hold the same DateTime. One null and
                // one set counts as different. DateTime equality compares ticks only, so the Kind
                // of the two dates is ignored. The hash code leaves Date out, which still gives
                // equal instances equal hashes.
                return
                    this.ProductCode == ((Firmware)obj).ProductCode &&
                    this.Version == ((Firmware)obj).Version &&
                    ((Date == null && ((Firmware)obj).Date == null) || ((Date != null && ((Firmware)obj).Date != null && ((DateTime)Date) == ((DateTime)((Firmware)obj).Date))));
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Hash code derived from product code and version components.
        /// </summary>
        public override int GetHashCode() => unchecked(17 * 23 + ProductCode.GetHashCode()) * 23 + Version.GetHashCode();
    }
}
