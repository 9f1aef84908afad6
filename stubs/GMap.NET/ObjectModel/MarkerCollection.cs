// Stand-in for the GMap.NET map control library (see the README): the class of the map's
// Markers. Leaves out thread marshalling and every other collection of the library.
using System.Collections.ObjectModel;
using GMap.NET.WindowsPresentation;

namespace GMap.NET.ObjectModel
{
    /// <summary>
    /// Tells its map of each marker put in or taken out, Clear included, so that the marker's
    /// Shape shows or goes at once.
    /// </summary>
    public class MarkerCollection : ObservableCollection<GMapMarker>
    {
        private readonly GMapControl map;

        public MarkerCollection(GMapControl map)
        {
            this.map = map;
        }

        protected override void InsertItem(int index, GMapMarker item)
        {
            base.InsertItem(index, item);
            map.Attach(item);
        }

        protected override void SetItem(int index, GMapMarker item)
        {
            map.Detach(this[index]);
            base.SetItem(index, item);
            map.Attach(item);
        }

        protected override void RemoveItem(int index)
        {
            map.Detach(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (GMapMarker marker in this)
            {
                map.Detach(marker);
            }
            base.ClearItems();
        }
    }
}
