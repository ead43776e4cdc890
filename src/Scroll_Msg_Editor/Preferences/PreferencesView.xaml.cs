/*
 * Window for the preferences view model, which closes itself when the view model raises
 * CloseRequest.
 */
using Scroll_Msg_Editor.Preferences;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Scroll_Msg_Editor.Preferences
{
    /// <summary>
    /// Interaction logic for PreferencesView.xaml
    /// </summary>
    public partial class PreferencesView : Window
    {
        public PreferencesView()
        {
            InitializeComponent();
            // The context must be a PreferencesViewModel, and each new context gets its own
            // subscription.
            DataContextChanged += (object sender, DependencyPropertyChangedEventArgs e) =>
            {
                ((PreferencesViewModel)DataContext).CloseRequest += CloseRequestHandler;
            };
        }

        public void CloseRequestHandler(object sender, EventArgs e)
        {
            Close();
        }

    }
}
