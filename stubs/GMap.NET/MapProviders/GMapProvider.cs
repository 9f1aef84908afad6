// Stand-in for the GMap.NET map control library (see the README): the providers the program can
// choose. No imagery server can be reached here, so no provider draws tiles; the map's plain
// background stands in for them.
namespace GMap.NET.MapProviders
{
    public abstract class GMapProvider
    {
    }

    public class BingHybridMapProvider : GMapProvider
    {
        public static readonly BingHybridMapProvider Instance = new BingHybridMapProvider();
    }

    public class GoogleHybridMapProvider : GMapProvider
    {
        public static readonly GoogleHybridMapProvider Instance = new GoogleHybridMapProvider();
    }

    public class OpenStreetMapProvider : GMapProvider
    {
        public static readonly OpenStreetMapProvider Instance = new OpenStreetMapProvider();
    }
}
