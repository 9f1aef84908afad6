/*
 * Loads the application's settings at start-up, then pushes them into the settings controls and
 * the map. The app folder is always set to a "DMF Files" folder under the user's Documents. If
 * AppInfo.ini is absent there, every default already held in appSettings is written out through
 * UpdateOrCreateIniValue. Otherwise each key is read with ReadIniValue: a non-empty value is
 * parsed into appSettings, and an empty one causes the default to be written back. Only once
 * appSettings is settled does the method fill the text boxes, check boxes and combo boxes,
 * recreate missing folders, write a skeleton KML template if needed, and move the map. Parse
 * failures and folder or template-file errors are caught and ignored, so a bad value leaves the
 * default in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Drone_Mission_Factory
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Must run after the window's named controls exist, because it writes to them directly and
        /// also looks some up with FindName. appSettings must already hold its defaults, since both
        /// branches fall back on them. The combo boxes have items appended here, so each call adds
        /// another full set.
        /// </summary>
        private void InitialiseSettings()
        {
            // MyDocuments resolves to the current user's Documents folder, so each Windows user
            // gets a separate settings folder.
            string appFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string newPath = Path.Combine(appFolder, "DMF Files");
            // AppFolder is overwritten on every run, so any default it held is ignored; every
            // other path below is built from this one.
            appSettings.AppFolder = newPath;

            // The base directory for the application
            if (!Directory.Exists(appSettings.AppFolder))

            {
                // CreateDirectory also creates any missing parent folders. It is not wrapped in a
                // try, so a failure here leaves the method with an exception.
                Directory.CreateDirectory(appSettings.AppFolder);
            }

            // If this file does not exist, then neither of the paths for either project or template will be valid
            if (!File.Exists(Path.Combine(appSettings.AppFolder, "AppInfo.ini")))
            {
                // so, we are starting from scratch, then we need to set the valid paths based on the new app directory
                // and save everything
                appSettings.ProjectsFolder = Path.Combine(appSettings.AppFolder,appSettings.ProjectsFolder);
                // This line and the ProjectsFolder line above treat the current defaults as names
                // relative to AppFolder, so a bare folder name becomes AppFolder\name. If a
                // default were already an absolute path, Path.Combine would return it unchanged.
                appSettings.TemplatesPath = Path.Combine(appSettings.AppFolder, appSettings.TemplatesPath);
                // On first run MeasuringSystem is forced to Metric whatever its default was. It
                // has to equal one of the dropdown entries further down, compared after Trim, for
                // that dropdown to show a selection.
                appSettings.MeasuringSystem = "Metric";

                // do not need to loop through grids for sizing, this is a first run situation
                // so, just save everything with the defaults
                UpdateOrCreateIniValue("ProjectsFolder", appSettings.ProjectsFolder);
                // These are the absolute paths built above, so later runs read full paths back and
                // use them as they are.
                UpdateOrCreateIniValue("TemplatesPath", appSettings.TemplatesPath);
                // TemplateName is later joined to TemplatesPath to find or create the template
                // file.
                UpdateOrCreateIniValue("TemplateName", appSettings.TemplateName);
                UpdateOrCreateIniValue("MissionPrefix", appSettings.MissionPrefix);
                UpdateOrCreateIniValue("MeasuringSystem", appSettings.MeasuringSystem);

                // Numbers and booleans are stored through ToString, e.g. 250 becomes "250" and
                // true becomes "True". These are the forms that Convert.ToInt32, Convert.ToBoolean
                // and Boolean.TryParse read back in the else branch.
                UpdateOrCreateIniValue("ProjectsPanelGridWidthExpanded", appSettings.ProjectsPanelGridWidthExpanded.ToString());
                UpdateOrCreateIniValue("ProjectsPanelGridWidthCollapsed", appSettings.ProjectsPanelGridWidthCollapsed.ToString());
                UpdateOrCreateIniValue("MissionsPanelGridWidthExpanded", appSettings.MissionsPanelGridWidthExpanded.ToString());
                UpdateOrCreateIniValue("MissionsPanelGridWidthCollapsed", appSettings.MissionsPanelGridWidthCollapsed.ToString());


                // Both marker distances are ints, written the same way as the grid widths.
                UpdateOrCreateIniValue("PolygonSliceIntermediateMarkerDistance", appSettings.PolygonSliceIntermediateMarkerDistance.ToString());
                UpdateOrCreateIniValue("SplitMarkersIntermediateMarkerDistance", appSettings.SplitMarkersIntermediateMarkerDistance.ToString());

                UpdateOrCreateIniValue("SnapMapToMissionOnSelect", appSettings.SnapMapToMissionOnSelect.ToString());
                // MapProvider must match one of the three provider names listed further down for
                // its dropdown to preselect it.
                UpdateOrCreateIniValue("MapProvider", appSettings.MapProvider);

                UpdateOrCreateIniValue("AutomaticFileNamingEnabled", appSettings.AutomaticFileNamingEnabled.ToString());
                UpdateOrCreateIniValue("ShowCentreCrossHair", appSettings.ShowCentreCrossHair.ToString());
                UpdateOrCreateIniValue("DefaultLocationOnStartup", appSettings.DefaultLocationOnStartup);

                // These colour strings are checked with ColorConverter on later runs, and are
                // looked up by exact name in colourNames to select the combo box entries.
                UpdateOrCreateIniValue("UnselectedMarkerColour", appSettings.UnselectedMarkerColour);
                UpdateOrCreateIniValue("SelectedFirstMarkerColour", appSettings.SelectedFirstMarkerColour);
                UpdateOrCreateIniValue("SelectedMarkerColour", appSettings.SelectedMarkerColour);
                UpdateOrCreateIniValue("SelectedPolygonColour", appSettings.SelectedPolygonColour);
                UpdateOrCreateIniValue("UnselectedPolygonColour", appSettings.UnselectedPolygonColour);
                UpdateOrCreateIniValue("CurrentlySelectedMarkerColour", appSettings.CurrentlySelectedMarkerColour);

                UpdateOrCreateIniValue("MovingMarkerColour", appSettings.MovingMarkerColour);

            }
            

            // if we do have settings already, most likely the first three will be valid
            else
            {
               // Every key in this branch follows one pattern. A non-empty value replaces the
               // default in appSettings if it parses. An empty result writes the default back
               // under that key. A value that is present but fails to parse stays in the file
               // untouched, and only appSettings keeps its default.
               var MovingMarkerColour = ReadIniValue("MovingMarkerColour");
                if (MovingMarkerColour != "")
                {
                    try
                    {
                        // ConvertFromString is used only as a check. Its result is discarded and
                        // the original text is stored, so appSettings holds a string such as "Red"
                        // or "#FF0000". Text it rejects throws, the exception is caught, and the
                        // assignment on the next line is skipped.
                        ColorConverter.ConvertFromString(MovingMarkerColour);
                        appSettings.MovingMarkerColour  = MovingMarkerColour;
                    }
                    catch (FormatException)
                    {
                        // Invalid color format
                    }
                    catch
                    {

                    }
                }
                else
                {
                    // The current default is written under the key, so the next run reads a value
                    // here instead of an empty string.
                    UpdateOrCreateIniValue("MovingMarkerColour", appSettings.MovingMarkerColour);
                }

                // Same check-then-store as the moving marker colour. All seven colour keys in this
                // branch differ only in the name used.
                var CurrentlySelectedMarkerColour = ReadIniValue("CurrentlySelectedMarkerColour");
                if (CurrentlySelectedMarkerColour != "")
                {
                    try
                    {
                        ColorConverter.ConvertFromString(CurrentlySelectedMarkerColour);
                        appSettings.CurrentlySelectedMarkerColour = CurrentlySelectedMarkerColour;
                    }
                    catch (FormatException)
                    {
                        // Invalid color format
                    }
                    catch
                    {

                    }
                }
                else
                {
                    UpdateOrCreateIniValue("CurrentlySelectedMarkerColour", appSettings.CurrentlySelectedMarkerColour);
                }

                // Polygon colours are validated exactly like the marker colours.
                var UnselectedPolygonColour = ReadIniValue("UnselectedPolygonColour");
                if (UnselectedPolygonColour != "")
                {
                    try
                    {
                        ColorConverter.ConvertFromString(UnselectedPolygonColour);
                        appSettings.UnselectedPolygonColour = UnselectedPolygonColour;
                    }
                    catch (FormatException)
                    {
                        // Invalid color format
                    }
                    catch
                    {

                    }
                }
                else
                {
                    UpdateOrCreateIniValue("UnselectedPolygonColour", appSettings.UnselectedPolygonColour);
                }

                var SelectedPolygonColour = ReadIniValue("SelectedPolygonColour");
                if (SelectedPolygonColour != "")
                {
                    try
                    {
                        ColorConverter.ConvertFromString(SelectedPolygonColour);
                        appSettings.SelectedPolygonColour = SelectedPolygonColour;
                    }
                    catch (FormatException)
                    {
                        // Invalid color format
                    }
                    catch
                    {

                    }
                }
                else
                {
                    UpdateOrCreateIniValue("SelectedPolygonColour", appSettings.SelectedPolygonColour);
                }

                var SelectedMarkerColour = ReadIniValue("SelectedMarkerColour");
                if (SelectedMarkerColour != "")
                {
                    try
                    {
                        ColorConverter.ConvertFromString(SelectedMarkerColour);
                        appSettings.SelectedMarkerColour = SelectedMarkerColour;
                    }
                    catch (FormatException)
                    {
                        // Invalid color format
                    }
                    catch
                    {

                    }
                }
                else
                {
                    UpdateOrCreateIniValue("SelectedMarkerColour", appSettings.SelectedMarkerColour);
                }

                // The first-marker colour is handled separately from the other selected-marker
                // colour, with its own key.
                var SelectedFirstMarkerColour = ReadIniValue("SelectedFirstMarkerColour");
                if (SelectedFirstMarkerColour != "")
                {
                    try
                    {
                        ColorConverter.ConvertFromString(SelectedFirstMarkerColour);
                        appSettings.SelectedFirstMarkerColour = SelectedFirstMarkerColour;
                    }
                    catch (FormatException)
                    {
                        // Invalid color format
                    }
                    catch
                    {

                    }
                }
                else
                {
                    UpdateOrCreateIniValue("SelectedFirstMarkerColour", appSettings.SelectedFirstMarkerColour);
                }

                // This is the last colour key; the keys after it use plain assignment or Convert
                // parsing instead of ColorConverter.
                var UnselectedMarkerColour = ReadIniValue("UnselectedMarkerColour");
                if (UnselectedMarkerColour != "")
                {
                    try
                    {
                        ColorConverter.ConvertFromString(UnselectedMarkerColour);
                        appSettings.UnselectedMarkerColour = UnselectedMarkerColour;
                    }
                    catch (FormatException)
                    {
                        // Invalid color format
                    }
                    catch
                    {

                    }
                }
                else
                {
                    UpdateOrCreateIniValue("UnselectedMarkerColour", appSettings.UnselectedMarkerColour);
                }


                // The location text is not checked here. Further down it is only passed to
                // SetMapPosition, and only when it is non-empty.
                var DefaultLocationOnStartup = ReadIniValue("DefaultLocationOnStartup");
                if (DefaultLocationOnStartup != "")
                {
                    try
                    {
                        appSettings.DefaultLocationOnStartup = DefaultLocationOnStartup;
                    }
                    catch
                    {

                    }
                }
                else
                {
                    UpdateOrCreateIniValue("DefaultLocationOnStartup", appSettings.DefaultLocationOnStartup);
                }


                var ShowCentreCrossHair = ReadIniValue("ShowCentreCrossHair");
                if (ShowCentreCrossHair != "")
                {
                    try
                    {
                        // Convert.ToBoolean accepts "True" or "False" in any letter case, ignoring
                        // surrounding spaces. Anything else, such as "1" or "yes", throws
                        // FormatException; that is caught and the default stays.
                        appSettings.ShowCentreCrossHair = Convert.ToBoolean(ShowCentreCrossHair);
                    }
                    catch
                    {

                    }
                }
                else
                {
                    UpdateOrCreateIniValue("ShowCentreCrossHair", appSettings.ShowCentreCrossHair.ToString());
                }


                var AutomaticFileNamingEnabled = ReadIniValue("AutomaticFileNamingEnabled");
                if (AutomaticFileNamingEnabled != "")
                {
                    try
                    {
                        bool result;
                        // Unlike the other booleans, unparseable text here is not ignored.
                        // TryParse returning false sets the option to true, so "yes" or "1" both
                        // turn automatic file naming on, and only a parsed "False" turns it off.
                        bool success = Boolean.TryParse(AutomaticFileNamingEnabled, out result);
                        if (success)
                        {
                            if (result == true)
                            {
                                appSettings.AutomaticFileNamingEnabled = true;
                            }
                            else
                            {
                                appSettings.AutomaticFileNamingEnabled = false;
                            }
                        }
                        else
                        {
                            appSettings.AutomaticFileNamingEnabled = true;
                        }
                    }
                    catch
                    {

                    }
                }
                else
                {
                    UpdateOrCreateIniValue("AutomaticFileNamingEnabled", appSettings.AutomaticFileNamingEnabled.ToString());
                }


                // A stored path is used as written, without being joined to AppFolder, so it may
                // point anywhere. The folder is recreated further down if it is missing.
                var ProjectsFolder = ReadIniValue("ProjectsFolder");
                if (ProjectsFolder != "")
                {
                    try
                    {
                        // The assignment is kept even if that folder no longer exists; the
                        // existence check comes after the controls are filled.
                        appSettings.ProjectsFolder = ProjectsFolder;
                    }
                    catch
                    {

                    }
                }
                else
                {
                    // As in the first-run branch, the default is combined with the app folder
                    // before it is written back.
                    appSettings.ProjectsFolder = Path.Combine(appSettings.AppFolder, appSettings.ProjectsFolder);
                    UpdateOrCreateIniValue("ProjectsFolder", appSettings.ProjectsFolder);
                }

                var TemplatesPath = ReadIniValue("TemplatesPath");
                if (TemplatesPath != "")
                {
                    try
                    {
                        appSettings.TemplatesPath = TemplatesPath;
                    }
                    catch
                    {

                    }
                }
                else
                {
                    // Mirrors the ProjectsFolder fallback just above: an empty stored value is
                    // rebuilt from AppFolder and the default name, then saved.
                    appSettings.TemplatesPath = Path.Combine(appSettings.AppFolder, appSettings.TemplatesPath);
                    UpdateOrCreateIniValue("TemplatesPath", appSettings.TemplatesPath);
                }

                var TemplateName = ReadIniValue("TemplateName");
                if (TemplateName != "")
                {
                    try
                    {
                        // The stored name is taken as is, and is later joined to TemplatesPath to
                        // find or create the template file.
                        appSettings.TemplateName = TemplateName;
                    }
                    catch
                    {

                    }
                }
                else
                {
                    UpdateOrCreateIniValue("TemplateName", appSettings.TemplateName);
                }

                var MissionPrefix = ReadIniValue("MissionPrefix");
                if (MissionPrefix != "")
                {
                    try
                    {
                        // The prefix is copied without checks; an empty string is never stored
                        // here, because empty text takes the write-back path instead.
                        appSettings.MissionPrefix = MissionPrefix;
                    }
                    catch
                    {

                    }
                }
                else
                {
                    UpdateOrCreateIniValue("MissionPrefix", appSettings.MissionPrefix);
                }

                var MeasuringSystem = ReadIniValue("MeasuringSystem");
                if (MeasuringSystem != "")
                {
                    try
                    {
                        // MeasuringSystem is not checked against Metric or Imperial. An unknown
                        // value such as "Nautical" is kept, and simply leaves its dropdown with no
                        // selection.
                        appSettings.MeasuringSystem = MeasuringSystem;
                    }
                    catch
                    {

                    }
                }
                else
                {
                    UpdateOrCreateIniValue("MeasuringSystem", appSettings.MeasuringSystem);
                }

                var MapProvider = ReadIniValue("MapProvider");
                if (MapProvider != "")
                {
                    try
                    {
                        // MapProvider is likewise unchecked; only the dropdown preselection
                        // depends on it matching a listed provider.
                        appSettings.MapProvider = MapProvider;
                    }
                    catch
                    {

                    }
                }
                else
                {
                    UpdateOrCreateIniValue("MapProvider", appSettings.MapProvider);
                }

                var SnapMapToMissionOnSelect = ReadIniValue("SnapMapToMissionOnSelect");
                if (SnapMapToMissionOnSelect != "")
                {
                    try
                    {
                        // Same parsing rules as ShowCentreCrossHair: "true" or " FALSE " parse,
                        // while "1" is caught and the default kept.
                        appSettings.SnapMapToMissionOnSelect = Convert.ToBoolean(SnapMapToMissionOnSelect);
                    }
                    catch
                    {

                    }
                }
                else
                {
                    UpdateOrCreateIniValue("SnapMapToMissionOnSelect", appSettings.SnapMapToMissionOnSelect.ToString());
                }

                var ProjectsPanelGridWidthExpanded = ReadIniValue("ProjectsPanelGridWidthExpanded");
                if (ProjectsPanelGridWidthExpanded != "")
                {
                    try
                    {
                        // Convert.ToInt32 needs a whole number. "300" gives 300, but "300.5",
                        // "abc" or a value beyond int range throws and is caught, keeping the
                        // default width. No range check is made, so "-5" or "0" is accepted as it
                        // is.
                        appSettings.ProjectsPanelGridWidthExpanded = Convert.ToInt32(ProjectsPanelGridWidthExpanded);
                    }
                    catch
                    {

                    }
                }
                else
                {
                    UpdateOrCreateIniValue("ProjectsPanelGridWidthExpanded", appSettings.ProjectsPanelGridWidthExpanded.ToString());
                }

                var ProjectsPanelGridWidthCollapsed = ReadIniValue("ProjectsPanelGridWidthCollapsed");
                if (ProjectsPanelGridWidthCollapsed != "")
                {
                    try
                    {
                        // The collapsed width parses the same way as the expanded one, and the two
                        // are read independently, so one can fail while the other loads.
                        appSettings.ProjectsPanelGridWidthCollapsed = Convert.ToInt32(ProjectsPanelGridWidthCollapsed);
                    }
                    catch
                    {

                    }
                }
                else
                {
                    UpdateOrCreateIniValue("ProjectsPanelGridWidthCollapsed", appSettings.ProjectsPanelGridWidthCollapsed.ToString());
                }

                var MissionsPanelGridWidthExpanded = ReadIniValue("MissionsPanelGridWidthExpanded");
                if (MissionsPanelGridWidthExpanded != "")
                {
                    try
                    {
                        // The missions panel widths follow the same int rules as the projects
                        // panel widths.
                        appSettings.MissionsPanelGridWidthExpanded = Convert.ToInt32(MissionsPanelGridWidthExpanded);
                    }
                    catch
                    {

                    }
                }
                else
                {
                    UpdateOrCreateIniValue("MissionsPanelGridWidthExpanded", appSettings.MissionsPanelGridWidthExpanded.ToString());
                }

                var MissionsPanelGridWidthCollapsed = ReadIniValue("MissionsPanelGridWidthCollapsed");
                if (MissionsPanelGridWidthCollapsed != "")
                {
                    try
                    {
                        appSettings.MissionsPanelGridWidthCollapsed = Convert.ToInt32(MissionsPanelGridWidthCollapsed);
                    }
                    catch
                    {

                    }
                }
                else
                {
                    UpdateOrCreateIniValue("MissionsPanelGridWidthCollapsed", appSettings.MissionsPanelGridWidthCollapsed.ToString());
                }

                var PolygonSliceIntermediateMarkerDistance = ReadIniValue("PolygonSliceIntermediateMarkerDistance");
                if (PolygonSliceIntermediateMarkerDistance != "")
                {
                    try
                    {
                        // The two marker distances use the same Convert.ToInt32 rules. A
                        // non-numeric entry keeps the default, and that default is what the text
                        // box below shows.
                        appSettings.PolygonSliceIntermediateMarkerDistance = Convert.ToInt32(PolygonSliceIntermediateMarkerDistance);
                    }
                    catch
                    {

                    }
                }
                else
                {
                    UpdateOrCreateIniValue("PolygonSliceIntermediateMarkerDistance", appSettings.PolygonSliceIntermediateMarkerDistance.ToString());
                }

                var SplitMarkersIntermediateMarkerDistance = ReadIniValue("SplitMarkersIntermediateMarkerDistance");
                if (SplitMarkersIntermediateMarkerDistance != "")
                {
                    try
                    {
                        appSettings.SplitMarkersIntermediateMarkerDistance = Convert.ToInt32(SplitMarkersIntermediateMarkerDistance);
                    }
                    catch
                    {

                    }
                }
                else
                {
                    UpdateOrCreateIniValue("SplitMarkersIntermediateMarkerDistance", appSettings.SplitMarkersIntermediateMarkerDistance.ToString());
                }
            }
            

            // we can now go ahead and set all the settings value that we have 
            // either new settings from the call above to UpdateOrCreateIniValue, or from existing settings
            // get the settings menu up and ready to go
            

            DisarmSettingsChangedEvents = true;
            // DisarmSettingsChangedEvents is set just before this line, so it is already true
            // while each control below receives its value.
            DMFSettingsProjectsDirectory.Text = appSettings.ProjectsFolder;
            DMFSettingsKMLTemplatesDirectory.Text = appSettings.TemplatesPath;
            DMFSettingsKMLTemplateName.Text = appSettings.TemplateName;
            DMFSettingsMissionNamePrefix.Text = appSettings.MissionPrefix;
            // The distances are shown as their int text, e.g. 25 as "25", regardless of which
            // measuring system is selected.
            DMFSettingsPolygonSliceIntermediateMarkerDistance.Text = appSettings.PolygonSliceIntermediateMarkerDistance.ToString();
            DMFSettingsSplitMarkersIntermediateMarkerDistance.Text = appSettings.SplitMarkersIntermediateMarkerDistance.ToString();
            DMFSettingsDefaultLocationOnStartup.Text = appSettings.DefaultLocationOnStartup;
            // IsChecked is a nullable bool; assigning a plain bool means the box is always checked
            // or unchecked, never indeterminate.
            DMFSettingsShowCentreCrossHair.IsChecked = appSettings.ShowCentreCrossHair;
            DMFSettingsAutomaticFileNamingEnabled.IsChecked = appSettings.AutomaticFileNamingEnabled;


            // if the path in the settings file we just got/created doesn't exist anymore for whatever reason
            // e.g. renamed the directory outside of the program
            // create the directory again
            if (!Directory.Exists(appSettings.ProjectsFolder))
            {
                try
                {
                    // This creates ProjectsFolder along with its parents. A failure such as an
                    // invalid path or a missing permission is swallowed, and the folder may still
                    // be absent afterwards.
                    Directory.CreateDirectory(appSettings.ProjectsFolder);
                }
                catch
                {

                }
            }

            // as above, but for KML! heh
            if (!Directory.Exists(appSettings.TemplatesPath))
            {
                // The templates folder gets the same recreate-and-ignore handling. If creation
                // fails, the template write below also fails, and that failure is swallowed too.
                try
                {
                    Directory.CreateDirectory(appSettings.TemplatesPath);
                }
                catch
                {

                }
            }

            // Only a missing file triggers the write, so an existing template, including an edited
            // one, is never overwritten.
            if (!File.Exists(Path.Combine(appSettings.TemplatesPath, appSettings.TemplateName))) 
            {

                // The skeleton holds one Placemark with an ExtendedData layertype of polygon and a
                // Polygon whose LinearRing coordinates element is empty.
                string[] content = { 
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?>",
                    "<kml xmlns=\"http://www.opengis.net/kml/2.2\">",
                    "  <Document>",
                    "    <Placemark>",
                    "      <ExtendedData>",
                    "        <Data name=\"layertype\">",
                    "          <value>polygon</value>",
                    "        </Data>",
                    "      </ExtendedData>",
                    "      <Polygon>",
                    "        <outerBoundaryIs>",
                    "          <LinearRing>",
                    "            <coordinates></coordinates>",
                    "          </LinearRing>",
                    "        </outerBoundaryIs>",
                    "      </Polygon>",
                    "    </Placemark>",
                    "  </Document>",
                    "</kml>" };

                try
                {
                    // WriteAllLines writes each array entry as its own line in UTF-8, creating or
                    // replacing the file. Errors are swallowed, so the template can still be
                    // missing afterwards.
                    File.WriteAllLines(Path.Combine(appSettings.TemplatesPath, appSettings.TemplateName), content);
                }
                catch
                {

                }
            }
           
            // setup the dropdown & indicate current setting
            System.Windows.Controls.ComboBox measuringSystemDropdown = (System.Windows.Controls.ComboBox)this.FindName("DMFSettingsMeasuringSystem");
            // The match below is exact after Trim, letter case included, so a stored "metric"
            // selects nothing.
            List<string> measuringSystems = new List<string>() { "Metric", "Imperial" };

            // FindName returns null when no element has that name, in which case this dropdown is
            // skipped entirely.
            if (measuringSystemDropdown != null)
            {
                // Add the items to the ComboBox
                foreach (string system in measuringSystems)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = system;
                    // Items are appended, not replaced, so the dropdown ends up with any items it
                    // already had plus these two.
                    measuringSystemDropdown.Items.Add(item);

                }

                int itemCounter = 0;
                foreach (ComboBoxItem item in measuringSystemDropdown.Items)
                {
                    // itemCounter advances in step with the foreach, so Items[itemCounter] is the
                    // same element as item.
                    if (((ComboBoxItem)measuringSystemDropdown.Items[itemCounter]).Content.ToString().Trim() == appSettings.MeasuringSystem)
                    {
                        // With no match the loop runs to the end and leaves nothing selected.
                        measuringSystemDropdown.SelectedItem = item;
                        break;
                    }
                    itemCounter++;
                }
            }

            // setup the dropdown & indicate current setting
            System.Windows.Controls.ComboBox mapProviderDropdown = (System.Windows.Controls.ComboBox)this.FindName("DMFSettingsMapProvider");
            // These display names are the only values that can be preselected from the stored
            // MapProvider.
            List<string> mapProviders = new List<string>() { "Bing Hybrid", "Google Hybrid", "OpenStreet"};

            if (mapProviderDropdown != null)
            {
                // Add the items to the ComboBox
                foreach (string provider in mapProviders)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = provider;
                    mapProviderDropdown.Items.Add(item);
                }

                int itemCounter = 0;
                // Set the SelectedItem property based on input string
                foreach (ComboBoxItem item in mapProviderDropdown.Items)
                {
                    // Same exact, case-sensitive comparison as the measuring system dropdown;
                    // itemCounter tracks the foreach position in the same way.
                    if (((ComboBoxItem)mapProviderDropdown.Items[itemCounter]).Content.ToString().Trim() == appSettings.MapProvider)
                    {
                        mapProviderDropdown.SelectedItem = item;
                        break;
                    }
                    itemCounter++;
                }

            }

            // setup the checkbox and indicate current setting

            System.Windows.Controls.CheckBox snapCheckbox = (System.Windows.Controls.CheckBox)this.FindName("DMFSettingsSnapToMissionOnSelect");
            // Set on every run, whether the value came from the file or from the default.
            snapCheckbox.IsChecked = appSettings.SnapMapToMissionOnSelect;

            // setup FINAL settings
            if (appSettings.ShowCentreCrossHair)
            {
                // This only turns the crosshair on. When the setting is false, ShowCenter keeps
                // whatever value mapView already had.
                mapView.ShowCenter = appSettings.ShowCentreCrossHair;
            }

            if (appSettings.DefaultLocationOnStartup != "")
            {
                // SetMapPosition receives the raw stored text. An empty setting skips the call,
                // and the map stays at its initial position.
                SetMapPosition(appSettings.DefaultLocationOnStartup);
            }

            // setup the wp marker colour settings
            List<string> colourNames = new List<string>()
                        {
                            "AliceBlue",
                            "AntiqueWhite",
                            "Aqua",
                            "Aquamarine",
                            "Azure",
                            "Beige",
                            "Bisque",
                            "Black",
                            "BlanchedAlmond",
                            "Blue",
                            "BlueViolet",
                            "Brown",
                            "BurlyWood",
                            "CadetBlue",
                            "Chartreuse",
                            "Coral",
                            "CornflowerBlue",
                            "Crimson",
                            "Cyan",
                            "DarkCyan",
                            "DarkMagenta",
                            "DarkOliveGreen",
                            "DarkSlateBlue",
                            "DarkTurquoise",
                            "DimGray",
                            "Firebrick",
                            "ForestGreen",
                            "Fuchsia",
                            "Gold",
                            "Goldenrod",
                            "Gray",
                            "Green",
                            "GreenYellow",
                            "Lavender",
                            "LightCoral",
                            "LightBlue",
                            "LightGreen",
                            "LightYellow",
                            "LightSkyBlue",
                            "LightSteelBlue",
                            "Lime",
                            "LimeGreen",
                            "Maroon",
                            "MediumAquaMarine",
                            "MediumBlue",
                            "MediumOrchid",
                            "MediumPurple",
                            "MediumSeaGreen",
                            "MediumSlateBlue",
                            "MediumSpringGreen",
                            "MediumTurquoise",
                            "MediumVioletRed",
                            "MidnightBlue",
                            "MintCream",
                            "MistyRose",
                            "Moccasin",
                            "Navy",
                            "Olive",
                            "OliveDrab",
                            "Orange",
                            "OrangeRed",
                            "Orchid",
                            "PaleGreen",
                            "PaleTurquoise",
                            "PapayaWhip",
                            "PeachPuff",
                            "Peru",
                            "Pink",
                            "Plum",
                            "PowderBlue",
                            "Purple",
                            "Red",
                            "RosyBrown",
                            "RoyalBlue",
                            "SaddleBrown",
                            "Salmon",
                            "SandyBrown",
                            "SeaShell",
                            "Sienna",
                            "Silver",
                            "SkyBlue",
                            "SlateBlue",
                            "SlateGray",
                            "Snow",
                            "SpringGreen",
                            "SteelBlue",
                            "Tan",
                            "Teal",
                            "Thistle",
                            "Tomato",
                            "Turquoise",
                            "Violet",
                            "Wheat",
                            "White",
                            "WhiteSmoke",
                            "Yellow",
                            "YellowGreen"
                        };
            // All seven colour combo boxes share colourNames, a list of WPF named colours. The
            // names are added as plain strings rather than ComboBoxItems, which the Cast<string>
            // lookups rely on.
            System.Windows.Controls.ComboBox cbDMFSettingsUnselectedMarkerColour = (System.Windows.Controls.ComboBox)this.FindName("DMFSettingsUnselectedMarkerColour");
            foreach (string colourName in colourNames)
            {
                cbDMFSettingsUnselectedMarkerColour.Items.Add(colourName);
            }
            // The lookup finds the index of the stored name using a case-sensitive comparison.
            // Select yields plain ints, so when nothing matches, FirstOrDefault returns 0 before
            // the result is widened to int?. For example, "#FF0000" passes the earlier
            // ColorConverter check but is not in the list, so index 0 (AliceBlue) is selected
            // while appSettings keeps "#FF0000".
            int? itemIndex = cbDMFSettingsUnselectedMarkerColour.Items
                            .Cast<string>()
                            .Where(item => item == appSettings.UnselectedMarkerColour)
                            .Select(item => cbDMFSettingsUnselectedMarkerColour.Items.IndexOf(item))
                            .FirstOrDefault();
            if (itemIndex != null)
            {
                // IndexOf returns the first occurrence, counted over every item in the box, not
                // only those just added.
                cbDMFSettingsUnselectedMarkerColour.SelectedIndex = (int)itemIndex;
            } 
            else
            {
                cbDMFSettingsUnselectedMarkerColour.SelectedIndex = 0;
            }


            // Same fill-and-select as the unselected-marker box, driven by
            // SelectedFirstMarkerColour.
            System.Windows.Controls.ComboBox cbDMFSettingsSelectedFirstMarkerColour = (System.Windows.Controls.ComboBox)this.FindName("DMFSettingsSelectedFirstMarkerColour");
            foreach (string colourName in colourNames)
            {
                cbDMFSettingsSelectedFirstMarkerColour.Items.Add(colourName);
            }
            itemIndex = cbDMFSettingsSelectedFirstMarkerColour.Items
                            .Cast<string>()
                            .Where(item => item == appSettings.SelectedFirstMarkerColour)
                            .Select(item => cbDMFSettingsSelectedFirstMarkerColour.Items.IndexOf(item))
                            .FirstOrDefault();
            // A stored name missing from colourNames lands on index 0 here as well.
            if (itemIndex != null)
            {
                cbDMFSettingsSelectedFirstMarkerColour.SelectedIndex = (int)itemIndex;
            }
            else
            {
                cbDMFSettingsSelectedFirstMarkerColour.SelectedIndex = 0;
            }


            // Same pattern again, for SelectedMarkerColour.
            System.Windows.Controls.ComboBox cbDMFSettingsSelectedMarkerColour = (System.Windows.Controls.ComboBox)this.FindName("DMFSettingsSelectedMarkerColour");
            foreach (string colourName in colourNames)
            {
                cbDMFSettingsSelectedMarkerColour.Items.Add(colourName);
            }
            itemIndex = cbDMFSettingsSelectedMarkerColour.Items
                            .Cast<string>()
                            .Where(item => item == appSettings.SelectedMarkerColour)
                            .Select(item => cbDMFSettingsSelectedMarkerColour.Items.IndexOf(item))
                            .FirstOrDefault();
            if (itemIndex != null)
            {
                cbDMFSettingsSelectedMarkerColour.SelectedIndex = (int)itemIndex;
            }
            else
            {
                cbDMFSettingsSelectedMarkerColour.SelectedIndex = 0;
            }

            // Same pattern for SelectedPolygonColour; polygon and marker colours draw from the
            // same list.
            System.Windows.Controls.ComboBox cbDMFSettingsSelectedPolygonColour = (System.Windows.Controls.ComboBox)this.FindName("DMFSettingsSelectedPolygonColour");
            foreach (string colourName in colourNames)
            {
                cbDMFSettingsSelectedPolygonColour.Items.Add(colourName);
            }
            itemIndex = cbDMFSettingsSelectedPolygonColour.Items
                            .Cast<string>()
                            .Where(item => item == appSettings.SelectedPolygonColour)
                            .Select(item => cbDMFSettingsSelectedPolygonColour.Items.IndexOf(item))
                            .FirstOrDefault();
            if (itemIndex != null)
            {
                cbDMFSettingsSelectedPolygonColour.SelectedIndex = (int)itemIndex;
            }
            else
            {
                cbDMFSettingsSelectedPolygonColour.SelectedIndex = 0;
            }

            // Same fill step for UnselectedPolygonColour; the lookup follows after a pause.
            System.Windows.Controls.ComboBox cbDMFSettingsUnselectedPolygonColour = (System.Windows.Controls.ComboBox)this.FindName("DMFSettingsUnselectedPolygonColour");
            foreach (string colourName in colourNames)
            {
                cbDMFSettingsUnselectedPolygonColour.Items.Add(colourName);
            }
            // Blocks the calling thread for 500 milliseconds before the lookup; nothing else on
            // that thread runs during the pause.
            Thread.Sleep(500);



            // The lookup runs only after the pause, and otherwise matches the other colour boxes,
            // including the fall-back to index 0.
            itemIndex = cbDMFSettingsUnselectedPolygonColour.Items
                            .Cast<string>()
                            .Where(item => item == appSettings.UnselectedPolygonColour)
                            .Select(item => cbDMFSettingsUnselectedPolygonColour.Items.IndexOf(item))
                            .FirstOrDefault();
            if (itemIndex != null)
            {
                cbDMFSettingsUnselectedPolygonColour.SelectedIndex = (int)itemIndex;
            }
            else
            {
                cbDMFSettingsUnselectedPolygonColour.SelectedIndex = 0;
            }

            // Same pattern for CurrentlySelectedMarkerColour.
            System.Windows.Controls.ComboBox cbDMFSettingsCurrentlySelectedMarkerColour = (System.Windows.Controls.ComboBox)this.FindName("DMFSettingsCurrentlySelectedMarkerColour");
            foreach (string colourName in colourNames)
            {
                cbDMFSettingsCurrentlySelectedMarkerColour.Items.Add(colourName);
            }
            itemIndex = cbDMFSettingsCurrentlySelectedMarkerColour.Items
                            .Cast<string>()
                            .Where(item => item == appSettings.CurrentlySelectedMarkerColour)
                            .Select(item => cbDMFSettingsCurrentlySelectedMarkerColour.Items.IndexOf(item))
                            .FirstOrDefault();
            if (itemIndex != null)
            {
                cbDMFSettingsCurrentlySelectedMarkerColour.SelectedIndex = (int)itemIndex;
            }
            else
            {
                cbDMFSettingsCurrentlySelectedMarkerColour.SelectedIndex = 0;
            }

            // The moving-marker box is filled last, using the same list and lookup.
            System.Windows.Controls.ComboBox cbDMFSettingsMovingMarkerColour = (System.Windows.Controls.ComboBox)this.FindName("DMFSettingsMovingMarkerColour");
            foreach (string colourName in colourNames)
            {
                cbDMFSettingsMovingMarkerColour.Items.Add(colourName);
            }
            itemIndex = cbDMFSettingsMovingMarkerColour.Items
                            .Cast<string>()
                            .Where(item => item == appSettings.MovingMarkerColour)
                            .Select(item => cbDMFSettingsMovingMarkerColour.Items.IndexOf(item))
                            .FirstOrDefault();
            // As with the other six boxes, an unmatched name selects the first list entry.
            if (itemIndex != null)
            {
                cbDMFSettingsMovingMarkerColour.SelectedIndex = (int)itemIndex;
            }
            else
            {
                cbDMFSettingsMovingMarkerColour.SelectedIndex = 0;
            }
        }
    } 
    
}
