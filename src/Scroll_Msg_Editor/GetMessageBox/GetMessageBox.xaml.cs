/*
 * A modal text-input dialog. Each constructor sets the starting text, height and title, and the OK
 * and Cancel buttons copy the text into Message, record which button was pressed and close the
 * window. The hiding ShowDialog then returns that choice.
 */
using System.Windows;
using System.Windows.Controls;


namespace Scroll_Msg_Editor.GetMessageBox
{
    /// <summary>
    /// Interaction logic for GetMessageBox.xaml
    /// </summary>
    public partial class GetMessageBox : Window
    {
        /// <summary>
        /// Message is filled on both OK and Cancel, so callers must check the ShowDialog result
        /// before using it.
        /// </summary>
        public string Message { get; set; }
        private MessageBoxResult MessageBoxResult { get; set; }
        public GetMessageBox()
        {
            BaseInit();
        }
        public GetMessageBox(bool MultiLine)
        {
            BaseInit();
            if(MultiLine)
            {
                Height = 300;
            }

        }
        public GetMessageBox(string InitialMessage)
        {
            BaseInit();
            TextBox.Text = InitialMessage;
        }
        public GetMessageBox(string InitialMessage, bool MultiLine)
        {
            BaseInit();
            TextBox.Text = InitialMessage;
            if (MultiLine)
            {
                Height = 300;
            }
        }
        public GetMessageBox(string InitialMessage, string Title, bool MultiLine)
        {
            BaseInit();
            TextBox.Text = InitialMessage;
            if (MultiLine)
            {
                Height = 300;
            }
            this.Title = Title;
        }
        /// <summary>
        /// Every constructor calls this first. It loads the XAML and sets the 110 default height,
        /// so a multi-line height of 300 has to be set after it.
        /// </summary>
        public void BaseInit()
        {
            InitializeComponent();
            Height = 110;
            TextBox.Focus();
        }

        private void OK_Button_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult = MessageBoxResult.OK;
            Message = TextBox.Text;
            Close();
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult = MessageBoxResult.Cancel;
            Message = TextBox.Text;
            Close();
        }
        /// <summary>
        /// This hides Window.ShowDialog rather than overriding it, so a call through a Window
        /// reference gets the bool? version. Closing with the title bar leaves the result at its
        /// default, MessageBoxResult.None.
        /// </summary>
        public new MessageBoxResult ShowDialog()
        {
            base.ShowDialog();
            return MessageBoxResult;
        }
    }
}
