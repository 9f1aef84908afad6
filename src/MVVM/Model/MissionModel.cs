/*
 * Holds one mission's details as bindable properties: each setter stores through
 * ObservableObject.Set, which raises PropertyChanged with the property's name even when the value
 * is unchanged, so a bound list shows every change at once.
 */
namespace Drone_Mission_Factory.MVVM.Model
{
    /// <summary>
    /// A mission: one KML file of a project, tied to its polygon on the map by PolygonID.
    /// </summary>
    public class MissionModel : ObservableObject
    {
        /// <summary>
        /// Every string starts empty rather than null, so bindings show blank text until a value is
        /// set.
        /// </summary>
        private string _name = "";
        private string _fileName = "";
        private string _dateModified = "";
        private string _totalPoints = "";
        private string _fullPath = "";
        private string _polygonID = "";
        private string _surfaceArea = "";
        private bool _isTextEditActive;

        public string Name { get => _name; set => Set(ref _name, value); }
        public string FileName { get => _fileName; set => Set(ref _fileName, value); }
        public string DateModified { get => _dateModified; set => Set(ref _dateModified, value); }
        /// <summary>
        /// Points and area are kept as display text; nothing here parses or checks them.
        /// </summary>
        public string TotalPoints { get => _totalPoints; set => Set(ref _totalPoints, value); }
        public string FullPath { get => _fullPath; set => Set(ref _fullPath, value); }
        public string PolygonID { get => _polygonID; set => Set(ref _polygonID, value); }
        public string SurfaceArea { get => _surfaceArea; set => Set(ref _surfaceArea, value); }
        public bool IsTextEditActive { get => _isTextEditActive; set => Set(ref _isTextEditActive, value); }
    }
}
