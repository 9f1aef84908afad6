/*
 * Renames a project's mission KML files and handles the map window's keyboard shortcuts, settings
 * controls and a few geometry and file-name helpers. The rename works in three passes. It boxes
 * all mission polygons and splits the box into four quadrants. It moves each polygon's file to a
 * temporary name. It then moves each file to a final name made of the mission prefix, the quadrant
 * and a serial number. The key handler and the insert buttons switch _CurrentOperatingMode and set
 * action_lock_mutex, which blocks other mode changes while it is set. Settings handlers write each
 * change to the ini store and to appSettings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Drone_Mission_Factory.MVVM.ViewModel;
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsPresentation;
using Microsoft.Win32;
using System.Windows.Controls;


using Drone_Mission_Factory.MVVM.Model;



namespace Drone_Mission_Factory
{
    public partial class MainWindow : Window
    {   
        /// <summary>
        /// Gives every mission file in the selected project a name made of the mission prefix, the
        /// polygon's compass quadrant within the whole mission area, and a serial number that
        /// counts up within that quadrant. The matching MissionModel entries in the view model get
        /// the new file names and display names.
        /// </summary>
        private void RenameProjectMissionFiles()
        {
            #region FIND BOUNDARY EXTREMES

            // northLat keeps the largest latitude seen and southLat the smallest; westLng keeps
            // the smallest longitude and eastLng the largest. The ±1000 starting values lie
            // outside any valid coordinate, so the first point always replaces them.
            double westLng = 1000;
            double northLat = -1000;
            double eastLng = -1000;
            double southLat = 1000;

            // Only GMapPolygon markers with a non-empty file name from GetPolygonFileName count,
            // here and in the placement loop below. Other markers play no part, and if no polygon
            // qualifies no QuadrantData is made, so nothing is renamed.
            for (Int32 i = 0; i < mapView.Markers.Count; i++)
            {
                if (mapView.Markers[i].GetType() == typeof(GMapPolygon) && GetPolygonFileName(((GMapPolygon)mapView.Markers[i]).PolygonID) != "")
                {
                    GMapPolygon aPoly = (GMapPolygon)mapView.Markers[i];
                    
                    for (Int32 m = 0; m < aPoly.Points.Count; m++)
                    {                       
                        if (aPoly.Points[m].Lat > northLat) { northLat = aPoly.Points[m].Lat; }
                        if (aPoly.Points[m].Lat < southLat) { southLat = aPoly.Points[m].Lat; }
                        
                        if (aPoly.Points[m].Lng < westLng) { westLng = aPoly.Points[m].Lng; }
                        if (aPoly.Points[m].Lng > eastLng) { eastLng = aPoly.Points[m].Lng; }
                    }
                }
            }

            // The midlines split the bounding box in two each way. For example, with west at 10
            // and east at 12, lngDifference is -2, so longmid is 12 + (-2 / 2) = 11, halfway
            // between them.
            double latmid = (northLat + southLat) / 2;

            double lngDifference = westLng - eastLng;



            double longmid = (eastLng + lngDifference / 2);


            // MAX names the outer edge of the box on that side and MIN the shared midline. Each
            // quadrant is therefore the rectangle between one corner of the box and its centre.
            double WEST_MAX = westLng;
            double WEST_MIN = longmid;


            double NORTH_MAX = northLat;
            double NORTH_MIN = latmid;

            double EAST_MAX = eastLng;
            double EAST_MIN = longmid;

            double SOUTH_MAX = southLat;
            double SOUTH_MIN = latmid;

            List<PointLatLng> quadrantSW = new List<PointLatLng>();
            List<PointLatLng> quadrantSE = new List<PointLatLng>();
            List<PointLatLng> quadrantNW = new List<PointLatLng>();
            List<PointLatLng> quadrantNE = new List<PointLatLng>();

            // Corners are added so they trace the rectangle's outline in order around its edge
            // (outer-west, mid, mid-south, back), not across its diagonal. This gives a proper
            // four-sided polygon for the point-in-polygon tests.
            PointLatLng aWallPoint1 = new PointLatLng(NORTH_MAX, WEST_MAX);
            PointLatLng aWallPoint2 = new PointLatLng(NORTH_MAX, WEST_MIN);
            PointLatLng aWallPoint3 = new PointLatLng(NORTH_MIN, WEST_MAX);
            PointLatLng aWallPoint4 = new PointLatLng(NORTH_MIN, WEST_MIN);

            quadrantNW.Add(aWallPoint1);
            quadrantNW.Add(aWallPoint2);
            quadrantNW.Add(aWallPoint4);
            quadrantNW.Add(aWallPoint3);

            PointLatLng aWallPoint5 = new PointLatLng(SOUTH_MIN, WEST_MAX);
            PointLatLng aWallPoint6 = new PointLatLng(SOUTH_MAX, WEST_MAX);
            PointLatLng aWallPoint7 = new PointLatLng(SOUTH_MIN, WEST_MIN);
            PointLatLng aWallPoint8 = new PointLatLng(SOUTH_MAX, WEST_MIN);

            quadrantSW.Add(aWallPoint5);
            quadrantSW.Add(aWallPoint7);
            quadrantSW.Add(aWallPoint8);
            quadrantSW.Add(aWallPoint6);

            PointLatLng aWallPoint9 = new PointLatLng(NORTH_MAX, EAST_MIN);
            PointLatLng aWallPoint10 = new PointLatLng(NORTH_MAX, EAST_MAX);
            PointLatLng aWallPoint11 = new PointLatLng(NORTH_MIN, EAST_MIN);
            PointLatLng aWallPoint12 = new PointLatLng(NORTH_MIN, EAST_MAX);

            quadrantNE.Add(aWallPoint9);
            quadrantNE.Add(aWallPoint10);
            quadrantNE.Add(aWallPoint12);
            quadrantNE.Add(aWallPoint11);

            PointLatLng aWallPoint13 = new PointLatLng(SOUTH_MIN, EAST_MIN);
            PointLatLng aWallPoint14 = new PointLatLng(SOUTH_MIN, EAST_MAX);
            PointLatLng aWallPoint15 = new PointLatLng(SOUTH_MAX, EAST_MIN);
            PointLatLng aWallPoint16 = new PointLatLng(SOUTH_MAX, EAST_MAX);

            quadrantSE.Add(aWallPoint13);
            quadrantSE.Add(aWallPoint14);
            quadrantSE.Add(aWallPoint16);
            quadrantSE.Add(aWallPoint15);

            #endregion

            // One QuadrantData per successful quadrant test, holding the polygon's ID and a
            // quadrant code of "NE", "NW", "SE" or "SW".
            var aQuadrantDataList = new List<QuadrantData>();

            for (Int32 i = 0; i < mapView.Markers.Count; i++)
            {
                if (mapView.Markers[i].GetType() == typeof(GMapPolygon) && GetPolygonFileName(((GMapPolygon)mapView.Markers[i]).PolygonID) != "")
                {
                    GMapPolygon aPoly = (GMapPolygon)mapView.Markers[i];

                    
                bool wasPolyQuadrantIDFound = false;

                 // The single point from averagePointForPolygon stands for the whole polygon, so a
                 // polygon that spans a midline is placed by where that point falls.
                 PointLatLng aPolyAveragePoint = averagePointForPolygon(aPoly.Points);

                 // The four tests are separate ifs, not else-ifs. A point accepted by more than
                 // one test gets an entry for each quadrant, and a point accepted by none gets no
                 // entry and is only traced.
                 if (isInsidePolygon2(aPolyAveragePoint, quadrantNE))
                 {
                    QuadrantData aQuadData = new QuadrantData(aPoly.PolygonID, "NE");
                        aQuadrantDataList.Add(aQuadData);
                        wasPolyQuadrantIDFound = true;
                 }


                 if (IsPointInsidePolygon(aPolyAveragePoint, quadrantNW))
                 {
                    QuadrantData aQuadData = new QuadrantData(aPoly.PolygonID, "NW");
                        aQuadrantDataList.Add(aQuadData);
                        wasPolyQuadrantIDFound = true;
                 }

                 if (isInsidePolygon2(aPolyAveragePoint, quadrantSE))
                 {

                    QuadrantData aQuadData = new QuadrantData(aPoly.PolygonID, "SE");
                        aQuadrantDataList.Add(aQuadData);
                        wasPolyQuadrantIDFound = true;
                 }


                 if (isInsidePolygon2(aPolyAveragePoint, quadrantSW))
                 {
                    QuadrantData aQuadData = new QuadrantData(aPoly.PolygonID, "SW");
                        aQuadrantDataList.Add(aQuadData);
                        wasPolyQuadrantIDFound = true;
                 }


                    if (wasPolyQuadrantIDFound == false)
                    {
                        Trace.WriteLine("Couldn't identify position of a polygon for renaming");
                    }
                    

                }
            }

            #region COUNT QUADRANTS

            // Count the polygons in each quadrant.
            var quadrantCounts = aQuadrantDataList
                .GroupBy(data => data.Quadrant)
                .Select(group => new { Quadrant = group.Key, Count = group.Count() })
                .ToList();

            #endregion

            #region RENAME ALL MISSION FILES

            // First pass: every file moves to a temporary name before any final name is used. That
            // way, a file whose final name equals another file's current name cannot collide with
            // it.
            var FileNameFromFilenameToList = new List<FileNameFromFilenameTo>();

            foreach (QuadrantData aPolygonQuadrant in aQuadrantDataList)
            {
                // The temporary name is the current file name with "-", a six-character ID from
                // GenerateUniqueID and ".kml" appended.
                FileNameFromFilenameTo aFilename = new FileNameFromFilenameTo(GetPolygonFileName(aPolygonQuadrant.PolygonID),"", aPolygonQuadrant.PolygonID);
                aFilename.ToFileName = aFilename.FromFileName + "-" + GenerateUniqueID(6) + ".kml";

                FileNameFromFilenameToList.Add(aFilename);
            }

            foreach (QuadrantData aPolygonQuadrant in aQuadrantDataList)
            {
                // Entries are found by polygon ID, and the first match supplies both the old and
                // the temporary name.
                List<FileNameFromFilenameTo> aFileNameFromFilenameToListSubset = FileNameFromFilenameToList.Where(q => q.PolygonID == aPolygonQuadrant.PolygonID).ToList();
                if (aFileNameFromFilenameToListSubset.Count > 0)
                {
                    string aFromFileName = aFileNameFromFilenameToListSubset[0].FromFileName;
                    string aToFilename = aFileNameFromFilenameToListSubset[0].ToFileName;

                    // Both paths are built from the projects folder and the selected project's
                    // name, so the rename always acts on the project selected in the view model.
                    var vm = (MainViewModel)DataContext;
                    var pathFrom = Path.Combine(appSettings.ProjectsFolder, vm.SelectedProject.Name,aFromFileName);
                    var pathTo = Path.Combine(appSettings.ProjectsFolder, vm.SelectedProject.Name, aToFilename);
                    File.Move(pathFrom, pathTo);
                    // The mission follows its file, so a final move that fails below leaves it
                    // naming the file where it lies.
                    for (Int32 i = 0; i < vm.Missions.Count; i++)
                    {
                        if (vm.Missions[i].PolygonID == aPolygonQuadrant.PolygonID) { vm.Missions[i].FileName = aToFilename; }
                    }
                }
            }

            #endregion


            #region GENERATE FILENAMES

            // Holds one running serial per quadrant code. Each serial starts at 0 and is raised
            // before use, so numbers within a quadrant start at 1.
            List<CountQuadrants> CountQuadrantsList = new List<CountQuadrants>();

            // quadrantCounts is used here only for its distinct quadrant codes. GroupBy keeps them
            // in order of first appearance, which follows the order of mapView.Markers.
            foreach (var quadrantGroup in quadrantCounts)
            {
                string quadrant = quadrantGroup.Quadrant;

                var itemsInQuadrant = aQuadrantDataList
                    .Where(data => data.Quadrant == quadrant)
                    .ToList();

                foreach (QuadrantData anItem in itemsInQuadrant)
                {
                    List<FileNameFromFilenameTo> aFileNameFromFilenameToListSubset = FileNameFromFilenameToList.Where(q => q.PolygonID == anItem.PolygonID).ToList();
                    if (aFileNameFromFilenameToListSubset.Count > 0)
                    {
                        // The null-conditional yields a null int? when this quadrant has no
                        // counter yet; in that case a new counter is created at 0.
                        var FoundSerialNumber = CountQuadrantsList.FirstOrDefault(q => q.Quadrant == anItem.Quadrant)?.QuadrantSerial;

                        if (FoundSerialNumber == null)
                        {
                            var newItem = new CountQuadrants(anItem.Quadrant, 0);
                            CountQuadrantsList.Add(newItem);
                            FoundSerialNumber = newItem.QuadrantSerial;

                        }

                        // For example, the third polygon found in NE reaches serial 3 here and
                        // later gets the name MissionPrefix-NE-3.kml.
                        FoundSerialNumber = FoundSerialNumber + 1;

                        // The raised serial is written back to the shared counter before the move.
                        // A move that fails still uses up its number, so the next file in that
                        // quadrant gets the following serial.
                        var aCurrentParticularQuadrantCount = CountQuadrantsList.FirstOrDefault(q => q.Quadrant == anItem.Quadrant);
                        aCurrentParticularQuadrantCount.QuadrantSerial = (Int32)FoundSerialNumber;

                        // A failing move is only traced, and the loop goes on with the remaining
                        // missions. That mission's file stays under its temporary name, which its
                        // mission entry keeps.
                        try
                        {
                            // The final name has no part from the old name: it is built only from
                            // appSettings.MissionPrefix, the quadrant code and the serial.
                            var newFileName = appSettings.MissionPrefix + "-" + anItem.Quadrant + "-" + FoundSerialNumber + ".kml";

                            string temporaryFileName = aFileNameFromFilenameToListSubset[0].ToFileName;

                            var vm = (MainViewModel)DataContext;
                            var pathFrom = Path.Combine(appSettings.ProjectsFolder, vm.SelectedProject.Name, temporaryFileName);
                            var pathTo = Path.Combine(appSettings.ProjectsFolder, vm.SelectedProject.Name, newFileName);
                            File.Move(pathFrom, pathTo);

                            // Each mission with this polygon ID gets the new file name and a
                            // display name built from it by NormaliseFileName.
                            for (Int32 i = 0; i < vm.Missions.Count; i++)
                            {
                                if (vm.Missions[i].PolygonID == anItem.PolygonID)
                                {
                                    vm.Missions[i].FileName = newFileName;
                                    vm.Missions[i].Name = NormaliseFileName(newFileName);
                                }
                            }

                        }
                        catch
                        {
                            Trace.WriteLine("*** Exception ***");
                        }
                    }
                }
            }
            
            #endregion

        }


        /// <summary>
        /// Keyboard shortcuts for the map. It acts only when no text box is being edited and the
        /// map panel is visible, so typing in fields and other panels is left alone.
        /// </summary>
        public void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (!IsTextBoxEditActive())
            {
                if (Grid_MapPanel.Visibility == Visibility.Visible)
                {
                    // Every key is marked handled while the map panel is shown, whether or not it
                    // matches a shortcut, so no key reaches other handlers.
                    e.Handled = true;
                    // Arrow keys pan the map centre by 0.001°. In latitude that is about 111 m; in
                    // longitude it is less, away from the equator.
                    if (e.Key == Key.Up)
                    {
                        var position = mapView.Position;
                        position.Lat += 0.001; // amount to move north

                        mapView.Position = position;
                    }
                    else if (e.Key == Key.Down)
                    {
                        var position = mapView.Position;
                        position.Lat -= 0.001; // amount to move south

                        mapView.Position = position;
                    }
                    else if (e.Key == Key.Left)
                    {
                        var position = mapView.Position;
                        position.Lng -= 0.001; // amount to move west

                        mapView.Position = position;
                    }
                    else if (e.Key == Key.Right)
                    {
                        var position = mapView.Position;
                        position.Lng += 0.001; // amount to move east

                        mapView.Position = position;
                    }


                    if (e.Key == Key.I)
                    {


                        if (_SelectedOperatingArea != null)
                        {
                            if (_SelectedOperatingAreaMarker != null)
                            {
                                if (action_lock_mutex == false)
                                {
                                    _CurrentOperatingMode = "InsertMarker";
                                    this.action_lock_mutex = true;
                                }
                            }
                        }
                    }



                    // O does the same as I, but arms the "InsertMarkers" mode.
                    if (e.Key == Key.O)
                    {



                        if (_SelectedOperatingArea != null)
                        {
                            if (_SelectedOperatingAreaMarker != null)
                            {
                                if (action_lock_mutex == false)
                                {
                                    _CurrentOperatingMode = "InsertMarkers";
                                    this.action_lock_mutex = true;

                                }
                            }
                        }
                    }

                    // A inserts two new points straight away, one on each side of the selected
                    // marker, without changing the mode or the lock.
                    if (e.Key == Key.A)
                    {

                        if (_SelectedOperatingArea != null)
                        {
                            if (_SelectedOperatingAreaMarker != null)
                            {
                                if (action_lock_mutex == false)
                                {
                                    this.CreateNewPointsDuo();

                                }
                            }
                        }
                    }


                    // N writes each mission's polygon ID, name and file name to the trace output.
                    if (e.Key == Key.N)
                    {
                        MainViewModel vm = (MainViewModel)this.DataContext;

                        foreach (MissionModel aMission in vm.Missions)
                        {
                            Trace.WriteLine(aMission.PolygonID + " : " + aMission.Name + " : " + aMission.FileName);
                        }
                    }





                    // D switches to remove mode by calling the button handler with null arguments.
                    // Only while the lock is free.
                    if (e.Key == Key.D)
                    {
                        if (action_lock_mutex == false)
                        {
                            this.mapView_ButtonRemoveMode(null, null);
                        }
                    }

                    // J and C start polygon creation in their own modes. They clear the selected
                    // area first so that the new shape is not tied to it, then take the lock.
                    if (e.Key == Key.J)
                    {
                        if (action_lock_mutex == false)
                        {
                            this._CurrentOperatingMode = "Create500MetreBlock";
                            _SelectedOperatingArea = null;
                            action_lock_mutex = true;
                        }
                    }


                    if (e.Key == Key.C)
                    {
                        if (action_lock_mutex == false)
                        {
                            this._CurrentOperatingMode = "Create";
                            _SelectedOperatingArea = null;
                            action_lock_mutex = true;
                        }
                    }


                    // S moves from Edit to Select only; in any other mode, or while the lock is
                    // held, it does nothing.
                    if (e.Key == Key.S)
                    {
                        if (this._CurrentOperatingMode == "Edit" && action_lock_mutex == false)
                        {
                            this._CurrentOperatingMode = "Select";
                        }
                    }

                    // Z asks for confirmation before renaming every mission file. Unlike the mode
                    // keys, it does not check the action lock.
                    if (e.Key == Key.Z)
                    {
                        DMF_YesNoDialog aDialog = new DMF_YesNoDialog();
                        aDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        aDialog.Title = "Rename all Missions?";
                        aDialog.Owner = Application.Current.MainWindow;
                        bool? dialogResult = aDialog.ShowDialog();
                        if (dialogResult == true)
                        {
                            this.RenameProjectMissionFiles();
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Adds two points to the selected polygon around the selected marker: one between the
        /// marker and the previous vertex, and one between the marker and the next vertex. It then
        /// redraws the shape, updates the point count and saves the polygon's KML file.
        /// </summary>
        public void CreateNewPointsDuo()
        {
            if (this._SelectedOperatingAreaMarker != null)
            {
                // If no point's MarkerID matches the selected marker, the index stays 0 and the
                // first vertex is used. If several match, the loop keeps the last.
                int SelectedPointIndex = 0;

                if (_SelectedOperatingAreaMarker != null)
                {
                    for (int i = 0; i < _SelectedOperatingArea.Points.Count; i++)
                    {
                        Trace.WriteLine(_SelectedOperatingArea.Points[i].MarkerID + " : " + i);

                        if (_SelectedOperatingArea.Points[i].MarkerID == _SelectedOperatingAreaMarker.MarkerID)
                        {
                            SelectedPointIndex = i;
                        }
                    }
                }

                int indexBeforeInPolygonPointArray = SelectedPointIndex;
                int indexAfterInPolygonPointArray = SelectedPointIndex;

                // Neighbours wrap around the closed ring. The last vertex's "after" is index 0,
                // and the first vertex's "before" is the last index.
                if (SelectedPointIndex > 0 && SelectedPointIndex < _SelectedOperatingArea.Points.Count - 1)
                {
                    indexBeforeInPolygonPointArray = indexBeforeInPolygonPointArray - 1;
                    indexAfterInPolygonPointArray = indexAfterInPolygonPointArray + 1;
                }
                else
                if (SelectedPointIndex == _SelectedOperatingArea.Points.Count - 1)
                {
                    indexBeforeInPolygonPointArray = SelectedPointIndex - 1;
                    indexAfterInPolygonPointArray = 0;
                }
                else
                if (SelectedPointIndex == 0)
                {
                    indexBeforeInPolygonPointArray = _SelectedOperatingArea.Points.Count - 1;
                    indexAfterInPolygonPointArray = indexAfterInPolygonPointArray + 1;
                }

                PointLatLng thePointBefore = _SelectedOperatingArea.Points[indexBeforeInPolygonPointArray];
                PointLatLng thePointAfter = _SelectedOperatingArea.Points[indexAfterInPolygonPointArray];
                PointLatLng thePointHit = _SelectedOperatingArea.Points[SelectedPointIndex];


                // CalculateIntermediatePoint returns a latitude/longitude pair, Item1 and Item2,
                // for a point between the hit vertex and each neighbour.
                var AvgAndMidPointAfter = LocationHelper.CalculateIntermediatePoint(thePointHit.Lat, thePointHit.Lng, thePointAfter.Lat, thePointAfter.Lng, 2);
                var AvgAndMidPointBefore = LocationHelper.CalculateIntermediatePoint(thePointHit.Lat, thePointHit.Lng, thePointBefore.Lat, thePointBefore.Lng, 2);


                PointLatLng theMidpointAfter = new PointLatLng()
                {
                    Lat = AvgAndMidPointAfter.Item1,
                    Lng = AvgAndMidPointAfter.Item2
                };


                PointLatLng theMidpointBefore = new PointLatLng()
                {
                    Lat = AvgAndMidPointBefore.Item1,
                    Lng = AvgAndMidPointBefore.Item2
                };


                // Each new point gets a map marker of its own. Its MarkerID and PolygonID are
                // copied onto the point so that later lookups such as the index search above can
                // find it.
                string theMarkerID1 = CreateMarker(theMidpointAfter, false, _SelectedOperatingArea.PolygonID);
                string theMarkerID2 = CreateMarker(theMidpointBefore, false, _SelectedOperatingArea.PolygonID);
                theMidpointAfter.MarkerID = theMarkerID1;
                theMidpointBefore.MarkerID = theMarkerID2;
                theMidpointAfter.PolygonID = _SelectedOperatingArea.PolygonID;
                theMidpointBefore.PolygonID = _SelectedOperatingArea.PolygonID;


                // The order of the two inserts matters. With [A, B, C] and B hit at index 1,
                // inserting before gives [A, mB, B, C], and the after-point then goes at index 3,
                // giving [A, mB, B, mA, C]. For a hit at index 0, the before-point lands at the
                // list's start, which in the closed ring still sits between the last vertex and
                // the hit one.
                _SelectedOperatingArea.Points.Insert(SelectedPointIndex, theMidpointBefore);
                _SelectedOperatingArea.Points.Insert((SelectedPointIndex + 2), theMidpointAfter);

                mapView.RegenerateShape(_SelectedOperatingArea);


                if (_SelectedOperatingArea != null)
                {
                    // Only polygons with an ID are written to their KML file and re-highlighted.
                    // The point count shown on the selected mission is refreshed from the new
                    // list.
                    if (_SelectedOperatingArea.PolygonID != "")
                    {

                        var vm = (MainViewModel)DataContext;
                        vm.SelectedMission.TotalPoints = "Points " + _SelectedOperatingArea.Points.Count.ToString();

                        saveKML(getFullPathToKmlFileForPolygon(_SelectedOperatingArea.PolygonID), _SelectedOperatingArea.Points);
                        highlightOperatingArea(_SelectedOperatingArea);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the polygon's area in square metres. Each vertex is projected to flat metres,
        /// and the ring of projected points is summed with the shoelace formula. An empty list
        /// gives 0.
        /// </summary>
        public double calculatePolygonArea(IList<PointLatLng> thePoints)
        {

            if (thePoints.Count > 0)
            {

                IList<PointLatLng> pointsInMeters = new List<PointLatLng>();

                foreach (PointLatLng point in thePoints)
                {
                    // Degrees become metres at 111319.49 m per degree, the length of one degree on
                    // the equator; longitude is scaled further by the cosine of the point's
                    // latitude. The scaled longitude goes into the Lat field and the scaled
                    // latitude into Lng, so Lat acts as x and Lng as y below.
                    PointLatLng meterPoint = new PointLatLng(point.Lng * 111319.49079327358 * Math.Cos(point.Lat * Math.PI / 180), point.Lat * 111319.49079327358,"","","",false);
                    pointsInMeters.Add(meterPoint);
                }
                // Appending the first point again closes the ring, so the sum's last step pairs
                // the final vertex with the first.
                pointsInMeters.Add(pointsInMeters[0]);


                // This is the shoelace sum of (x2 - x1)(y2 + y1) / 2 over the edges. Math.Abs
                // makes the result the same for either winding direction. Example: a square 0.001°
                // on each side on the equator is about 111.3 m × 111.3 m ≈ 12,392 m².
                var Area = Math.Abs(pointsInMeters.Take(pointsInMeters.Count - 1).Select((p, i) => (pointsInMeters[i + 1].Lat - p.Lat) * (pointsInMeters[i + 1].Lng + p.Lng)).Sum() / 2);

                return Area;
            }
            else
            {
                return 0;
            }
        }




        /// <summary>
        /// Removes backslash, slash, colon, angle brackets, pipe, question mark, asterisk, closing
        /// square bracket and double quote from the name, and keeps every other character. For
        /// example, "a:b/c?" becomes "abc". An empty string comes back empty.
        /// </summary>
        public string cleanNTFSFilename(string filename)
        {

            filename = filename.Replace("\\", "");
            filename = filename.Replace("//", "");
            filename = filename.Replace("/", "");
            filename = filename.Replace(":", "");
            filename = filename.Replace("<", "");
            filename = filename.Replace(">", "");
            filename = filename.Replace("|", "");
            filename = filename.Replace("?", "");
            filename = filename.Replace("*", "");
            filename = filename.Replace("]", "");
            filename = filename.Replace("\"", "");

            return filename;
        }

        /// <summary>
        /// Returns false when the name holds any of \ / : &lt; &gt; | ? *, or when the folder path
        /// and the name together reach 260 characters. Otherwise it returns true.
        /// </summary>
        public static bool IsFilenameSafeNTFS(string fullPath, string filename)
        {
            const string illegals = @"[\\/:\<>|?*]";
            // Double quotes are removed before the test, so a quoted name is judged by its content
            // and quotes alone never fail it.
            filename = filename.Replace("\"", ""); //"unquote"

            if (System.Text.RegularExpressions.Regex.IsMatch(filename, illegals))
                return false;

            // The limit is the classic Windows path length of 260. For example, a 250-character
            // path with a 10-character name totals 260 and is rejected. Any separator between the
            // two is not counted.
            if (!(fullPath.Length + filename.Length < 260))
                return false;

            return true;
        }

        #region BUTTON INTERACTION EVENTS

        public void ButtonInsertMarkers_Click(object sender, RoutedEventArgs e)
        {
            if (action_lock_mutex == false)
            {
                if (_SelectedOperatingAreaMarker != null)
                {
                    _CurrentOperatingMode = "InsertMarkers";
                    this.action_lock_mutex = true;
                }
            }
        }

        public void ButtonInsertMarker_Click(object sender, RoutedEventArgs e)
        {
            if (action_lock_mutex == false)
            {
                if (_SelectedOperatingAreaMarker != null)
                {
                    _CurrentOperatingMode = "InsertMarker";
                    this.action_lock_mutex = true;
                }
            }
        }

        public void ButtonProjectConfigColorPick_Click(object sender, RoutedEventArgs e)
        {
            Trace.WriteLine("");
        }

        /// <summary>
        /// The chosen folder goes into the projects-directory settings box only if it exists.
        /// Cancelling the dialog leaves the box unchanged.
        /// </summary>
        public void ButtonProjectsBrowseForFolder_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFolderDialog();

            if (dialog.ShowDialog() == true)
            {
                // The text box is found by name under the DMF element, so renaming it in the XAML
                // would make this cast act on null.
                TextBox textBox = (TextBox)this.DMF.FindName("DMFSettingsProjectsDirectory");
                if (System.IO.Directory.Exists(dialog.FolderName))
                {
                    textBox.Text = dialog.FolderName;
                }
            }
        }

        /// <summary>
        /// Same as the projects browser, but fills the KML-templates directory box.
        /// </summary>
        public void ButtonKMLTemplatesBrowseForFolder_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFolderDialog();

            if (dialog.ShowDialog() == true)
            {
                TextBox textBox = (TextBox)this.DMF.FindName("DMFSettingsKMLTemplatesDirectory");
                if (System.IO.Directory.Exists(dialog.FolderName))
                {
                    textBox.Text = dialog.FolderName;
                }
            }
        }

        /// <summary>
        /// While DisarmSettingsChangedEvents is true, selection changes are ignored and nothing is
        /// stored.
        /// </summary>
        public void MeasuringSystemComboBox_SelectionChange(object sender, RoutedEventArgs e)
        {

            if (DisarmSettingsChangedEvents == false)
            {

                ComboBox comboBox = (ComboBox)this.FindName("DMFSettingsMeasuringSystem");
                var item = comboBox.SelectedItem.ToString();

                // ToString on a ComboBoxItem gives its type name, ": " and its content. Removing
                // that prefix leaves only the item's text, which is stored both in the ini file
                // and in appSettings.
                item = item.Replace("System.Windows.Controls.ComboBoxItem: ", "");

                UpdateOrCreateIniValue("MeasuringSystem", item);
                appSettings.MeasuringSystem = item;

            }

        }

        public void MapProviderComboBox_SelectionChange(object sender, RoutedEventArgs e)
        {
            if (DisarmSettingsChangedEvents == false)
            {

                ComboBox comboBox = (ComboBox)this.DMF.FindName("DMFSettingsMapProvider");
                ComboBoxItem selectedItem = (ComboBoxItem)comboBox.SelectedValue;

                var content = selectedItem.Content.ToString();


                // The item's text picks the GMap.NET provider and is saved under MapProvider. Any
                // text not listed falls back to Bing Hybrid, which is what gets stored.
                switch (content)
                {
                    case "Bing Hybrid":
                        mapView.MapProvider = BingHybridMapProvider.Instance;
                        UpdateOrCreateIniValue("MapProvider", "Bing Hybrid");
                        break;

                    case "Google Hybrid":
                        mapView.MapProvider = GoogleHybridMapProvider.Instance;
                        UpdateOrCreateIniValue("MapProvider", "Google Hybrid");
                        break;

                    case "OpenStreet":
                        mapView.MapProvider = OpenStreetMapProvider.Instance;
                        UpdateOrCreateIniValue("MapProvider", "OpenStreet");
                        break;
                    default:
                        mapView.MapProvider = BingHybridMapProvider.Instance;
                        UpdateOrCreateIniValue("MapProvider", "Bing Hybrid");
                        break;

                }

            }
        }

        /// <summary>
        /// Stores the crosshair setting, applies it to mapView.ShowCenter, and does nothing while
        /// settings events are disarmed.
        /// </summary>
        private void DMFShowCentreCrossHair_Checked(object sender, RoutedEventArgs e)
        {
            if (DisarmSettingsChangedEvents == false)
            {
                appSettings.ShowCentreCrossHair = true;
                UpdateOrCreateIniValue("ShowCentreCrossHair", appSettings.ShowCentreCrossHair.ToString());

                mapView.ShowCenter = appSettings.ShowCentreCrossHair;
                // Stepping the zoom down and back up makes the map view refresh so that the new
                // ShowCenter value shows.
                mapView.Zoom--;
                mapView.Zoom++;
            }
        }

        /// <summary>
        /// The Unchecked form of the handler above. It stores false and hides the crosshair the
        /// same way.
        /// </summary>
        private void DMFShowCentreCrossHair_Unchecked(object sender, RoutedEventArgs e)
        {
            if (DisarmSettingsChangedEvents == false)
            {
                appSettings.ShowCentreCrossHair = false;
                UpdateOrCreateIniValue("ShowCentreCrossHair", appSettings.ShowCentreCrossHair.ToString());

                mapView.ShowCenter = appSettings.ShowCentreCrossHair;
                mapView.Zoom--;
                mapView.Zoom++;
            }
        }

        #endregion






    }
}
