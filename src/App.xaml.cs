using System.Windows;

namespace Drone_Mission_Factory
{
    /// <summary>
    /// The start: App.xaml opens MainWindow, whose constructor does the rest.
    /// </summary>
    public partial class App : Application
    {
    }
}
