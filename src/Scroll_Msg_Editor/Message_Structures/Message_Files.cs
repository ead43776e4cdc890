/*
 * Defines the editable message model and its version-1 binary form. MessageFileWriterReader turns
 * a MessageFile into bytes: a version byte, a little-endian 16-bit total length, a message count,
 * each message block with its own length and CRC, and finally a file CRC. It also parses such
 * bytes back, returning null when the file CRC check or parsing fails. SubMessage, ScrollOption
 * and FlashOption raise PropertyChanged for binding and DataUnsaved whenever a stored value
 * actually changes. A SubMessage forwards its options' DataUnsaved events as its own and tracks
 * which option object the editor is showing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace Scroll_Msg_Editor.Message_Structures {
    /// <summary>
    /// Shortcuts over the version-1 routines. ToMessageFile parses a whole file image without the
    /// version check and without setting FileName. ToBytes yields one message block with its own
    /// CRC, not a complete file.
    /// </summary>
    static class MessageFileExtensions {
        //yep, im so lazy that I created extenstions because I didnt want to write static strings
        public static MessageFile ToMessageFile(this byte[] data) { return MessageFileWriterReader.GetMessageFile1(data); }

        public static byte[] ToBytes(this Message message) { return MessageFileWriterReader.GetSingleMessageBytesV1(message); }
    }
    class MessageFileWriterReader {
        //V1.0 - Initial
        private const Byte Version = 1;

        /// <summary>
        /// Reads a file from disk and dispatches on its first byte, and only version 1 is parsed.
        /// Empty content, an unknown version or invalid content each throw. On success, FileName
        /// records the path that was read.
        /// </summary>
        public static MessageFile ReadMessageFile(string Path) {
            var data = File.ReadAllBytes(Path);
            if (data.Length == 0) throw new Exception("No data in file");

            if (data[0] == 1) {
                var msgFile = GetMessageFile1(data);
                if (msgFile == null) throw new Exception("File Invalid");
                msgFile.FileName = Path;
                return msgFile;
            } else
                throw new Exception("Version Not Supported");
        }
        public static MessageFile GetMessageFile1(byte[] data) {
            /*Version   - 1
                    * Length    - UShort
                    * NoMSG     - 1
                    * {MSG}
                    * */
            int dataIndex = 1;
            // Total length, low byte first, counting the two trailing CRC bytes. The CRC run over
            // the whole image, including its stored CRC, must end at zero for the data to be
            // accepted; otherwise the method returns null.
            var length = data[dataIndex++] | (data[dataIndex++] << 8);
            UInt16 crc = 0;
            for (int i = 0; i < length; i++)
                crc = SerialPortTools.GALLATROSerialPort.crc_ccitt_update(crc, data[i]);

            if (crc != 0) return null;

            try {
                // Parsing restarts at byte 0. Any read past the end of data inside this block is
                // caught and turned into a null result.
                dataIndex = 0;
                MessageFile msgFile = new MessageFile();

                var version = data[dataIndex++];
                length = data[dataIndex++] | (data[dataIndex++] << 8);

                int noMSG = data[dataIndex++];
                for (int msgIndex = 0; msgIndex < noMSG; msgIndex++) {
                    int packetIndex = 0;
                    // Each message block begins with its own 16-bit length, low byte first, which
                    // includes the block's two trailing CRC bytes. packetIndex counts bytes within
                    // the current block.
                    int messLength = data[dataIndex + packetIndex++] | (data[dataIndex + packetIndex++] << 8);
                    Message msg = new Message();
                    var nameLength = data[dataIndex + packetIndex++];
                    msg.Name = GetEncodingString(data, dataIndex + packetIndex, nameLength);
                    packetIndex += nameLength;

                    //SubMessages
                    int noSubMsg = data[dataIndex + packetIndex++];
                    for (int subMsgIndex = 0; subMsgIndex < noSubMsg; subMsgIndex++) {
                        SubMessage subMsg = new SubMessage();
                        int subMessLength = data[dataIndex + packetIndex++];
                        subMsg.MessageString = GetEncodingString(data, dataIndex + packetIndex, subMessLength);
                        packetIndex += subMessLength;
                        // Enum casts take the byte as it is, so a value with no named member (for
                        // example a horizontal alignment of 7) is kept unchanged.
                        subMsg.Font = (SubMessage.FontEnum)data[dataIndex + packetIndex++];
                        packetIndex++; //reserved
                        subMsg.HorizontalAlignment = (SubMessage.HorizontalAlignmentEnum)data[dataIndex + packetIndex++];
                        subMsg.VerticalAlignment = (SubMessage.VerticalAlignmentEnum)data[dataIndex + packetIndex++];
                        // A flag byte above zero means six scroll bytes follow: direction, period
                        // (16-bit, low byte first), settings, then horizontal and vertical space.
                        // Object-initializer members are evaluated in written order, so the reads
                        // consume bytes in file order. A zero flag leaves Scroll null.
                        if (data[dataIndex + packetIndex++] > 0) {
                            ScrollOption scroll = new ScrollOption() {
                                Direction = (ScrollOption.DirectionEnum)data[dataIndex + packetIndex++],
                                Period = data[dataIndex + packetIndex++] | (data[dataIndex + packetIndex++] << 8),
                                Settings = (ScrollOption.SettingsEnum)data[dataIndex + packetIndex++],
                                HorizontalScrollSpace = data[dataIndex + packetIndex++],
                                VerticalScrollSpace = data[dataIndex + packetIndex++]
                            };
                            subMsg.Scroll = scroll;
                        }
                        // Flash uses the same scheme: a non-zero flag is followed by the on time
                        // and the off time, each 16-bit with the low byte first.
                        if (data[dataIndex + packetIndex++] > 0) {
                            FlashOption flash = new FlashOption() {
                                ONTime = data[dataIndex + packetIndex++] | (data[dataIndex + packetIndex++] << 8),
                                OFFTime = data[dataIndex + packetIndex++] | (data[dataIndex + packetIndex++] << 8)
                            };
                            subMsg.Flash = flash;
                        }
                        subMsg.DisplayTime = data[dataIndex + packetIndex++] | (data[dataIndex + packetIndex++] << 8);
                        msg.SubMessages.Add(subMsg);
                    }
                    // The block's own CRC bytes are not checked here; only the file CRC guards the
                    // data.
                    if (packetIndex < messLength) {
                        packetIndex++;//skip CRC
                        packetIndex++;//skip CRC
                    }
                    msgFile.Messages.Add(msg);
                    // The next block's start comes from the stored length, not from the bytes
                    // actually parsed. A 30-byte block starting at index 4 puts the next one at
                    // 34.
                    dataIndex += messLength;
                }
                return msgFile;
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>
        /// Overwrites the file at Path with the version-1 image.
        /// </summary>
        public static void WriteMessageFile(string Path, MessageFile MessageFile) {
            File.WriteAllBytes(Path, GetMessageBytesV1(MessageFile));
        }
        public static byte[] GetMessageBytesV1(MessageFile File) {
            /*Version   - 1
                    * Length    - UShort
                    * NoMSG     - 1
                    * {MSG}
                    * */
            List<byte> packets = new List<byte>();
            packets.Add(Version); //The Version
            // Placeholders for the total length, filled in once every message block has been
            // appended.
            packets.Add(0);//Length not determin at this stage
            packets.Add(0);
            // The message count is a single byte, and the cast keeps only its low 8 bits.
            packets.Add((byte)File.Messages.Count);//No. Message

            foreach (var msg in File.Messages) {
                packets.AddRange(GetSingleMessageBytesV1(msg));
            }

            // Example: one 20-byte message block makes packets.Count 24, so length is 26 and bytes
            // 1 and 2 become 0x1A and 0x00.
            var length = packets.Count + 2;//the CRC is counted in the length field
            packets[1] = (byte)(length);
            packets[2] = (byte)(length >> 8);

            // The CRC covers every byte so far, the length field included, and is appended low
            // byte first. The reader runs the same CRC over all bytes, including these two.
            UInt16 crc = 0;
            for (int i = 0; i < packets.Count; i++) {
                crc = SerialPortTools.GALLATROSerialPort.crc_ccitt_update(crc, packets[i]);
            }
            packets.Add((byte)(crc));
            packets.Add((byte)(crc >> 8));
            return packets.ToArray();
        }

        /// <summary>
        /// Builds one message block: a length placeholder, the name, the sub-message count, each
        /// sub-message's fields in the order GetMessageFile1 reads them, and then a CRC over the
        /// block. Name and text lengths are written as character counts, which equal byte counts
        /// because the encoding uses one byte per character.
        /// </summary>
        public static byte[] GetSingleMessageBytesV1(Message msg) {
            List<byte> packets = new List<byte>();
            // index is always 0 here because the list is empty, so the block length occupies the
            // first two bytes.
            var index = packets.Count;
            packets.Add(0); packets.Add(0);//Length not determin at this stage
            packets.Add((byte)msg.Name.Length);
            packets.AddRange(GetEncodingBytes(msg.Name));
            packets.Add((byte)msg.SubMessages.Count);

            foreach (var subMsg in msg.SubMessages) {
                packets.Add((byte)subMsg.MessageString.Length);
                packets.AddRange(GetEncodingBytes(subMsg.MessageString));
                packets.Add((byte)(subMsg.Font));
                packets.Add((byte)0); //Reserved
                packets.Add((byte)(subMsg.HorizontalAlignment));
                packets.Add((byte)(subMsg.VerticalAlignment));

                // A presence flag precedes each optional group so the reader knows whether to
                // expect its bytes.
                packets.Add((byte)(subMsg.Scroll != null ? 1 : 0));
                if (subMsg.Scroll != null) {
                    packets.Add((byte)subMsg.Scroll.Direction);
                    packets.Add((byte)subMsg.Scroll.Period);
                    packets.Add((byte)(subMsg.Scroll.Period >> 8));
                    packets.Add((byte)subMsg.Scroll.Settings);
                    packets.Add((byte)subMsg.Scroll.HorizontalScrollSpace);
                    packets.Add((byte)subMsg.Scroll.VerticalScrollSpace);
                }

                packets.Add((byte)(subMsg.Flash != null ? 1 : 0));
                if (subMsg.Flash != null) {
                    packets.Add((byte)(subMsg.Flash.ONTime));
                    packets.Add((byte)(subMsg.Flash.ONTime >> 8));
                    packets.Add((byte)(subMsg.Flash.OFFTime));
                    packets.Add((byte)(subMsg.Flash.OFFTime >> 8));
                }
                packets.Add((byte)(subMsg.DisplayTime));
                packets.Add((byte)(subMsg.DisplayTime >> 8));
            }
            var tmpIndex = index;
            // Example: the name "AB" with no sub-messages gives 6 bytes (2 length, 1 name length,
            // 2 name, 1 count). So length is 8, and the CRC loop covers the first 6 bytes, which
            // are all the bytes before the CRC.
            var length = packets.Count - index + 2;//the CRC is counted in the length field
            packets[tmpIndex++] = (byte)(length);
            packets[tmpIndex] = (byte)(length >> 8);

            UInt16 crc = 0;
            for (int i = 0; i < length - 2; i++) {
                crc = SerialPortTools.GALLATROSerialPort.crc_ccitt_update(crc, packets[i]);
            }
            packets.Add((byte)(crc));
            packets.Add((byte)(crc >> 8));
            return packets.ToArray();
        }

        /// <summary>
        /// Decodes length bytes starting at index. The encoding maps each byte to one char, so byte
        /// position i is char position i and each overlay lands on the right character.
        /// </summary>
        private static string GetEncodingString(byte[] data, int index, int length) {
            //0.4 fixed the destuctive nature of encoding
            //this overlays the 0x7F character with a block character
            //when the packet is constructed, it inserts a 0x7F character
            var destructors = new Dictionary<int, char>();
            for (int i = 0; i < length; i++) {
                if (data[index + i] == (byte)0x7F) {
                    destructors.Add(i, '■');
                }
            }
            //now do the exisinting and fix the characters afterwards
            var str = Encoding.GetEncoding("iso-8859-15").GetChars(data, index, length);
            foreach (var destructor in destructors)
                str[destructor.Key] = destructor.Value;
            return new string(str);
        }
        /// <summary>
        /// Reverse of GetEncodingString: every '■' becomes byte 0x7F. The encoding cannot represent
        /// '■', so whatever single byte it produces at that position is overwritten afterwards.
        /// This relies on one byte per character, so the dictionary keys are valid byte positions.
        /// </summary>
        private static byte[] GetEncodingBytes(string value) {
            var destructors = new Dictionary<int, byte>();
            for (int i = 0; i < value.Length; i++) {
                if (value[i] == '■') {
                    destructors.Add(i, 0x7F);
                }
            }
            var data = Encoding.GetEncoding("iso-8859-15").GetBytes(value);
            foreach (var destructor in destructors)
                data[destructor.Key] = destructor.Value;
            return data;
        }
    }

    /// <summary>
    /// One display segment of a message: text, font, alignment, display time, and optional scroll
    /// and flash settings. Setting a stored value to a different one raises PropertyChanged and
    /// then DataUnsaved. Setting the same value raises nothing.
    /// </summary>
    class SubMessage : INotifyPropertyChanged {

        private string _MessageString;
        public string MessageString {
            get { return _MessageString; }
            set { if (_MessageString != value) { _MessageString = value; OnPropertyChanged(nameof(MessageString)); if (DataUnsaved != null) DataUnsaved(this, new EventArgs()); } }
        }

        private Int32 _DisplayTime;
        public Int32 DisplayTime {
            get { return _DisplayTime; }
            set { if (_DisplayTime != value) { _DisplayTime = value; OnPropertyChanged(nameof(DisplayTime)); if (DataUnsaved != null) DataUnsaved(this, new EventArgs()); } }
        }

        private ScrollOption _Scroll;
        /// <summary>
        /// _ScrollEdited keeps the first ScrollOption created by IsScrollEnabled, so turning scroll
        /// off and on again brings back its earlier settings.
        /// </summary>
        private ScrollOption _ScrollEdited;
        public ScrollOption Scroll {
            get { return _Scroll; }
            set {
                if (_Scroll != value) {
                    _Scroll = value;
                    OnPropertyChanged(nameof(Scroll));
                    if (DataUnsaved != null) DataUnsaved(this, new EventArgs());
                    if (Scroll != null) {
                        // Forwards changes inside the option as this sub-message's DataUnsaved,
                        // with the option as sender. The option comes back when scroll is turned
                        // on again, so the handler is taken off first and forwards once.
                        Scroll.DataUnsaved -= OptionDataUnsaved;
                        Scroll.DataUnsaved += OptionDataUnsaved;
                    }
                }
            }
        }

        private FlashOption _Flash;
        /// <summary>
        /// Keeps the first FlashOption created by IsFlashEnabled, so re-enabling flash restores its
        /// earlier times.
        /// </summary>
        private FlashOption _FlashEdited;
        public FlashOption Flash {
            get { return _Flash; }
            set {
                if (_Flash != value) {
                    _Flash = value;
                    OnPropertyChanged(nameof(Flash));
                    if (DataUnsaved != null) DataUnsaved(this, new EventArgs());
                    if (Flash != null) {
                        Flash.DataUnsaved -= OptionDataUnsaved;
                        Flash.DataUnsaved += OptionDataUnsaved;
                    }
                }
            }
        }

        /// <summary>
        /// Choice lists for the editor's selectors, each filled once in the constructor.
        /// </summary>
        public ObservableCollection<FontEnum> Fonts { get; set; }
        private FontEnum _Font;
        public FontEnum Font {
            get {
                return _Font;
            }
            set {
                if (_Font != value) {
                    _Font = value;
                    OnPropertyChanged(nameof(Font));
                    if (DataUnsaved != null) DataUnsaved(this, new EventArgs());
                }
            }
        }
        /// <summary>
        /// The enum values are the bytes written to the file, so renumbering them changes the
        /// stored format.
        /// </summary>
        public enum FontEnum : int { FiveDot = 0, FiveBySevenDot = 1 }

        public ObservableCollection<HorizontalAlignmentEnum> HorizontalAlignments { get; set; }
        private HorizontalAlignmentEnum _HorizontalAlignment;
        public HorizontalAlignmentEnum HorizontalAlignment {
            get {
                return _HorizontalAlignment;
            }
            set {
                if (_HorizontalAlignment != value) {
                    _HorizontalAlignment = value;
                    OnPropertyChanged(nameof(HorizontalAlignment));
                    if (DataUnsaved != null) DataUnsaved(this, new EventArgs());
                }
            }
        }
        public enum HorizontalAlignmentEnum : int { Left = 0, Right = 1, Centre = 2, RightEdge = 3 }

        public ObservableCollection<VerticalAlignmentEnum> VerticalAlignments { get; set; }
        private VerticalAlignmentEnum _VerticalAlignment;
        public VerticalAlignmentEnum VerticalAlignment {
            get {
                return _VerticalAlignment;
            }
            set {
                if (_VerticalAlignment != value) {
                    _VerticalAlignment = value;
                    OnPropertyChanged(nameof(VerticalAlignment));
                    if (DataUnsaved != null) DataUnsaved(this, new EventArgs());
                }
            }
        }
        public enum VerticalAlignmentEnum : int { Top = 0, Bottom = 1, Centre = 2 }

        public SubMessage() {
            // _Font starts as FiveDot (0), so this assignment counts as a change. It happens
            // before anyone can subscribe, so no listener sees it.
            Font = FontEnum.FiveBySevenDot;

            ScrollOptionsCMD = new Tools.ExecuteCommand(ScrollOptionsCMDHandler, e => true);
            FlashOptionsCMD = new Tools.ExecuteCommand(FlashOptionsCMDHandler, e => true);

            // Right is left out of the choices, so the editor offers Left, Centre and RightEdge. A
            // file holding Right still loads into HorizontalAlignment.
            HorizontalAlignments = new ObservableCollection<HorizontalAlignmentEnum>(Enum.GetValues(typeof(HorizontalAlignmentEnum)).Cast<HorizontalAlignmentEnum>().Except(new HorizontalAlignmentEnum[] { HorizontalAlignmentEnum.Right }));
            VerticalAlignments = new ObservableCollection<VerticalAlignmentEnum>(Enum.GetValues(typeof(VerticalAlignmentEnum)).Cast<VerticalAlignmentEnum>());
            Fonts = new ObservableCollection<FontEnum>(Enum.GetValues(typeof(FontEnum)).Cast<FontEnum>());
        }

        /// <summary>
        /// True when a Scroll option exists. Turning it on reuses or creates the option and shows
        /// it in the options panel. Turning it off clears the panel only if the panel was showing
        /// scroll, then removes Scroll, which is then written as a zero flag.
        /// </summary>
        public bool IsScrollEnabled {
            get { return Scroll != null; }
            set {
                if (IsScrollEnabled != value) {
                    if (value) {
                        if (_ScrollEdited != null) Scroll = _ScrollEdited;
                        else { Scroll = new ScrollOption(); _ScrollEdited = Scroll; }
                        ScrollFlashOptions = Scroll;
                    } else {
                        if (ScrollFlashOptions == Scroll) ScrollFlashOptions = null;
                        Scroll = null;
                    }
                }
            }
        }
        /// <summary>
        /// Works like IsScrollEnabled for the flash option: enabling shows it, and disabling clears
        /// the panel only if the panel was showing flash.
        /// </summary>
        public bool IsFlashEnabled {
            get { return Flash != null; }
            set {
                if (IsFlashEnabled != value) {
                    if (value) {
                        if (_FlashEdited != null) Flash = _FlashEdited;
                        else { Flash = new FlashOption(); _FlashEdited = Flash; }
                        ScrollFlashOptions = Flash;
                    } else {
                        if (ScrollFlashOptions == Flash) ScrollFlashOptions = null;
                        Flash = null;
                    }
                }
            }
        }
        /// <summary>
        /// The option object the editor currently shows: Scroll, Flash or null. It is view state
        /// only: changing it raises PropertyChanged but not DataUnsaved, and it is never written to
        /// the file.
        /// </summary>
        private ISubMessageOptions _ScrollFlashOptions;
        public ISubMessageOptions ScrollFlashOptions {
            get {
                return _ScrollFlashOptions;
            }
            set { if (_ScrollFlashOptions != value) { _ScrollFlashOptions = value; OnPropertyChanged(nameof(ScrollFlashOptions)); } }
        }

        public ICommand ScrollOptionsCMD { get; set; }
        public ICommand FlashOptionsCMD { get; set; }

        void OnPropertyChanged(string PropertyName) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName)); }
        /// <summary>
        /// Passes an option's DataUnsaved on with the option as sender, so listeners on the
        /// sub-message hear about nested edits.
        /// </summary>
        void OptionDataUnsaved(object sender, EventArgs e) { if (DataUnsaved != null) DataUnsaved(sender, e); }
        /// <summary>
        /// The commands switch which option is shown. If that option is switched off, the panel is
        /// set to null.
        /// </summary>
        private void FlashOptionsCMDHandler(object obj) {
            ScrollFlashOptions = Flash;
        }

        private void ScrollOptionsCMDHandler(object obj) {
            ScrollFlashOptions = Scroll;
        }

        public event EventHandler DataUnsaved;
        public event PropertyChangedEventHandler PropertyChanged;
    }
    /// <summary>
    /// Marks the option objects a segment can show for editing: ScrollOption or FlashOption.
    /// </summary>
    interface ISubMessageOptions { }
    /// <summary>
    /// Scroll settings of a segment. Each value is written as one byte except Period, which is
    /// written as 16 bits, low byte first.
    /// </summary>
    class ScrollOption : INotifyPropertyChanged, ISubMessageOptions {
        private DirectionEnum _Direction;
        public DirectionEnum Direction {
            get {
                return _Direction;
            }
            set {
                if (_Direction != value) {
                    _Direction = value;
                    OnPropertyChanged(nameof(Direction));
                    if (DataUnsaved != null) DataUnsaved(this, new EventArgs());
                }
            }
        }
        public ObservableCollection<DirectionEnum> Directions { get; set; }
        public enum DirectionEnum : int { None = 0, Up = 1, Down = 2, Left = 3, Right = 4 }

        private int _Period;
        public int Period {
            get {
                return _Period;
            }
            set {
                if (_Period != value) {
                    _Period = value;
                    OnPropertyChanged(nameof(Period));
                    if (DataUnsaved != null) DataUnsaved(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// A view of the Loop bit inside Settings. Writing it goes through Settings, which raises
        /// its own change and DataUnsaved, and then raises Loop's PropertyChanged.
        /// </summary>
        public bool Loop {
            get { return (Settings & SettingsEnum.Loop) == SettingsEnum.Loop; }
            set {
                // == and != share precedence and associate left, so this reads as ((Settings &
                // Loop) == Loop) != value. The body runs only when the requested state differs
                // from the current one.
                if ((Settings & SettingsEnum.Loop) == SettingsEnum.Loop != value) {
                    if (value)
                        Settings |= SettingsEnum.Loop;
                    else
                        Settings &= ~SettingsEnum.Loop;
                    OnPropertyChanged(nameof(Loop));
                }
            }
        }
        [Flags]
        public enum SettingsEnum : int { Loop = 0x0001, }

        private SettingsEnum _Settings;
        public SettingsEnum Settings {
            get {
                return _Settings;
            }
            set {
                if (_Settings != value) {
                    _Settings = value;
                    OnPropertyChanged(nameof(Settings));
                    if (DataUnsaved != null) DataUnsaved(this, new EventArgs());
                }
            }
        }

        private int _HorizontalScrollSpace;
        public int HorizontalScrollSpace {
            get {
                return _HorizontalScrollSpace;
            }
            set {
                if (_HorizontalScrollSpace != value) {
                    _HorizontalScrollSpace = value;
                    OnPropertyChanged(nameof(HorizontalScrollSpace));
                    if (DataUnsaved != null) DataUnsaved(this, new EventArgs());
                }
            }
        }
        private int _VerticalScrollSpace;
        public int VerticalScrollSpace {
            get {
                return _VerticalScrollSpace;
            }
            set {
                if (_VerticalScrollSpace != value) {
                    _VerticalScrollSpace = value;
                    OnPropertyChanged(nameof(VerticalScrollSpace));
                    if (DataUnsaved != null) DataUnsaved(this, new EventArgs());
                }
            }
        }


        /// <summary>
        /// Defaults are direction None, period 0, no settings, horizontal space 0 and vertical
        /// space 1. Directions lists all five directions for the editor.
        /// </summary>
        public ScrollOption() {
            Directions = new ObservableCollection<DirectionEnum>(Enum.GetValues(typeof(DirectionEnum)).Cast<DirectionEnum>());
            this.VerticalScrollSpace = 1;
        }

        void OnPropertyChanged(string PropertyName) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName)); }

        public event EventHandler DataUnsaved;
        public event PropertyChangedEventHandler PropertyChanged;
    }
    /// <summary>
    /// Flash timing of a segment. ONTime and OFFTime are written as 16-bit values, low byte first,
    /// so only their low 16 bits reach the file.
    /// </summary>
    class FlashOption : INotifyPropertyChanged, ISubMessageOptions {
        private Int32 _ONTime;
        public Int32 ONTime {
            get {
                return _ONTime;
            }
            set {
                if (_ONTime != value) {
                    _ONTime = value;
                    OnPropertyChanged(nameof(ONTime));
                    if (DataUnsaved != null) DataUnsaved(this, new EventArgs());
                }
            }
        }
        private Int32 _OFFTime;
        public Int32 OFFTime {
            get {
                return _OFFTime;
            }
            set {
                if (_OFFTime != value) {
                    _OFFTime = value;
                    OnPropertyChanged(nameof(OFFTime));
                    if (DataUnsaved != null) DataUnsaved(this, new EventArgs());
                }
            }
        }


        void OnPropertyChanged(string PropertyName) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName)); }

        public event EventHandler DataUnsaved;
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
