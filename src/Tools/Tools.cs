/*
 * Small WPF helpers: two one-way value converters and an ICommand built from delegates.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.ConstrainedExecution;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Management;
using System.Net.NetworkInformation;

namespace Tools
{
    class BoolInvertConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // value must be a bool; null or any other type throws when unboxed.
            return !((bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Because this throws, the converter suits only one-way bindings.
            throw new NotSupportedException();
        }
    }

    class PathToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A non-string value throws InvalidCastException here, outside the try.
            string path = (string)value;
            try
            {
                return Path.GetFileName(path);
            }
            catch
            {
                // When Path.GetFileName rejects the text, the full text is returned unchanged. A
                // null path comes back as null from GetFileName.
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// ICommand that runs execute when canExecute allows it. CanExecuteChanged follows WPF's
    /// CommandManager, so bound buttons re-query it as input happens.
    /// </summary>
    class ExecuteCommand : System.Windows.Input.ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public ExecuteCommand(Action<object> execute, Predicate<object> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        /// <summary>
        /// Subscribers join CommandManager.RequerySuggested, so WPF calls CanExecute again after
        /// input or focus changes rather than on a signal from this class.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { System.Windows.Input.CommandManager.RequerySuggested += value; }
            remove { System.Windows.Input.CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // canExecute must be non-null, because it is called directly with the binding's
            // parameter.
            return canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }
    }
}
