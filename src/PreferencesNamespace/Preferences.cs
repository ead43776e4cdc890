/*
 * Holds the update and verbosity preferences and persists each change through an xmlset file. The
 * constructor opens pref.xml in a folder under local application data. It then loads the stored
 * values, using defaults of 0, DateTime.MinValue and false when they are missing or unreadable.
 * Setters write to the file only when the value changes. The three update_ methods stamp the
 * current time, save it and raise DatesChanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Xml.Serialization;
using System.IO;
using System.Windows.Media;
using MCSC3;
using System.ComponentModel;
// ReSharper disable RedundantUsingDirective

namespace PreferencesNamespace
{
    public class Preferences : INotifyPropertyChanged
    {
        /// <summary>
        /// Created the first time the class is used, which opens and rewrites the settings file and
        /// may show the xmlset warning box.
        /// </summary>
        public static Preferences GlobalPreferences = new Preferences();

        xmlset _Settings;

        /// <summary>
        /// Assigning these properties does not save them; only update_attempt, update_checked and
        /// update_updated persist a timestamp.
        /// </summary>
        public DateTime LastAttempt { get; set; }
        public DateTime LastChecked { get; set; }
        public DateTime LastUpdated { get; set; }

        const string cUpdInt = "UPDATE_INTERVAL";
        const string cUpdOpt = "UPDATE_OPTION";
        const string cUpdAttempt = "UPDATE_LAST_ATTEMPTED";
        const string cUpdCheck = "UPDATE_LAST_CHECKED";
        const string cUpdUpd = "UPDATE_LAST_UPDATED";
        const string cUpdSet = "UPDATE_SET";
        const string cVerb = "VERBOSE";

        public Dictionary<int, string> UpdateOptions { get; set; }

        int _SelectedUpdateOption;

        public int SelectedUpdateOption
        {
            get { return _SelectedUpdateOption; }
            set 
            {
                if (_SelectedUpdateOption != value) 
                {
                    _SelectedUpdateOption = value;
                    // The int is cast to short for storage, so in an unchecked context 70000 would
                    // be stored as 4464. Unlike Verbose, this setter raises no PropertyChanged.
                    _Settings.Set(cUpdOpt, (short)_SelectedUpdateOption);
                }
            }
        }

        public Dictionary<int, string> UpdateIntervals { get; set; }

        int _SelectedUpdateInterval;

        public int SelectedUpdateInterval
        {
            get { return _SelectedUpdateInterval; }
            set
            {
                if (_SelectedUpdateInterval != value)
                {
                    _SelectedUpdateInterval = value;
                    _Settings.Set(cUpdInt, (short)_SelectedUpdateInterval);
                }
            }
        }

        private bool hasBeenSet;
        public event EventHandler DatesChanged;

        public Preferences()
        {
            string c_folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GALLATRO");
            c_folder = Path.Combine(c_folder, "MCS Matrix Editor");
            _Settings = new xmlset(Path.Combine(c_folder, "pref.xml"));

            // Must run after _Settings exists, because the setters write through it. A loaded 0
            // equals the field's default, so it is not written back.
            SelectedUpdateOption = _Settings.GetInt16(cUpdOpt, 0);
            SelectedUpdateInterval = _Settings.GetInt16(cUpdInt, 0);

            LastAttempt = _Settings.GetDateTime(cUpdAttempt, 0L);
            LastChecked = _Settings.GetDateTime(cUpdCheck, 0L);
            LastUpdated = _Settings.GetDateTime(cUpdUpd, 0L);

            Verbose = _Settings.GetBool(cVerb, false);

            // The keys 0 to 2 are the numbers stored under UPDATE_OPTION and UPDATE_INTERVAL.
            UpdateOptions = new Dictionary<int, string>();
            UpdateOptions.Add(0,"Do not check for updates.");
            UpdateOptions.Add(1, "Check for updates and prompt if new update is available.");
            UpdateOptions.Add(2, "Check for updates and automatically download.");

            UpdateIntervals = new Dictionary<int, string>();
            UpdateIntervals.Add(0, "Everytime application starts");
            UpdateIntervals.Add(1, "At application start, at most once a day.");
            UpdateIntervals.Add(2, "At application start, at most once a week.");
        }

        bool _Verbose;

        public bool Verbose 
        {
            get
            {
                return _Verbose;
            }
            set
            {
                if(_Verbose != value)
                {
                    _Verbose = value;
                    // Saved before PropertyChanged is raised, so handlers already see the value on
                    // disk.
                    _Settings.Set(cVerb, _Verbose);
                    OnPropertyChanged("Verbose");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises DatesChanged and then sets hasBeenSet.
        /// </summary>
        private void prefs_Shown(object sender, EventArgs e)
        {
            DatesChanged?.Invoke(this, new EventArgs());
            hasBeenSet = true;
        }

        private void OnPropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(PropertyName));
        }

        public void update_checked()
        {
            // Each update_ method makes the in-memory property and the stored tick value equal
            // before telling DatesChanged listeners.
            LastChecked = DateTime.Now;
            _Settings.Set(cUpdCheck, LastChecked);
            DatesChanged?.Invoke(this, new EventArgs());
        }

        public void update_attempt()
        {
            LastAttempt = DateTime.Now;
            _Settings.Set(cUpdAttempt, LastAttempt);
            DatesChanged?.Invoke(this, new EventArgs());
        }

        public void update_updated()
        {
            LastUpdated = DateTime.Now;
            _Settings.Set(cUpdUpd, LastUpdated);
            DatesChanged?.Invoke(this, new EventArgs());
        }
    }
}
