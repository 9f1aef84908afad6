using System.Windows;

namespace Drone_Mission_Factory
{
    /// <summary>
    /// Asks its Title as a question: Yes closes with DialogResult true; No, Escape or closing the
    /// window gives false.
    /// </summary>
    public partial class DMF_YesNoDialog : Window
    {
        public DMF_YesNoDialog()
        {
            InitializeComponent();
        }

        private void ButtonYes_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
