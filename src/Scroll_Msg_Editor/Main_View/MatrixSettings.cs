/*
 * Holds the Matrix motor, timing, brightness, orientation and protocol settings as bindable
 * properties and converts them to and from a 30-byte array. The byte-array constructor walks the
 * input one index at a time and sets a property only at the offsets named in its switch. Two-byte
 * fields are little-endian and are assembled when the loop reaches the high byte, reading the low
 * byte at cnt - 1. ToArray writes every field back at the same offsets. Orientation and Protocol
 * are chosen from fixed CustomEnum lists, and both brightness setters enforce a floor of 10. Both
 * constructors raise PropertyChanged, but no handler can be attached yet, so those notifications
 * go nowhere.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Scroll_Msg_Editor.Main_View
{
    /// <summary>
    /// Settings model for Matrix parameters, including motor current thresholds,
    /// open/close timing, speeds and brightness levels.
    /// </summary>
    internal class MatrixSettings : INotifyPropertyChanged, ISettings
    {
        /// <summary>
        /// Floor for both brightness setters: any value from 0 to 9 is stored as 10.
        /// </summary>
        private const int minBrightness = 0x0A;
        /// <summary>Small named value descriptor used by UI combos.</summary>
        public struct CustomEnum
        {
            /// <summary>Friendly display name.</summary>
            public string Name { get; set; }
            /// <summary>Underlying value.</summary>
            public int Value { get; set; }
            /// <summary>Creates a new <see cref="CustomEnum"/>.</summary>
            public CustomEnum(string Name, int Value)
            {
                // Value is the number ToArray writes and the one the byte constructor matches
                // against; Name only affects what a combo box shows, through ToString.
                this.Name = Name;
                this.Value = Value;
            }
            /// <summary>Returns the display name.</summary>
            public override string ToString() => Name;
        }

        /// <summary>Backing field for Orientation.</summary>
        private CustomEnum _Orientation;
        /// <summary>Available orientation options.</summary>
        public ObservableCollection<CustomEnum> Orientations { get; set; }
        /// <summary>Currently selected orientation.</summary>
        public CustomEnum Orientation
        {
            get => _Orientation;
            set
            {
                // Unlike the numeric setters, this one has no equality check, so PropertyChanged
                // fires on every assignment, even when the same option is assigned again.
                _Orientation = value;
                OnPropertyChanged("Orientation");
            }
        }

        /// <summary>Backing for Protocol.</summary>
        private CustomEnum _Protocol;
        /// <summary>Available protocol options.</summary>
        public ObservableCollection<CustomEnum> Protocols { get; set; }
        /// <summary>Selected control protocol.</summary>
        public CustomEnum Protocol
        {
            get => _Protocol;
            set
            {
                // As with Orientation, every assignment raises PropertyChanged, whether or not the
                // value changed.
                _Protocol = value;
                OnPropertyChanged("Protocol");
            }
        }

        /// <summary>Amount of bytes used to serialize.</summary>
        public int Length => 30;

        /// <summary>Backing for DayBrightness.</summary>
        private byte _DayBrightness;
        /// <summary>Daytime brightness.</summary>
        public byte DayBrightness
        {
            get => _DayBrightness;
            set
            {
                // The clamp runs before the change check, so setting 5 while 10 is stored changes
                // nothing.
                if (value < minBrightness)
                {
                    value = minBrightness;
                }
                // Comparing after the clamp means setting 0 and then 10 raises PropertyChanged at
                // most once.
                if (_DayBrightness != value)
                {
                    _DayBrightness = value;
                    OnPropertyChanged("DayBrightness");
                }
            }
        }

        /// <summary>Backing for NightBrightness.</summary>
        private byte _NightBrightness;
        /// <summary>Nighttime brightness.</summary>
        public byte NightBrightness
        {
            get => _NightBrightness;
            set
            {
                // Same floor as DayBrightness: setting 3 stores 10.
                if (value < minBrightness)
                {
                    value = minBrightness;
                }
                if (_NightBrightness != value)
                {
                    _NightBrightness = value;
                    OnPropertyChanged("NightBrightness");
                }
            }
        }
        /// <summary>Backing for UpwardShutoffOpenCurrent.</summary>
        private int _UpwardShutoffOpenCurrent;
        /// <summary>Upward motor shutoff current threshold during open.</summary>
        public int UpwardShutoffOpenCurrent
        {
            get => _UpwardShutoffOpenCurrent;
            set
            {
                // Values are held as int, but ToArray keeps only the low 16 bits of this field; in
                // the default unchecked context, 70000 (0x11170) is written as 0x1170, which reads
                // back as 4464.
                if (_UpwardShutoffOpenCurrent != value)
                {
                    _UpwardShutoffOpenCurrent = value;
                    OnPropertyChanged("UpwardShutoffOpenCurrent");
                }
            }
        }

        /// <summary>Backing for UpwardShutoffCloseCurrent.</summary>
        private int _UpwardShutoffCloseCurrent;
        /// <summary>Upward close shutoff threshold.</summary>
        public int UpwardShutoffCloseCurrent
        {
            get => _UpwardShutoffCloseCurrent;
            set
            {
                if (_UpwardShutoffCloseCurrent != value)
                {
                    _UpwardShutoffCloseCurrent = value;
                    OnPropertyChanged("UpwardShutoffCloseCurrent");
                }
            }
        }

        /// <summary>Backing for UpwardOpenMaxTime.</summary>
        private int _UpwardOpenMaxTime;
        /// <summary>Upward maximum open duration.</summary>
        public int UpwardOpenMaxTime
        {
            get => _UpwardOpenMaxTime;
            set
            {
                if (_UpwardOpenMaxTime != value)
                {
                    _UpwardOpenMaxTime = value;
                    OnPropertyChanged("UpwardOpenMaxTime");
                }
            }
        }

        /// <summary>Backing for UpwardCloseMaxTime.</summary>
        private int _UpwardCloseMaxTime;
        /// <summary>Upward maximum close duration.</summary>
        public int UpwardCloseMaxTime
        {
            get => _UpwardCloseMaxTime;
            set
            {
                if (_UpwardCloseMaxTime != value)
                {
                    _UpwardCloseMaxTime = value;
                    OnPropertyChanged("UpwardCloseMaxTime");
                }
            }
        }

        /// <summary>Backing for UpwardOpenSpeed.</summary>
        private int _UpwardOpenSpeed;
        /// <summary>Upward open speed (device units).</summary>
        public int UpwardOpenSpeed
        {
            get => _UpwardOpenSpeed;
            set
            {
                // This speed is serialized as a single byte at 0x19, so only values from 0 to 255
                // survive a round trip through ToArray and the byte constructor.
                if (_UpwardOpenSpeed != value)
                {
                    _UpwardOpenSpeed = value;
                    OnPropertyChanged("UpwardOpenSpeed");
                }
            }
        }

        /// <summary>Backing for UpwardCloseSpeed.</summary>
        private int _UpwardCloseSpeed;
        /// <summary>Upward close speed (device units).</summary>
        public int UpwardCloseSpeed
        {
            get => _UpwardCloseSpeed;
            set
            {
                if (_UpwardCloseSpeed != value)
                {
                    _UpwardCloseSpeed = value;
                    OnPropertyChanged("UpwardCloseSpeed");
                }
            }
        }

        /// <summary>Backing for DownwardShutoffOpenCurrent.</summary>
        private int _DownwardShutoffOpenCurrent;
        /// <summary>Downward open shutoff threshold.</summary>
        public int DownwardShutoffOpenCurrent
        {
            get => _DownwardShutoffOpenCurrent;
            set
            {
                // The downward fields occupy offsets 0x07 to 0x10, ahead of the upward block at
                // 0x11 to 0x1A.
                if (_DownwardShutoffOpenCurrent != value)
                {
                    _DownwardShutoffOpenCurrent = value;
                    OnPropertyChanged("DownwardShutoffOpenCurrent");
                }
            }
        }

        /// <summary>Backing for DownwardShutoffCloseCurrent.</summary>
        private int _DownwardShutoffCloseCurrent;
        /// <summary>Downward close shutoff threshold.</summary>
        public int DownwardShutoffCloseCurrent
        {
            get => _DownwardShutoffCloseCurrent;
            set
            {
                if (_DownwardShutoffCloseCurrent != value)
                {
                    _DownwardShutoffCloseCurrent = value;
                    OnPropertyChanged("DownwardShutoffCloseCurrent");
                }
            }
        }

        /// <summary>Backing for DownwardOpenMaxTime.</summary>
        private int _DownwardOpenMaxTime;
        /// <summary>Downward maximum open duration.</summary>
        public int DownwardOpenMaxTime
        {
            get => _DownwardOpenMaxTime;
            set
            {
                if (_DownwardOpenMaxTime != value)
                {
                    _DownwardOpenMaxTime = value;
                    OnPropertyChanged("DownwardOpenMaxTime");
                }
            }
        }

        /// <summary>Backing for DownwardCloseMaxTime.</summary>
        private int _DownwardCloseMaxTime;
        /// <summary>Downward maximum close duration.</summary>
        public int DownwardCloseMaxTime
        {
            get => _DownwardCloseMaxTime;
            set
            {
                if (_DownwardCloseMaxTime != value)
                {
                    _DownwardCloseMaxTime = value;
                    OnPropertyChanged("DownwardCloseMaxTime");
                }
            }
        }

        /// <summary>Backing for DownwardOpenSpeed.</summary>
        private int _DownwardOpenSpeed;
        /// <summary>Downward open speed.</summary>
        public int DownwardOpenSpeed
        {
            get => _DownwardOpenSpeed;
            set
            {
                if (_DownwardOpenSpeed != value)
                {
                    _DownwardOpenSpeed = value;
                    OnPropertyChanged("DownwardOpenSpeed");
                }
            }
        }

        /// <summary>Backing for DownwardCloseSpeed.</summary>
        private int _DownwardCloseSpeed;
        /// <summary>Downward close speed.</summary>
        public int DownwardCloseSpeed
        {
            get => _DownwardCloseSpeed;
            set
            {
                if (_DownwardCloseSpeed != value)
                {
                    _DownwardCloseSpeed = value;
                    OnPropertyChanged("DownwardCloseSpeed");
                }
            }
        }

        /// <summary>Backing for OpenPosition.</summary>
        private int _OpenPosition;
        /// <summary>Open position value.</summary>
        public int OpenPosition
        {
            get => _OpenPosition;
            set
            {
                // Open and close positions are written as single bytes at 0x1B and 0x1C, so only
                // values up to 255 round-trip.
                if (_OpenPosition != value)
                {
                    _OpenPosition = value;
                    OnPropertyChanged("OpenPosition");
                }
            }
        }
        /// <summary>Backing for ClosePosition.</summary>
        private int _ClosePosition;
        /// <summary>Close position value.</summary>
        public int ClosePosition
        {
            get => _ClosePosition;
            set
            {
                if (_ClosePosition != value)
                {
                    _ClosePosition = value;
                    OnPropertyChanged("ClosePosition");
                }
            }
        }

        /// <summary>Property change notifier.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Supported orientation option list.</summary>
        public CustomEnum[] CustomOrientationEnums = new CustomEnum[]
        {
            new CustomEnum("Open Downward", 0x00),
            new CustomEnum("Open Upward", 0x01)
        };

        /// <summary>Supported protocol option list.</summary>
        public CustomEnum[] CustomProtocolEnums = new CustomEnum[]
        {
            new CustomEnum("CAN", 0x00),
            new CustomEnum("UART Over CAN", 0x01)
        };

        /// <summary>
        /// Default constructor establishing baseline values.
        /// </summary>
        public MatrixSettings()
        {
            // The option lists are filled first because Orientation and Protocol are picked from
            // them. The timing, current, speed and position fields are left at 0.
            Orientations = new ObservableCollection<CustomEnum>(CustomOrientationEnums);
            Protocols = new ObservableCollection<CustomEnum>(CustomProtocolEnums);
            // Defaults to "Open Downward" (value 0) and CAN (value 0), the first entry of each
            // list.
            Orientation = CustomOrientationEnums[0x00];
            Protocol = CustomProtocolEnums[0x00];
            // The setters raise 0 to the minimum of 10.
            DayBrightness = 0x00;
            NightBrightness = 0x00;
        }

        /// <summary>
        /// Constructs settings from serialized bytes.
        /// </summary>
        public MatrixSettings(byte[] data)
        {
            // The lists must exist before the loop runs, because case 0x00 searches Orientations.
            Orientations = new ObservableCollection<CustomEnum>(CustomOrientationEnums);
            Protocols = new ObservableCollection<CustomEnum>(CustomProtocolEnums);
            // Any field whose offset lies past the end of data keeps its type default, since this
            // constructor does not call the parameterless one. Bytes 0x01 to 0x04 and offsets not
            // named in the switch are never read on their own.
            int cnt = 0;
            while (cnt < data.Length)
            {
                // A two-byte field is set only if its high byte is present. With an 8-byte array,
                // for example, the loop stops at index 7, so DownwardOpenMaxTime stays 0 even
                // though its low byte exists.
                switch (cnt)
                {
                    case 0x00:
                        try
                        {
                            // Single throws when no option has this value, for example 0x05. The
                            // catch then selects the option with value 0, so an unknown byte
                            // becomes "Open Downward".
                            Orientation = Orientations.Single(x => x.Value == data[cnt]);
                        }
                        catch
                        {
                            Orientation = Orientations.Single(x => x.Value == 0x00);
                        }
                        break;
                    case 0x05:
                        // 0 through 9 are raised to 10 by the setter.
                        DayBrightness = data[cnt];
                        break;
                    case 0x06:
                        NightBrightness = data[cnt];
                        break;
                    case 0x08:
                        // Low byte at 0x07 plus high byte at 0x08. For example, data[7] = 0x2C and
                        // data[8] = 0x01 give 0x2C + 0x100 = 300.
                        DownwardOpenMaxTime = data[cnt - 1] + (data[cnt] << 8);
                        break;
                    case 0x0A:
                        DownwardCloseMaxTime = data[cnt - 1] + (data[cnt] << 8);
                        break;
                    case 0x0C:
                        // Current thresholds use the same little-endian pairing: 0x0B is the low
                        // byte and 0x0C the high byte.
                        DownwardShutoffOpenCurrent = data[cnt - 1] + (data[cnt] << 8);
                        break;
                    case 0x0E:
                        DownwardShutoffCloseCurrent = data[cnt - 1] + (data[cnt] << 8);
                        break;
                    case 0x0F:
                        // The speeds at 0x0F and 0x10 are single bytes, so no cnt - 1 read is
                        // involved.
                        DownwardOpenSpeed = data[cnt];
                        break;
                    case 0x10:
                        DownwardCloseSpeed = data[cnt];
                        break;
                    case 0x12:
                        // The upward block repeats the downward layout at 0x11 to 0x18, shifted by
                        // ten bytes.
                        UpwardOpenMaxTime = data[cnt - 1] + (data[cnt] << 8);
                        break;
                    case 0x14:
                        UpwardCloseMaxTime = data[cnt - 1] + (data[cnt] << 8);
                        break;
                    case 0x16:
                        UpwardShutoffOpenCurrent = data[cnt - 1] + (data[cnt] << 8);
                        break;
                    case 0x18:
                        UpwardShutoffCloseCurrent = data[cnt - 1] + (data[cnt] << 8);
                        break;
                    case 0x19:
                        UpwardOpenSpeed = data[cnt];
                        break;
                    case 0x1A:
                        UpwardCloseSpeed = data[cnt];
                        break;
                    case 0x1B:
                        // Positions are single bytes in the range 0 to 255.
                        OpenPosition = data[cnt];
                        break;
                    case 0x1C:
                        ClosePosition = data[cnt];
                        break;
                    case 0x1D:
                        // Only bit 0x04 of this flag byte is read and every other bit is ignored:
                        // 0x06 selects "UART Over CAN" and 0x03 selects CAN.
                        if ((data[cnt] & 0x04) > 0)
                        {
                            Protocol = CustomProtocolEnums[0x01];
                        }
                        else
                        {
                            Protocol = CustomProtocolEnums[0x00];
                        }
                        break;
                }
                cnt++;
            }
        }

        /// <summary>
        /// Raises change notifications for bound properties.
        /// </summary>
        private void OnPropertyChanged(string Property) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Property));

        /// <summary>
        /// Serializes settings to a 30-byte array in the order expected by the device.
        /// </summary>
        public byte[] ToArray()
        {
            // The offsets here mirror those read by the byte constructor, so the output of ToArray
            // passed back into that constructor restores every field that fits its byte width.
            // Brightness values below 10 cannot occur, because the setters already enforce the
            // floor.
            var temp = new byte[Length];
            // Orientation.Value is 0 or 1 for the listed options. An Orientation never assigned,
            // such as after an empty input array, is default(CustomEnum), so this writes 0.
            temp[0x00] = (byte)Orientation.Value;
            temp[0x01] = 0x00; // Reserved / unused
            temp[0x02] = 0x00; // Reserved / unused
            temp[0x03] = 0x00; // Reserved / unused
            temp[0x04] = 0x00; // Reserved / unused
            temp[0x05] = DayBrightness;
            temp[0x06] = NightBrightness;
            // Each two-byte field is written low byte first; DownwardOpenMaxTime = 300 gives 0x2C
            // at 0x07 and 0x01 at 0x08.
            temp[0x07] = (byte)DownwardOpenMaxTime;
            temp[0x08] = (byte)(DownwardOpenMaxTime >> 8);
            temp[0x09] = (byte)DownwardCloseMaxTime;
            temp[0x0A] = (byte)(DownwardCloseMaxTime >> 8);
            temp[0x0B] = (byte)DownwardShutoffOpenCurrent;
            temp[0x0C] = (byte)(DownwardShutoffOpenCurrent >> 8);
            temp[0x0D] = (byte)DownwardShutoffCloseCurrent;
            temp[0x0E] = (byte)(DownwardShutoffCloseCurrent >> 8);
            // Speeds are cast to a single byte here, so only their low eight bits are kept.
            temp[0x0F] = (byte)DownwardOpenSpeed;
            temp[0x10] = (byte)DownwardCloseSpeed;
            temp[0x11] = (byte)UpwardOpenMaxTime;
            temp[0x12] = (byte)(UpwardOpenMaxTime >> 8);
            temp[0x13] = (byte)UpwardCloseMaxTime;
            temp[0x14] = (byte)(UpwardCloseMaxTime >> 8);
            temp[0x15] = (byte)UpwardShutoffOpenCurrent;
            temp[0x16] = (byte)(UpwardShutoffOpenCurrent >> 8);
            temp[0x17] = (byte)UpwardShutoffCloseCurrent;
            temp[0x18] = (byte)(UpwardShutoffCloseCurrent >> 8);
            temp[0x19] = (byte)UpwardOpenSpeed;
            temp[0x1A] = (byte)UpwardCloseSpeed;
            temp[0x1B] = (byte)OpenPosition;
            temp[0x1C] = (byte)ClosePosition;
            // The flag byte starts cleared, so it only ever comes out as 0x00 or 0x04. Any other
            // bits present in the array this instance was read from are not carried over.
            temp[0x1D] = 0x00;
            // Only a protocol Value of exactly 1 sets bit 0x04; any other value, including that of
            // a default CustomEnum, leaves the byte at 0x00, which reads back as CAN.
            temp[0x1D] |= (byte)(Protocol.Value == 0x01 ? 0x04 : 0x00);
            return (temp);
        }
    }
}
