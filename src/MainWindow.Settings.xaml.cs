using System;

namespace Drone_Mission_Factory
{
    public partial class MainWindow
    {
        #region Settings Event Handling

        /// <summary>
        /// Toggle file save dialogue autofill name
        /// </summary>
        private void DMFAutomaticFileNamingEnabled_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // While DisarmSettingsChangedEvents is set, toggling this box changes neither
            // appSettings nor the INI. Code can therefore set the control without its own
            // assignment being written back.
            if (DisarmSettingsChangedEvents == false)
            {
                //If the settings changed event is not disarmed then continue.
                appSettings.AutomaticFileNamingEnabled = true;
                // bool.ToString() writes "True" or "False". Whatever reads this key back must
                // accept that casing.
                UpdateOrCreateIniValue("AutomaticFileNamingEnabled", appSettings.AutomaticFileNamingEnabled.ToString());
            }
        }

        /// <summary>
        /// Toggle file save dialogue autofill name
        /// </summary>
        private void DMFAutomaticFileNamingEnabled_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Same guard as the Checked handler. Both handlers write the same key, so the last
            // event to fire decides the stored value.
            if (DisarmSettingsChangedEvents == false)
            {
                //If the settings changed event is not disarmed then continue.
                appSettings.AutomaticFileNamingEnabled = false;
                // Writes "False", the counterpart of the Checked handler's "True".
                UpdateOrCreateIniValue("AutomaticFileNamingEnabled", appSettings.AutomaticFileNamingEnabled.ToString());
            }
        }

        /// <summary>
        /// Toggle snap map to mission on selection change behaviour
        /// </summary>
        private void DMFSettingsSnapToMissionOnSelect_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Guarded like the file naming toggle. Setting the box from code while disarmed leaves
            // the INI untouched.
            if (DisarmSettingsChangedEvents == false)
            {
                //If the settings changed event is not disarmed then continue.
                appSettings.SnapMapToMissionOnSelect = true;
                // Stored as "True" under the same key the Unchecked handler clears.
                UpdateOrCreateIniValue("SnapMapToMissionOnSelect", appSettings.SnapMapToMissionOnSelect.ToString());
            }
        }

        /// <summary>
        /// Toggle snap map to mission on selection change behaviour
        /// </summary>
        private void DMFSettingsSnapToMissionOnSelect_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Same guard as the Checked handler.
            if (DisarmSettingsChangedEvents == false)
            {
                //If the settings changed event is not disarmed then continue.
                appSettings.SnapMapToMissionOnSelect = false;
                // Stored as "False". Only these two handlers write this key in this file.
                UpdateOrCreateIniValue("SnapMapToMissionOnSelect", appSettings.SnapMapToMissionOnSelect.ToString());
            }
        }

        /// <summary>
        /// Change the location DMF saves upon closing and loads when restarted.
        /// Value is formatted as "(Latitude),(Longitude),(Zoom)"
        /// e.g. "43.2971515,-3.0113098,15"
        /// </summary>
        private void DMFSettingsDefaultLocationOnStartup_TextChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // Check if the settings changed event is disarmed.
            if (!DisarmSettingsChangedEvents)
            {
                // If the settings changed event is not disarmed then proceed.
                var dmfGrid = (System.Windows.Controls.Grid) FindName("DMF");
                // Requires an element named "DMF" that is a Grid, and a TextBox of this name
                // reachable from it. A missing name gives null and the next line throws. A
                // different element type throws at the cast.
                var DMFSettingsDefaultLocationOnStartup = (System.Windows.Controls.TextBox) dmfGrid.FindName("DMFSettingsDefaultLocationOnStartup");
                // Only outer whitespace is trimmed; the value is not parsed or range-checked.
                // "43.2971515,-3.0113098,15" is kept as typed, and a malformed entry is stored
                // just the same.
                var DMFSettingsDefaultLocationOnStartupValue = DMFSettingsDefaultLocationOnStartup.Text.Trim();

                // Update the application settings with the new value.
                appSettings.DefaultLocationOnStartup = DMFSettingsDefaultLocationOnStartupValue;
                // Update or create the corresponding INI file value.
                UpdateOrCreateIniValue("DefaultLocationOnStartup", appSettings.DefaultLocationOnStartup);
            }
        }


        /// <summary>
        /// Controls the distance between intermediate markers when Splitting.
        /// </summary>
        private void SplitMarkersIntermediateMarkerDistance_TextChange(object sender, System.Windows.RoutedEventArgs e)
        {
            // Check if the settings changed event is disarmed.
            if (!DisarmSettingsChangedEvents)
            {
                // If the settings changed event is not disarmed then proceed.
                var dmfGrid = (System.Windows.Controls.Grid) FindName("DMF");
                // Same lookup rule as the startup location field: the named Grid and TextBox must
                // exist and be of these types.
                var DMFSettingsSplitMarkersIntermediateMarkerDistance = (System.Windows.Controls.TextBox) dmfGrid.FindName("DMFSettingsSplitMarkersIntermediateMarkerDistance");
                // Trimmed so that " 200 " still parses as 200.
                var DMFSettingsSplitMarkersIntermediateMarkerDistanceValue = DMFSettingsSplitMarkersIntermediateMarkerDistance.Text.Trim();

                // Convert.ToInt32 throws on empty text, on non-digits, and on values outside the
                // Int32 range. In each case the catch keeps the previous setting. For example,
                // with 200 stored, clearing the box or typing "abc" leaves 200. The INI line below
                // then rewrites 200. Negative numbers such as "-5" parse and are kept.
                try
                {
                    // Update the variable with the provided value.
                    appSettings.SplitMarkersIntermediateMarkerDistance = Convert.ToInt32(DMFSettingsSplitMarkersIntermediateMarkerDistanceValue);
                }
                catch
                {
                    // Placeholder here to avoid any errors if the user leaves the input field blank.
                }
                // Update or create the corresponding INI file value.
                UpdateOrCreateIniValue("SplitMarkersIntermediateMarkerDistance", appSettings.SplitMarkersIntermediateMarkerDistance.ToString());
            }
        }

        /// <summary>
        /// Controls intermediate marker distance when adding a new polygon. This controls the distance
        /// between the created points between the first two sets of points. e.g. every 200m.
        /// </summary>
        private void PolygonSliceIntermediateMarkerDistance_TextChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // Check if the settings changed event is disarmed.
            if (!DisarmSettingsChangedEvents)
            {
                // If the settings changed event is not disarmed then proceed.

                var dmfGrid = (System.Windows.Controls.Grid) FindName("DMF");
                // Same lookup rule as the other text settings. A missing or differently typed
                // element fails here or on the next line.
                var DMFSettingsPolygonSliceIntermediateMarkerDistance = (System.Windows.Controls.TextBox) dmfGrid.FindName("DMFSettingsPolygonSliceIntermediateMarkerDistance");
                // Trimmed before parsing, so surrounding spaces do not cause a parse failure.
                var DMFSettingsPolygonSliceIntermediateMarkerDistanceValue = DMFSettingsPolygonSliceIntermediateMarkerDistance.Text.Trim();

                // Any parse failure, whether blank, non-numeric or beyond Int32, leaves the
                // previous distance in place. The INI then receives that previous value, never the
                // rejected text. Zero and negative values are accepted as they are.
                try
                {
                    // Update the variable with the provided value.
                    appSettings.PolygonSliceIntermediateMarkerDistance = Convert.ToInt32(DMFSettingsPolygonSliceIntermediateMarkerDistanceValue);
                }
                catch
                {
                    // Placeholder here to avoid any errors if the user leaves the input field blank.
                }
                // Update or create the corresponding INI file value.
                UpdateOrCreateIniValue("PolygonSliceIntermediateMarkerDistance", appSettings.PolygonSliceIntermediateMarkerDistance.ToString());
            }
        }


        /// <summary>
        /// Controls mission prefix. Prefix is added to the front of a name when saving if AutoFileName
        /// is enabled. (regardless of prefixing being enabled)
        /// </summary>
        private void MissionPrefix_TextChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // Check if the settings changed event is disarmed.
            if (!DisarmSettingsChangedEvents)
            {
                // If the settings changed event is not disarmed then proceed.
                var dmfGrid = (System.Windows.Controls.Grid) FindName("DMF");
                // Same lookup rule as the other text settings.
                var DMFSettingsMissionNamePrefix = (System.Windows.Controls.TextBox) dmfGrid.FindName("DMFSettingsMissionNamePrefix");
                // Outer spaces are trimmed, so any separator the user wants after the prefix is
                // dropped. An empty box stores an empty prefix.
                var DMFSettingsMissionNamePrefixValue = DMFSettingsMissionNamePrefix.Text.Trim();


                // The value is stored as typed, with no filename cleaning, unlike the template
                // name handler below.
                try
                {
                    // Update the variable with the provided value.
                    appSettings.MissionPrefix = DMFSettingsMissionNamePrefixValue;
                }
                catch
                {
                    // Placeholder here to avoid any errors if the user leaves the input field blank.
                }

                // Update or create the corresponding INI file value.
                UpdateOrCreateIniValue("MissionPrefix", appSettings.MissionPrefix);
            }
        }


        /// <summary>
        /// Projects folder, also known as working directory. Where the program saves to by default and looks
        /// for working files.
        /// </summary>
        private void ProjectsFolder_TextChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // Check if the settings changed event is disarmed.
            if (!DisarmSettingsChangedEvents)
            {
                // If the settings changed event is not disarmed then proceed.
                var dmfGrid = (System.Windows.Controls.Grid) FindName("DMF");
                // Same lookup rule as the other text settings.
                var DMFSettingsProjectsDirectory = (System.Windows.Controls.TextBox) dmfGrid.FindName("DMFSettingsProjectsDirectory");
                // The path is trimmed but not checked for existence here. An empty box stores an
                // empty folder setting.
                var DMFSettingsProjectsDirectoryValue = DMFSettingsProjectsDirectory.Text.Trim();

                // Stored as typed. Every keystroke replaces the setting and rewrites the INI, so
                // partial paths are saved while the user types.
                try
                {
                    // Update the variable with the provided value.
                    appSettings.ProjectsFolder = DMFSettingsProjectsDirectoryValue;
                }
                catch
                {
                    // Placeholder here to avoid any errors if the user leaves the input field blank.
                }

                // Update or create the corresponding INI file value.
                UpdateOrCreateIniValue("ProjectsFolder", appSettings.ProjectsFolder);
            }
        }


        /// <summary>
        /// Templates folder. Where the program looks for KML templates.
        /// </summary>
        private void TemplatesFolder_TextChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // Check if the settings changed event is disarmed.
            if (!DisarmSettingsChangedEvents)
            {
                // If the settings changed event is not disarmed then proceed.
                var dmfGrid = (System.Windows.Controls.Grid) FindName("DMF");
                // Same lookup rule as the other text settings.
                var DMFSettingsKMLTemplatesDirectory = (System.Windows.Controls.TextBox) dmfGrid.FindName("DMFSettingsKMLTemplatesDirectory");
                // Trimmed only; the folder is not checked for existence before it is stored.
                var DMFSettingsKMLTemplatesDirectoryValue = DMFSettingsKMLTemplatesDirectory.Text.Trim();


                // Each intermediate state of the text is written to the INI while typing, not only
                // the final path.
                try
                {
                    // Update the variable with the provided value.
                    appSettings.TemplatesPath = DMFSettingsKMLTemplatesDirectoryValue;
                }
                catch
                {
                    // Placeholder here to avoid any errors if the user leaves the input field blank.
                }

                // Update or create the corresponding INI file value.
                UpdateOrCreateIniValue("TemplatesPath", appSettings.TemplatesPath);
            }
        }



        /// <summary>
        /// Template name. The value inside this text box controls what default KML is used
        /// when adding new points automatically.
        /// NTFS file check. Turns the input box red if the provided filename is not
        /// considered safe.
        /// </summary>
        private void TemplateName_TextChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // Check if the settings changed event is disarmed.
            if (!DisarmSettingsChangedEvents)
            {
                // If the settings changed event is not disarmed then proceed.
                var dmfGrid = (System.Windows.Controls.Grid) FindName("DMF");
                // Same lookup rule as the other text settings.
                var DMFSettingsKMLTemplateName = (System.Windows.Controls.TextBox) dmfGrid.FindName("DMFSettingsKMLTemplateName");
                // The trimmed text is cleaned before the safety check, so the check sees the
                // cleaned name, not the raw input.
                var DMFSettingsKMLTemplateNameValue = DMFSettingsKMLTemplateName.Text.Trim();

                // Clean the filename so it is safe for NTFS.
                DMFSettingsKMLTemplateNameValue = cleanNTFSFilename(DMFSettingsKMLTemplateNameValue);

                // If the value is now safe then proceed.
                if (IsFilenameSafeNTFS(appSettings.ProjectsFolder, DMFSettingsKMLTemplateNameValue))
                {
                    // Only a name that passes IsFilenameSafeNTFS, checked against the projects
                    // folder, reaches this block. A rejected name leaves the stored value and the
                    // INI as they were.
                    try
                    {
                        // Update the variable with the provided value.
                        appSettings.TemplateName = DMFSettingsKMLTemplateNameValue;
                        // Writing the cleaned name back changes Text when cleaning altered it. If
                        // this handler is attached to TextChanged, it then runs again on the
                        // cleaned value.
                        DMFSettingsKMLTemplateName.Text = DMFSettingsKMLTemplateNameValue;
                        // Resets the red background left by an earlier rejected entry once a name
                        // passes.
                        DMFSettingsKMLTemplateName.Background = System.Windows.Media.Brushes.White;
                    }
                    catch
                    {
                        // Placeholder here to avoid any errors if the user leaves the input field blank.
                    }

                    // Update or create the corresponding INI file value.
                    UpdateOrCreateIniValue("TemplateName", appSettings.TemplateName);
                }
                else
                {
                    // The box only turns red; the previous value stays stored and the INI is not
                    // touched.
                    DMFSettingsKMLTemplateName.Background = System.Windows.Media.Brushes.Red;
                }
            }
        }



        /// <summary>
        /// Stops keys doing stuff like toggling the setting. Also stops keypresses ending up in the input window.
        /// </summary>
        public void avoidKeyHandling(object sender, System.Windows.RoutedEventArgs e)
        {
            // Intentionally does nothing.
        }
        #endregion Settings



        #region Colours

        // UNSELECTED MARKERS
        public void UnselectedMarkerColour_SelectionChange(object sender, System.Windows.RoutedEventArgs e)
        {
            // Check if the settings changed event is disarmed.
            if (!DisarmSettingsChangedEvents)
            {
                // If the settings changed event is not disarmed then proceed.

                // Finds the combobox that we are executing this for
                var myControl = (System.Windows.Controls.ComboBox) FindName("DMFSettingsUnselectedMarkerColour");
                // Gets the combobox selected item and removes the added text that C# adds on.
                var colourName = myControl.SelectedItem.ToString().Replace("System.Windows.Controls.ComboBoxItem: ", "");

                // Update or create the corresponding INI file value.
                UpdateOrCreateIniValue("UnselectedMarkerColour", colourName);

                // Converts the colour name to a colour.
                System.Windows.Media.ColorConverter.ConvertFromString(colourName);
                // ConvertFromString throws for a name WPF does not recognise, so this assignment
                // only happens for a valid colour name. The INI write above happens first, before
                // that check. ComboBoxItem.ToString() has the form
                // "System.Windows.Controls.ComboBoxItem: Red", which is why the prefix is stripped
                // before use.
                appSettings.UnselectedMarkerColour = colourName;
            }
        }

        // SELECTED FIRST MARKERS
        public void SelectedFirstMarkerColour_SelectionChange(object sender, System.Windows.RoutedEventArgs e)
        {
            // Check if the settings changed event is disarmed.
            if (!DisarmSettingsChangedEvents)
            {
                // If the settings changed event is not disarmed then proceed.

                // Finds the combobox that we are executing this for
                var myControl = (System.Windows.Controls.ComboBox) FindName("DMFSettingsSelectedFirstMarkerColour");
                // Gets the combobox selected item and removes the added text that C# adds on.
                var colourName = myControl.SelectedItem.ToString().Replace("System.Windows.Controls.ComboBoxItem: ", "");

                // Update or create the corresponding INI file value.
                UpdateOrCreateIniValue("SelectedFirstMarkerColour", colourName);

                // Converts the colour name to a colour.
                System.Windows.Media.ColorConverter.ConvertFromString(colourName);
                // Same order as the unselected marker handler: INI first, then the name is parsed,
                // then appSettings is set only if parsing succeeded.
                appSettings.SelectedFirstMarkerColour = colourName;
            }
        }

        // CURRENTLY SELECTED MARKERS
        public void CurrentlySelectedMarkerColour_SelectionChange(object sender, System.Windows.RoutedEventArgs e)
        {
            // Check if the settings changed event is disarmed.
            if (!DisarmSettingsChangedEvents)
            {
                // If the settings changed event is not disarmed then proceed.

                // Finds the combobox that we are executing this for
                var myControl = (System.Windows.Controls.ComboBox) FindName("DMFSettingsCurrentlySelectedMarkerColour");
                // Gets the combobox selected item and removes the added text that C# adds on.
                var colourName = myControl.SelectedItem.ToString().Replace("System.Windows.Controls.ComboBoxItem: ", "");

                // Update or create the corresponding INI file value.
                UpdateOrCreateIniValue("CurrentlySelectedMarkerColour", colourName);

                // Converts the colour name to a colour.
                System.Windows.Media.ColorConverter.ConvertFromString(colourName);
                // Set only after ConvertFromString accepts the name. The INI key is already
                // written at this point.
                appSettings.CurrentlySelectedMarkerColour = colourName;
            }
        }


        // SELECTED MARKERS
        public void SelectedMarkerColour_SelectionChange(object sender, System.Windows.RoutedEventArgs e)
        {
            // Check if the settings changed event is disarmed.
            if (!DisarmSettingsChangedEvents)
            {
                // If the settings changed event is not disarmed then proceed.

                // Finds the combobox that we are executing this for
                var myControl = (System.Windows.Controls.ComboBox) FindName("DMFSettingsSelectedMarkerColour");
                // Gets the combobox selected item and removes the added text that C# adds on.
                var colourName = myControl.SelectedItem.ToString().Replace("System.Windows.Controls.ComboBoxItem: ", "");

                // Update or create the corresponding INI file value.
                UpdateOrCreateIniValue("SelectedMarkerColour", colourName);

                // Converts the colour name to a colour.
                System.Windows.Media.ColorConverter.ConvertFromString(colourName);
                // Same rule as the other colour handlers: an unrecognised name stops here, after
                // the INI write.
                appSettings.SelectedMarkerColour = colourName;
            }
        }

        // SELECTED POLYGONS
        public void SelectedPolygonColour_SelectionChange(object sender, System.Windows.RoutedEventArgs e)
        {
            // Check if the settings changed event is disarmed.
            if (!DisarmSettingsChangedEvents)
            {
                // If the settings changed event is not disarmed then proceed.

                // Finds the combobox that we are executing this for
                var myControl = (System.Windows.Controls.ComboBox) FindName("DMFSettingsSelectedPolygonColour");
                // Gets the combobox selected item and removes the added text that C# adds on.
                var colourName = myControl.SelectedItem.ToString().Replace("System.Windows.Controls.ComboBoxItem: ", "");

                // Update or create the corresponding INI file value.
                UpdateOrCreateIniValue("SelectedPolygonColour", colourName);

                // Converts the colour name to a colour.
                System.Windows.Media.ColorConverter.ConvertFromString(colourName);
                // Stored as the colour name string, not as the parsed Color. Readers must convert
                // it again.
                appSettings.SelectedPolygonColour = colourName;
            }
        }

        // UNSELECTED POLYGONS
        public void UnselectedPolygonColour_SelectionChange(object sender, System.Windows.RoutedEventArgs e)
        {
            // Check if the settings changed event is disarmed.
            if (!DisarmSettingsChangedEvents)
            {
                // If the settings changed event is not disarmed then proceed.

                // Finds the combobox that we are executing this for
                var myControl = (System.Windows.Controls.ComboBox) FindName("DMFSettingsUnselectedPolygonColour");
                // Gets the combobox selected item and removes the added text that C# adds on.
                var colourName = myControl.SelectedItem.ToString().Replace("System.Windows.Controls.ComboBoxItem: ", "");

                // Update or create the corresponding INI file value.
                UpdateOrCreateIniValue("UnselectedPolygonColour", colourName);

                // Converts the colour name to a colour.
                System.Windows.Media.ColorConverter.ConvertFromString(colourName);
                // Reached only when the stripped item text is a colour name WPF can parse.
                appSettings.UnselectedPolygonColour = colourName;
            }
        }

        // MOVING MARKERS
        public void MovingMarkerColour_SelectionChange(object sender, System.Windows.RoutedEventArgs e)
        {
            // Check if the settings changed event is disarmed.
            if (!DisarmSettingsChangedEvents)
            {
                // If the settings changed event is not disarmed then proceed.

                // Finds the combobox that we are executing this for
                var myControl = (System.Windows.Controls.ComboBox) FindName("DMFSettingsMovingMarkerColour");
                // Gets the combobox selected item and removes the added text that C# adds on.
                var colourName = myControl.SelectedItem.ToString().Replace("System.Windows.Controls.ComboBoxItem: ", "");

                // Update or create the corresponding INI file value.
                UpdateOrCreateIniValue("MovingMarkerColour", colourName);

                // Converts the colour name to a colour.
                System.Windows.Media.ColorConverter.ConvertFromString(colourName);
                // Same rule as the other colour handlers: the INI holds the name before parsing,
                // and appSettings gets it only after parsing succeeds.
                appSettings.MovingMarkerColour = colourName;
            }
        }
        #endregion Colours



        #region About
        /// <summary>
        /// Images are matched by Name through Contains, so any image whose name includes one of the
        /// two keys maps to that site. Any other image uses its own Name as the address. TextBlocks
        /// use their trimmed text. Any other sender leaves URLValue empty, and it becomes the bare
        /// scheme below.
        /// </summary>
        private void VisitWebsite_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Open URLs - called by:
            // Visit Website is in the About section.
            // This will open the website behind the clicked logo or link.
            // Will accept control passing in the sender with either a textblock or an image.

            string URLValue = "";


            // Detect sender type first.
            if (sender.GetType() == typeof(System.Windows.Controls.Image))
            {
                // Type image. See which item is sending the event.

                URLValue = ((System.Windows.Controls.Image)sender).Name;

                // Detect the first about logo sending event and set URL
                if (URLValue.Contains("EVLogoAbout"))
                {
                    URLValue = "HTTPS://vendor-site.example";
                }

                // Detect the second about logo sending event and set URL 
                else if (URLValue.Contains("DDAboutLogo"))
                {
                    // Fixed target for the second logo. Like the first, it passes the scheme check
                    // unchanged.
                    URLValue = "HTTPS://partner-site.example";
                }

            }

            // Detect sender is textblock
            else if (sender.GetType() == typeof(System.Windows.Controls.TextBlock))
            {
                // It is a string. Let's send the URL of the textblock.
                System.Windows.Controls.TextBlock sendingTextBlock = (System.Windows.Controls.TextBlock) sender;
                URLValue = sendingTextBlock.Text.Trim();
            }

            // If the URL starts with HTTPS:// then we are good. Otherwise, we need to add it
            if (URLValue.ToLower().StartsWith("http://"))
            {
                // Replace HTTP with HTTPS. HTTP is not supported.
                URLValue = URLValue.Replace("http://", "HTTPS://");
            }
            else if (!URLValue.ToLower().StartsWith("https://"))
            {
                // Add HTTPS:// if not already present.
                URLValue = "HTTPS://" + URLValue;
            }

            // Now let's open the URL in the default browser.
            try
            {
                // .NET 8 defaults UseShellExecute to false, and Process.Start cannot open a URL
                // that way. Shell execution hands the address to the default browser. A launch
                // failure is caught and only logged, so a click never brings the window down.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(URLValue) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                // Handle any errors that may occur during the process of opening the URL.
                Console.WriteLine("Error launching URL: " + ex.Message);
            }

        }
        #endregion About
    }
}
