// Stand-in for the GMap.NET map control library (see the README): the point type of the modified
// library this program is written against, with its marker ID, polygon ID and IsFirst flag.
// Nothing else of the library's point type is here.
using System;

namespace GMap.NET
{
    /// <summary>
    /// A latitude and longitude in degrees, with the marker and polygon it belongs to and whether
    /// it is the first point of its polygon. Two points are equal when Lat and Lng are equal: the
    /// IDs and IsFirst take no part, so a marker's Position finds its point in a polygon.
    /// </summary>
    public struct PointLatLng : IEquatable<PointLatLng>
    {
        public PointLatLng() : this(0, 0)
        {
        }

        public PointLatLng(double lat, double lng) : this(lat, lng, "", "", "", false)
        {
        }

        /// <summary>
        /// The third string is taken and not kept: nothing reads it.
        /// </summary>
        public PointLatLng(double lat, double lng, string markerID, string polygonID, string unused, bool isFirst)
        {
            Lat = lat;
            Lng = lng;
            MarkerID = markerID;
            PolygonID = polygonID;
            IsFirst = isFirst;
        }

        public double Lat { get; set; }
        public double Lng { get; set; }
        public string MarkerID { get; set; }
        public string PolygonID { get; set; }
        public bool IsFirst { get; set; }

        public bool Equals(PointLatLng other)
        {
            return Lat == other.Lat && Lng == other.Lng;
        }

        public override bool Equals(object obj)
        {
            return obj is PointLatLng other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Lat, Lng);
        }

        public static bool operator ==(PointLatLng left, PointLatLng right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(PointLatLng left, PointLatLng right)
        {
            return !left.Equals(right);
        }
    }
}
