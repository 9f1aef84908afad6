// Stand-in for the GMap.NET map control library (see the README): the map control. It draws the
// markers on a plain background and pans, zooms and converts points with Web Mercator. Left out:
// map imagery (no tiles are downloaded for any provider), the tile cache, geocoding (the place
// search reads only "latitude,longitude"), routes, overlays and every member the program does
// not call.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using GMap.NET.MapProviders;
using GMap.NET.ObjectModel;
using GMap.NET.Projections;

namespace GMap.NET.WindowsPresentation
{
    /// <summary>
    /// The markers' shapes are children of a canvas that fills the control, so they are real
    /// elements under the mouse, and presses on them or on the painted background bubble to the
    /// handlers wired on the control. The control never captures the mouse.
    /// </summary>
    public class GMapControl : Control
    {
        private readonly Canvas canvas = new Canvas
        {
            ClipToBounds = true,
            Background = new SolidColorBrush(Color.FromRgb(0x3A, 0x4A, 0x3A))
        };
        private readonly Path centreCross = new Path
        {
            Data = Geometry.Parse("M -10,0 L 10,0 M 0,-10 L 0,10"),
            Stroke = Brushes.Red,
            StrokeThickness = 1,
            IsHitTestVisible = false,
            Visibility = Visibility.Hidden
        };
        private PointLatLng position;
        private double zoom;
        private bool showCenter;
        // The point under the mouse when the drag button went down; null while not dragging.
        private PointLatLng? dragAnchor;

        public GMapControl()
        {
            Markers = new MarkerCollection(this);
            Panel.SetZIndex(centreCross, int.MaxValue);
            canvas.Children.Add(centreCross);
            AddVisualChild(canvas);
        }

        public event Action OnMapZoomChanged;

        public MarkerCollection Markers { get; }
        public GMapProvider MapProvider { get; set; }
        public MouseWheelZoomType MouseWheelZoomType { get; set; }
        public bool CanDragMap { get; set; }
        public MouseButton DragButton { get; set; }
        public int MinZoom { get; set; } = 0;
        public int MaxZoom { get; set; } = 24;

        /// <summary>
        /// The centre of the map.
        /// </summary>
        public PointLatLng Position
        {
            get { return position; }
            set { position = value; PlaceAll(); }
        }

        /// <summary>
        /// Kept between MinZoom and MaxZoom. OnMapZoomChanged is raised whenever it changes.
        /// </summary>
        public double Zoom
        {
            get { return zoom; }
            set
            {
                double newZoom = Math.Clamp(value, MinZoom, MaxZoom);
                if (newZoom != zoom)
                {
                    zoom = newZoom;
                    PlaceAll();
                    OnMapZoomChanged?.Invoke();
                }
            }
        }

        /// <summary>
        /// Draws a small cross at the centre of the map.
        /// </summary>
        public bool ShowCenter
        {
            get { return showCenter; }
            set
            {
                showCenter = value;
                centreCross.Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// A point of the control, its top-left being 0,0, as latitude and longitude at the
        /// current Position and Zoom.
        /// </summary>
        public PointLatLng FromLocalToLatLng(int x, int y)
        {
            Point centre = MercatorProjection.FromLatLngToPixel(position, zoom);
            return MercatorProjection.FromPixelToLatLng(
                new Point(centre.X + x - ActualWidth / 2, centre.Y + y - ActualHeight / 2), zoom);
        }

        /// <summary>
        /// Draws the polygon's outline through its Points, closed, as a Path that does not take
        /// the mouse. A Shape that is already a Path keeps its brushes and gets the new geometry.
        /// With fewer than two points the Shape is left as it is.
        /// </summary>
        public void RegenerateShape(GMapPolygon polygon)
        {
            if (polygon.Points == null || polygon.Points.Count < 2)
            {
                return;
            }
            if (!(polygon.Shape is Path))
            {
                polygon.Shape = new Path { Stroke = Brushes.White, StrokeThickness = 2, IsHitTestVisible = false };
            }
            Place(polygon);
        }

        /// <summary>
        /// No geocoding server can be reached, so this reads "latitude,longitude" (invariant
        /// culture, spaces allowed) and centres the map there. Any other text leaves the map where
        /// it is.
        /// </summary>
        public void SetPositionByKeywords(string keywords)
        {
            string[] parts = keywords.Split(',');
            if (parts.Length == 2
                && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double lat)
                && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double lng))
            {
                Position = new PointLatLng(lat, lng);
            }
        }

        internal void Attach(GMapMarker marker)
        {
            marker.Map = this;
            if (marker.Shape != null)
            {
                canvas.Children.Add(marker.Shape);
            }
            // A polygon that already has an outline's worth of points shows as its outline.
            if (marker is GMapPolygon polygon)
            {
                RegenerateShape(polygon);
            }
            Place(marker);
        }

        internal void Detach(GMapMarker marker)
        {
            if (marker.Shape != null)
            {
                canvas.Children.Remove(marker.Shape);
            }
            marker.Map = null;
        }

        internal void ReplaceShape(GMapMarker marker, UIElement oldShape)
        {
            if (oldShape != null)
            {
                canvas.Children.Remove(oldShape);
            }
            if (marker.Shape != null)
            {
                canvas.Children.Add(marker.Shape);
            }
            Place(marker);
        }

        internal void Place(GMapMarker marker)
        {
            UIElement shape = marker.Shape;
            if (shape == null)
            {
                return;
            }
            Panel.SetZIndex(shape, marker.ZIndex);
            Point local = new Point(0, 0);
            if (marker is GMapPolygon polygon && shape is Path path)
            {
                path.Data = Outline(polygon);
            }
            else
            {
                local = ToLocal(marker.Position);
            }
            Canvas.SetLeft(shape, local.X + marker.Offset.X);
            Canvas.SetTop(shape, local.Y + marker.Offset.Y);
        }

        private void PlaceAll()
        {
            foreach (GMapMarker marker in Markers)
            {
                Place(marker);
            }
            Canvas.SetLeft(centreCross, ActualWidth / 2);
            Canvas.SetTop(centreCross, ActualHeight / 2);
        }

        private Point ToLocal(PointLatLng point)
        {
            Point pixel = MercatorProjection.FromLatLngToPixel(point, zoom);
            Point centre = MercatorProjection.FromLatLngToPixel(position, zoom);
            return new Point(pixel.X - centre.X + ActualWidth / 2, pixel.Y - centre.Y + ActualHeight / 2);
        }

        private Geometry Outline(GMapPolygon polygon)
        {
            if (polygon.Points == null || polygon.Points.Count == 0)
            {
                return Geometry.Empty;
            }
            PathFigure figure = new PathFigure { StartPoint = ToLocal(polygon.Points[0]), IsClosed = true };
            for (int i = 1; i < polygon.Points.Count; i++)
            {
                figure.Segments.Add(new LineSegment(ToLocal(polygon.Points[i]), true));
            }
            return new PathGeometry(new[] { figure });
        }

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index)
        {
            return canvas;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            canvas.Measure(constraint);
            return new Size(0, 0);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            canvas.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            PlaceAll();
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            Point mouse = e.GetPosition(this);
            Position = FromLocalToLatLng((int)mouse.X, (int)mouse.Y);
            Zoom += e.Delta > 0 ? 1 : -1;
            e.Handled = true;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            // A pressed map takes the keyboard focus, so the arrow keys move it again.
            Focus();
            if (CanDragMap && e.ChangedButton == DragButton)
            {
                Point mouse = e.GetPosition(this);
                dragAnchor = FromLocalToLatLng((int)mouse.X, (int)mouse.Y);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragAnchor == null)
            {
                return;
            }
            if (ButtonState(e, DragButton) != MouseButtonState.Pressed)
            {
                dragAnchor = null;
                return;
            }
            // Moves the centre so that the anchor stays under the mouse.
            Point mouse = e.GetPosition(this);
            Point anchor = MercatorProjection.FromLatLngToPixel(dragAnchor.Value, zoom);
            Position = MercatorProjection.FromPixelToLatLng(
                new Point(anchor.X - mouse.X + ActualWidth / 2, anchor.Y - mouse.Y + ActualHeight / 2), zoom);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.ChangedButton == DragButton)
            {
                dragAnchor = null;
            }
        }

        private static MouseButtonState ButtonState(MouseEventArgs e, MouseButton button)
        {
            switch (button)
            {
                case MouseButton.Left: return e.LeftButton;
                case MouseButton.Right: return e.RightButton;
                case MouseButton.Middle: return e.MiddleButton;
                case MouseButton.XButton1: return e.XButton1;
                default: return e.XButton2;
            }
        }
    }
}
