/*
 * Handles the main window's chrome, sets up the map control, and runs mouse-driven editing of the
 * selected polygon on the map. Dragging a marker with the left button in Edit mode moves the
 * matching point of the selected polygon; holding Ctrl snaps it to the nearest vertex of any
 * polygon. Releasing the button redraws the polygon, refreshes mission statistics and rewrites the
 * polygon's KML coordinates. A right click first leaves the insert, slice and select modes. In
 * Edit mode it then either makes a marker the polygon's first point or deletes a marker, and in
 * Create mode it turns the drawn polygon into a new mission file copied from a template. The
 * handlers share state through _CurrentOperatingMode, _SelectedOperatingArea,
 * _SelectedOperatingAreaMarker, markerBeingMoved, isMarkerBeingMoved and action_lock_mutex, so
 * each handler clears the drag and lock flags when it finishes an action.
 */
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsPresentation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Linq;
using Drone_Mission_Factory.MVVM.ViewModel;
using Drone_Mission_Factory.MVVM.Model;
using System.Text;
using System.Text.RegularExpressions;
using Path = System.IO.Path;



namespace Drone_Mission_Factory
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window

    {
        /// <summary>
        /// Builds one ProjectModel per subfolder found under appSettings.ProjectsFolder and appends
        /// it to the view model's Projects collection, so existing entries are kept rather than
        /// replaced. It then selects the first project and loads its missions and map content.
        /// </summary>
        private void InitialiseProjects()
        {
            FolderAnalyzer folderAnalyzer = new FolderAnalyzer();

            List<FolderInfo> folders = folderAnalyzer.GetFolders(appSettings.ProjectsFolder);

            MainViewModel? vm = (MainViewModel?)DataContext;


            // The flag stays raised while the list is filled and the first item is selected, and
            // it is lowered before populateMissions and populateGMap run.
            disableProjectsSelectedProjectChanged = true;
            if (vm!= null)
            {
                if (vm.Projects != null)
                {
                    foreach (FolderInfo folder in folders)
                    {
                        // For example, a folder named Field holding 4 files becomes a project
                        // showing "Missions 4", with FullPath set to ProjectsFolder combined with
                        // Field.
                        vm.Projects.Add(new ProjectModel { Name = folder.Name, DateModified = folder.LastModifiedDate.ToString(), TotalMissions = "Missions " + folder.FileCount.ToString(), FullPath = Path.Combine(appSettings.ProjectsFolder, folder.Name) });
                    }
                }
            }

            // Set default selected item
            if (ProjectsList.Items.Count > 0)
            {
                ProjectsList.SelectedItem = ProjectsList.Items[0]; // Select the first item
                vm.SelectedProject = (ProjectModel)ProjectsList.Items[0];
            }
            disableProjectsSelectedProjectChanged = false;

            // These calls come after SelectedProject is set, so they see the first project as the
            // current one.
            populateMissions();
            populateGMap();
        }

        /// <summary>
        /// A left press while the window is not maximised starts a window drag. Any other press,
        /// including a left press on a maximised window, restores the window to Normal size.
        /// </summary>
        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && Application.Current.MainWindow.WindowState != WindowState.Maximized)
            {
                DragMove();
            }
            else
            {
                Application.Current.MainWindow.WindowState = WindowState.Normal;
            }
        }

        private void ButtonMinimise_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow.WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// Toggles between maximised and normal. The title-bar double-click handler also calls it
        /// directly.
        /// </summary>
        private void ButtonState_Click(object sender, RoutedEventArgs e)
        {
            if (Application.Current.MainWindow.WindowState != WindowState.Maximized)
            {
                Application.Current.MainWindow.WindowState = WindowState.Maximized;
            }
            else
            {
                Application.Current.MainWindow.WindowState = WindowState.Normal;
            }
        }
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            // Ends the whole application, not only this window.
            Application.Current.Shutdown();
        }

        private void MainWindow_StateChanged(object? sender, EventArgs e)
        {
        }

        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }
        /// <summary>
        /// Builds a string of the requested length from 62 letters and digits, each picked
        /// independently. A length of 0 returns an empty string, and each call seeds a new Random.
        /// </summary>
        public static string GenerateUniqueID(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            Random random = new Random();
            StringBuilder sb = new StringBuilder(length);

            for (int i = 0; i < length; i++)
            {
                sb.Append(chars[random.Next(chars.Length)]);
            }

            return sb.ToString();
        }
        private void mapView_OnMapZoomChanged()
        {
        }

        private void mapView_Loaded(object sender, RoutedEventArgs e)
        {
            // ServerAndCache makes GMap.NET fetch tiles from the provider and keep them in its
            // local cache.
            GMaps.Instance.Mode = AccessMode.ServerAndCache;
            if (DMFSettingsMapProvider.Items.Count > 0 && DMFSettingsMapProvider.SelectedItem != null)
            {
                string? item = DMFSettingsMapProvider.SelectedItem.ToString();
                // ToString on a ComboBoxItem yields the type name, a colon and its content, so
                // stripping that prefix leaves the visible provider name to match below.
                item = item.Replace("System.Windows.Controls.ComboBoxItem: ", "");

                switch (item)
                {
                    case "Bing Hybrid":
                        mapView.MapProvider = BingHybridMapProvider.Instance;
                        break;
                    case "Google Hybrid":
                        mapView.MapProvider = GoogleHybridMapProvider.Instance;
                        break;
                    case "OpenStreet":
                        mapView.MapProvider = OpenStreetMapProvider.Instance;
                        break;
                    // Unrecognised names fall back to Bing Hybrid, which is also used when nothing
                    // is selected.
                    default :
                        mapView.MapProvider = BingHybridMapProvider.Instance;
                        break;
                }
            }
            else
            {
                mapView.MapProvider = BingHybridMapProvider.Instance;
            }
            // Zoom is limited to levels 2 through 20 and starts at 15, with wheel zoom centring on
            // the mouse position.
            mapView.MinZoom = 2;
            mapView.MaxZoom = 20;
            mapView.Zoom = 15;
            mapView.MouseWheelZoomType = MouseWheelZoomType.MousePositionAndCenter;
            mapView.CanDragMap = true;
            // The map pans with the right button, which leaves the left button free for dragging
            // markers in mapView_MouseMove.
            mapView.DragButton = MouseButton.Right;
            mapView.ShowCenter = appSettings.ShowCentreCrossHair;
        }
        private void InitializeMap()
        {
     

        }
        
        private void mapView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            
        }
    

    /// <summary>
    /// A double click counts as a title-bar click when its Y position, rounded to an integer, is
    /// less than Grid_Titlebar's height. With a 30-pixel bar, Y = 12.4 rounds to 12 and toggles the
    /// window state, while Y = 29.6 rounds to 30 and is ignored.
    /// </summary>
    private void appWindow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var relativePoint = e.GetPosition(this);
            // Get the height of the Grid_Titlebar element
            decimal titlebarHeight = (decimal)Grid_Titlebar.Height.Value;

            // Check if relativePoint is within the bounds of the Grid_Titlebar element
            if (Convert.ToInt32(relativePoint.Y) < titlebarHeight)
            {
                // Mouse click occurred on the Grid_Titlebar element
                Trace.WriteLine("Y");
                // The arguments are null because ButtonState_Click reads only the window state.
                ButtonState_Click(null, null);
            }
            
        }

        /// <summary>
        /// Fades the window's BorderBrush linearly from one #RRGGBB colour to another over the
        /// given number of steps. Each step pauses 20 ms, so 30 steps block the calling thread for
        /// about 600 ms plus dispatch time. It is meant to run off the UI thread, with each brush
        /// change marshalled through Dispatcher.Invoke.
        /// </summary>
        public void AnimateColor(string startHex, string endHex, int steps)
        {
            // Convert hex to RGB
            Color startColor = ValidateHexToRgb(startHex);
            // Both colours come back fully opaque from ValidateHexToRgb, so the alpha used below
            // is always 255.
            Color endColor = ValidateHexToRgb(endHex);

            // percent runs from 0 to 1 inclusive, so the first step shows exactly the start colour
            // and the last step exactly the end colour. For example, from #FF0000 to #000000 in 30
            // steps, step 15 has percent 15/29 ≈ 0.517 and red 255 − 255 × 0.517 ≈ 123.
            for (int i = 0; i < steps; i++)
            {
                // Calculate the percentage of the way through the animation
                double percent = (double)i / (steps - 1);

                // Calculate the color for the current step
                byte r = (byte)(startColor.R + ((endColor.R - startColor.R) * percent));
                byte g = (byte)(startColor.G + ((endColor.G - startColor.G) * percent));
                byte b = (byte)(startColor.B + ((endColor.B - startColor.B) * percent));

                Color currentColor = Color.FromArgb(startColor.A, r, g, b);
                try
                    {
                        // BorderBrush belongs to the UI thread, so the assignment is sent through
                        // the window's Dispatcher and waited on before the pause.
                        Dispatcher.Invoke(() =>
                        {

                            try
                            {
                                BorderBrush = new SolidColorBrush(currentColor); // Apply the current color

                            }
                            catch (TaskCanceledException)
                            {
                                // No need to re-throw the exception since it's just a cancellation
                            }

                        });
                    }
                catch (TaskCanceledException)
                {
                    // No need to re-throw the exception since it's just a cancellation
                }

                        // Sleep for 1/50th of a second
                        Thread.Sleep(1000 / 50);
            }
        }

        /// <summary>
        /// Accepts only a '#' followed by exactly six hex digits; forms like "#abc", "FF0000" or
        /// "#FF0000AA" throw ArgumentException. For example, "#1E90FF" gives red 30, green 144 and
        /// blue 255, always with alpha 255.
        /// </summary>
        public Color ValidateHexToRgb(string hex)
        {
            // Validate hex format and convert to RGB

            // Check hex format
            if (!Regex.IsMatch(hex, "^#([A-Fa-f0-9]{6})$"))
            {
                throw new ArgumentException("Invalid hex color format: " + hex);
            }

            // Convert hex to RGB
            string hexWithoutHash = hex.Substring(1);
            byte r, g, b;

            // Each pair of hex digits is parsed in base 16 into one channel byte.
            r = Convert.ToByte(hexWithoutHash.Substring(0, 2), 16);
            g = Convert.ToByte(hexWithoutHash.Substring(2, 2), 16);
            b = Convert.ToByte(hexWithoutHash.Substring(4, 2), 16);


            return Color.FromArgb(255, r, g, b);

        }


        /// <summary>
        /// DoWork handler that runs on the BackgroundWorker's thread and fades the border from the
        /// flash colour back to the window background in 30 steps.
        /// </summary>
        private void StartBorderFlash(object sender, DoWorkEventArgs e)
        {
            AnimateColor(MainWindowBorderFlashColour, MainWindowBackgroundColour, 30); // Adjust the number of steps as needed
        }
       /// <summary>
       /// Does nothing while IsIntroRunning is set. Otherwise each call creates a fresh worker,
       /// stores it in _BorderFlashBackgroundWorker and starts the fade.
       /// </summary>
       private void FlashBorder()
        {
            if (!IsIntroRunning)
            {
                _BorderFlashBackgroundWorker = new BackgroundWorker();
                _BorderFlashBackgroundWorker.DoWork += new DoWorkEventHandler(StartBorderFlash);
                _BorderFlashBackgroundWorker.RunWorkerAsync();
            }
        }


        private void appWindow_MouseEnter(object sender, MouseEventArgs e)
        {
            Trace.WriteLine("Mouse has entered");
            FlashBorder();
        }



        private void appWindow_MouseLeave(object sender, MouseEventArgs e)
        {
            Trace.WriteLine("Mouse has left");
        }


        /// <summary>
        /// Returns the first polygon on the map whose shape is under the mouse, which may be any
        /// polygon and not only the selected one. It returns null when there is no such polygon or
        /// when no operating area is selected.
        /// </summary>
        private GMapMarker? isOverPolygon()
        {

            ObservableCollection<GMapMarker> markers = mapView.Markers;
            foreach (GMapMarker marker in markers)
            {
                if (_SelectedOperatingArea != null)
                {
                    // The exact type check leaves out plain markers and any subclass of
                    // GMapPolygon.
                    if (marker.GetType() == typeof(GMapPolygon))
                    {
                        if (marker.Shape.IsMouseOver)
                        {
                            return marker;
                        }
                    }
                }
            }
            return null;

        }
        
        /// <summary>
        /// Returns the first plain marker under the mouse that belongs to the selected polygon, or
        /// null. Because GMapPolygon derives from GMapMarker, only an exact type match separates
        /// vertex markers from polygon shapes.
        /// </summary>
        private GMapMarker? isOverMarker()
        {
            ObservableCollection<GMapMarker> markers = mapView.Markers;
            foreach (GMapMarker marker in markers)
            {
                if (_SelectedOperatingArea != null)
                {
                    if (marker.GetType() == typeof(GMapMarker))
                    {
                        if (marker.Shape.IsMouseOver)
                        {
                            if (marker.PolygonID == _SelectedOperatingArea.PolygonID)
                            {
                                return marker;


                            }
                        }
                    }
                }
            }
            return null;

        }


        /// <summary>
        /// Ends a marker drag in Edit mode; isMarkerBeingMoved must already be true for anything to
        /// happen. The polygon is redrawn, and the moved marker becomes the anchor for the distance
        /// readout in mapView_MouseMove. Every marker of its polygon is redrawn and the drag and
        /// lock flags are cleared. The selected mission's statistics are updated, and the
        /// coordinates are written back to the mission's KML file.
        /// </summary>
        private void mapView_MouseUp(object sender, MouseEventArgs e)
        {


             MainViewModel vm = (MainViewModel)DataContext;
            if (_CurrentOperatingMode == "Edit")
            {
                if (isMarkerBeingMoved == true)
                {
                    isMarkerBeingMoved = false;
                    mapView.RegenerateShape(_SelectedOperatingArea);
                    if (markerBeingMoved != null)
                    {
                        _SelectedOperatingAreaMarker = markerBeingMoved;

                    }
                    foreach (GMapMarker marker in mapView.Markers)
                    {
                        // markerBeingMoved is still read here, so it may be cleared only after
                        // this loop.
                        if (marker.PolygonID == markerBeingMoved.PolygonID)
                        {
                            GenerateMarkerEllipse(marker);
                        }
                    }
                    markerBeingMoved = null;
                    action_lock_mutex = false;
                    if (vm.SelectedMission != null)
                    {
                        // Only the currently selected mission's area and point count are refreshed
                        // here.
                        vm.SelectedMission.SurfaceArea = createMeasurementString();
                        vm.SelectedMission.TotalPoints = "Points " + _SelectedOperatingArea.Points.Count.ToString();
                    }
                    // If no mission owns the polygon the path is empty, XDocument.Load throws
                    // inside saveKML, and the save reports false.
                    saveKML(getFullPathToKmlFileForPolygon(_SelectedOperatingArea.PolygonID), _SelectedOperatingArea.Points);

                }

            }
        }
        private void mapView_MouseDown(object sender, MouseEventArgs e)
        {
            
        }

        /// <summary>
        /// Rewrites the coordinates of an existing KML 2.2 file by following Document, Placemark,
        /// Polygon, outerBoundaryIs, LinearRing and coordinates. It writes the points starting from
        /// the one marked IsFirst. If the file cannot be loaded or any of those elements is
        /// missing, the exception is caught and false is returned before anything is saved. Only a
        /// successful save returns true.
        /// </summary>
        private bool saveKML(string thekmlFile, List<PointLatLng> thePoints)
        {
            try
            {
                // Load the KML file
                XDocument kmlDoc = XDocument.Load(thekmlFile);

                // Define namespaces
                XNamespace ns = "http://www.opengis.net/kml/2.2";

                // Find the Document element
                XElement documentElement = kmlDoc.Descendants(ns + "Document").FirstOrDefault();

                // Find the first Placemark element
                XElement placemarkElement = documentElement.Elements(ns + "Placemark").FirstOrDefault();

                // Find the Polygon element
                XElement polygonElement = placemarkElement.Elements(ns + "Polygon").FirstOrDefault();

                // Find the OuterBoundaryIs element
                XElement outerBoundaryIsElement = polygonElement.Elements(ns + "outerBoundaryIs").FirstOrDefault();

                // Find the LinearRing element
                XElement linearRingElement = outerBoundaryIsElement.Elements(ns + "LinearRing").FirstOrDefault();

                // Find the coordinates element
                XElement coordinatesElement = linearRingElement.Element(ns + "coordinates");

                // Check if the coordinates element is not null
                if (coordinatesElement != null)
                {
                    // Clear the existing coordinates
                    coordinatesElement.Value = string.Empty;
                }
                // The points are written rotated so that the IsFirst point leads. For points A, B,
                // C, D with C first, the output order is C, D, A, B. With no IsFirst point the
                // order is unchanged, and an empty list leaves the coordinates empty.
                int firstPointID = 0;
                int thePointsCount = thePoints.Count;
                for (int k = 0; k < thePoints.Count; k++)
                {
                    if (thePoints[k].IsFirst == true)
                    {
                        firstPointID = k;
                        break;
                    }
                }
                for (int l = firstPointID; l < thePointsCount; l++)
                {
                    // KML wants longitude before latitude, with altitude fixed at 0 and tuples
                    // separated by spaces. Numbers take a dot for the decimals in any culture.
                    // A trailing space is left after the last tuple.
                    coordinatesElement.Value += thePoints[l].Lng.ToString(CultureInfo.InvariantCulture) + "," + thePoints[l].Lat.ToString(CultureInfo.InvariantCulture) + ",0" + " ";
                }
                // Writes the points that came before the first point, which wraps the ring around.
                for (int m = 0; m < firstPointID; m++)
                {
                    coordinatesElement.Value += thePoints[m].Lng.ToString(CultureInfo.InvariantCulture) + "," + thePoints[m].Lat.ToString(CultureInfo.InvariantCulture) + ",0" + " ";
                }
                

                // A failed save returns false, and the file on disk keeps its earlier content.
                try
                {
                    // Save the modified KML file
                    kmlDoc.Save(thekmlFile);

                    // Return true if saving is successful
                    return true;
                }
                catch
                {

                    return false;
                }


            }
            catch
            {


                // Return false if any exception occurs
                return false;
            }

        }
        /// <summary>
        /// Finds the first mission whose PolygonID matches and joins the projects folder, the
        /// selected project's name and that mission's file name. For example, project Field and
        /// file north.kml give ProjectsFolder\Field\north.kml. It returns an empty string when no
        /// mission matches.
        /// </summary>
        private string getFullPathToKmlFileForPolygon(string _polygonID)
        {
            MainViewModel vm = (MainViewModel)DataContext;
            foreach (MissionModel mission in vm.Missions)
            {
                if (mission.PolygonID == _polygonID)
                {
                    
                    string? currentProject = vm.SelectedProject.Name;
                    return Path.Combine(appSettings.ProjectsFolder, currentProject, mission.FileName);
                }
            }
            return "";
        }
        /// <summary>
        /// Runs on every mouse move over the map. It shows the distance from the anchor marker and
        /// the cursor's coordinates. During a left-button drag in Edit mode it also moves the
        /// dragged marker and its polygon point.
        /// </summary>
        private void mapView_MouseMove(object sender, MouseEventArgs e)
        {
            
            base.OnMouseMove(e);
            
            Point mousePos = Mouse.GetPosition(mapView);
            // Pixel positions are cut to integers before being turned into latitude and longitude.
            PointLatLng p = mapView.FromLocalToLatLng((int)mousePos.X, (int)mousePos.Y);
            
            if (_SelectedOperatingAreaMarker != null)
            {
                // The distance is shown with Metres and Centimetres units in Metric mode, so this
                // value is treated as metres.
                var distanceBetweenTwoPoints = LocationHelper.DistanceBetweenTwoGPSCoordinates(p, _SelectedOperatingAreaMarker.Position);
                
                
                Label? MeasurementLabel = (Label)this.DMF.FindName("MeasurementLabel");
                MeasurementLabel.Content = "Distance ";


                // For example, 12.347 gives integerPart 12 and decimalPart round(34.7) = 35, shown
                // as "12 Metres, 35 Centimetres".
                int integerPart = (int)Math.Floor(distanceBetweenTwoPoints);
                // Extract the decimal part
                int decimalPart = (int) Math.Round((distanceBetweenTwoPoints - integerPart) * 100);
                // N0 adds group separators in the current culture, for example 1234 becomes
                // "1,234" in English.
                string integerPartText = string.Format("{0:N0}", integerPart);

                // Any MeasuringSystem other than Metric or Imperial leaves the label reading
                // "Distance ".
                if (appSettings.MeasuringSystem == "Metric")
                {
                    MeasurementLabel.Content = $"Measurement {integerPartText} Metres, {decimalPart} Centimetres";
                }else if (appSettings.MeasuringSystem == "Imperial")
                {

                    // Feet and inches come from the whole distance: the whole feet, then the whole
                    // inches left over (0 to 11). For example, 12.34 m becomes 40 feet, 5 inches.
                    // N0 adds group separators.
                    double inFeet = Math.Floor(distanceBetweenTwoPoints * 3.28084);

                    string inFeetText = string.Format("{0:N0}", inFeet);
                   double inInches = Math.Floor((distanceBetweenTwoPoints * 3.28084 - inFeet) * 12);

                    string inInchesText = String.Format("{0:N0}", inInches);
                    MeasurementLabel.Content = $"Measurement {inFeetText} Feet, {inInchesText} Inches";

                }


            }
            // The coordinates label updates on every move, whatever the mode.
            Label? CoordinatesLabel = (Label)this.DMF.FindName("CoordinatesLabel");
            CoordinatesLabel.Content = "";
            //Get points
            double lon = mapView.FromLocalToLatLng((int)mousePos.X, (int)mousePos.Y).Lng;
            double lat = mapView.FromLocalToLatLng((int)mousePos.X, (int)mousePos.Y).Lat;
            // Five decimals of a degree are about a metre of latitude. Unlike the KML output,
            // ToString here uses the current culture's decimal separator.
            string format = "0.00000";
            CoordinatesLabel.Content =   "Latitude " +lat.ToString(format)+ " - Longitude " + lon.ToString(format);

            if (_CurrentOperatingMode == "Edit")
            {
                GMapPolygon? polygon = _SelectedOperatingArea;

                if (_SelectedOperatingArea != null)
                {
                    // A drag continues only while the left button is held and isMarkerBeingMoved
                    // is already set.
                    if (e.LeftButton == MouseButtonState.Pressed && isMarkerBeingMoved == true)
                    {
                        if (markerBeingMoved != null)
                        {
                            // Modifiers' text equals "Control" only when Ctrl is the sole
                            // modifier, so Ctrl+Shift does not snap.
                            if (Keyboard.Modifiers.ToString() == "Control")
                            {
                                // Snapping scans every vertex of every polygon on the map, keeps
                                // the nearest one, and remembers which polygon it belongs to.
                                double closestDistance = double.MaxValue;
                                int closestIndex = int.MaxValue;
                                for (int i = 0; i < mapView.Markers.Count; i++)
                                {
                                    if (mapView.Markers[i].GetType() == typeof(GMapPolygon))
                                    {

                                        var closestPolygon = (GMapPolygon)mapView.Markers[i];
                                        for (int j = 0; j < closestPolygon.Points.Count; j++)
                                        {
                                            double distance = LocationHelper.DistanceBetweenTwoGPSCoordinates(p, closestPolygon.Points[j]);
                                            if (distance < closestDistance)
                                            {
                                                closestDistance = distance;
                                                closestIndex = j;
                                                polygon = closestPolygon;
                                            }
                                        }
                                    }
                                }
                                // The drag position becomes that nearest vertex, so the marker
                                // lands exactly on it.
                                p = polygon.Points[closestIndex];
                            }
                            markerBeingMoved.Position = p;

                            // Points are matched to the marker by MarkerID. The replacement keeps
                            // MarkerID, PolygonID and IsFirst so that later lookups, saving and
                            // deletion still find it.
                            for (int k = 0; k < _SelectedOperatingArea.Points.Count; k++)
                            {
                                // IDs are compared as strings, and every point with a matching
                                // MarkerID is replaced and the shape redrawn.
                                if (_SelectedOperatingArea.Points[k].MarkerID.ToString() == markerBeingMoved.MarkerID.ToString())
                                {
                                    PointLatLng newp = new PointLatLng(p.Lat, p.Lng, "", "", "", _SelectedOperatingArea.Points[k].IsFirst);
                                    newp.MarkerID = markerBeingMoved.MarkerID.ToString();
                                    newp.PolygonID = _SelectedOperatingArea.PolygonID;
                                    _SelectedOperatingArea.Points[k] = newp;
                                    mapView.RegenerateShape(_SelectedOperatingArea);
                                }
                            }
                        }
                    }
                }
            }

        }


        /// <summary>
        /// Right click first sends the InsertMarkers, InsertMarker and SliceMission modes back to
        /// Edit and clears the lock. The click then falls through, so the same click can go on to
        /// the Edit actions below. Select and Create are checked after the Edit actions, so for
        /// those modes the click does not also edit.
        /// </summary>
        private void mapView_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            MainViewModel vm = (MainViewModel)DataContext;
            if (_CurrentOperatingMode == "InsertMarkers")
            {
                _CurrentOperatingMode = "Edit";
                action_lock_mutex = false;
            }
            if (_CurrentOperatingMode == "InsertMarker")
            {
                _CurrentOperatingMode = "Edit";
                action_lock_mutex = false;
            }
            if (_CurrentOperatingMode == "SliceMission")
            {
                _CurrentOperatingMode = "Edit";
                action_lock_mutex = false;
            }
            // Ctrl+right click on a marker of the selected polygon that is not already first makes
            // it the polygon's first point. Every marker of that polygon gets its IsFirst flag
            // updated and its ellipse redrawn, the point list is rebuilt with the matching point
            // marked first, and the file is saved. saveKML then writes the new first point at the
            // start of the ring.
            if (_CurrentOperatingMode == "Edit" && Keyboard.Modifiers.ToString() == "Control" && action_lock_mutex == false && isMarkerBeingMoved == false)
            {
                var overMarker = isOverMarker();
                if (overMarker != null)
                {
                    if (overMarker.IsFirst == false)
                    {


                        List<GMapMarker> markerList = new List<GMapMarker>();
                        foreach (GMapMarker marker in mapView.Markers)
                        {
                            if (marker.PolygonID == _SelectedOperatingArea.PolygonID)
                            {
                                if (marker.GetType() == typeof(GMapMarker))
                                {
                                    markerList.Add(marker);
                                    
                                }
                            }
                        }
                        foreach(GMapMarker marker in markerList)
                        {
                            if (marker.MarkerID != overMarker.MarkerID)
                            {
                                marker.IsFirst = false;
                                GenerateMarkerEllipse(marker);
                            }
                            else
                            {
                                marker.IsFirst = true;
                                GenerateMarkerEllipse(marker);
                            }
                        }


                        // The rebuilt list keeps the original order but holds only points whose
                        // PolygonID matches the selected area. Any other points are dropped.
                        List<PointLatLng> rebuiltPoints = new List<PointLatLng>();
                        for (int i = 0; i < _SelectedOperatingArea.Points.Count; i++)
                        {
                            var cursor = _SelectedOperatingArea.Points[i];
                            if (cursor.PolygonID == _SelectedOperatingArea.PolygonID)
                            {
                                PointLatLng newPoint = cursor;
                                if (cursor.MarkerID == overMarker.MarkerID)
                                {
                                    newPoint.IsFirst = true;
                                } else
                                {
                                    newPoint.IsFirst = false;
                                }
                                rebuiltPoints.Add(newPoint);
                            }
                        }
                        // The old list is emptied and the property is then pointed at the rebuilt
                        // list.
                        _SelectedOperatingArea.Points.Clear();
                        _SelectedOperatingArea.Points = rebuiltPoints;



                        vm.SelectedMission.TotalPoints = "Points " + _SelectedOperatingArea.Points.Count.ToString();

                        mapView.RegenerateShape(_SelectedOperatingArea);
                        saveKML(getFullPathToKmlFileForPolygon(_SelectedOperatingArea.PolygonID), _SelectedOperatingArea.Points);
                    }
                }


            }
            // A plain right click on a non-first marker of the selected polygon deletes it. The
            // first marker can never be deleted this way.
            if (_CurrentOperatingMode == "Edit" && Keyboard.Modifiers.ToString() != "Control" && action_lock_mutex == false)
            {
                ObservableCollection<GMapMarker> markers = mapView.Markers;
                GMapMarker? FoundMarker = null;
                foreach (GMapMarker marker in markers)
                {
                    if (marker.GetType() == typeof(GMapMarker))
                    {
                        if (marker.Shape.IsMouseOver)
                        {
                            
                            if (_SelectedOperatingArea != null && marker != null)
                            {


                                if (marker.PolygonID == _SelectedOperatingArea.PolygonID)
                                {
                                    if (marker.IsFirst == false)
                                    {
                                        FoundMarker = marker;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                if (FoundMarker != null)
                {
                    if (_SelectedOperatingArea != null)
                    {
                        List<PointLatLng> Points = _SelectedOperatingArea.Points;

                        // Deletion needs more than three points, so a polygon never drops below
                        // three. Four points can go down to three, but with three points nothing
                        // is removed.
                        if (Points.Count > 3)
                        {
                            int? indexToRemove = null;
                            for (int i = 0; i < Points.Count; i++)
                            {
                                var cursor = Points[i];
                                if (cursor.MarkerID == FoundMarker.MarkerID.ToString())
                                {
                                    indexToRemove = i;
                                    break;
                                }
                            }

                            if (indexToRemove != null)
                            {
                                // If the removed point sits at the anchor marker's position, the
                                // anchor is cleared, which stops the distance readout.
                                if (_SelectedOperatingAreaMarker != null)
                                {
                                    if (Points[(int)indexToRemove] == _SelectedOperatingAreaMarker.Position)
                                    {
                                        _SelectedOperatingAreaMarker = null;
                                    }
                                }
                                Points.RemoveAt((int)indexToRemove);

                                mapView.RegenerateShape(_SelectedOperatingArea);

                                // With no mission selected, the first mission becomes selected so
                                // its statistics can be updated below.
                                if (vm.SelectedMission == null)
                                {
                                    if (vm.Missions.Count > 0)
                                    {
                                        vm.SelectedMission = vm.Missions[0];
                                 
                                    }

                                }
                                var mission = vm.SelectedMission;
                                mission.SurfaceArea = createMeasurementString();
                                mission.TotalPoints = "Points " + _SelectedOperatingArea.Points.Count.ToString();
                                // Every mission sharing the polygon's ID gets the same area and
                                // point count as the selected one.
                                foreach (MissionModel _mission in vm.Missions)
                                {
                                    if (_mission.PolygonID == _SelectedOperatingArea.PolygonID)
                                    {
                                        _mission.SurfaceArea = createMeasurementString();
                                        _mission.TotalPoints = "Points " + _SelectedOperatingArea.Points.Count.ToString();
                                    }
                                }
                            }

                            // The marker leaves the map whenever the polygon had more than three
                            // points, even if no point matched its MarkerID.
                            mapView.Markers.Remove(FoundMarker);
                        }
                        // The point count and the KML file are refreshed even when nothing was
                        // removed.
                        vm.SelectedMission.TotalPoints = "Points " + _SelectedOperatingArea.Points.Count.ToString();
                        saveKML(getFullPathToKmlFileForPolygon(_SelectedOperatingArea.PolygonID), _SelectedOperatingArea.Points);
                    }
                    action_lock_mutex = false;

                }
            }


            // Leaving Select mode happens after the Edit checks, so this click does nothing more.
            if (_CurrentOperatingMode == "Select")
            {
                _CurrentOperatingMode = "Edit";
                action_lock_mutex = false;
            }
            // Completes a newly drawn polygon. The template KML is copied into the selected
            // project's folder, overwriting any file of the same name, and the polygon's
            // coordinates are written into the copy. The copy is added as a mission and selected,
            // and the project's mission count is updated. The file name is the mission prefix, a
            // hyphen, then day of month and hour-minute-second.
            if (_CurrentOperatingMode == "Create")
            {

                ProjectModel? SelectedProject = vm.SelectedProject;
                if (_SelectedOperatingArea != null && SelectedProject != null)
                {
                    string? currentProject = SelectedProject.Name;
                    string currentFileName = appSettings.MissionPrefix + "-" + DateTime.Now.ToString("dd_HH-mm-ss") + ".kml";
                    File.Copy(Path.Combine(appSettings.TemplatesPath, appSettings.TemplateName), Path.Combine(appSettings.ProjectsFolder, currentProject, currentFileName), true);


                    saveKML(Path.Combine(appSettings.ProjectsFolder, currentProject, currentFileName), _SelectedOperatingArea.Points);
                    vm.Missions.Add(new MissionModel { FullPath = Path.Combine(appSettings.ProjectsFolder, currentProject, currentFileName), Name = NormaliseFileName(currentFileName) , FileName = currentFileName, DateModified = DateTime.Now.ToString("dd_HH-mm-ss"), PolygonID = _SelectedOperatingArea.PolygonID, SurfaceArea = createMeasurementString(), TotalPoints = "Points " + _SelectedOperatingArea.Points.Count.ToString() });

                    SelectedProject.TotalMissions = "Missions " + vm.Missions.Count.ToString();

                    // The project list is re-arranged so the changed mission count is shown.
                    ProjectsList.InvalidateArrange();
                    if (vm.Missions.Count > 0)
                    {
                        vm.SelectedMission = vm.Missions[vm.Missions.Count-1];
                        MissionsList.SelectedItem = vm.Missions[vm.Missions.Count-1];
                    }
                }

                // The mode returns to Edit even when no area or project was selected and no file
                // was created.
                _CurrentOperatingMode = "Edit";
                if (appSettings.AutomaticFileNamingEnabled == true)
                {
                    // Renaming runs only after the new mission has been added, so it covers the
                    // new file as well.
                    RenameProjectMissionFiles();
                }
                action_lock_mutex = false;
            }





        }




        /// <summary>
        /// Winding-number test with longitude as x and latitude as y: an upward edge crossing with
        /// the point on its left adds one, a downward edge with the point on its right subtracts
        /// one, and any non-zero total means inside. With corners (0,0), (0,2), (2,2) and (2,0) as
        /// lat,lng, the point (1,1) gets +1 from the edge at longitude 2 and nothing from the edge
        /// at longitude 0, so it is inside. Null or fewer than three vertices return false.
        /// </summary>
        private bool IsPointInsidePolygon(PointLatLng point, List<PointLatLng> polygon)
        {
            if (polygon == null || polygon.Count < 3)
                return false;

            int windingNumber = 0;
            int numVertices = polygon.Count;

            for (int i = 0; i < numVertices; i++)
            {
                var p0 = polygon[i];
                var p1 = polygon[(i + 1) % numVertices];

                if (p0.Lat < point.Lat)
                {
                    if (p1.Lat >= point.Lat)
                    {
                        if (IsLeft(p0, p1, point) > 0)
                            windingNumber++;
                    }
                }
                else
                {
                    if (p1.Lat < point.Lat)
                    {
                        if (IsLeft(p0, p1, point) < 0)
                            windingNumber--;
                    }
                }
            }

            return windingNumber != 0;
        }

        /// <summary>
        /// Cross product of p0→p1 and p0→p2, with longitude as x and latitude as y. It is positive
        /// when p2 lies left of the directed line, zero when on it, and negative when right; its
        /// size is twice the triangle's area.
        /// </summary>
        private double IsLeft(PointLatLng p0, PointLatLng p1, PointLatLng p2)
        {
            return (p1.Lng - p0.Lng) * (p2.Lat - p0.Lat) - (p2.Lng - p0.Lng) * (p1.Lat - p0.Lat);
        }
        /// <summary>
        /// Even-odd ray test: each edge that straddles the point's latitude and crosses it at a
        /// longitude west of the point flips the result. With the square (0,0), (0,2), (2,2), (2,0)
        /// and point (1,1), only the edge at longitude 0 qualifies, so the point is inside. The
        /// straddle check makes the two latitudes differ, so the division below never divides by
        /// zero.
        /// </summary>
        private bool isInsidePolygon2(PointLatLng p, List<PointLatLng> polygonPoints)
        {
            // Get the number of points in the polygon
            int n = polygonPoints.Count;

            // If the polygon has less than 3 points, it can't be a valid polygon
            if (n < 3)
            {
                return false;
            }

            // Initialize a flag to track if the point is inside the polygon
            bool inside = false;

            // Iterate through each edge of the polygon
            int j = n - 1;
            for (int i = 0; i < n; i++)
            {
                // Get the current and next points of the edge
                PointLatLng xi = polygonPoints[i];
                PointLatLng xj = polygonPoints[j];

                // Check if the point's latitude lies between the endpoints of the edge
                if ((xi.Lat < p.Lat && xj.Lat >= p.Lat) || (xj.Lat < p.Lat && xi.Lat >= p.Lat))
                {
                    // Calculate the longitude where the edge crosses the point's latitude
                    double t = xi.Lng + (p.Lat - xi.Lat) / (xj.Lat - xi.Lat) * (xj.Lng - xi.Lng);

                    // Check if the crossing lies to the left of the point
                    if (t < p.Lng)
                    {
                        inside = !inside;
                    }
                }

                // Move to the next edge
                j = i;
            }

            return inside;
        }
        /// <summary>
        /// Same even-odd crossing test as isInsidePolygon2 in compact form: j trails i by one, so
        /// the first edge joins the last vertex to the first. It gives the same results for the
        /// same input.
        /// </summary>
        private bool isInsidePolygon(PointLatLng p, List<PointLatLng> polygonPoints)
        {
            int n = polygonPoints.Count;

            if (n < 3)
            {
                // A valid polygon must have at least three points
                return false;
            }

            bool inside = false;

            for (int i = 0, j = n - 1; i < n; j = i++)
            {
                PointLatLng xi = polygonPoints[i];
                PointLatLng xj = polygonPoints[j];

                if (((xi.Lat < p.Lat && xj.Lat >= p.Lat) || (xj.Lat < p.Lat && xi.Lat >= p.Lat)) &&
                    (xi.Lng + (p.Lat - xi.Lat) / (xj.Lat - xi.Lat) * (xj.Lng - xi.Lng) < p.Lng))
                {
                    inside = !inside;
                }
            }

            return inside;
        }
        /// <summary>
        /// Builds a 12 by 12 pixel circle with a 0.5-pixel outline in the brushes the caller
        /// supplies.
        /// </summary>
        private Ellipse GenerateNewMarkerEllipse(Brush fillColour, Brush strokeColour)
        {
            Ellipse marker = new Ellipse
            {
                Width = 12,
                Height = 12,
                Stroke = strokeColour,
                StrokeThickness = 0.5,
                Fill = fillColour
            };
            return marker;
        }
    }
}
