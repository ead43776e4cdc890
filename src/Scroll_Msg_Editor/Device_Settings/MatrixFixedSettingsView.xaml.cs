/*
 * Code-behind for a user control whose constructor does nothing beyond loading the layout and
 * controls declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Scroll_Msg_Editor.Device_Settings
{
    /// <summary>
    /// Interaction logic for MatrixFixedSettingsView.xaml
    /// </summary>
    public partial class MatrixFixedSettingsView : UserControl
    {
        public MatrixFixedSettingsView()
        {
            InitializeComponent();
        }
    }
}
