using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Scroll_Msg_Editor.Main_View
{
    /// <summary>
    /// Settings envelope representing G4-specific operation parameters sent to the device.
    /// </summary>
    internal class G4Settings : INotifyPropertyChanged, ISettings
    {
        /// <summary>Operating modes for the G4 module.</summary>
        public enum ModeEnum
        {
            /// <summary>Handset message mode.</summary>
            Handset = 0,
            /// <summary>Battery voltage display mode.</summary>
            BatteryVoltages = 1,
            /// <summary>Matrix controller mode.</summary>
            MatrixController = 2
        }

        /// <summary>Display orientation options.</summary>
        public enum InvertEnum
        {
            /// <summary>Normal orientation.</summary>
            Normal = 0,
            /// <summary>Inverted orientation.</summary>
            Invert = 1
        }

        /// <summary>Underlying address backing <see cref="Address"/>.</summary>
        private byte _Address;
        /// <summary>Underlying mode backing <see cref="Mode"/>.</summary>
        private ModeEnum _Mode;
        /// <summary>Underlying orientation backing <see cref="Orientation"/>.</summary>
        private InvertEnum _Orientation;
        /// <summary>Backing timeout value.</summary>
        private ushort _UnusedTimeout;

        /// <summary>Module address.</summary>
        public byte Address
        {
            get => _Address;
            set
            {
                // PropertyChanged is raised only when the stored value actually changes.
                if (_Address != value)
                {
                    _Address = value;
                    OnPropertyChanged("Address");
                }
            }
        }

        /// <summary>Operating mode selection.</summary>
        public ModeEnum Mode
        {
            get => _Mode;
            set
            {
                if (_Mode != value)
                {
                    _Mode = value;
                    OnPropertyChanged("Mode");
                }
            }
        }

        /// <summary>Display orientation selection.</summary>
        public InvertEnum Orientation
        {
            get => _Orientation;
            set
            {
                if (_Orientation != value)
                {
                    _Orientation = value;
                    OnPropertyChanged("Orientation");
                }
            }
        }

        /// <summary>Fixed payload length for serialization.</summary>
        public int Length => 6;

        /// <summary>
        /// Operating mode list.
        /// </summary>
        public ObservableCollection<ModeEnum> Modes { get; set; }

        /// <summary>
        /// Orientation list.
        /// </summary>
        public ObservableCollection<InvertEnum> Orientations { get; set; }

        /// <summary>
        /// Unused timeout.
        /// </summary>
        public ushort UnusedTimeout
        {
            get => _UnusedTimeout;
            set
            {
                if (_UnusedTimeout != value)
                {
                    _UnusedTimeout = value;
                    OnPropertyChanged("UnusedTimeout");
                }
            }
        }

        /// <summary>Property change notifier.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Constructs a settings instance with default values and the mode collection.
        /// </summary>
        public G4Settings()
        {
            // These defaults apply only to this constructor. The byte-array constructor starts
            // every property from its zero field value.
            Address = 0x01;
            Mode = ModeEnum.Handset;
            Orientation = InvertEnum.Normal;
            Modes = new ObservableCollection<ModeEnum>(Enum.GetValues(typeof(ModeEnum)).Cast<ModeEnum>());
            Orientations = new ObservableCollection<InvertEnum>(Enum.GetValues(typeof(InvertEnum)).Cast<InvertEnum>());
        }

        /// <summary>
        /// Constructs settings from raw serialized bytes; fields beyond the supplied length keep their defaults.
        /// </summary>
        public G4Settings(byte[] data)
        {
            // Both option lists are built before parsing so bound selectors have their items once
            // the parsed values are set.
            Modes = new ObservableCollection<ModeEnum>(Enum.GetValues(typeof(ModeEnum)).Cast<ModeEnum>());
            Orientations = new ObservableCollection<InvertEnum>(Enum.GetValues(typeof(InvertEnum)).Cast<InvertEnum>());
            // Bytes are read by position. A short array leaves later properties at zero: Address
            // 0, Mode Handset, Orientation Normal, timeout 0. Bytes past index 5 are ignored.
            for (int cnt = 0; cnt < data.Length; cnt++)
            {
                switch (cnt)
                {
                    case 0x00:
                        Address = data[cnt];
                        break;
                    case 0x02:
                        // Mode is a little-endian 16-bit value over bytes 1 and 2, read when index
                        // 2 is reached. A 2-byte array therefore leaves Mode unset. The cast does
                        // no range check, so a value such as 3 gives a ModeEnum with no named
                        // member.
                        Mode = (ModeEnum)(data[cnt - 1] + (data[cnt] << 8));
                        break;
                    case 0x03:
                        // Any nonzero byte reads as Invert, so 0x01 and 0xFF are treated alike.
                        // ToArray writes back only 0 or 1.
                        if (data[cnt] == 0x00)
                        {
                            Orientation = InvertEnum.Normal;
                        }
                        else
                        {
                            Orientation = InvertEnum.Invert;
                        }
                        break;
                    case 0x05:
                        // Bytes 4 and 5 form a little-endian value; 0x2C followed by 0x01 gives
                        // 300.
                        UnusedTimeout = (ushort)(data[cnt - 1] + (data[cnt] << 8));
                        break;
                }
            }
        }

        /// <summary>
        /// Propagates property change notifications.
        /// </summary>
        private void OnPropertyChanged(string Property) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Property));

        /// <summary>
        /// Serializes settings into a 6-byte array.
        /// </summary>
        public byte[] ToArray()
        {
            // Layout: 0 address, 1–2 mode low byte first, 3 orientation, 4–5 timeout low byte
            // first. It mirrors the offsets read by the byte-array constructor, so both must
            // change together.
            var temp = new byte[Length];
            temp[0x00] = Address;
            temp[0x01] = (byte)Mode;
            temp[0x02] = (byte)((int)Mode >> 8);
            temp[0x03] = (byte)Orientation;
            temp[0x04] = (byte)UnusedTimeout;
            temp[0x05] = (byte)(UnusedTimeout >> 8);
            return (temp);
        }
    }
}
