namespace Scroll_Msg_Editor.Main_View
{
    /// <summary>
    /// <see cref="MatrixSettings"/> variant for fixed matrix displays (parsing defers to base implementation).
    /// </summary>
    class MatrixFixedSettings : MatrixSettings
    {
        /// <summary>
        /// Initializes a new instance with default <see cref="MatrixSettings"/> values.
        /// </summary>
        public MatrixFixedSettings() : base()
        {

        }

        /// <summary>
        /// Initializes a new instance by deserializing raw bytes identically to <see cref="MatrixSettings"/>.
        /// </summary>
        /// <param name="data">Raw serialized settings bytes.</param>
        public MatrixFixedSettings(byte[] data) : base(data)
        {

        }
    }
}
