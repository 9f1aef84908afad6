// Stand-in for the GMap.NET map control library (see the README): the library-wide settings and
// the enums the program sets. There is no cache and no server, so the access mode is only kept.
namespace GMap.NET
{
    public enum AccessMode
    {
        ServerAndCache
    }

    /// <summary>
    /// MousePositionAndCenter: the wheel zooms one level and the point under the mouse becomes
    /// the centre of the map.
    /// </summary>
    public enum MouseWheelZoomType
    {
        MousePositionAndCenter
    }

    public class GMaps
    {
        public static readonly GMaps Instance = new GMaps();

        public AccessMode Mode { get; set; }
    }
}
