/*
 * Code-behind for a user control; its constructor only loads the layout defined in the XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Scroll_Msg_Editor.Device_Settings
{
    /// <summary>
    /// Interaction logic for G4SettingsView.xaml
    /// </summary>
    public partial class G4SettingsView : UserControl
    {
        public G4SettingsView()
        {
            InitializeComponent();
        }
    }
}
