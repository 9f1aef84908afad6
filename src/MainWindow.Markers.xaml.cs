/*
 * Styles, finds and creates the map markers and polygons on the main window, and splits one
 * polygon into two. Every colour comes from a string in appSettings that is parsed with
 * ColorConverter on each call. CreateMarker adds markers to mapView.Markers, GetMarker looks them
 * up there by ID, and highlightOperatingArea and GenerateMarkerEllipse restyle them using the
 * shared selection fields _SelectedOperatingArea, _SelectedOperatingAreaMarker and
 * markerBeingMoved. UnzipPolygon calls CreateMarker to place the new corner markers that a split
 * needs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Drone_Mission_Factory.MVVM.ViewModel;
using GMap.NET;
using GMap.NET.WindowsPresentation;
using Path = System.Windows.Shapes.Path;

namespace Drone_Mission_Factory;

public partial class MainWindow : Window
{
    /// <summary>
    /// Sets one marker's fill by checking cases in order: the marker being moved, a first marker,
    /// the selected marker, then any other marker while some marker is selected. When no case
    /// matches, the fill is left as it was. The shape is cast to the Ellipse that CreateMarker
    /// builds.
    /// </summary>
    private void GenerateMarkerEllipse(GMapMarker aMarker)
    {
        if (
            isMarkerBeingMoved == true
            && aMarker != null
            && aMarker.MarkerID == markerBeingMoved.MarkerID
        )
        {
            var markerColour = (Color)
                ColorConverter.ConvertFromString(appSettings.MovingMarkerColour);

            ((Ellipse)aMarker.Shape).Fill = new SolidColorBrush(markerColour);
        }
        else if (aMarker.IsFirst)
        {
            var markerColour = (Color)
                ColorConverter.ConvertFromString(appSettings.SelectedFirstMarkerColour);

            ((Ellipse)aMarker.Shape).Fill = new SolidColorBrush(markerColour);
        }
        else if (
            (_SelectedOperatingAreaMarker != null)
            && (aMarker != null)
            && (aMarker.MarkerID == _SelectedOperatingAreaMarker.MarkerID)
        )
        {
            var markerColour = (Color)
                ColorConverter.ConvertFromString(appSettings.CurrentlySelectedMarkerColour);

            ((Ellipse)aMarker.Shape).Fill = new SolidColorBrush(markerColour);
        }
        else if (
            _SelectedOperatingAreaMarker != null
            && aMarker != null
            && aMarker.MarkerID != _SelectedOperatingAreaMarker.MarkerID
            && aMarker.MarkerID != null
            && aMarker.IsFirst != true
        )
        {
            // Reached only while some marker is selected and this one is neither that marker nor a
            // first marker; a marker with a null ID keeps its fill.
            var markerColour = (Color)
                ColorConverter.ConvertFromString(appSettings.SelectedMarkerColour);

            ((Ellipse)aMarker.Shape).Fill = new SolidColorBrush(markerColour);
        }
    }

    /// <summary>
    /// Selects the mission whose PolygonID matches, both in the view model and in the list control.
    /// </summary>
    private void highlightMissionListItem(string _polygonID)
    {
        var _mainViewModel = (MainViewModel)this.DataContext;

        // The loop does not stop at a match, so if several missions share the ID the last one
        // stays selected; with no match the selection does not change.
        for (int i = 0; i < _mainViewModel.Missions.Count; i++)
        {
            if (_mainViewModel.Missions[i].PolygonID == _polygonID)
            {
                _mainViewModel.SelectedMission = _mainViewModel.Missions[i];
                MissionsList.SelectedItem = _mainViewModel.Missions[i];
            }
        }
    }

    /// <summary>
    /// Raises and colours the markers of _SelectedOperatingArea, pushes every other marker back,
    /// and fills the given polygon with the selected colour while other polygons get the unselected
    /// colour.
    /// </summary>
    private void highlightOperatingArea(GMapPolygon polygon)
    {
        foreach (var marker in mapView.Markers)
        {
            // The exact type comparison skips subclasses such as GMapPolygon, which the check
            // below handles instead.
            if (marker.GetType() == typeof(GMapMarker))
            {
                var markerShape = (Ellipse)marker.Shape;

                // Nothing is restyled while no area is selected, and markers with a null ID are
                // always skipped.
                if (
                    _SelectedOperatingArea != null
                    && marker.MarkerID != null
                    && marker.PolygonID != _SelectedOperatingArea.PolygonID
                )
                {
                    marker.ZIndex = 0;
                    var markerColour = (Color)
                        ColorConverter.ConvertFromString(appSettings.UnselectedMarkerColour);

                    markerShape.Fill = new SolidColorBrush(markerColour);
                }
                if (
                    _SelectedOperatingArea != null
                    && marker.MarkerID != null
                    && marker.PolygonID == _SelectedOperatingArea.PolygonID
                )
                {
                    // 10000 lifts the area's markers above the others, which are set to 0.
                    marker.ZIndex = 10000;
                    if (marker.IsFirst)
                    {
                        var markerColour = (Color)
                            ColorConverter.ConvertFromString(
                                appSettings.SelectedFirstMarkerColour
                            );

                        markerShape.Fill = new SolidColorBrush(markerColour);
                    }
                    else
                    {
                        var markerColour = (Color)
                            ColorConverter.ConvertFromString(appSettings.SelectedMarkerColour);

                        markerShape.Fill = new SolidColorBrush(markerColour);
                    }
                }
            }

            if (marker.GetType() == typeof(GMapPolygon))
            {
                var mapPoly = (GMapPolygon)marker;
                // Polygons with fewer than three points keep their style and are not regenerated.
                if (mapPoly.Points.Count > 2)
                {
                    // This compares references with the argument, so polygon highlighting follows
                    // the parameter while marker highlighting follows _SelectedOperatingArea.
                    if ((GMapPolygon)marker == polygon)
                    {
                        marker.ZIndex = 10000;
                        var polyShape = (Path)marker.Shape;

                        var markerColour = (Color)
                            ColorConverter.ConvertFromString(appSettings.SelectedPolygonColour);

                        polyShape.Fill = new SolidColorBrush(markerColour);
                        polyShape.Opacity = 0.2;
                    }
                    else
                    {
                        marker.ZIndex = 0;
                        var polyShape = (Path)marker.Shape;

                        var markerColour = (Color)
                            ColorConverter.ConvertFromString(appSettings.UnselectedPolygonColour);

                        polyShape.Fill = new SolidColorBrush(markerColour);
                        polyShape.Opacity = 0.3;
                    }
                    mapView.RegenerateShape(mapPoly);
                }
            }
        }
    }

    /// <summary>
    /// Linear search over plain GMapMarker entries only, so a polygon is never returned; the first
    /// ID match wins and null means not found.
    /// </summary>
    public GMapMarker GetMarker(string markerID)
    {
        foreach (var marker in mapView.Markers)
        {
            if (marker.GetType() == typeof(GMapMarker))
            {
                if (marker.MarkerID == markerID)
                    return marker;
            }
        }
        return null;
    }

    /// <summary>
    /// Builds a 12-pixel circle marker at the point, tags it with the owning polygon's ID, adds it
    /// to the map, and returns its new ID.
    /// </summary>
    private string CreateMarker(PointLatLng PLatLon, bool isFirst, string sourcePolygonID)
    {
        GMapMarker newMarker = new GMapMarker(PLatLon)
        {
            Shape = new Ellipse
            {
                Width = 12,
                Height = 12,
                Stroke = Brushes.DeepSkyBlue,
                StrokeThickness = 0.5,
                Fill = Brushes.Red,
            },
        };
        int markerWidth = (int)((Ellipse)newMarker.Shape).Width;
        int markerHeight = (int)((Ellipse)newMarker.Shape).Height;
        // Integer halves give an offset of (-6, -6), so the circle's centre sits on the coordinate
        // rather than its top-left corner.
        newMarker.Offset = new Point(-markerWidth / 2, -markerHeight / 2);

        if (isFirst)
        {
            var markerColour = (Color)
                ColorConverter.ConvertFromString(appSettings.SelectedFirstMarkerColour);

            ((Ellipse)newMarker.Shape).Fill = new SolidColorBrush(markerColour);
            ((Ellipse)newMarker.Shape).Stroke = new SolidColorBrush(Colors.DarkGreen);
            newMarker.IsFirst = true;
        }
        else
        {
            var markerColour = (Color)
                ColorConverter.ConvertFromString(appSettings.UnselectedMarkerColour);

            ((Ellipse)newMarker.Shape).Fill = new SolidColorBrush(markerColour);
            ((Ellipse)newMarker.Shape).Stroke = new SolidColorBrush(Colors.DarkBlue);
        }

        // The ID is "Marker-" plus GenerateUniqueID(4), so uniqueness depends on that method.
        newMarker.MarkerID = "Marker-" + GenerateUniqueID(4);
        newMarker.PolygonID = sourcePolygonID;

        PLatLon.MarkerID = newMarker.MarkerID;

        mapView.Markers.Add(newMarker);

        return newMarker.MarkerID;
    }

    /// <summary>
    /// Cuts the polygon ring at two marked points into two runs that both contain those points. The
    /// start run walks forward from the start point to the end point. The end run walks on from the
    /// end point back round to the start point and gets new corner markers.
    /// </summary>
    public (List<PointLatLng> PolyStartPoints, List<PointLatLng> PolyEndPoints) UnzipPolygon(
        GMapPolygon sourcePolygon,
        string startPointMarkerID,
        string endPointMarkerID,
        string newPolygonID
    )
    {
        var PolyStartPoints = new List<PointLatLng> { };
        var PolyEndPoints = new List<PointLatLng> { };
        // If any input is null or empty, both lists come back empty.
        if (
            sourcePolygon != null
            && startPointMarkerID != ""
            && endPointMarkerID != ""
            && newPolygonID != ""
        )
        {
            int startMarkerIndexInList = 0;
            int endMarkerIndexInList = 0;

            // An ID that is not found leaves its index at 0. Because of the else-if, a point that
            // matches both IDs sets only the start index.
            for (int i = 0; i <= (sourcePolygon.Points.Count - 1); i++)
            {
                if (sourcePolygon.Points[i].MarkerID == startPointMarkerID)
                {
                    startMarkerIndexInList = i;
                }
                else if (sourcePolygon.Points[i].MarkerID == endPointMarkerID)
                {
                    endMarkerIndexInList = i;
                }
            }

            bool loopAround = false;
            if (startMarkerIndexInList > endMarkerIndexInList)
            {
                loopAround = true;
            }

            // With 6 points, start 1 and end 4, the narrow gap is 3 and the wide gap is 3.
            int narrowGapCount = 0;
            int wideGapCount = 0;

            if (loopAround)
            {
                // With 6 points, start 4 and end 1, narrow is (6-4)+1 = 3, covering 5, 0 and 1,
                // and wide is 3.
                narrowGapCount =
                    (sourcePolygon.Points.Count - startMarkerIndexInList)
                    + endMarkerIndexInList;
                wideGapCount = sourcePolygon.Points.Count - narrowGapCount;
            }
            else
            {
                narrowGapCount = endMarkerIndexInList - startMarkerIndexInList;
                wideGapCount = sourcePolygon.Points.Count - narrowGapCount;
            }

            int currentPointIndex = startMarkerIndexInList + 1;

            // The start point comes first and narrowGapCount more points follow, so the run ends
            // on the end point: 1,2,3,4 in the first example.
            PointLatLng newPoint = sourcePolygon.Points[startMarkerIndexInList];
            newPoint.PolygonID = newPolygonID;
            PolyStartPoints.Add(newPoint);

            for (int i = 1; i <= narrowGapCount; i++)
            {
                // Wraps past the last point back to index 0 before reading.
                if (currentPointIndex > (sourcePolygon.Points.Count - 1))
                {
                    currentPointIndex = 0;
                }

                newPoint = sourcePolygon.Points[currentPointIndex];
                newPoint.PolygonID = newPolygonID;
                PolyStartPoints.Add(newPoint);
                currentPointIndex++;
            }

            // The end point opens the run kept by the source polygon, so it gets a new first
            // marker carrying the source polygon's ID.
            string newCornerMarkerID = CreateMarker(
                sourcePolygon.Points[endMarkerIndexInList],
                true,
                sourcePolygon.PolygonID
            );

            PointLatLng newPoint2 = sourcePolygon.Points[endMarkerIndexInList];
            newPoint2.MarkerID = newCornerMarkerID;
            newPoint2.PolygonID = sourcePolygon.PolygonID;
            PolyEndPoints.Add(newPoint2);

            // currentPointIndex carries on from just after the end point, so the run closes on the
            // start point: 4,5,0,1 in the first example.
            for (int i = 1; i <= wideGapCount; i++)
            {
                if (currentPointIndex > (sourcePolygon.Points.Count - 1))
                {
                    currentPointIndex = 0;
                }
                PointLatLng newPoint3 = sourcePolygon.Points[currentPointIndex];

                newPoint3.PolygonID = sourcePolygon.PolygonID;
                // The last point taken is the start point, which gets a new non-first marker for
                // the source polygon.
                if (i == wideGapCount)
                {
                    newCornerMarkerID = CreateMarker(
                        sourcePolygon.Points[currentPointIndex],
                        false,
                        sourcePolygon.PolygonID
                    );
                    newPoint3.MarkerID = newCornerMarkerID;
                    PolyEndPoints.Add(newPoint3);
                }
                else
                {
                    PolyEndPoints.Add(newPoint3);
                }
                currentPointIndex++;
            }
        }

        // The end run comes first: the caller keeps it for the source polygon, whose ID its
        // points carry, and gives the start run, carrying the new ID, to the new polygon.
        return (PolyEndPoints, PolyStartPoints);
    }

    /// <summary>
    /// Averages latitude and longitude separately, for example (10, 20) and (12, 24) give (11, 22).
    /// </summary>
    public static PointLatLng Midpoint(PointLatLng p1, PointLatLng p2)
    {
        double x = p2.Lat - p1.Lat;
        double y = p2.Lng - p1.Lng;
        return new PointLatLng(p1.Lat + x / 2, p1.Lng + y / 2);
    }

    /// <summary>
    /// Indexes refer to _SelectedOperatingArea.Points, which is treated as a closed ring, so the
    /// first and last points count as adjacent.
    /// </summary>
    public bool areMarkersNeighbours(int index1, int index2)
    {
        int leftIndex = Math.Min(index1, index2);
        int rightIndex = Math.Max(index1, index2);

        //list starts with 0.  marker 2 and marker 1 are neighbours when both of these are true
        if (
            leftIndex == 0
            && rightIndex == _SelectedOperatingArea.Points.Count - 1
        )
        {
            // With 5 points, indexes 0 and 4 meet here, because the ring closes from the last
            // point back to the first.
            return true;
        }
        else if ((rightIndex - leftIndex) == 1)
        {
            // Covers ordinary adjacent pairs such as 2 and 3, in either argument order.
            return true;
        }
        return false;
    }
}
