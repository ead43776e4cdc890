using Scroll_Msg_Editor.Main_View;
using System;
using System.Windows;

namespace Scroll_Msg_Editor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            // Main calls InitializeComponent only after this constructor, and the window below
            // needs App.xaml's converters; a second call does nothing.
            InitializeComponent();

            MainWindowSettings MainView = new MainWindowSettings();

            MainViewModel MainViewModel = new MainViewModel();
            // The context is set before Show so that bindings resolve on first display.
            MainView.DataContext = MainViewModel;
            // Closing the main window ends the application even if other windows are still open.
            MainView.Closed += (object sender, EventArgs e) =>
            {
                Current.Shutdown();
            };
            MainView.Show();
        }

    }
}
