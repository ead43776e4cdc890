/*
 * A settings window for a connected GALLATRO device and its view model. Constructing the view
 * model attaches device handlers, then requests the device's settings. The device's progress
 * messages appear as Status, with communication messages shown only in verbose mode. ApplyCMD
 * writes settings back and keeps IsApplying true until progress reports 100. Both the Close
 * command and a device disconnect raise CloseRequest, which the window handles by closing itself
 * through its Dispatcher.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Scroll_Msg_Editor.Main_View;
using Tools;
using PreferencesNamespace;

namespace Scroll_Msg_Editor.Device_Settings
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : Window
    {
        public SettingsView()
        {
            InitializeComponent();
            this.DataContextChanged += (sender, e) =>
            {
                var Datacntx = this.DataContext as SettingsViewModel;
                // Dispatcher.Invoke runs the close on the window's UI thread even when
                // CloseRequest is raised from another thread.
                Datacntx.CloseRequest += (snd, ee) => { this.Dispatcher.Invoke(() => { this.Close(); }); };
            };
        }
    }

    internal class SettingsViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler CloseRequest;

        private GALLATRODevice _Device;
        private ISettings _Settings;

        private string _Status;
        private bool _IsApplying = false;

        public string Title
        {
            get
            {
                // Picks the title by the runtime type of the device's settings, with the first
                // match winning; a null device or any other type gives an empty string.
                if (Device?.Settings is G4Settings) return "G4 Settings";
                if (Device?.Settings is MatrixSettings) return "Matrix Display Settings";
                if (Device?.Settings is MatrixFixedSettings) return "Matrix Fixed Display Settings";
                return "";
            }
        }

        public GALLATRODevice Device
        {
            get
            {
                return _Device;
            }

            set
            {
                if (_Device != value)
                {
                    _Device = value;

                    // Handlers are attached only when a different device is assigned; the same
                    // instance assigned again adds nothing.
                    _Device.ProgressChanged += (sender, e) =>
                    {
                        if(e.UserState!=null)
                        {
                            // The progress user state is converted to text and parsed into a
                            // StateInfo; only its Description is shown.
                            StateInfo SI = new StateInfo(e.UserState.ToString());

                            bool AcceptableMessage = true;
                            // Communication-type messages are dropped unless the global Verbose
                            // preference is on; all other types always update Status.
                            if(SI.Type==StateInfo.StateTypeEnum.Comms)
                            {
                                if (PreferencesNamespace.Preferences.GlobalPreferences.Verbose == false)
                                    AcceptableMessage = false;
                            }

                            if (AcceptableMessage)
                                Status = SI.Description;

                        }


                    };
                    _Device.DeviceDisconnected += (sender, e) => { CloseRequest?.Invoke(this, new EventArgs()); };

                    OnPropertyChanged(nameof(Device));
                }
            }
        }

        public ISettings Settings
        {
            get
            {
                return _Settings;
            }

            set
            {
                if (_Settings != value)
                {
                    _Settings = value;
                    OnPropertyChanged(nameof(Settings));
                }
            }
        }

        public System.Windows.Input.ICommand ApplyCMD { get; set; }
        public System.Windows.Input.ICommand CloseCMD { get; set; }

        public string Status
        {
            get
            {
                return _Status;
            }

            set
            {
                if (_Status != value)
                {
                    _Status = value;
                    OnPropertyChanged(nameof(Status));
                }
            }
        }

        public bool IsApplying
        {
            get => _IsApplying;

            set
            {
                if (_IsApplying != value)
                {
                    _IsApplying = value;
                    OnPropertyChanged(nameof(IsApplying));
                }
            }
        }

        private void OnPropertyChanged(string Property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(Property));
        }

        public SettingsViewModel(GALLATRODevice Device)
        {
            this.Device = Device;
            // The request runs after Device is assigned, so the progress handler above already
            // receives messages from reading the settings.
            Device.GetSettings();

            ApplyCMD = new ExecuteCommand(ApplyCMDHandler, (e) => { return true; });
            CloseCMD = new ExecuteCommand(CloseCMDHandler, (e) => { return true; });
        }

        private void ApplyCMDHandler(object obj)
        {
            IsApplying = true;

            // A new handler is added on every Apply and never removed, so any later report of 100
            // percent sets IsApplying back to false. It is attached before SetSettings so a quick
            // completion is not missed.
            Device.ProgressChanged += (sender, e) =>
            {
                if (e.ProgressPercentage == 100)
                    IsApplying = false;
            };
            Device.SetSettings();
        }

        private void CloseCMDHandler(object obj)
        {
            CloseRequest?.Invoke(this, new EventArgs());
        }

    }
}
