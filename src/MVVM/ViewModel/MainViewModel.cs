using System.Collections.ObjectModel;
using Drone_Mission_Factory.MVVM.Model;

namespace Drone_Mission_Factory.MVVM.ViewModel
{
    /// <summary>
    /// The main window's DataContext: the projects, the selected project's missions, and the
    /// selection of each.
    /// </summary>
    public class MainViewModel : ObservableObject
    {
        private ProjectModel? _selectedProject;
        private MissionModel? _selectedMission;

        public ObservableCollection<ProjectModel> Projects { get; } = new ObservableCollection<ProjectModel>();
        public ObservableCollection<MissionModel> Missions { get; } = new ObservableCollection<MissionModel>();

        public ProjectModel? SelectedProject { get => _selectedProject; set => Set(ref _selectedProject, value); }
        public MissionModel? SelectedMission { get => _selectedMission; set => Set(ref _selectedMission, value); }
    }
}
