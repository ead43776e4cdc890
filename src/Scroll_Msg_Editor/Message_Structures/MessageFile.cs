/*
 * The document being edited: a file name, a list of Messages, and an unsaved flag that bindings
 * can watch. Renaming the file, changing the list, or any DataUnsaved from a message sets UnSaved,
 * and nothing in this class clears it after construction. Commands add, rename and remove messages
 * through dialogs, and ToBytes hands the whole file to MessageFileWriterReader for serialising.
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
    class MessageFile : INotifyPropertyChanged
    {
        #region Fields
        private string _FileName;
        bool _UnSaved;
        private ObservableCollection<Message> _Messages;
        private Message _SelectedMessage;
        #endregion

        #region Properties
        public string FileName
        {
            get { return _FileName; }
            set
            {
                if (_FileName != value)
                {
                    // Any new file name marks the document unsaved.
                    UnSaved = true;
                    _FileName = value;
                    OnPropertyChanged("FileName");
                }
            }
        }

        public bool UnSaved
        {
            get { return _UnSaved; }
            set
            {
                if (_UnSaved != value)
                {
                    _UnSaved = value;
                    OnPropertyChanged("UnSaved");
                    // Also notifies FileNameSaved, so anything bound to that name refreshes when
                    // the flag flips.
                    OnPropertyChanged("FileNameSaved");
                }
            }
        }

        public ObservableCollection<Message> Messages
        {
            get { return _Messages; }
            set
            {
                if (_Messages != value)
                {
                    _Messages = value;
                    OnPropertyChanged("Messages");
                    // Hooks the new list and its existing messages so their edits set UnSaved.
                    SetMessageMonitoring();
                }
            }
        }
        public Message SelectedMessage
        {
            get { return _SelectedMessage; }
            set
            {
                if (_SelectedMessage != value)
                {
                    _SelectedMessage = value;
                    OnPropertyChanged("SelectedMessage");
                }
            }
        }
        #endregion

        #region Commands
        public ICommand AddCMD { get; set; }
        public ICommand RenameCMD { get; set; }
        public ICommand RemoveCMD { get; set; }
        #endregion

        #region Events Handling
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Constructor
        public MessageFile()
        {
            // Order matters here: FileName's setter sets UnSaved, so UnSaved is cleared last,
            // leaving a new document marked saved.
            FileName = "New File.mdc";
            Messages = new ObservableCollection<Message>();
            UnSaved = false;
            AddCMD = new Tools.ExecuteCommand(AddCMDHandler, (e) => true);
            RenameCMD = new Tools.ExecuteCommand(RenameCMDHandler, (e) => true);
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
        private void SetMessageMonitoring()
        {
            foreach (Message i in Messages)
            {
                i.DataUnsaved += (object sender, EventArgs e) =>
                {
                    UnSaved = true;
                };
            }
            // Adds, removes, moves and replacements all mark the file unsaved, and added messages
            // are also hooked.
            Messages.CollectionChanged += (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) =>
            {
                UnSaved = true;
                if (e.NewItems != null)
                {
                    foreach (Message i in e.NewItems)
                    {
                        i.DataUnsaved += (object snder, EventArgs ee) =>
                        {
                            UnSaved = true;
                        };
                    }
                }
            };
        }
        #endregion

        #region ICMD
        void AddCMDHandler(object obj)
        {
            GetMessageBox.GetMessageBox Panel = new GetMessageBox.GetMessageBox();

            if (Panel.ShowDialog() == MessageBoxResult.OK)
            {
                // Unlike sub-messages, a message is added even with an empty name.
                Messages.Add(new Message() { Name = Panel.Message });
            }
        }

        void RenameCMDHandler(object obj)
        {
            if (obj != null)
            {
                // The parameter must be a Message, and an empty reply is accepted as the new name.
                GetMessageBox.GetMessageBox Panel = new GetMessageBox.GetMessageBox((obj as Message).Name);
                if (Panel.ShowDialog() == MessageBoxResult.OK)
                {
                    (obj as Message).Name = Panel.Message;
                }
            }
        }

        void RemoveCMDHandler(object obj)
        {
            if (obj != null)
            {
                // Acts on the command parameter rather than SelectedMessage, and removes only on
                // Yes.
                Message Mess = obj as Message;
                if (MessageBox.Show("Are you sure you want to delete \"" + Mess.Name + "\" ?", "Delete Message", System.Windows.MessageBoxButton.YesNoCancel, System.Windows.MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    Messages.Remove(Mess);
                }
            }
        }
        #endregion


        public byte[] ToBytes()
        {
            // Uses the version 1 layout.
            return (MessageFileWriterReader.GetMessageBytesV1(this));
        }
    }
}
