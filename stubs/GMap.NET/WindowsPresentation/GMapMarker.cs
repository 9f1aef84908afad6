// Stand-in for the GMap.NET map control library (see the README): a marker of the modified
// library, with its polygon ID, marker ID and IsFirst flag. Leaves out everything the program
// does not call.
using System.Collections.Generic;
using System.Windows;

namespace GMap.NET.WindowsPresentation
{
    /// <summary>
    /// Shape is drawn on the map at Position plus Offset, in ZIndex order. A change to Position,
    /// Shape, Offset or ZIndex of a marker that is on a map shows at once.
    /// </summary>
    public class GMapMarker
    {
        private PointLatLng position;
        private UIElement shape;
        private Point offset;
        private int zIndex;

        public GMapMarker(PointLatLng position)
        {
            this.position = position;
        }

        /// <summary>
        /// The map whose Markers hold this marker, or null.
        /// </summary>
        internal GMapControl Map { get; set; }

        public PointLatLng Position
        {
            get { return position; }
            set { position = value; Map?.Place(this); }
        }

        public UIElement Shape
        {
            get { return shape; }
            set
            {
                UIElement oldShape = shape;
                shape = value;
                Map?.ReplaceShape(this, oldShape);
            }
        }

        public Point Offset
        {
            get { return offset; }
            set { offset = value; Map?.Place(this); }
        }

        public int ZIndex
        {
            get { return zIndex; }
            set { zIndex = value; Map?.Place(this); }
        }

        public object Tag { get; set; }
        public string PolygonID { get; set; }
        public string MarkerID { get; set; }
        public bool IsFirst { get; set; }
    }

    /// <summary>
    /// A closed outline through Points. GMapControl.RegenerateShape draws it.
    /// </summary>
    public class GMapPolygon : GMapMarker
    {
        public GMapPolygon(List<PointLatLng> points) : base(new PointLatLng())
        {
            Points = points;
        }

        public List<PointLatLng> Points { get; set; }
    }

    /// <summary>
    /// Declared only: the program names the type and never makes one.
    /// </summary>
    public class GMapRoute : GMapMarker
    {
        public GMapRoute(PointLatLng position) : base(position)
        {
        }
    }
}
