/*
 * Code-behind for a user control that only loads its XAML layout and holds no state or logic.
 */
using System.Windows;
using System.Windows.Controls;


using Scroll_Msg_Editor.Main_View;

namespace Scroll_Msg_Editor.Device_Settings
{
    /// <summary>
    /// Interaction logic for MatrixSettingsView.xaml
    /// </summary>
    public partial class MatrixSettingsView : UserControl
    {
        public MatrixSettingsView()
        {
            InitializeComponent();
        }
    }
}
