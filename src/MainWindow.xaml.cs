/*
 * Builds the main window: it loads settings and projects, plays a timed fade-in intro on a
 * background worker, fills the mission list from a project folder's KML files, and draws each
 * mission on a GMap control as a polygon with one marker per point. Selecting a project clears the
 * current area, stores the project in the MainViewModel, then rebuilds the mission list and after
 * that the map, because the map reads the missions just listed. Selecting a mission finds its
 * polygon by PolygonID and highlights it. A flat key=value file named AppInfo.ini in the app
 * folder is read and written by two line-based and two regex-based helpers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml;
using Drone_Mission_Factory.MVVM.Model;
using Drone_Mission_Factory.MVVM.ViewModel;
using GMap.NET;
using GMap.NET.WindowsPresentation;
using Path = System.IO.Path;
using System.Text.RegularExpressions;
using System.Linq;
using System.Windows.Controls;

namespace Drone_Mission_Factory
{
    public partial class MainWindow : Window
    {
        public AppSettings appSettings = new AppSettings();
        public string projectFolder = "";
        public string templatePath = "";
        public string templateName = "DMFTemplate.kml";
        public bool action_lock_mutex = false;
        /// <summary>
        /// The operating area in focus: populateGMap leaves it on the last polygon it draws,
        /// Missions_SelectionChanged sets it to the matched polygon, and a project change clears
        /// it; createMeasurementString and the snap-to-mission step read it.
        /// </summary>
        public GMapPolygon _SelectedOperatingArea;
        public GMapRoute _SelectedCorridorArea;
        public GMapMarker _SelectedCorridorAreaMarker;
        public GMapMarker _SelectedOperatingAreaMarker;
        public GMapMarker markerBeingMoved;
        public string DMF_InputWindow_transferTextBetweenWindows = "";
        public string MainWindowBackgroundColour = "#252525";
        public string MainWindowBorderFlashColour = "#494949";
        /// <summary>
        /// True from the moment Intro starts the worker until the last step of
        /// IntroBackgroundWorker_DoWork restores resizing.
        /// </summary>
        public bool IsIntroRunning = false;
        public bool DisarmSettingsChangedEvents = false;
        public bool isMarkerBeingMoved = false;
        private bool CanMissionsPanelExpandCollapse = true;
        private bool CanProjectsPanelExpandCollapse = true;
        /// <summary>
        /// While true, Projects_SelectionChanged ignores selection changes, so the selected
        /// project, missions and map stay as they are.
        /// </summary>
        public bool disableProjectsSelectedProjectChanged = false;

        public MainWindow()
        {
            // The flag stays raised while settings and projects load, and is lowered before the
            // map is set up.
            DisarmSettingsChangedEvents = true;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            InitializeComponent();
            InitialiseSettings();
            // Intro only starts the background worker and returns, so InitialiseProjects and
            // InitializeMap run while the fade is still playing.
            Intro();
            InitialiseProjects();
            DisarmSettingsChangedEvents = false;
            InitializeMap();
            this.SizeChanged += MainWindow_SizeChanged;
            this.StateChanged += MainWindow_StateChanged;
            // Set last, through the property, so the setter can write the mode into StatusLabel,
            // which exists only after InitializeComponent.
            _CurrentOperatingMode = "Edit";
        }

        /// <summary>
        /// Writing this field directly changes the mode without updating StatusLabel; only the
        /// property setter below does that.
        /// </summary>
        public string _currentOperatingMode;

        public string _CurrentOperatingMode
        {
            get { return _currentOperatingMode; }
            set
            {
                _currentOperatingMode = value;
                // StatusLabel is looked up inside the DMF element on every set, so assigning
                // before InitializeComponent would fail on a null label.
                Label statusLabel = (Label)DMF.FindName("StatusLabel");
                statusLabel.Content = "Mode: " + _currentOperatingMode;
            }
        }

        private BackgroundWorker _introBackgroundWorker;
        private BackgroundWorker _BorderFlashBackgroundWorker;
        private BackgroundWorker _ProjectPanelExpandBackgroundWorker;
        private BackgroundWorker _ProjectsPanelCollapseBackgroundWorker;
        private BackgroundWorker _MissionsPanelExpandBackgroundWorker;
        private BackgroundWorker _MissionsPanelCollapseBackgroundWorker;

        /// <summary>
        /// Shows only the intro grid, hides the main DMF grid and the about grid, and locks window
        /// resizing until the worker finishes the sequence.
        /// </summary>
        public void Intro()
        {
            Grid TheIntro = (Grid)FindName("GridIntro");
            Grid TheAbout = (Grid)FindName("GridAbout");

            TheIntro.Visibility = Visibility.Visible;
            DMF.Visibility = Visibility.Hidden;
            TheAbout.Visibility = Visibility.Hidden;

            _introBackgroundWorker = new BackgroundWorker();
            TheSuperCoolMainWindow.ResizeMode = ResizeMode.NoResize;
            _introBackgroundWorker.DoWork += IntroBackgroundWorker_DoWork;
            IsIntroRunning = true;
            _introBackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs off the UI thread, so every change to an element goes through Dispatcher.Invoke,
        /// and Thread.Sleep between calls sets the pace. Invoke is synchronous, so each lambda
        /// reads theOpacity as it stands at that call. Each step swallows its own exceptions, so a
        /// missing element skips that step and the sequence goes on.
        /// </summary>
        private void IntroBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.Sleep(250);
            double theOpacity = 0;
            Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    Image TheImage = (Image)FindName("DMFGridIntroBackgroundImage");
                    TheImage.Opacity = 0;
                    TheImage.Visibility = Visibility.Visible;
                }
                catch
                {

                }
            }));
            Thread.Sleep(100);

            // Ten steps of 0.05 every 50 ms: the background image goes from 0 to about 0.45 over
            // roughly half a second and stays there.
            for (int i = 0; i < 10; i++)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        Image TheImage = (Image)FindName("DMFGridIntroBackgroundImage");
                        TheImage.Visibility = Visibility.Visible;
                        TheImage.Opacity = theOpacity;
                    }
                    catch
                    {

                    }
                }));
                Thread.Sleep(50);
                theOpacity += 0.05;
            }
            Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    GridIntroEVLogo.Opacity = 0;
                    GridIntroEVLogo.Visibility = Visibility.Visible;
                }
                catch
                {

                }
            }));
            theOpacity = 0;
            // Twenty steps of 0.05 every 50 ms fade the logo in from 0 to about 0.95 over roughly
            // one second.
            for (int i = 0; i < 20; i++)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        GridIntroEVLogo.Opacity = theOpacity;
                    }
                    catch
                    {

                    }
                }));
                Thread.Sleep(50);
                theOpacity += 0.05;
            }

            Thread.Sleep(100);

            // Makes the main grid visible but fully transparent underneath, and pins the intro
            // grid and logo at full opacity before the fade-out starts.
            Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    Grid TheIntro = (Grid)FindName("GridIntro");
                    Grid TheDMF = (Grid)FindName("DMF");
                    Grid TheAbout = (Grid)FindName("GridAbout");
                    TheAbout.Visibility = Visibility.Hidden;
                    TheDMF.Opacity = 0;
                    TheDMF.Visibility = Visibility.Visible;
                    TheIntro.Opacity = 1;
                    TheIntro.Visibility = Visibility.Visible;
                    GridIntroEVLogo.Opacity = 1;
                    GridIntroEVLogo.Visibility = Visibility.Visible;
                }
                catch
                {

                }
            }));

            theOpacity = 1;
            // Steps the intro grid's opacity down from 1 by 0.05 per step; the next Invoke then
            // sets it to 0 and hides it.
            for (int i = 19; i >= 0; i--)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        Grid TheIntro = (Grid)FindName("GridIntro");
                        TheIntro.Opacity = theOpacity;
                    }
                    catch
                    {

                    }
                }));
                theOpacity -= 0.05;
                Thread.Sleep(50);
            }
            Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    Grid TheIntro = (Grid)FindName("GridIntro");
                    TheIntro.Opacity = 0;
                    TheIntro.Visibility = Visibility.Hidden;
                }
                catch
                {

                }
            }));

            // Twenty steps of 0.05 every 50 ms fade the main grid in from 0 to about 0.95.
            theOpacity = 0;
            for (int i = 0; i < 20; i++)
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        Grid TheDMF = (Grid)FindName("DMF");
                        TheDMF.Opacity = theOpacity;
                    }
                    catch
                    {

                    }
                }));
                theOpacity += 0.05;
                Thread.Sleep(50);
            }
            Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    Grid TheIntro = (Grid)FindName("GridIntro");
                    TheIntro.Opacity = 1;
                }
                catch
                {
                }
            }));

            // Last step: resizing with a grip is allowed again and IsIntroRunning drops to false,
            // on the UI thread.
            Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    Window TheSuperCoolMainWindow = (Window)FindName("TheSuperCoolMainWindow");
                    Thread.Sleep(50);
                    TheSuperCoolMainWindow.ResizeMode = ResizeMode.CanResizeWithGrip;
                    IsIntroRunning = false;
                }
                catch
                {

                }
            }));

        }

        /// <summary>
        /// Acts only when an item was added, so a selection that is only cleared leaves the view as
        /// it is.
        /// </summary>
        private void Projects_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0 && !disableProjectsSelectedProjectChanged)
            {
                // The old project's area and marker are cleared first, so none of them stays
                // selected once the new project is shown.
                _SelectedOperatingArea = null;
                _SelectedOperatingAreaMarker = null;
                MainViewModel mainViewModel = (MainViewModel)DataContext;
                // This order matters: populateMissions lists files from SelectedProject, and
                // populateGMap draws the missions that list holds.
                mainViewModel.SelectedProject = (ProjectModel)e.AddedItems[0];
                populateMissions();
                populateGMap();
            }
        }

        /// <summary>
        /// Finds the polygon on the map whose PolygonID was stored on the mission by populateGMap
        /// and makes it the selected area; the loop stops at the first match.
        /// </summary>
        private void Missions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                MissionModel addedItem = e.AddedItems[0] as MissionModel;
                if (addedItem != null)
                {
                    foreach (GMapMarker gMapMarker in mapView.Markers)
                    {
                        // Compares exact runtime types, so only markers that are GMapPolygon
                        // instances are matched against the mission.
                        if (gMapMarker.GetType() == typeof(GMapPolygon))
                        {
                            if (gMapMarker.PolygonID == addedItem.PolygonID)
                            {
                                _SelectedOperatingAreaMarker = null;
                                _SelectedOperatingArea = (GMapPolygon)gMapMarker;
                                highlightOperatingArea((GMapPolygon)gMapMarker);
                                break;
                            }
                        }
                    }
                }
                // If no polygon matched, _SelectedOperatingArea keeps its earlier value, and the
                // map centres on that area instead.
                if (appSettings.SnapMapToMissionOnSelect == true)
                {
                    if (_SelectedOperatingArea != null)
                    {
                        PointLatLng mapCentre = averagePointForPolygon(_SelectedOperatingArea.Points);
                        mapView.Position = mapCentre;
                    }
                }
            }
        }

        /// <summary>
        /// Populates the missions UI element with available mission files from the specified project folder.
        /// </summary>
        public void populateMissions()
        {
            // The list is cleared even when no project is selected or the folder can't be read, so
            // it never shows missions from an earlier project.
            MainViewModel mainViewModel = (MainViewModel)DataContext;
            if (mainViewModel != null)
            {
                // Clear all missions
                mainViewModel.Missions.Clear();
                // Get selected project
                ProjectModel theProject = mainViewModel.SelectedProject;
                // Get all project mission files
                if (theProject != null)
                {
                    // Missions are KML files directly inside ProjectsFolder/<project name>.
                    string fullProjectPath = Path.Combine(appSettings.ProjectsFolder, theProject.Name);
                    List<string> fileExtensions = new List<string> { ".kml" };

                    string[] files;
                    try
                    {
                        // EndsWith is case-sensitive here, so a file ending in .KML is not listed.
                        // Files are ordered by creation time, oldest first, so the last entry is
                        // the newest file.
                        files = Directory.GetFiles(fullProjectPath, "*.*", SearchOption.TopDirectoryOnly) // Ensure searching only in the top directory
                            .Where(file => fileExtensions.Any(ext => file.EndsWith(ext)))
                            .OrderBy(file => File.GetCreationTimeUtc(file))
                            .ToArray();
                    }
                    catch (Exception)
                    {
                        Trace.WriteLine("Exception getting KML files");
                        // Returns with the mission list already emptied and nothing selected.
                        return;
                    }

                    // TotalPoints is only a prefix here; populateGMap adds the count once it has
                    // read the file's coordinates.
                    foreach (string f in files)
                    {
                        FileInfo FI = new FileInfo(f);
                        var missionModel = new MissionModel
                        {
                            Name = NormaliseFileName(FI.Name),
                            FileName = FI.Name,
                            DateModified = FI.LastWriteTime.ToString(),
                            TotalPoints = "Points ",
                            FullPath = Path.Combine(fullProjectPath, FI.Name)
                        };
                        // Add to the collection
                        mainViewModel.Missions.Add(missionModel);
                    }
                }
                // Select the last mission
                if (mainViewModel.Missions.Count > 0)
                {
                    // Selects the last entry, which after the sort is the newest file, both in the
                    // ListBox and in the view model.
                    MissionsList.SelectedItem = mainViewModel.Missions[mainViewModel.Missions.Count - 1];
                    mainViewModel.SelectedMission = mainViewModel.Missions[mainViewModel.Missions.Count - 1];
                }
            }
        }

        public void ClearGMapMarkers()
        {
            mapView.Markers.Clear();
        }

        /// <summary>
        /// Needs _SelectedOperatingArea to be set. The area from calculatePolygonArea is passed
        /// through the hectare or acre converter and shown with five decimals in the current
        /// culture; a MeasuringSystem other than "Metric" or "Imperial" yields an empty string.
        /// </summary>
        public string createMeasurementString()
        {
            string outputMeasurementString = "";
            if (appSettings.MeasuringSystem == "Metric")
            {
                outputMeasurementString = "Hectare: " + String.Format("{0:N5}", MainWindow.AreaConverter.ConvertSquareMetersToHectares(calculatePolygonArea(_SelectedOperatingArea.Points)));
            }
            else if (appSettings.MeasuringSystem == "Imperial")
            {
                outputMeasurementString = "Acres: " + String.Format("{0:N5}", MainWindow.AreaConverter.ConvertSquareMetersToAcres(calculatePolygonArea(_SelectedOperatingArea.Points)));
            }
            return outputMeasurementString;
        }

        /// <summary>
        /// For every listed mission it reads all point tuples from the KML file, creates a polygon
        /// with a new PolygonID, stores that ID on the mission, and adds one marker per point. The
        /// map ends centred on the last mission that has points, which also stays as
        /// _SelectedOperatingArea.
        /// </summary>
        public void populateGMap()
        {
            ClearGMapMarkers();
            MainViewModel mainViewModel = (MainViewModel)DataContext;
            if (mainViewModel != null)
            {
                if (mainViewModel.Missions != null)
                {
                    ProjectModel theProject = mainViewModel.SelectedProject;

                    foreach (MissionModel mission in mainViewModel.Missions)
                    {
                        // Builds the path from SelectedProject again, so it needs a selected
                        // project whenever Missions has entries.
                        string fullPath = System.IO.Path.Combine(appSettings.ProjectsFolder, theProject.Name, mission.FileName);
                        using XmlReader xmlReader = XmlReader.Create(fullPath);
                        List<PointLatLng> pointsList = new List<PointLatLng>();
                        // Only the file's first tuple is flagged IsFirst, even when points come
                        // from more than one coordinates element; all of them go into one list.
                        bool IsFirstPointLatLng = true;
                        try
                        {
                            while (xmlReader.Read())
                            {
                                if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "coordinates")
                                {
                                    string[] latlngarray;
                                    string coordinatesText = xmlReader.ReadElementContentAsString();
                                    // Tuples are separated by spaces; for example "-1.5,52.3,0
                                    // -1.4,52.4,0" yields two tuples.
                                    latlngarray = coordinatesText.Split(" ", StringSplitOptions.RemoveEmptyEntries);
                                    foreach (string str in latlngarray)
                                    {
                                        // A tuple with fewer than two fields is skipped.
                                        // "-1.5,52.3,0" gives longitude -1.5 and latitude 52.3, so
                                        // the point is (52.3, -1.5).
                                        string[] latlngsubarray = str.Split(",");
                                        if (latlngsubarray.Length >= 2)
                                        {
                                            // Each tuple is "longitude,latitude[,altitude]" as KML
                                            // defines it, so index 0 is longitude, 1 is latitude,
                                            // and any altitude is dropped. The numbers take a
                                            // dot for the decimals in any culture.
                                            double longitude = Convert.ToDouble(latlngsubarray[0], CultureInfo.InvariantCulture);
                                            double latitude = Convert.ToDouble(latlngsubarray[1], CultureInfo.InvariantCulture);
                                            PointLatLng pointLatLng = new PointLatLng(latitude, longitude);
                                            // The IsFirst flag goes on to CreateMarker, which
                                            // receives it as its second argument.
                                            if (IsFirstPointLatLng == true)
                                                pointLatLng.IsFirst = true;
                                            pointsList.Add(pointLatLng);
                                            IsFirstPointLatLng = false;
                                        }
                                    }
                                }
                            }
                        }
                        catch
                        {

                        }
                        // A file with no readable points gets no polygon, and its TotalPoints
                        // keeps the bare prefix. A parse error ends reading early but keeps the
                        // points parsed before it.
                        if (pointsList.Count > 0)
                        {
                            mission.TotalPoints = "Points " + pointsList.Count().ToString();
                            // Draw the polygon
                            List<PointLatLng> blank = new List<PointLatLng>();
                            // The polygon starts empty and gets its points below, because each
                            // point must first get the MarkerID returned by CreateMarker.
                            GMapPolygon polygon = new GMapPolygon(blank)
                            {
                                PolygonID = "Polygon-" + GenerateUniqueID(4),
                                Shape = new Ellipse
                                {
                                    Width = 12,  // Set the width of the dot
                                    Height = 12, // Set the height of the dot
                                    Stroke = Brushes.Black, // Set the border color
                                    StrokeThickness = 0.5, // Set the border thickness
                                    Fill = Brushes.Red // Set the fill color
                                }
                            };
                            // This ID is how Missions_SelectionChanged finds this polygon again
                            // later.
                            mission.PolygonID = polygon.PolygonID;
                            mapView.Markers.Add(polygon);
                            // Set before the loop, because createMeasurementString and the calls
                            // after it read this field.
                            _SelectedOperatingArea = polygon;
                            // Each point is copied with the marker's ID and the polygon's ID
                            // attached, tying the marker, the polygon and the point together.
                            for (int i = 0; i < pointsList.Count(); i++)
                            {
                                // Create the markers
                                string markerID = CreateMarker(pointsList[i], pointsList[i].IsFirst, _SelectedOperatingArea.PolygonID);
                                var tempPoint = new PointLatLng(pointsList[i].Lat, pointsList[i].Lng);
                                tempPoint.MarkerID = markerID;
                                tempPoint.PolygonID = polygon.PolygonID;
                                _SelectedOperatingArea.Points.Add(tempPoint);
                            }
                            mission.SurfaceArea = createMeasurementString();
                            mission.TotalPoints = "Points " + _SelectedOperatingArea.Points.Count.ToString();
                            // This is needed to render the shape
                            mapView.RegenerateShape(_SelectedOperatingArea);
                            highlightOperatingArea(_SelectedOperatingArea);

                            // Centres the map on the average of the polygon's points; with several
                            // missions each one moves the map, so the last one drawn decides where
                            // it ends.
                            GMapPolygon polygon2 = GetPolygonByPolygonID(_SelectedOperatingArea.PolygonID);
                            PointLatLng mapCentre = averagePointForPolygon(polygon2.Points);
                            mapView.Position = mapCentre;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans the lines for the first whose text before the first '=' equals valueName once
        /// trimmed. The value is everything after that '=' and is not trimmed: "Version = 2.1"
        /// asked for "Version" returns " 2.1". It returns "" when the key is absent or the file
        /// can't be read.
        /// </summary>
        public string ReadIniValue(string valueName)
        {
            string iniFilePath = System.IO.Path.Combine(appSettings.AppFolder, "AppInfo.ini");
            try
            {
                string[] lines = System.IO.File.ReadAllLines(iniFilePath);
                foreach (string line in lines)
                {
                    // The limit of two parts keeps any later '=' inside the value; "Url=a=b" gives
                    // the value "a=b".
                    string[] parts = line.Split(new[] { '=' }, 2);
                    if (parts.Length == 2)
                    {
                        string key = parts[0].Trim();
                        if (key == valueName)
                        {
                            string value = parts[1].Replace("\n", "").Replace("\r", "");
                            return value;
                        }
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error reading from INI file: " + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// The key must start the text or follow whitespace and be followed directly by '='; no
        /// spaces are allowed around it, unlike ReadIniValue. The value runs to the end of its
        /// line.
        /// </summary>
        public string ReadIniValue2(string valueName)
        {
            string iniFilePath = System.IO.Path.Combine(appSettings.AppFolder, "AppInfo.ini");
            try
            {
                string iniContent = System.IO.File.ReadAllText(iniFilePath);
                // '.' does not match '\n', so in a file with CRLF endings the greedy value takes
                // the '\r' and stops at the '\n', which satisfies the \s lookahead; the Replace
                // calls below strip that '\r'.
                string pattern = $@"(^|\s)(?<key>{Regex.Escape(valueName)})=(?<value>.*)(?=$|\s)";
                Match match = Regex.Match(iniContent, pattern);

                if (match.Success)
                {
                    string value = match.Groups["value"].Value.Replace("\n", "").Replace("\r", "");
                    return value;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error reading from INI file: " + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Rewrites the file with the first line whose trimmed key equals valueName replaced by
        /// valueName=newValue, or with that pair added at the end. Lines are joined with
        /// Environment.NewLine and the file ends without a final line break.
        /// </summary>
        public void UpdateOrCreateIniValue(string valueName, string newValue)
        {
            string iniFilePath = System.IO.Path.Combine(appSettings.AppFolder, "AppInfo.ini");

            try
            {
                if (!System.IO.File.Exists(iniFilePath))
                {
                    try
                    {
                        // If creating the file fails, ReadAllLines below throws and the outer
                        // catch logs the error, so nothing is written.
                        System.IO.File.Create(iniFilePath).Close(); // Create the file and close it immediately
                    }
                    catch
                    {

                    }
                }

                //Read the contents of the INI file
                List<string> lines = System.IO.File.ReadAllLines(iniFilePath).ToList();

                // Find the line with the existing value
                bool valueFound = false;
                // Only the first matching line is replaced, because the loop breaks there; later
                // lines with the same key stay as they are.
                for (int i = 0; i < lines.Count; i++)
                {
                    string[] parts = lines[i].Split(new[] { '=' }, 2);
                    if (parts.Length == 2)
                    {
                        string key = parts[0].Trim();
                        if (key == valueName)
                        {
                            lines[i] = valueName + "=" + newValue;
                            valueFound = true;
                            break;
                        }
                    }
                }

                // If the value was not found, add a new line
                if (!valueFound)
                {
                    // A new key goes at the end of the file; UpdateOrCreateIniValue2 puts it at
                    // the top instead.
                    lines.Add(valueName + "=" + newValue);
                }

                // Write the updated INI file contents
                System.IO.File.WriteAllText(iniFilePath, string.Join(Environment.NewLine, lines));
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error writing to INI file: " + ex.Message);
            }
        }

        /// <summary>
        /// Regex-based variant: it rewrites every line that starts with valueName followed by '=',
        /// or puts valueName=newValue as the first line when none does.
        /// </summary>
        public void UpdateOrCreateIniValue2(string valueName, string newValue)
        {
            string iniFilePath = Path.Combine(appSettings.AppFolder, "AppInfo.ini");

            try
            {
                // Ensure the file exists
                if (!System.IO.File.Exists(iniFilePath))
                {
                    // Creates an empty file so the read below gets an empty string rather than
                    // throwing.
                    System.IO.File.Create(iniFilePath).Close();
                }

                // Read the INI file contents
                string iniContent = System.IO.File.ReadAllText(iniFilePath);

                // Find and replace the line with the existing value. The key must start its line,
                // so a key that ends another key's name matches only its own lines.
                string pattern = @"(?m)^(?<key>" + Regex.Escape(valueName) + @")=(?<value>.*)";
                Match match = Regex.Match(iniContent, pattern);

                if (match.Success)
                {
                    // Regex.Replace rewrites every line that matches, so duplicate keys all take
                    // newValue.
                    string updatedContent = Regex.Replace(iniContent, pattern, $"{valueName}={newValue}");
                    System.IO.File.WriteAllText(iniFilePath, updatedContent);
                }
                else
                {
                    // If the value was not found, prepend a new line
                    string updatedContent = $"{valueName}={newValue}{Environment.NewLine}{iniContent}";
                    // The whole file is written back in one call, with the new pair as its first
                    // line.
                    System.IO.File.WriteAllText(iniFilePath, updatedContent);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error writing to INI file: " + ex.Message);
            }

        }
    }
}
