/*
 * Holds one project's details for binding; every setter goes through ObservableObject.Set, which
 * raises PropertyChanged even when the value is unchanged.
 */
namespace Drone_Mission_Factory.MVVM.Model
{
    /// <summary>
    /// A project: one folder under the projects folder.
    /// </summary>
    public class ProjectModel : ObservableObject
    {
        private string _name = "";
        private string _dateModified = "";
        private string _totalMissions = "";
        private string _fullPath = "";
        private bool _isTextEditActive;

        public string Name { get => _name; set => Set(ref _name, value); }
        public string DateModified { get => _dateModified; set => Set(ref _dateModified, value); }
        /// <summary>
        /// The mission count is text, like the date, so it is stored already formatted and never
        /// counted here.
        /// </summary>
        public string TotalMissions { get => _totalMissions; set => Set(ref _totalMissions, value); }
        public string FullPath { get => _fullPath; set => Set(ref _fullPath, value); }
        public bool IsTextEditActive { get => _isTextEditActive; set => Set(ref _isTextEditActive, value); }
    }
}
