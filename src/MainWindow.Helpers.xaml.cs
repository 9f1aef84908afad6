/*
 * Provides helper types for MainWindow: a settings holder with default values, area unit
 * conversions, geographic distance and point spacing along a line, a folder scanner, and a
 * coordinate calculator that holds an Earth radius. The geometry helpers are static and keep no
 * state. FindPointsAlongLine calls DistanceBetweenTwoGPSCoordinates to get the total length, then
 * calls CalculateIntermediatePoint once per step. PointGenerator instead takes its distance
 * function as a delegate, so the caller chooses the metric and its units. FolderAnalyzer reads the
 * file system and packs each subfolder into a FolderInfo.
 */
using System;
using System.IO;
using GMap.NET;
using System.Windows;
using System.Collections.Generic;

namespace Drone_Mission_Factory
{
    public partial class MainWindow : Window
    {
        #region Types

        /// <summary>
        /// Holds the application's settings, with each value already set to its default when a new
        /// instance is built with the empty constructor.
        /// </summary>
        public class AppSettings
        {
            /// <summary>
            /// Each property reads and writes one of the public underscore fields below, so setting
            /// either the property or the field changes the same value.
            /// </summary>
            public string MovingMarkerColour { get => _movingMarkerColour; set => _movingMarkerColour = value; }
            public string UnselectedPolygonColour { get => _unselectedPolygonColour; set => _unselectedPolygonColour = value; }
            public string SelectedPolygonColour { get => _selectedPolygonColour; set => _selectedPolygonColour = value; }
            public string CurrentlySelectedMarkerColour { get => _currentlySelectedMarkerColour; set => _currentlySelectedMarkerColour = value; }
            public string SelectedMarkerColour { get => _selectedMarkerColour; set => _selectedMarkerColour = value; }
            public string SelectedFirstMarkerColour { get => _selectedFirstMarkerColour; set => _selectedFirstMarkerColour = value; }
            public string UnselectedMarkerColour { get => _unselectedMarkerColour; set => _unselectedMarkerColour = value; }
            public bool ShowCentreCrossHair { get => _showCentreCrossHair; set => _showCentreCrossHair = value; }
            public bool AutomaticFileNamingEnabled { get => _automaticFileNamingEnabled; set => _automaticFileNamingEnabled = value; }
            public string DefaultLocationOnStartup { get => _defaultLocationOnStartup; set => _defaultLocationOnStartup = value; }
            public string MapProvider { get => _mapProvider; set => _mapProvider = value; }
            public string MeasuringSystem { get => _measuringSystem; set => _measuringSystem = value; }
            public bool SnapMapToMissionOnSelect { get => _snapMapToMissionOnSelect; set => _snapMapToMissionOnSelect = value; }
            public int SplitMarkersIntermediateMarkerDistance { get => _splitMarkersIntermediateMarkerDistance; set => _splitMarkersIntermediateMarkerDistance = value; }
            public int PolygonSliceIntermediateMarkerDistance { get => _polygonSliceIntermediateMarkerDistance; set => _polygonSliceIntermediateMarkerDistance = value; }
            public string AppFolder { get => _appFolder; set => _appFolder = value; }
            public string MissionPrefix { get => _missionPrefix; set => _missionPrefix = value; }
            public string ProjectsFolder { get => _projectsFolder; set => _projectsFolder = value; }
            public string TemplatesPath { get => _templatesPath; set => _templatesPath = value; }
            public string TemplateName { get => _templateName; set => _templateName = value; }
            public string ProductVersion { get => _productVersion; set => _productVersion = value; }
            public int ProjectsPanelGridWidthExpanded { get => _projectsPanelGridWidthExpanded; set => _projectsPanelGridWidthExpanded = value; }
            public int ProjectsPanelGridWidthCollapsed { get => _projectsPanelGridWidthCollapsed; set => _projectsPanelGridWidthCollapsed = value; }
            public int MissionsPanelGridWidthExpanded { get => _missionsPanelGridWidthExpanded; set => _missionsPanelGridWidthExpanded = value; }
            public int MissionsPanelGridWidthCollapsed { get => _missionsPanelGridWidthCollapsed; set => _missionsPanelGridWidthCollapsed = value; }

            /// <summary>
            /// Colour settings are stored as colour names in plain strings; nothing in this class
            /// checks that a name is valid.
            /// </summary>
            public string _movingMarkerColour
                = "Red";

            public string _currentlySelectedMarkerColour
                = "Yellow";

            public string _selectedMarkerColour
                = "Olive";

            public string _unselectedMarkerColour
                = "LightBlue";

            public string _selectedFirstMarkerColour
                = "Tomato";

            public string _selectedPolygonColour
                = "Yellow";

            public string _unselectedPolygonColour
                = "Black";
         
            public bool _showCentreCrossHair
                = true;
           
            /// <summary>
            /// The folder, template and prefix settings hold bare names rather than full paths.
            /// </summary>
            public string _projectsFolder
                           = "ProjectsFolder";

            public string _defaultLocationOnStartup
                           = "Dunkeswell";

            public string _mapProvider
                           = "Bing Hybrid";

            public string _appFolder
                = "DMF Files";

            public string _templatesPath
                = "KMLTemplates";

            public string _templateName
                = "DMFTemplate.kml";

            public string _productVersion
                = "0.9 (Public Preview)";

            public string _measuringSystem
                = "Imperial";

            public bool _automaticFileNamingEnabled
                = false;

            /// <summary>
            /// Panel widths come in pairs, one width for the expanded state and one for the
            /// collapsed state of the same panel.
            /// </summary>
            public int _projectsPanelGridWidthExpanded
                = 250;

            public int _projectsPanelGridWidthCollapsed
                = 30;

            public int _missionsPanelGridWidthExpanded
                = 250;

            public int _missionsPanelGridWidthCollapsed
                = 25;

            public string _missionPrefix
                = "Mission";

            /// <summary>
            /// These intermediate marker distances are stored as whole numbers, and no range is
            /// enforced on them here.
            /// </summary>
            public int _polygonSliceIntermediateMarkerDistance
                = 500;

            public int _splitMarkersIntermediateMarkerDistance
                = 50;

            public bool _snapMapToMissionOnSelect
                = true;

            public AppSettings()
            {
            }
        }


        /// <summary>
        /// Converts areas between square metres, acres and hectares using plain multiplication or
        /// division. For example, 10000 square metres gives about 2.471 acres, and 40468.56 square
        /// metres gives about 4.047 hectares.
        /// </summary>
        public class AreaConverter
        {
            // Conversion constants
            private const double SquareMetersPerAcre = 4046.85642240;
            private const double SquareMetersPerHectare = 10000.0;

            // Metric to Imperial Conversions
            public static double ConvertSquareMetersToAcres(double squareMeters) => squareMeters / SquareMetersPerAcre;
            public static double ConvertSquareMetersToHectares(double squareMeters) => squareMeters / SquareMetersPerHectare;

            // Imperial to Metric Conversions
            public static double ConvertAcresToSquareMeters(double acres) => acres * SquareMetersPerAcre;
            /// <summary>
            /// The two acre-hectare conversions use a literal factor instead of combining the two
            /// constants above, so the results can differ slightly in the last digits from going
            /// through square metres.
            /// </summary>
            public static double ConvertAcresToHectares(double acres) => acres / 2.471053816;
            public static double ConvertHectaresToSquareMeters(double hectares) => hectares * SquareMetersPerHectare;
            public static double ConvertHectaresToAcres(double hectares) => hectares * 2.471053816;
        }

        /// <summary>
        /// Provides stateless geographic helpers that work on latitude and longitude in degrees and
        /// on distances in metres.
        /// </summary>
        public class LocationHelper
        {
            // Haversine formula to calculate the distance between two GPS coordinates
            public static double DistanceBetweenTwoGPSCoordinates(PointLatLng SourcePoint, PointLatLng DestinationPoint)
            {
                const double R = 6371000; // Radius of the Earth in meters

                // Angles are converted from degrees to radians because Math.Sin and Math.Cos
                // expect radians.
                double lat1 = SourcePoint.Lat * Math.PI / 180.0;
                double lon1 = SourcePoint.Lng * Math.PI / 180.0;
                double lat2 = DestinationPoint.Lat * Math.PI / 180.0;
                double dLon = (DestinationPoint.Lng * Math.PI / 180.0) - lon1;

                // Here a is the square of half the chord length between the points on a unit
                // sphere, and c is the central angle in radians. For example, points one degree of
                // latitude apart give c of about 0.01745, so the result is about 111195 metres.
                double a = Math.Pow(Math.Sin((lat2 - lat1) / 2), 2) +
                           Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dLon / 2), 2);

                double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));

                double distance = R * c; // Distance in meters
                return distance;
            }

            /// <summary>
            /// Computes the great-circle distance between the two points, caps the requested
            /// distance at that length, and then moves that fraction of the way by interpolating
            /// latitude and longitude linearly. The returned point is in degrees.
            /// </summary>
            public static (double Latitude, double Longitude) CalculateIntermediatePoint(double startLat, double startLon, double endLat, double endLon, double distanceMeters)
            {
                double dLat = endLat * Math.PI / 180 - startLat * Math.PI / 180;
                double dLon = endLon * Math.PI / 180 - startLon * Math.PI / 180;

                double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                           Math.Cos(startLat * Math.PI / 180) * Math.Cos(endLat * Math.PI / 180) *
                           Math.Sin(dLon / 2) * Math.Sin(dLon / 2);

                // This repeats the haversine steps of DistanceBetweenTwoGPSCoordinates with the
                // same radius, so FindPointsAlongLine and this method agree on the total length.
                double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
                double distance = 6371000 * c; // Distance in meters

                // Ensure the distance does not exceed the maximum possible distance
                if (distanceMeters > distance)
                {
                    distanceMeters = distance;
                }

                // Calculate the fraction of the way
                double fraction = distanceMeters / distance;

                // Calculate intermediate point using linear interpolation of latitude and longitude
                double lat = startLat * Math.PI / 180 + fraction * (endLat * Math.PI / 180 - startLat * Math.PI / 180);
                double lon = startLon * Math.PI / 180 + fraction * (endLon * Math.PI / 180 - startLon * Math.PI / 180);

                // Convert back to degrees
                double intermediateLat = lat * 180 / Math.PI;
                double intermediateLon = lon * 180 / Math.PI;

                return (intermediateLat, intermediateLon);
            }

            /// <summary>
            /// Returns points spaced every distance metres from the beginning, stopping before the
            /// end. The beginning and end points themselves are not included. For example, a total
            /// length of 120 m with distance 50 gives points at 50 m and 100 m.
            /// </summary>
            public static List<PointLatLng> FindPointsAlongLine(PointLatLng beginning, PointLatLng end, double distance)
            {
                List<PointLatLng> points = new List<PointLatLng>();

                // Ensure distance is positive
                if (distance <= 0)
                {
                    throw new ArgumentException("Distance must be positive.");
                }

                // Calculate the total distance between beginning and end points
                double totalDistance = DistanceBetweenTwoGPSCoordinates(beginning, end);

                // Check if the total distance is greater than zero
                if (totalDistance <= 0)
                {
                    // Identical points give an empty list instead of points with an undefined
                    // fraction.
                    return points; // No points to return if the distance is zero or negative
                }

                double offset = distance;
                double currentDistance = distance;

                // Interpolate points along the path
                while (currentDistance < totalDistance)
                {
                    // If any step throws, the error is written to the console and the points found
                    // so far are returned.
                    try
                    {
                        var interPos = CalculateIntermediatePoint(beginning.Lat, beginning.Lng, end.Lat, end.Lng, currentDistance);
                        points.Add(new PointLatLng { Lat = interPos.Latitude, Lng = interPos.Longitude });

                        // Move to the next point
                        currentDistance += offset;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Error calculating point: " + ex.Message);
                        break;
                    }

                }

                return points;
            }
        }

        /// <summary>
        /// This type is designed to handle the logic for computing actual details
        /// about the folders inside a directory.
        /// This will ultimately be used to provide details about KML projects loaded
        /// into the Drone Mission Factory app.
        /// </summary>
        public class FolderAnalyzer
        {
            /// <summary>
            /// Returns one FolderInfo for each immediate subfolder of directoryPath. Any exception,
            /// such as a missing folder or a null path, stops the scan and returns the folders
            /// collected up to that point, which may be none.
            /// </summary>
            public List<FolderInfo> GetFolders(string directoryPath)
            {
                var folders = new List<FolderInfo>();

                try
                {
                    foreach (var directory in Directory.EnumerateDirectories(directoryPath))
                    {
                        var name = System.IO.Path.GetFileName(directory);
                        // File.GetLastWriteTime also accepts a directory path, and it returns that
                        // directory's last write time in local time.
                        var lastModifiedDate = File.GetLastWriteTime(directory);
                        // Only files directly inside the subfolder are counted; files in its own
                        // subfolders are not.
                        var fileCount = Directory.GetFiles(directory).Length;

                        var folderInfo = new FolderInfo
                        {
                            Name = name,
                            LastModifiedDate = lastModifiedDate,
                            FileCount = fileCount
                        };
                        folders.Add(folderInfo);
                    }
                }
                catch
                {
                    // exception can be caught and nothing done with it
                    // basically this probably means the folder being looked for is not found
                }
               
                return folders;
            }
        }

        /// <summary>
        /// Plain data record that FolderAnalyzer fills in for each subfolder.
        /// </summary>
        public class FolderInfo
        {
            public string Name { get; set; }
            public DateTime LastModifiedDate { get; set; }
            public int FileCount { get; set; }
        }

        /// <summary>
        /// Produces evenly spaced points strictly between two positions, with the spacing adjusted
        /// so the segments are equal.
        /// </summary>
        public class PointGenerator
        {
            /// <summary>
            /// Lets the caller supply the distance measure. Its result must use the same units as
            /// the interval passed to GenerateIntermediatePoints.
            /// </summary>
            public delegate double DistanceDelegate(PointLatLng point1, PointLatLng point2);

            public List<PointLatLng> GenerateIntermediatePoints(PointLatLng startPoint, PointLatLng endPoint, double interval, DistanceDelegate distanceDelegate)
            {
                List<PointLatLng> intermediatePoints = new List<PointLatLng>();

                // Calculate the total distance between the start and end points using the delegate method
                double totalDistance = distanceDelegate(startPoint, endPoint);

                // Validate if the total distance is valid
                if (totalDistance <= 0)
                {
                    return intermediatePoints;
                }

                // Calculate the number of intermediate points needed
                int numberOfPoints = (int)Math.Floor(totalDistance / interval);

                
                if ( numberOfPoints <= 0 )
                {
                    return intermediatePoints;
                }

                // Generate intermediate points by dividing the total distance into equal intervals
                for (int i = 1; i < numberOfPoints; i++)
                {
                    // Calculate the fraction of the way between the start and end points
                    double fraction = (double)i / numberOfPoints;

                    // Interpolate the intermediate point
                    PointLatLng intermediatePoint = InterpolatePoint(startPoint, endPoint, fraction);

                    // Add the intermediate point to the list
                    intermediatePoints.Add(intermediatePoint);
                }

                return intermediatePoints;
            }

            /// <summary>
            /// Interpolates latitude and longitude linearly in degrees, so points are evenly spaced
            /// in coordinates rather than exactly along the great circle.
            /// </summary>
            private PointLatLng InterpolatePoint(PointLatLng start, PointLatLng end, double fraction)
            {
                // Calculate the interpolated latitude and longitude
                double lat = start.Lat + (end.Lat - start.Lat) * fraction;
                double lng = start.Lng + (end.Lng - start.Lng) * fraction;

                // Return the interpolated point
                return new PointLatLng { Lat = lat, Lng = lng };
            }
        }

        public partial class CoordinateCalculator
        {
            /// <summary>
            /// The radius is fixed when the object is constructed and cannot change afterwards.
            /// </summary>
            private readonly double _radius;

            /// <summary>
            /// The default 6371.0 is in kilometres, whereas LocationHelper works with 6371000 in
            /// metres, so values based on the two radii differ by a factor of 1000.
            /// </summary>
            public CoordinateCalculator(double radius = 6371.0)
            {
                _radius = radius; // Default radius of the Earth in kilometers
            }
        }

        #endregion
    }
}
