using System.Windows;

namespace Drone_Mission_Factory
{
    /// <summary>
    /// Asks for one line of text, its Title being the prompt. OK raises UserInputReceived with the
    /// text and then closes with DialogResult true; Cancel, Escape or closing the window gives
    /// false. The text is not checked: the callers decide what to do with it.
    /// </summary>
    public partial class DMF_InputWindow : Window
    {
        public event MainWindow.UserInputReceivedHandler? UserInputReceived;

        public DMF_InputWindow()
        {
            InitializeComponent();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // Raised before DialogResult is set, so the caller has the text when ShowDialog
            // returns true.
            UserInputReceived?.Invoke(InputTextBox.Text);
            DialogResult = true;
        }
    }
}
