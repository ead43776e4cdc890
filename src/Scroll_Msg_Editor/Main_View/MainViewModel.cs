/*
 * Backs the main editor window. It keeps a list of serial devices in step with the ports that the
 * shared serial port reports, holds the open message file, and exposes commands for file handling,
 * device read/erase/write/settings, about, preferences and updates. Choosing a device moves the
 * progress, read-result and property-change subscriptions onto it. That device's Application
 * change then sets which device buttons are enabled, its progress text is filtered and appended to
 * Status, and a file it reads replaces MessageFile. Commands that would discard the current file
 * first offer to save it, and Save falls back to Save As when the file is not on disk.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Linq;
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using mru;
using PreferencesNamespace;
using System.Diagnostics;
using SerialPortTools;
using Scroll_Msg_Editor;
using Scroll_Msg_Editor.Preferences;
using Scroll_Msg_Editor.About;
using Scroll_Msg_Editor.Device_Settings;
using Scroll_Msg_Editor.Message_Code;
using static Scroll_Msg_Editor.Message_Structures.MessageFileWriterReader;
using Scroll_Msg_Editor.Message_Structures;
namespace Scroll_Msg_Editor.Main_View
{
    class MainViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// One port object, set up in the constructor and handed to every device built from a
        /// PortInfo.
        /// </summary>
        private GALLATROSerialPort SerialPort;
        private GALLATRODevice _SelectedPort;
        private MessageFile _MessageFile;
        private int _Progress;
        private string _Status;
        private string _Title;
        private MRU RecentFilesManager;
        private bool _IsReadEnabled;
        private bool _IsEraseEnabled;
        private bool _IsWriteEnabled;
        private bool _IsSettingsEnabled;
        /// <summary>
        /// Log lines behind Status. Device operations clear the list first, and each progress
        /// message rebuilds Status from the whole list.
        /// </summary>
        private List<string> Lines;
        private bool _UnknownProgress;
        private ProgramUpdate UpdateSoftware;
        private int _UpdateProgress;
        private Visibility _UpdateVisibility;
        /// <summary>
        /// Rebuilt on every read: a fixed prefix, then "**" when unsaved, then the file name
        /// without folder or extension, so an unsaved Shop.mdc ends in "**Shop". The change notice
        /// comes from the handler hooked up in the MessageFile setter.
        /// </summary>
        public string Title
        {
            get
            {
                string base_title = "MCS-Matrix Editor  -  ";
                if (MessageFile.UnSaved)
                {
                    base_title += "**";
                }
                base_title += Path.GetFileNameWithoutExtension(MessageFile.FileName);
                return base_title;
            }
        }
        public ObservableCollection<string> RecentFiles { get; set; }
        public ObservableCollection<GALLATRODevice> AvailablePorts { get; set; }
        public GALLATRODevice SelectedPort
        {
            get => _SelectedPort;
            // Moves the three event subscriptions from the old device to the new one, so only the
            // selected device drives progress, file reads and button state; setting null only
            // detaches.
            set
            {
                if (!(_SelectedPort == value))
                {
                    if (_SelectedPort != null)
                    {
                        _SelectedPort.ProgressChanged -= ProgressChangedHandler;
                        _SelectedPort.MessageFileRead -= MessageReceivedHandler;
                        _SelectedPort.PropertyChanged -= PropertyChangedHandler;
                    }
                    _SelectedPort = value;
                    if (_SelectedPort != null)
                    {
                        _SelectedPort.ProgressChanged += ProgressChangedHandler;
                        _SelectedPort.MessageFileRead += MessageReceivedHandler;
                        _SelectedPort.PropertyChanged += PropertyChangedHandler;
                        // A device whose info is not loaded yet is asked for it, with the log
                        // cleared first; a device that has already been queried is told to
                        // UpdateAll instead.
                        if (!_SelectedPort.InfoSet)
                        {
                            Lines.Clear();
                            Status = "";
                            _SelectedPort.GetInfo();
                        }
                        else
                        {
                            _SelectedPort.UpdateAll();
                        }
                    }
                    OnPropertyChanged("SelectedPort");
                }
            }
        }
        public bool IsDeviceSelected
        {
            get => SelectedPort != null;
        }
        public int Progress
        {
            get => _Progress;
            set
            {
                if (_Progress != value)
                {
                    _Progress = value;
                    OnPropertyChanged("Progress");
                }
            }
        }
        /// <summary>
        /// Raises a change notice on every set, even when the value is unchanged.
        /// </summary>
        public bool UnknownProgress
        {
            get => _UnknownProgress;
            set
            {
                _UnknownProgress = value;
                OnPropertyChanged("UnknownProgress");
            }
        }
        public string Status
        {
            get => _Status;
            set
            {
                if (_Status != value)
                {
                    _Status = value;
                    OnPropertyChanged("Status");
                }
            }
        }
        public int UpdateProgress
        {
            get => _UpdateProgress;
            set
            {
                if (_UpdateProgress != value)
                {
                    _UpdateProgress = value;
                    // Any positive value shows the update bar, and zero or below hides it: 40
                    // shows it and a later 0 hides it again. Visibility is set before the
                    // UpdateProgress notice is raised.
                    if (_UpdateProgress > 0)
                    {
                        UpdateVisibility = Visibility.Visible;
                    }
                    else
                    {
                        UpdateVisibility = Visibility.Hidden; //Hides the progress bar if progress is 0
                    }
                    OnPropertyChanged("UpdateProgress");
                }
            }
        }
        public Visibility UpdateVisibility
        {
            get => _UpdateVisibility;
            set
            {
                if (_UpdateVisibility != value)
                {
                    _UpdateVisibility = value;
                    OnPropertyChanged("UpdateVisibility");
                }
            }
        }
        /// <summary>
        /// Nothing in this class sets it. When it is true as the About command runs, Explorer opens
        /// with the program file selected instead of the About dialog appearing.
        /// </summary>
        public bool isCtrl { get; set; }
        public ICommand ReadDeviceCMD { get; set; }
        public ICommand EraseDeviceCMD { get; set; }
        public ICommand WriteDeviceCMD { get; set; }
        public ICommand DisplayCodeCMD { get; set; }
        public ICommand SettingsDeviceCMD { get; set; }
        public MessageFile MessageFile
        {
            get => _MessageFile;
            set
            {
                if (!(_MessageFile == value))
                {
                    _MessageFile = value;
                    // The handler turns FileName and UnSaved changes into a Title notice, because
                    // Title is computed from them. A null file gets no handler.
                    if (_MessageFile != null)
                    {
                        _MessageFile.PropertyChanged += delegate (object sender, PropertyChangedEventArgs e)
                        {
                            if ((e.PropertyName == "FileName") || (e.PropertyName == "UnSaved"))
                            {
                                OnPropertyChanged("Title");
                            }
                        };
                    }
                    OnPropertyChanged("MessageFile");
                }
            }
        }
        public ICommand NewFileCMD { get; set; }
        public ICommand OpenFileCMD { get; set; }
        public ICommand SaveFileCMD { get; set; }
        public ICommand SaveAsFileCMD { get; set; }
        public ICommand ExitCMD { get; set; }
        public ICommand AboutCMD { get; set; }
        public ICommand PreferencesCMD { get; set; }
        public ICommand UpdateCMD { get; set; }
        public bool IsReadEnabled
        {
            get => _IsReadEnabled;
            set
            {
                if (_IsReadEnabled != value)
                {
                    _IsReadEnabled = value;
                    OnPropertyChanged("IsReadEnabled");
                }
            }
        }
        public bool IsEraseEnabled
        {
            get => _IsEraseEnabled;
            set
            {
                if (_IsEraseEnabled != value)
                {
                    _IsEraseEnabled = value;
                    OnPropertyChanged("IsEraseEnabled");
                }
            }
        }
        public bool IsWriteEnabled
        {
            get => _IsWriteEnabled;
            set
            {
                if (_IsWriteEnabled != value)
                {
                    _IsWriteEnabled = value;
                    OnPropertyChanged("IsWriteEnabled");
                }
            }
        }
        public bool IsSettingsEnabled
        {
            get => _IsSettingsEnabled;
            set
            {
                if (_IsSettingsEnabled != value)
                {
                    _IsSettingsEnabled = value;
                    OnPropertyChanged("IsSettingsEnabled");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by the Exit command and relayed from the updater's own CloseRequest.
        /// </summary>
        public event EventHandler CloseRequest;
        public MainViewModel()
        {
            // The port is configured (115200 baud, 8 data bits, no parity, one stop bit) before
            // the device list is built, because every device created there is handed this same
            // object.
            SerialPort = new GALLATROSerialPort();
            SerialPort.Parity = Parity.None;
            SerialPort.BaudRate = 115200;
            SerialPort.DataBits = 8;
            SerialPort.StopBits = StopBits.One;
            SerialPort.PortsChanged += PortsChanged;
            // AvailablePorts is still null at this point, so this call creates the collection and
            // adds one device per port.
            UpdateAvailableSerialPorts(ImprovedSerialPort.GetPortInfos());
            // Each can-execute delegate returns true; whether a device command is usable is
            // carried by the Is*Enabled flags instead.
            ReadDeviceCMD = new Tools.ExecuteCommand(ReadDeviceCMDHandler, delegate (object e) { return true; });
            EraseDeviceCMD = new Tools.ExecuteCommand(EraseDeviceCMDHandler, delegate (object e) { return true; });
            WriteDeviceCMD = new Tools.ExecuteCommand(WriteDeviceCMDHandler, delegate (object e) { return true; });
            SettingsDeviceCMD = new Tools.ExecuteCommand(SettingsDeviceCMDHandler, delegate (object e) { return true; });
            DisplayCodeCMD = new Tools.ExecuteCommand(DisplayCodeCMDHandler, delegate (object e) { return true; });
            // Starts as an empty file so that Title and the file commands have an object to read
            // from the outset.
            MessageFile = new MessageFile();
            NewFileCMD = new Tools.ExecuteCommand(NewFileCMDHandler, delegate (object e) { return true; });
            OpenFileCMD = new Tools.ExecuteCommand(OpenFileCMDHandler, delegate (object e) { return true; });
            SaveFileCMD = new Tools.ExecuteCommand(SaveFileCMDHandler, delegate (object e) { return true; });
            SaveAsFileCMD = new Tools.ExecuteCommand(SaveAsFileCMDHandler, delegate (object e) { return true; });
            ExitCMD = new Tools.ExecuteCommand(ExitFileCMDHandler, delegate (object e) { return true; });
            RecentFilesSetup();
            // Device buttons stay disabled until a selected device reports its Application and
            // SetButtons runs.
            IsReadEnabled = false;
            IsEraseEnabled = false;
            IsWriteEnabled = false;
            IsSettingsEnabled = false;
            // Must exist before any device is selected, because the SelectedPort setter may clear
            // it.
            Lines = new List<string>();
            AboutCMD = new Tools.ExecuteCommand(AboutCMDHandler, delegate (object e) { return true; });
            UpdateCMD = new Tools.ExecuteCommand(UpdateCMDHandler, delegate (object e) { return true; });
            PreferencesCMD = new Tools.ExecuteCommand(PreferencesCMDHandler, delegate (object e) { return true; });
            UpdateVisibility = Visibility.Hidden;//Default visibility of update progress bar is hidden
            UpdateSoftware = new ProgramUpdate();
            // Update progress feeds UpdateProgress, which in turn shows or hides the update bar.
            UpdateSoftware.ProgressChanged += delegate (object sender, ProgressChangedEventArgs e)
            {
                UpdateProgress = e.ProgressPercentage;
            };
            UpdateSoftware.CloseRequest += delegate (object sender, EventArgs e)
            {
                CloseRequest?.Invoke(sender, e);
            };
        }

        private void RecentFilesSetup()
        {
            RecentFiles = new ObservableCollection<string>();
            // Recent files are kept per user under LocalApplicationData\GALLATRO\MCS Matrix
            // Editor\MRU.xml.
            var path = Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GALLATRO"), "MCS Matrix Editor"), "MRU.xml");
            // The manager is the only source for the list: RecentFiles is refilled solely from its
            // PathsListChanged event, which is hooked up after the manager is constructed.
            RecentFilesManager = new MRU(path, 5);
            RecentFilesManager.PathsListChanged += PathsChangedEventHandler;
        }
        private void PathsChangedEventHandler(object sender, PathListChangedEventArgs e)
        {
            // Clears and refills rather than merging, so RecentFiles mirrors the order of e.Paths.
            RecentFiles.Clear();
            RecentFiles.AddRange(e.Paths);
        }
        private void UpdateAvailableSerialPorts(IEnumerable<PortInfo> Ports)
        {
            // A call from a thread other than the UI thread is re-run synchronously on the
            // dispatcher, so the bound collection is changed only there.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(delegate ()
                {
                    UpdateAvailableSerialPorts(Ports);
                });
            }
            else
            {
                if (AvailablePorts == null)
                {
                    AvailablePorts = new ObservableCollection<GALLATRODevice>();
                    foreach (PortInfo port in Ports)
                    {
                        AvailablePorts.Add(port.ToGALLATRODevice(SerialPort));
                    }
                }
                else
                {
                    // Later calls compare lists instead of rebuilding, which keeps existing device
                    // objects and their subscriptions. For example, devices for COM3 and COM4 with
                    // the ports now COM4 and COM5 leaves COM4 in place, adds COM5 and removes
                    // COM3.
                    foreach (PortInfo port in Ports)
                    {
                        try
                        {
                            // Single throws when no device has this port, and the catch then adds
                            // a device for it.
                            AvailablePorts.Single(delegate (GALLATRODevice x)
                            {
                                return x.PortInfo == port;
                            });
                        }
                        catch
                        {
                            AvailablePorts.Add(port.ToGALLATRODevice(SerialPort));
                        }
                    }
                    // The second pass drops devices whose port is no longer in the list.
                    for (int i = 0; i < AvailablePorts.Count; i++)
                    {
                        try
                        {
                            Ports.Single(delegate (PortInfo x)
                            {
                                return x == AvailablePorts[i].PortInfo;
                            });
                        }
                        catch
                        {
                            // Stepping i back re-checks the slot that the next device moves into
                            // after the removal.
                            AvailablePorts.RemoveAt(i--);
                        }
                    }
                }
            }
        }
        private void PortsChanged(object sender, PortsChangedArgs e)
        {
            UpdateAvailableSerialPorts(e.AllPorts);
        }
        private void OnPropertyChanged(string Property)
        {
            PropertyChanged?.Invoke(this,new PropertyChangedEventArgs(Property));
        }
        private void ReadDeviceCMDHandler(object sender)
        {
            bool ok = false;
            // Reading replaces the current file, so unsaved work is offered for saving first.
            // Cancel, or a save that does not happen, leaves ok false and stops the read.
            if (MessageFile.UnSaved)
            {
                MessageBoxResult result = MessageBox.Show("You have unsaved changes. Would you like to save?","Unsaved Changes",MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
                if(result == MessageBoxResult.Yes)
                {
                    Save();
                    // Save can end in a cancelled Save As dialog; UnSaved then stays true and the
                    // read is abandoned.
                    ok = !MessageFile.UnSaved;
                }
                else if (result == MessageBoxResult.No)
                {
                    ok = true;
                }
            }
            else
            {
                ok = true;
            }
            // The read data reaches MessageFile through the MessageFileRead event handled in
            // MessageReceivedHandler, not through a return value here.
            if (ok && IsDeviceSelected)
            {
                // Each product code picks its own read call, and ReadFile2 takes a size that
                // depends on the product. Matrix codes cannot be read, and any other code is
                // reported as unknown.
                if (SelectedPort.Application.ProductCode.Value == (int)sysinfo.prod.MCS_G4_APP)
                {
                    Lines.Clear();
                    Status = "";
                    SelectedPort.ReadMessageFile();
                }
                else if (SelectedPort.Application.ProductCode.Value == (int)sysinfo.prod.MCS_TSC_APP)
                {
                    Lines.Clear();
                    Status = "";
                    SelectedPort.ReadFile2(16384);//16kB
                }
                else if (SelectedPort.Application.ProductCode.Value == (int)sysinfo.prod.MCS_GDU_APP)
                {
                    Lines.Clear();
                    Status = "";
                    SelectedPort.ReadFile2(1064960);
                }
                else if (SelectedPort.Application.ProductCode.Value == (int)sysinfo.prod.MCS_MATRIX_APP || SelectedPort.Application.ProductCode.Value == (int)sysinfo.prod.MCS_MATRIX_FIX_APP)
                {
                    MessageBox.Show("Messages cannot be read from the MCS-Matrix");
                }
                else
                {
                    MessageBox.Show("Unknown device");
                }
            }
        }
        private void EraseDeviceCMDHandler(object sender)
        {
            // Unlike reading, erasing gives no unsaved-changes prompt, and matrix or unrecognised
            // codes do nothing and show no message.
            if (IsDeviceSelected)
            {
                if(SelectedPort.Application.ProductCode.Value == (int)sysinfo.prod.MCS_G4_APP)
                {
                    Lines.Clear();
                    Status = "";
                    SelectedPort.EraseMessageFile();
                }
                else if (SelectedPort.Application.ProductCode.Value == (int)sysinfo.prod.MCS_TSC_APP)
                {
                    Lines.Clear();
                    Status = "";
                    SelectedPort.EraseFile2(16384);
                }
                else if (SelectedPort.Application.ProductCode.Value == (int)sysinfo.prod.MCS_GDU_APP)
                {
                    Lines.Clear();
                    Status = "";
                    SelectedPort.EraseFile2(1064960);
                }
            }
        }
        private void WriteDeviceCMDHandler(object sender)
        {
            if (IsDeviceSelected)
            {
                if (SelectedPort.Application.ProductCode.Value == (int)sysinfo.prod.MCS_G4_APP)
                {
                    Lines.Clear();
                    Status = "";
                    SelectedPort.WriteMessageFile(MessageFile);
                }
                else if (SelectedPort.Application.ProductCode.Value == (int)sysinfo.prod.MCS_TSC_APP)
                {
                    Lines.Clear();
                    Status = "";
                    SelectedPort.WriteFile2(MessageFile, 16384);
                }
                else if (SelectedPort.Application.ProductCode.Value == (int)sysinfo.prod.MCS_GDU_APP)
                {
                    Lines.Clear();
                    Status = "";
                    SelectedPort.WriteFile2(MessageFile, 1064960);
                }
                else if (SelectedPort.Application.ProductCode.Value == (int)sysinfo.prod.MCS_MATRIX_APP || SelectedPort.Application.ProductCode.Value == (int)sysinfo.prod.MCS_MATRIX_FIX_APP)
                {
                    // Matrix devices take a single message, the one selected in the file, rather
                    // than the whole file.
                    if(MessageFile.SelectedMessage != null)
                    {
                        SelectedPort.WriteMessage(MessageFile.SelectedMessage);
                    }
                    else
                    {
                        MessageBox.Show("Please select a message to send to the MCS-Matrix");
                    }
                }
            }
        }
        private void DisplayCodeCMDHandler(object sender)
        {
            // With no message selected nothing opens; otherwise each call opens a new non-modal
            // window over that message's bytes.
            if(MessageFile.SelectedMessage != null)
            {
                MessageCodeViewModel VM = new MessageCodeViewModel(MessageFile.SelectedMessage.ToBytes());
                new MessageCodeView()
                {
                    DataContext = VM
                }.Show();
            }
        }
        private void SettingsDeviceCMDHandler(object sender)
        {
            // The log is cleared even when no device is selected. The settings dialog is modal and
            // works on the selected device.
            Lines.Clear();
            Status = "";
            if (SelectedPort != null)
            {
                SettingsView DialogView = new SettingsView();
                SettingsViewModel DialogViewModel = new SettingsViewModel(SelectedPort);
                DialogView.DataContext = DialogViewModel;
                DialogView.ShowDialog();
            }
        }
        private void NewFileCMDHandler(object sender)
        {
            // Cancel keeps the current file, as does Yes when the save does not happen; otherwise
            // Yes and No both start a blank one.
            if (MessageFile.UnSaved)
            {
                MessageBoxResult result = MessageBox.Show("You have unsaved changes. Would you like to save?", "Unsaved Changes", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
                if(result == MessageBoxResult.Yes)
                {
                    Save();
                    if (!MessageFile.UnSaved)
                        MessageFile = new MessageFile();
                }
                else if(result == MessageBoxResult.No)
                {
                    MessageFile = new MessageFile();
                }
            }
            else
            {
                MessageFile = new MessageFile();
            }
        }
        private void OpenFileCMDHandler(object sender)
        {
            bool ok = false;
            if (MessageFile.UnSaved)
            {
                MessageBoxResult result = MessageBox.Show("You have unsaved changes. Would you like to save?", "Unsaved Changes", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
                if (result == MessageBoxResult.Yes)
                {
                    Save();
                    ok = !MessageFile.UnSaved;
                }
                else if (result == MessageBoxResult.No)
                {
                    MessageFile = new MessageFile();
                    ok = true;
                }
            }
            else
            {
                ok = true;
            }
            if (ok)
            {
                // A non-null command parameter is taken as a path and must be a string, or the
                // cast throws; a null parameter shows the open dialog instead.
                if(sender != null)
                {
                    Open((string)sender);
                }
                else
                {
                    var DialogView = new Microsoft.Win32.OpenFileDialog();
                    DialogView.Filter = "MDC | *.mdc";
                    // With CheckFileExists set, the dialog returns only existing paths; Open still
                    // checks paths that arrive as a parameter.
                    DialogView.CheckFileExists = true;
                    var result = DialogView.ShowDialog();
                    if (result == true)
                    {
                        Open(DialogView.FileName);
                    }
                }
            }
        }
        private void SaveFileCMDHandler(object sender)
        {
            Save();
        }
        private void SaveAsFileCMDHandler(object sender)
        {
            SaveAs();
        }
        private void ExitFileCMDHandler(object sender)
        {
            CloseRequest?.Invoke(this, new EventArgs());
        }
        /// <summary>
        /// Cancelling the dialog changes nothing, which is how callers of Save detect a save that
        /// did not happen. FileName and UnSaved are updated only after the write returns.
        /// </summary>
        private void SaveAs()
        {
            var DialogView = new Microsoft.Win32.SaveFileDialog();
            DialogView.DefaultExt = ".mdc";
            DialogView.AddExtension = true;
            var result = DialogView.ShowDialog();
            if (result == true)
            {
                WriteMessageFile(DialogView.FileName, MessageFile);
                MessageFile.FileName = DialogView.FileName;
                MessageFile.UnSaved = false;
                RecentFilesManager.addPath(DialogView.FileName);
            }
        }
        private void Save()
        {
            // A new file has never been written, so it also takes this branch; File.Exists returns
            // false for a null or empty name.
            if (!File.Exists(MessageFile.FileName))
            {
                SaveAs();
            }
            else
            {
                WriteMessageFile(MessageFile.FileName, MessageFile);
                MessageFile.UnSaved = false;
            }
        }
        private void Open(string filename)
        {
            // A missing file leaves the current MessageFile in place.
            if (!File.Exists(filename))
            {
                MessageBox.Show("This file does not exist", "File Not Found");
            }
            else
            {
                // Assigning through the MessageFile setter hooks the Title handler onto the loaded
                // file. UnSaved is then cleared so the file opens as saved.
                MessageFile = ReadMessageFile(filename);
                MessageFile.UnSaved = false;
                RecentFilesManager.addPath(filename);
            }
        }
        private void ProgressChangedHandler(object sender, ProgressChangedEventArgs e)
        {
            // 255 switches to indeterminate progress, values up to 100 set the bar, and any other
            // value leaves both unchanged.
            if(e.ProgressPercentage == 255)
            {
                UnknownProgress = true;
            }
            else if(e.ProgressPercentage <= 100)
            {
                UnknownProgress = false;
                Progress = e.ProgressPercentage;
            }
            if(e.UserState != null)
            {
                // UserState is parsed for a "*X*" type prefix, and Comms lines are dropped unless
                // Verbose is on. Status is still rebuilt from all kept lines each time, each line
                // ending in "\n", so "Start" and "Done" give "Start\nDone\n".
                StateInfo info = new StateInfo(e.UserState.ToString());
                bool print = true;
                if(info.Type == StateInfo.StateTypeEnum.Comms && !PreferencesNamespace.Preferences.GlobalPreferences.Verbose)
                {
                    print = false;
                }
                if (print)
                {
                    Lines.Add(info.Description);
                }
                string data = "";
                foreach(string line in Lines)
                {
                    data += line + "\n";
                }
                Status = data;
            }
        }
        private void MessageReceivedHandler(object sender, MessageReceivedEventArgs e)
        {
            // Replaces the whole file with no prompt here; ReadDeviceCMDHandler asks about unsaved
            // changes before starting a read.
            MessageFile = e.File;
        }
        private void PropertyChangedHandler(object sender, PropertyChangedEventArgs e)
        {
            // Only a new Application triggers button changes. Its product code is narrowed to
            // ushort and cast to sysinfo.prod.
            if (e.PropertyName == "Application")
            {
                SetButtons((sysinfo.prod)(ushort)SelectedPort.Application.ProductCode.Value);
            }
        }
        private void SetButtons(sysinfo.prod device)
        {
            // G4 enables all four buttons. Matrix codes allow write and settings only, TSC and GDU
            // allow read, erase and write but not settings, and any other code disables all four.
            if (device == sysinfo.prod.MCS_G4_APP)
            {
                IsReadEnabled = true;
                IsEraseEnabled = true;
                IsWriteEnabled = true;
                IsSettingsEnabled = true;
            }
            else if (device == sysinfo.prod.MCS_MATRIX_APP || device == sysinfo.prod.MCS_MATRIX_FIX_APP)
            {
                IsReadEnabled = false;
                IsEraseEnabled = false;
                IsWriteEnabled = true;
                IsSettingsEnabled = true;
            }
            else if(device == sysinfo.prod.MCS_TSC_APP || device == sysinfo.prod.MCS_GDU_APP)
            {
                IsReadEnabled = true;
                IsEraseEnabled = true;
                IsWriteEnabled = true;
                IsSettingsEnabled = false;
            }
            else
            {
                IsReadEnabled = false;
                IsEraseEnabled = false;
                IsWriteEnabled = false;
                IsSettingsEnabled = false;
            }
        }
        private void AboutCMDHandler(object obj)
        {
            if (isCtrl)
            {//Opens Explorer with the EXE selected.
                // Explorer's /select switch opens the folder with the running assembly's file
                // highlighted.
                string FilePath = "/select, " + Assembly.GetExecutingAssembly().Location;
                Process.Start("explorer.exe", FilePath);
            }
            else
            {
                CANIO_Setup.GUI.About.AboutView AboutViewModal = new CANIO_Setup.GUI.About.AboutView();
                CANIO_Setup.GUI.About.AboutViewModel AboutVMModal = new CANIO_Setup.GUI.About.AboutViewModel();
                AboutViewModal.DataContext = AboutVMModal;
                AboutViewModal.ShowDialog();
            }
        }
        private void UpdateCMDHandler(object obj)
        {
            // Progress and close requests from the check come back through the handlers hooked up
            // in the constructor.
            UpdateSoftware.check_update_now();
        }
        private void PreferencesCMDHandler(object obj)
        {
            PreferencesView pView = new PreferencesView();
            // The dialog edits the shared global preferences, which ProgressChangedHandler reads
            // for Verbose.
            PreferencesViewModel pViewModel = new PreferencesViewModel(PreferencesNamespace.Preferences.GlobalPreferences);
            pView.DataContext = pViewModel;
            pView.ShowDialog();
        }
        /// <summary>
        /// Returns true when the window may close, and false when the user cancels the prompt or the
        /// save.
        /// </summary>
        public bool OnClosingHandler()
        {
            if (MessageFile.UnSaved)
            {
                MessageBoxResult result = MessageBox.Show("You have unsaved changes. Would you like to save?", "Unsaved Changes", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
                if (result == MessageBoxResult.Yes)
                {
                    Save();
                    return !MessageFile.UnSaved;
                }
                else if (result == MessageBoxResult.No)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
            // Reached when the prompt returns anything other than Yes or No, such as Cancel, which
            // keeps the window open.
            return false;
        }
    }
    static class MatrixExtensions
    {
        /// <summary>
        /// Adds the items one at a time in order, so each item raises its own CollectionChanged.
        /// Using Count and then ElementAt walks a non-list source again for every item.
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> original, IEnumerable<T> newlist)
        {
            for (int i = 0, count = newlist.Count(); i < count; i++)
            {
                original.Add(newlist.ElementAt(i));
            }
        }
    }
    /// <summary>
    /// Parses a progress string of the form "*X*text" into a type and its text; State must not be
    /// null. "*C*Sending" gives Comms and "Sending", and "*Q*abc" gives None and "abc". A string
    /// with no prefix, or one of three characters or fewer such as "*I*", is kept whole with type
    /// None.
    /// </summary>
    struct StateInfo
    {
        public string Description { get; set; }
        public StateTypeEnum Type { get; set; }
        public enum StateTypeEnum { None, Information, Comms, Error }
        public StateInfo(string State)
        {
            string temp = State;
            if (temp.Length > 3)
            {
                if (temp[0] == '*' && temp[2] == '*')
                {
                    switch (temp[1])
                    {
                        case 'I':
                            {
                                Type = StateTypeEnum.Information;
                                break;
                            }
                        case 'C':
                            {
                                Type = StateTypeEnum.Comms;
                                break;
                            }
                        case 'E':
                            {
                                Type = StateTypeEnum.Error;
                                break;
                            }
                        default:
                            {
                                Type = StateTypeEnum.None;
                                break;
                            }
                    }
                    // The prefix is stripped for any letter, including unrecognised ones.
                    temp = temp.Substring(3);
                }
                else
                {
                    Type = StateTypeEnum.None;
                }
            }
            else
            {
                Type = StateTypeEnum.None;
            }
            Description = temp;
        }
    }
}
