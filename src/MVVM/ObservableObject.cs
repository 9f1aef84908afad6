using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Drone_Mission_Factory.MVVM
{
    /// <summary>
    /// Base of the models and the view model: every set raises PropertyChanged, so the lists
    /// show values that the code changes while they are on screen.
    /// </summary>
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
