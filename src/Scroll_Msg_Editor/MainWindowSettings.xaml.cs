/*
 * Ties the settings window to its MainViewModel: the view model can ask it to close, it can veto
 * closing, and each mouse press records whether Ctrl is held.
 */
using Scroll_Msg_Editor.Main_View;
using Scroll_Msg_Editor.Message_Structures;
using System;
using System.Data.OleDb;
using System.Management;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Scroll_Msg_Editor
{
    /// <summary>
    /// Interaction logic for MainWindowSettings.xaml
    /// </summary>
    public partial class MainWindowSettings : Window
    {

        public MainWindowSettings()
        {

            InitializeComponent();
            // Every change of DataContext subscribes to the new context's CloseRequest, and the
            // cast means the context must be a MainViewModel.
            DataContextChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
             {
                 ((Main_View.MainViewModel)DataContext).CloseRequest += (object snd, EventArgs ee) => { Close(); };
             };
            Closing += (object sender, System.ComponentModel.CancelEventArgs e) =>
             {
                 // Closing is cancelled when OnClosingHandler returns false, including closes
                 // asked for through CloseRequest.
                 e.Cancel = !(((Main_View.MainViewModel)DataContext).OnClosingHandler());
             };
            // AboutCMD opens Explorer at the exe instead of the About box when Ctrl is held.
            PreviewMouseDown += (object sender, System.Windows.Input.MouseButtonEventArgs e) =>
             {
                 ((Main_View.MainViewModel)DataContext).isCtrl = System.Windows.Input.Keyboard.Modifiers.HasFlag(System.Windows.Input.ModifierKeys.Control);
             };

        }
    }
}
