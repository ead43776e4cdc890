/*
 * Exposes a Preferences object to the preferences window, passing Verbose straight through to it,
 * and offers a close command that the window answers by closing itself.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Scroll_Msg_Editor.Preferences
{
    class PreferencesViewModel : INotifyPropertyChanged
    {
        private PreferencesNamespace.Preferences _Preferences;
        public PreferencesNamespace.Preferences Preferences
        {
            get { return _Preferences; }
            set
            {
                if ( _Preferences != value )
                {
                    _Preferences = value;
                    OnPropertyChanged("Preferences");
                }
            }
        }

        public bool Verbose
        {
            // Reads and writes the wrapped object directly, so Preferences must not be null;
            // swapping Preferences does not raise a change for Verbose.
            get { return _Preferences.Verbose; }
            set
            {
                if ( _Preferences.Verbose != value )
                {
                    _Preferences.Verbose = value;
                    OnPropertyChanged("Verbose");
                }
            }
        }

        #region Commands
        public ICommand CloseCMD { get; set; }
        #endregion
        #region Events Handling
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler CloseRequest;
        #endregion

        public PreferencesViewModel(PreferencesNamespace.Preferences Preferences)
        {
            this.Preferences = Preferences;
            CloseCMD = new Tools.ExecuteCommand(CloseCMDHandler, (e) => true);
        }

        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }

        /// <summary>
        /// Only raises CloseRequest, and whatever listens does the closing.
        /// </summary>
        private void CloseCMDHandler(object obj)
        {
            CloseRequest?.Invoke(this, new EventArgs());
        }

    }
}
