/*
 * Deletes a selected mission region, searches for a place by name, switches between the about,
 * config and map panels, and animates the projects and missions side columns, along with lookups
 * over map markers and the view model's missions. Map actions are gated by the shared
 * action_lock_mutex flag, and each column toggle by its CanMissionsPanelExpandCollapse or
 * CanProjectsPanelExpandCollapse flag. A click handler clears that flag, and only the last step of
 * the matching BackgroundWorker animation sets it again. The animations run on worker threads and
 * hand every width change to the Dispatcher. Deleting a mission touches three stores in order: its
 * file on disk, the Missions list and the map overlays.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.ComponentModel;
using System;
using GMap.NET;
using GMap.NET.WindowsPresentation;
using Drone_Mission_Factory.MVVM.ViewModel;
using Drone_Mission_Factory.MVVM.Model;
using GMap.NET.MapProviders;

namespace Drone_Mission_Factory
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Marker Mode (Remove Marker)

        /// <summary>
        /// Runs only when action_lock_mutex is not held and an operating area is selected, and
        /// nothing is removed until the user confirms; map overlays and the mission entry are both
        /// matched by the area's PolygonID.
        /// </summary>
        private void mapView_ButtonRemoveMode(object sender, RoutedEventArgs e)
        {
            if (!action_lock_mutex)
            {
                if (_SelectedOperatingArea != null) // Remove isolated map region only
                {
                    DMF_YesNoDialog DMF_YesNo_DialogObj = new DMF_YesNoDialog();
                    DMF_YesNo_DialogObj.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    DMF_YesNo_DialogObj.Title = "Delete Mission?";
                    DMF_YesNo_DialogObj.Owner = Application.Current.MainWindow;
                    // ShowDialog blocks until the dialog closes, and only an explicit true result
                    // goes on; No (false) or closing the window (null) leaves everything as it
                    // was.
                    bool? result = DMF_YesNo_DialogObj.ShowDialog();
                    if (result == true)
                    {
                        MainViewModel mainViewModel = (MainViewModel)DataContext;
                        // The selection is checked again after the modal dialog returns, before it
                        // is dereferenced below.
                        if (_SelectedOperatingArea != null)
                        {
                            ObservableCollection<GMapMarker> mapMarkers = mapView.Markers;
                            // Matches are collected here and removed after the loop, because
                            // removing items from mapMarkers while a foreach is enumerating it
                            // would throw on the next iteration.
                            List<GMapMarker> MarkersToRemove = new List<GMapMarker>();
                            foreach (GMapMarker marker in mapMarkers)
                            {
                                // GetType() == typeof matches only objects whose runtime type is
                                // exactly GMapMarker or exactly GMapPolygon, so a subclass of
                                // either is skipped even when its PolygonID matches.
                                if (marker.GetType() == typeof(GMapMarker))
                                {
                                    if (marker.PolygonID != null)
                                    {
                                        if (marker.PolygonID == _SelectedOperatingArea.PolygonID)
                                        {
                                            MarkersToRemove.Add(marker);
                                        }
                                    }
                                }
                                if (marker.GetType() == typeof(GMapPolygon))
                                {
                                    if (marker.PolygonID != null)
                                    {
                                        if (marker.PolygonID == _SelectedOperatingArea.PolygonID)
                                        {
                                            MarkersToRemove.Add(marker);
                                        }
                                    }
                                }

                            }
                            // Linear search for the first mission with the area's PolygonID. The
                            // found flag tells "index 0 matched" apart from "no match"; on no
                            // match the list and disk stay untouched, but the overlays are still
                            // removed below.
                            int polygonIDindex = 0;
                            bool polygonIDindexFound = false;
                            for (int i = 0; i < mainViewModel.Missions.Count; i++)
                            {
                                if (mainViewModel.Missions[i].PolygonID == _SelectedOperatingArea.PolygonID)
                                {
                                    polygonIDindex = i;
                                    polygonIDindexFound = true;
                                    break;
                                }
                            }
                            if (polygonIDindexFound)
                            {
                                string missionToDeleteFilename = mainViewModel.Missions[polygonIDindex].FileName;
                                string missionToDeleteProject = mainViewModel.SelectedProject.Name;
                                string filepath = Path.Combine(appSettings.ProjectsFolder, missionToDeleteProject, missionToDeleteFilename);
                                // The file is deleted only when the name is non-empty, the project
                                // name is not null and the file exists. An exception from
                                // File.Delete is caught and ignored, so the mission is removed
                                // from the list either way.
                                if (missionToDeleteFilename != "" && missionToDeleteProject != null && File.Exists(filepath))
                                {
                                    try
                                    {
                                        File.Delete(filepath);
                                    }
                                    catch
                                    {

                                    }
                                }

                                mainViewModel.Missions.RemoveAt(polygonIDindex);
                                // TotalMissions is a display string rebuilt from the new count;
                                // removing one of 4 missions leaves "Missions 3".
                                mainViewModel.SelectedProject.TotalMissions = "Missions " + mainViewModel.Missions.Count;
                            }
                            foreach (GMapMarker marker in MarkersToRemove)
                            {
                                mapMarkers.Remove(marker);
                            }
                            // With the selection cleared and the mode back to "Select", the next
                            // map click starts from no selected area.
                            _SelectedOperatingArea = null;
                            this._CurrentOperatingMode = "Select";
                            // The net zoom is unchanged: one level down, then one back up, so the
                            // map passes through two zoom changes.
                            mapView.Zoom = mapView.Zoom - 1; mapView.Zoom = mapView.Zoom + 1;
                        }

                    }
                }
            }
        }


        #endregion

        /// <summary>
        /// Calls straight into CreateNewPointsDuo, with no lock or selection check here.
        /// </summary>
        private void ButtonSplitMarker_Click(object sender, RoutedEventArgs e)
        {
            CreateNewPointsDuo();
        }

        #region Search function

        /// <summary>
        /// The keyword lookup runs with OpenStreetMapProvider active, and then the previous
        /// provider is put back, so only the map position changes and the tile source stays the
        /// same.
        /// </summary>
        private void SetMapPosition(string locationToFind)
        {
            var oldProvider = mapView.MapProvider;
            mapView.MapProvider = OpenStreetMapProvider.Instance;
            mapView.SetPositionByKeywords(locationToFind);
            mapView.MapProvider = oldProvider;
        }

        /// <summary>
        /// Dialog text reaches ProcessUserInput through the UserInputReceived event. After a true
        /// result, the text searched for is whatever DMF_InputWindow_transferTextBetweenWindows
        /// holds, not a value returned by ShowDialog.
        /// </summary>
        private void ButtonFindLocation_Click(object sender, RoutedEventArgs e)
        {
            DMF_InputWindow DMF_Input_DialogObj = new DMF_InputWindow();
            DMF_Input_DialogObj.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            DMF_Input_DialogObj.Title = "Find Location";
            DMF_Input_DialogObj.Owner = Application.Current.MainWindow;
            DMF_Input_DialogObj.UserInputReceived += userInput => ProcessUserInput(userInput);
            bool? result = DMF_Input_DialogObj.ShowDialog();

            if (result == true)
            {
                String userResponse = DMF_InputWindow_transferTextBetweenWindows;
                SetMapPosition(userResponse);
            }
        }

        #endregion

        /// <summary>
        /// Toggles between the about and map panels, with config hidden either way. Only a Hidden
        /// about panel counts as closed, so any other state of it, Collapsed included, leads to the
        /// map view.
        /// </summary>
        private void ButtonAbout_Click(object sender, RoutedEventArgs e)
        {
            if (Grid_AboutPanel.Visibility == Visibility.Hidden)
            {
                Grid_AboutPanel.Visibility = Visibility.Visible;
                Grid_MapPanel.Visibility = Visibility.Hidden;
                Grid_ConfigPanel.Visibility = Visibility.Hidden;
            }
            else
            {
                Grid_AboutPanel.Visibility = Visibility.Hidden;
                Grid_MapPanel.Visibility = Visibility.Visible;
                Grid_ConfigPanel.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Same toggle as About, for the config panel; the about panel is hidden in both branches.
        /// </summary>
        private void ButtonConfig_Click(object sender, RoutedEventArgs e)
        {
            if (Grid_ConfigPanel.Visibility == Visibility.Hidden)
            {
                Grid_ConfigPanel.Visibility = Visibility.Visible;
                Grid_MapPanel.Visibility = Visibility.Hidden;
                Grid_AboutPanel.Visibility = Visibility.Hidden;
            }
            else
            {
                Grid_ConfigPanel.Visibility = Visibility.Hidden;
                Grid_AboutPanel.Visibility = Visibility.Hidden;
                Grid_MapPanel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Always returns to the map view, whatever panel is showing.
        /// </summary>
        private void ButtonShowMapPanel_Click(object sender, RoutedEventArgs e)
        {
            Grid_ConfigPanel.Visibility = Visibility.Hidden;
            Grid_AboutPanel.Visibility = Visibility.Hidden;
            Grid_MapPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// While an animation runs the flag is false, so clicks are ignored. The direction comes
        /// from an exact comparison with MissionsPanelGridWidthExpanded, and any other width,
        /// including one from mid-animation, counts as collapsed and expands.
        /// </summary>
        public void ButtonMissionPanelExpandCollapse_Click(object sender, RoutedEventArgs e)
        {
            if (CanMissionsPanelExpandCollapse)
            {
                CanMissionsPanelExpandCollapse = false;
                if (DMF.ColumnDefinitions[1].Width.Value == appSettings.MissionsPanelGridWidthExpanded)
                {
                    // The list is hidden before the column starts shrinking, and in the else
                    // branch it is shown before the column starts growing.
                    MissionCollapseIcon.HorizontalAlignment = HorizontalAlignment.Left;
                    MissionsList.Visibility = Visibility.Hidden;
                    MissionCollapseIcon.Content = ">";
                    MissionCollapseIcon.VerticalAlignment = VerticalAlignment.Top;
                    MissionCollapseIcon.ToolTip = "Expand";
                    // A fresh BackgroundWorker is created for each click, and its DoWork handler
                    // animates column 1 off the UI thread.
                    _MissionsPanelCollapseBackgroundWorker = new BackgroundWorker();
                    _MissionsPanelCollapseBackgroundWorker.DoWork += MissionsCollapseColumn;
                    _MissionsPanelCollapseBackgroundWorker.RunWorkerAsync();
                }
                else
                {
                    MissionCollapseIcon.HorizontalAlignment = HorizontalAlignment.Right;
                    MissionsList.Visibility = Visibility.Visible;
                    MissionCollapseIcon.Content = "<";
                    MissionCollapseIcon.VerticalAlignment = VerticalAlignment.Top;
                    MissionCollapseIcon.ToolTip = "Collapse";
                    _MissionsPanelExpandBackgroundWorker = new BackgroundWorker();
                    _MissionsPanelExpandBackgroundWorker.DoWork += MissionsExpandColumn;
                    _MissionsPanelExpandBackgroundWorker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Steps the width through 250, 240, … 30 (23 frames about 10 ms apart). The loop does not
        /// land on the configured width; the final Invoke sets it.
        /// </summary>
        public void MissionsCollapseColumn(object sender, DoWorkEventArgs e)
        {
            for (int i = 250; i > 25; i = i - 10)
            {
                // This runs on the BackgroundWorker thread, so each width change is queued to the
                // UI thread; the 10 ms sleep spaces the frames. Each frame keeps its own width,
                // since the queued action may run after i has moved on.
                int width = i;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        DMF.ColumnDefinitions[1].Width = new GridLength(width);
                    }
                    catch { }
                }));

                System.Threading.Thread.Sleep(10);
            }
            // Sets the configured collapsed width and then re-enables the toggle. Invoke blocks
            // the worker until this has run on the UI thread, and the flag is set inside the same
            // try, after the width.
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    DMF.ColumnDefinitions[1].Width = new GridLength(appSettings.MissionsPanelGridWidthCollapsed);
                    CanMissionsPanelExpandCollapse = true;
                }
                catch { }
            }));
        }

        /// <summary>
        /// Steps column 1 through 0, 10, … 240 (25 frames), then the final Invoke sets
        /// MissionsPanelGridWidthExpanded and re-enables the toggle.
        /// </summary>
        public void MissionsExpandColumn(object sender, DoWorkEventArgs e)
        {
            for (int i = 0; i < 250; i = i + 10)
            {
                int width = i;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        DMF.ColumnDefinitions[1].Width = new GridLength(width);
                    }
                    catch { }
                }));

                System.Threading.Thread.Sleep(10);
            }
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    DMF.ColumnDefinitions[1].Width = new GridLength(appSettings.MissionsPanelGridWidthExpanded);
                    CanMissionsPanelExpandCollapse = true;
                }
                catch { }
            }));
        }

        /// <summary>
        /// Same animation for column 0: widths 250 down to 40 (22 frames), then
        /// ProjectsPanelGridWidthCollapsed and CanProjectsPanelExpandCollapse set true.
        /// </summary>
        public void ProjectsCollapseColumn(object sender, DoWorkEventArgs e)
        {
            for (int i = 250; i > 30; i = i - 10)
            {
                int width = i;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        DMF.ColumnDefinitions[0].Width = new GridLength(width);
                    }
                    catch { }
                }));

                System.Threading.Thread.Sleep(10);
            }
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    DMF.ColumnDefinitions[0].Width = new GridLength(appSettings.ProjectsPanelGridWidthCollapsed);
                    CanProjectsPanelExpandCollapse = true;
                }
                catch { }
            }));
        }

        /// <summary>
        /// Column 0 grows through 30, 40, … 240 (22 frames), then takes
        /// ProjectsPanelGridWidthExpanded and the projects toggle is enabled again.
        /// </summary>
        public void ProjectsExpandColumn(object sender, DoWorkEventArgs e)
        {
            for (int i = 30; i < 250; i = i + 10)
            {
                int width = i;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        DMF.ColumnDefinitions[0].Width = new GridLength(width);
                    }
                    catch { }
                }));

                System.Threading.Thread.Sleep(10);
            }
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    DMF.ColumnDefinitions[0].Width = new GridLength(appSettings.ProjectsPanelGridWidthExpanded);
                    CanProjectsPanelExpandCollapse = true;
                }
                catch { }
            }));
        }

        /// <summary>
        /// Same gate and direction rule as the missions panel, applied to column 0 with
        /// ProjectsPanelGridWidthExpanded and CanProjectsPanelExpandCollapse.
        /// </summary>
        public void ButtonProjectPanelExpandCollapse_Click(object sender, RoutedEventArgs e)
        {
            if (CanProjectsPanelExpandCollapse)
            {
                CanProjectsPanelExpandCollapse = false;

                if (DMF.ColumnDefinitions[0].Width.Value == appSettings.ProjectsPanelGridWidthExpanded)
                {
                    ProjectCollapseIcon.HorizontalAlignment = HorizontalAlignment.Left;
                    ProjectsList.Visibility = Visibility.Hidden;
                    ProjectCollapseIcon.Content = ">";
                    ProjectCollapseIcon.ToolTip = "Expand";
                    _ProjectsPanelCollapseBackgroundWorker = new BackgroundWorker();
                    _ProjectsPanelCollapseBackgroundWorker.DoWork += ProjectsCollapseColumn;
                    _ProjectsPanelCollapseBackgroundWorker.RunWorkerAsync();
                }
                else
                {
                    ProjectCollapseIcon.HorizontalAlignment = HorizontalAlignment.Right;
                    ProjectsList.Visibility = Visibility.Visible;
                    ProjectCollapseIcon.Content = "<";
                    ProjectCollapseIcon.ToolTip = "Collapse";
                    _ProjectPanelExpandBackgroundWorker = new BackgroundWorker();
                    _ProjectPanelExpandBackgroundWorker.DoWork += ProjectsExpandColumn;
                    _ProjectPanelExpandBackgroundWorker.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Enters "SliceMission" mode only when no action holds the lock and a marker is selected.
        /// This handler takes the lock but never releases it.
        /// </summary>
        public void ButtonSliceMission_Click(object sender, RoutedEventArgs e)
        {
            if (!action_lock_mutex)
            {
                if (_SelectedOperatingAreaMarker != null)
                {
                    this._CurrentOperatingMode = "SliceMission";
                    action_lock_mutex = true; // lock other actions
                }
            }
        }

        /// <summary>
        /// Returns the first object whose exact type is GMapPolygon and whose PolygonID matches. An
        /// empty ID or no match returns a new polygon built from null, never null itself, so a null
        /// check cannot tell a miss.
        /// </summary>
        public GMapPolygon GetPolygonByPolygonID(string _polygonID)
        {
            if (_polygonID != "")
            {
                foreach (GMapMarker marker in mapView.Markers)
                {
                    if (marker.GetType() == typeof(GMapPolygon))
                    {
                        if (marker.PolygonID == _polygonID)
                        {
                            return (GMapPolygon)marker;
                        }
                    }
                }
            }
            return new GMapPolygon(null);
        }

        /// <summary>
        /// Returns the file name of the first mission with that PolygonID, or "" when none matches.
        /// An empty ID is compared like any other, and the inner braces only form a block.
        /// </summary>
        public string GetPolygonFileName(string _polygonID)
        {
            MainViewModel mainViewModel = (MainViewModel)DataContext;
            {
                foreach (MissionModel mission in mainViewModel.Missions)
                {
                    if (mission.PolygonID == _polygonID)
                    {
                        return mission.FileName;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Arithmetic mean of the latitudes and of the longitudes: (10, 20) and (12, 24) give (11,
        /// 22). Null or an empty list returns (0, 0), which looks the same as a real point at that
        /// spot.
        /// </summary>
        public PointLatLng averagePointForPolygon(List<PointLatLng> thePoints)
        {
            if (thePoints != null && thePoints.Count > 0)
            {
                double _Lat = 0, _Lng = 0;
                foreach (PointLatLng point in thePoints)
                {
                    _Lat = _Lat + point.Lat;
                    _Lng = _Lng + point.Lng;
                }
                _Lat = _Lat / thePoints.Count;
                _Lng = _Lng / thePoints.Count;
                PointLatLng result = new PointLatLng { Lat = _Lat, Lng = _Lng };
                return result;
            }
            else
            {
                PointLatLng result = new PointLatLng { Lat = 0, Lng = 0 };
                return result;
            }
        }

        /// <summary>
        /// For example, "Farm\north.json" becomes "north".
        /// </summary>
        public string NormaliseFileName(string _filename)
        {
            // Removes Address Path and Extension
            return System.IO.Path.GetFileNameWithoutExtension(_filename);
        }

        /// <summary>
        /// True when any mission or any project has IsTextEditActive set to true. The break in the
        /// first loop only leaves that loop, so projects are still scanned, which cannot change a
        /// true result.
        /// </summary>
        public bool IsTextBoxEditActive()
        {
            MainViewModel mainViewModel = (MainViewModel)DataContext;
            bool missionOrProjectIsInEditMode = false;
            foreach (MissionModel mission in mainViewModel.Missions)
            {
                if (mission.IsTextEditActive == true)
                {
                    missionOrProjectIsInEditMode = true;
                    break;
                }
            }
            foreach (ProjectModel project in mainViewModel.Projects)
            {
                if (project.IsTextEditActive == true)
                {
                    missionOrProjectIsInEditMode = true;
                    break;
                }
            }
            return missionOrProjectIsInEditMode;
        }
    }
}
