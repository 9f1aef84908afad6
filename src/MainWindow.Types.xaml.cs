using System;
using System.Windows;
using System.Windows.Input;

namespace Drone_Mission_Factory
{
    /// <summary>
    /// Main application window aggregating UI handlers and state.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Utility for converting distance and direction into new lat/lon coordinates.
        /// </summary>
        public partial class CoordinateCalculator
        {
            /// <summary>
            /// Calculate the Haversine distance between two points.
            /// </summary>
            /// <param name="lat1">Latitude of the first point.</param>
            /// <param name="lon1">Longitude of the first point.</param>
            /// <param name="lat2">Latitude of the second point.</param>
            /// <param name="lon2">Longitude of the second point.</param>
            /// <returns>Distance in meters.</returns>
            private double Haversine(double lat1, double lon1, double lat2, double lon2)
            {
                // Math.Sin and Math.Cos take radians, so every degree input is converted before
                // use.
                double lat1Rad = lat1 * Math.PI / 180.0;
                double lon1Rad = lon1 * Math.PI / 180.0;
                double lat2Rad = lat2 * Math.PI / 180.0;
                double lon2Rad = lon2 * Math.PI / 180.0;

                double dLat = lat2Rad - lat1Rad;
                double dLon = lon2Rad - lon1Rad;

                // This is the squared half-chord term, which lies between 0 and 1 for real
                // coordinates.
                double a = Math.Pow(Math.Sin(dLat / 2), 2) +
                           Math.Cos(lat1Rad) * Math.Cos(lat2Rad) *
                           Math.Pow(Math.Sin(dLon / 2), 2);

                // Central angle in radians, from 0 for identical points up to π for antipodal
                // ones. Two points 1° apart on one meridian give c = π/180.
                double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));

                // The result is in whatever unit _radius uses, so it is meters only while _radius
                // is in meters.
                return _radius * c; // Distance in meters
            }

            /// <summary>
            /// Calculates the new coordinate based on the current latitude, longitude, and a direction.
            /// </summary>
            /// <param name="lat">The current latitude in degrees.</param>
            /// <param name="lon">The current longitude in degrees.</param>
            /// <param name="direction">The travel direction (N, S, E, W, NE, NW, SE, SW).</param>
            /// <param name="distance">The distance to travel, in the unit of the radius (default 1).</param>
            /// <returns>A tuple holding the new latitude and longitude.</returns>
            public (double, double) CalculateCoordinate(double lat, double lon, string direction, double distance = 1.0)
            {
                // Initialize deltas for latitude and longitude
                double deltaLat = 0;
                // Each delta stays 0 unless its case sets it, so N and S never change longitude,
                // and E and W never change latitude.
                double deltaLon = 0;

                // Handle different directions
                switch (direction.ToUpper())
                {
                    // ToUpper makes matching case-insensitive, so "ne" behaves like "NE". A null
                    // direction throws NullReferenceException before any case is tested.
                    case "N": // North
                        deltaLat = distance / _radius;
                        break;
                    case "S": // South
                        deltaLat = -distance / _radius;
                        break;
                    case "E": // East
                        deltaLon = distance / Math.Cos(lat * Math.PI / 180) / _radius;
                        break;
                    case "W": // West
                        deltaLon = -distance / Math.Cos(lat * Math.PI / 180) / _radius;
                        break;
                    // Each diagonal splits the distance into equal parts of distance × √2/2 per
                    // axis. For example, 100 gives about 70.71 north and 70.71 east.
                    case "NE": // North-East
                        double northeastAngle = Math.PI / 4; // 45 degrees
                        deltaLat = distance * Math.Sin(northeastAngle) / _radius;
                        deltaLon = distance * Math.Cos(northeastAngle) / Math.Cos(lat * Math.PI / 180) / _radius;
                        break;
                    case "NW": // North-West
                        double northwestAngle = Math.PI / 4; // 45 degrees
                        deltaLat = distance * Math.Sin(northwestAngle) / _radius;
                        deltaLon = -distance * Math.Cos(northwestAngle) / Math.Cos(lat * Math.PI / 180) / _radius;
                        break;
                    case "SE": // South-East
                        // At 135° the sine is positive and the cosine negative. The explicit minus
                        // signs here therefore give a southward latitude change and an eastward
                        // longitude change.
                        double southeastAngle = 3 * Math.PI / 4; // 135 degrees
                        deltaLat = -distance * Math.Sin(southeastAngle) / _radius;
                        deltaLon = -distance * Math.Cos(southeastAngle) / Math.Cos(lat * Math.PI / 180) / _radius;
                        break;
                    case "SW": // South-West
                        // At 225° both sine and cosine are already negative, so unlike SE no minus
                        // sign is added. Negating here would flip this case to north-east.
                        double southwestAngle = 5 * Math.PI / 4; // 225 degrees
                        deltaLat = distance * Math.Sin(southwestAngle) / _radius;
                        deltaLon = distance * Math.Cos(southwestAngle) / Math.Cos(lat * Math.PI / 180) / _radius;
                        break;
                    // An empty string, padded text such as " N", or any other label like "NNE"
                    // lands here and throws ArgumentException.
                    default:
                        // Throw an exception for invalid direction input
                        throw new ArgumentException("Invalid direction. Must be 'N', 'S', 'E', 'W', 'NE', 'NW', 'SE', or 'SW'.");
                }

                // Calculate new latitude and longitude
                double newLat = lat + deltaLat * 180.0 / Math.PI;
                // Deltas are in radians and are converted back to degrees. For example, a
                // northward distance of _radius × π/180 adds exactly 1° of latitude. No wrapping
                // or clamping is applied, so results can leave the ±90 and ±180 ranges.
                double newLon = lon + deltaLon * 180.0 / Math.PI;

                // Return the new coordinate as a tuple (Lat,Lon)
                return (newLat, newLon);
            }
        }
        /// <summary>
        /// Data model for polygon metadata.
        /// </summary>
        public class QuadrantData
        {
            public string PolygonID { get; set; }   // unique identifier of the polygon
            public string Quadrant { get; set; }    // quarter of the map the polygon lies in: NE, NW, SE or SW
            public QuadrantData(string polygonID, string quadrant)  
            {
                PolygonID = polygonID;
                Quadrant = quadrant;
            }
        }

        /// <summary>
        /// Pairs a polygon ID with its file name.
        /// </summary>
        /// <param name="polygonID">Unique identifier of the polygon.</param>
        /// <param name="filename">File name to associate.</param>
        public class PolygonFileName
        {
            public PolygonFileName(string polygonID, string filename) 
            {
                PolygonID = polygonID;
                FileName = filename;
            }
            public string PolygonID { get; set; }   // unique identifier of the polygon

            public string FileName { get; set; }
        }


        /// <summary>
        /// Associates a PolygonID with a FromFileName and ToFileName.
        /// </summary>
        /// <param name="fromfilename">CurrentMission File</param>
        /// <param name="tofilename">NewMission File</param>
        public class FileNameFromFilenameTo
        {
            public FileNameFromFilenameTo (string fromfilename, string tofilename, string polygonID) {
                FromFileName = fromfilename;
                ToFileName = tofilename;
                PolygonID = polygonID;
            }
            
            public string PolygonID { get; set; }   // unique identifier of the polygon

            public string FromFileName { get; set; }

            public string ToFileName { get; set; }
        }


        /// <summary>
        /// Holds a quadrant label and its serial number.
        /// </summary>
        public class CountQuadrants
        {
            /// <summary>
            /// The serial defaults to 0 when the caller gives none.
            /// </summary>
            public CountQuadrants(string quadrant, int quadrantSerial = 0)
            {
                Quadrant = quadrant;
                QuadrantSerial = quadrantSerial;
            }

            public string Quadrant { get; set; }
            public int QuadrantSerial { get; set;}
        }

        public delegate void UserInputReceivedHandler(string userInput);

        /// <summary>
        /// A command that can always execute.
        /// </summary>
        public class RelayCommand : ICommand
        {
            /// <summary>
            /// The action to execute.
            /// </summary>
            private Action _execute;

            /// <summary>
            /// Constructor for the RelayCommand class.
            /// </summary>
            public RelayCommand(Action execute)
            {
                // A null action is accepted here and only fails with NullReferenceException when
                // Execute runs.
                _execute = execute;
            }

            /// <summary>
            /// Determines whether the command can execute.
            /// </summary>
            public bool CanExecute(object parameter)
            {
                // Always true, so the bound control is never disabled by this command.
                return true;
            }

            /// <summary>
            /// Event raised when the ability of the command to execute changes.
            /// </summary>
            public event EventHandler CanExecuteChanged;

            /// <summary>
            /// Executes the command.
            /// </summary>
            public void Execute(object parameter)
            {
                // The command parameter is ignored, and the stored action runs with no arguments.
                _execute.Invoke();
            }
        }


    }
}
