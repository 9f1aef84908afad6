// Stand-in for the GMap.NET map control library (see the README): the Web Mercator arithmetic
// the map control uses. Other projections are left out.
using System;
using System.Windows;

namespace GMap.NET.Projections
{
    /// <summary>
    /// The world is a square of 256 × 2^zoom pixels: x grows east from longitude -180, y grows
    /// south from the top edge at about latitude 85.05.
    /// </summary>
    public static class MercatorProjection
    {
        private const double TileSize = 256;

        public static double WorldSize(double zoom)
        {
            return TileSize * Math.Pow(2, zoom);
        }

        public static Point FromLatLngToPixel(PointLatLng point, double zoom)
        {
            double size = WorldSize(zoom);
            double sinLat = Math.Clamp(Math.Sin(point.Lat * Math.PI / 180), -0.9999, 0.9999);
            double x = (point.Lng + 180) / 360 * size;
            double y = (0.5 - Math.Log((1 + sinLat) / (1 - sinLat)) / (4 * Math.PI)) * size;
            return new Point(x, y);
        }

        public static PointLatLng FromPixelToLatLng(Point pixel, double zoom)
        {
            double size = WorldSize(zoom);
            double lng = pixel.X / size * 360 - 180;
            double lat = 90 - 360 * Math.Atan(Math.Exp((pixel.Y / size - 0.5) * 2 * Math.PI)) / Math.PI;
            return new PointLatLng(lat, lng);
        }
    }
}
