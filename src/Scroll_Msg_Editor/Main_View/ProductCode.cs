using System;

namespace Scroll_Msg_Editor.Main_View
{
    /// <summary>
    /// Combines a product identifier with a client identifier into a 16-bit numeric value.
    /// </summary>
    internal struct ProductCode
    {
        /// <summary>
        /// The product identifier (low byte).
        /// </summary>
        public int Product { get; set; }

        /// <summary>
        /// The client identifier (high byte).
        /// </summary>
        public int Client { get; set; }

        /// <summary>
        /// Computes the combined numeric value: (Client &lt;&lt; 8) + Product.
        /// </summary>
        public int Value => (Client << 8) + Product;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductCode"/> struct.
        /// </summary>
        /// <param name="Product">The product identifier.</param>
        /// <param name="Client">The client identifier.</param>
        public ProductCode(int Product, int Client)
        {
            // Neither part is masked to a byte. A Product above 255 therefore spills into the bits
            // that Client occupies in Value.
            this.Product = Product;
            this.Client = Client;
        }

        /// <summary>
        /// Equality operator comparing combined <see cref="Value"/>.
        /// </summary>
        public static bool operator ==(ProductCode c1, ProductCode c2) => c1.Equals(c2);

        /// <summary>
        /// Inequality operator comparing combined <see cref="Value"/>.
        /// </summary>
        public static bool operator !=(ProductCode c1, ProductCode c2) => !c1.Equals(c2);

        /// <summary>
        /// Attempts to interpret the supplied object as a <see cref="ProductCode"/> and compares combined values.
        /// Returns false if conversion fails.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Null or a non-ProductCode object makes the unboxing cast throw, and the catch
            // reports that as not equal.
            try
            {
                // Equality uses only the combined Value, not the two parts. For example, Client 2
                // and Product 5 give (2 << 8) + 5 = 517.
                return this.Value == ((ProductCode)obj).Value;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Hash code derived from the combined <see cref="Value"/>, as equality is.
        /// </summary>
        public override int GetHashCode() => Value.GetHashCode();
    }
}
