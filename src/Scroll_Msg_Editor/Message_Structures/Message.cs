/*
 * A named message made of an ordered list of sub-messages, with commands to add, edit and remove
 * them through a text dialog. Edits to the name, the list, or any sub-message are reported upward
 * through DataUnsaved, which MessageFile turns into its unsaved flag. The list's monitoring is
 * attached whenever SubMessages is assigned, including once in the constructor.
 */
using Scroll_Msg_Editor.GetMessageBox;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Scroll_Msg_Editor.Message_Structures
{
    class Message : INotifyPropertyChanged
    {
        #region Fields
        private string _Name;
        private ObservableCollection<SubMessage> _SubMessages;
        private SubMessage _SelectedSubMessage;
        #endregion

        #region Property
        public string Name
        {
            get { return _Name; }
            set
            {
                if (_Name != value)
                {
                    _Name = value;
                    // Name changes count as unsaved edits, unlike SelectedSubMessage, which is
                    // only view state.
                    OnPropertyChanged("Name");
                    DataUnsaved?.Invoke(this, new EventArgs());
                }
            }
        }
        public ObservableCollection<SubMessage> SubMessages
        {
            get { return _SubMessages; }
            set
            {
                if (_SubMessages != value)
                {
                    _SubMessages = value;
                    OnPropertyChanged("SubMessages");
                    // Hooks the new collection and the items already in it.
                    SubMessagesMonitoring();
                }
            }
        }
        public SubMessage SelectedSubMessage
        {
            get { return _SelectedSubMessage; }
            set
            {
                if (_SelectedSubMessage != value)
                {
                    _SelectedSubMessage = value;
                    OnPropertyChanged("SelectedSubMessage");
                }
            }
        }


        //Dummy object to allow list view to display objects not property
        //of the collected object.
        public Message DisplayMessage
        {
            get { return this; }
        }
        #endregion

        #region Commands
        public ICommand AddCMD { get; set; }
        public ICommand EditTextCMD { get; set; }
        public ICommand RemoveCMD { get; set; }
        #endregion

        #region Events Handling
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler DataUnsaved;
        #endregion

        #region Constructor
        public Message()
        {
            // Assigning through the property rather than the field is what runs
            // SubMessagesMonitoring for the first list.
            SubMessages = new ObservableCollection<SubMessage>();
            // Each command's can-execute always returns true.
            AddCMD = new Tools.ExecuteCommand(AddCMDHandler, (e) => true);
            EditTextCMD = new Tools.ExecuteCommand(EditTextCMDHandler, (e) => true);
            RemoveCMD = new Tools.ExecuteCommand(RemoveCMDHandler, (e) => true);
        }
        #endregion

        #region Functions
        void OnPropertyChanged(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }
        private void SubMessagesMonitoring()
        {
            // Existing items forward their DataUnsaved as this message's.
            foreach (SubMessage i in SubMessages)
            {
                i.DataUnsaved += (object sender, EventArgs e) =>
                {
                    DataUnsaved?.Invoke(this, e);
                };
            }
            SubMessages.CollectionChanged += (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) =>
              {
                  // Any add, remove, move or replace counts as an unsaved edit, and only added
                  // items get a forwarding handler.
                  DataUnsaved?.Invoke(this, new EventArgs());
                  if (e.NewItems != null)
                  {
                      foreach (SubMessage i in e.NewItems)
                      {
                          i.DataUnsaved += (object snder, EventArgs ee) =>
                          {
                              DataUnsaved?.Invoke(this, e);
                          };
                      }
                  }
              };
        }
        #endregion

        #region ICMD's
        /// <summary>
        /// Opens the text dialog and appends a sub-message only on OK with non-empty text.
        /// </summary>
        void AddCMDHandler(object obj)
        {
            GetMessageBox.GetMessageBox Panel = new GetMessageBox.GetMessageBox();
            if (Panel.ShowDialog() == MessageBoxResult.OK)
            {
                if (Panel.Message != "")
                {
                    SubMessages.Add(new SubMessage() { MessageString = Panel.Message });
                }
            }
        }

        void EditTextCMDHandler(object obj)
        {
            if (obj != null)
            {
                // The parameter must be a SubMessage, and an empty reply leaves the text as it
                // was.
                GetMessageBox.GetMessageBox Panel = new GetMessageBox.GetMessageBox((obj as SubMessage).MessageString);

                if (Panel.ShowDialog() == MessageBoxResult.OK)
                {
                    if (Panel.Message != "")
                    {
                        (obj as SubMessage).MessageString = Panel.Message;
                    }
                }
            }
        }

        /// <summary>
        /// Removes SelectedSubMessage, not the command parameter, and only on Yes; No and Cancel
        /// both keep it.
        /// </summary>
        void RemoveCMDHandler(object obj)
        {
            if (SelectedSubMessage != null)
            {
                if (MessageBox.Show("Are you sure you want to delete this message segment?", "Delete Message Segment", System.Windows.MessageBoxButton.YesNoCancel, System.Windows.MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    SubMessages.Remove(SelectedSubMessage);
                }
            }
        }
        #endregion ICMD's
    }

 
}
