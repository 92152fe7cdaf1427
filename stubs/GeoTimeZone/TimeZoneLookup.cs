// Stand-in for the GeoTimeZone library (not served by any registry): the IANA time zone of a place. It
// takes the zone of the nearest place listed in the tz database's zone.tab (each zone's main city, with
// its latitude and longitude, as NodaTime ships it), by great-circle distance. Near a border the nearest
// listed city may lie across it.
using NodaTime.TimeZones;

namespace GeoTimeZone
{
    public static class TimeZoneLookup
    {
        /// <summary>The zone of the place; latitude north positive, longitude east positive.</summary>
        public static TimeZoneResult GetTimeZone(double latitude, double longitude)
        {
            var nearest = TzdbDateTimeZoneSource.Default.ZoneLocations!
                .MinBy(location => Distance(latitude, longitude, location.Latitude, location.Longitude))!;
            return new TimeZoneResult(nearest.ZoneId);
        }

        /// <summary>Central angle between two places (haversine), in radians.</summary>
        private static double Distance(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            var dLatitude = Radians(latitude2 - latitude1);
            var dLongitude = Radians(longitude2 - longitude1);
            var a = Math.Pow(Math.Sin(dLatitude / 2), 2)
                    + Math.Cos(Radians(latitude1)) * Math.Cos(Radians(latitude2)) * Math.Pow(Math.Sin(dLongitude / 2), 2);
            return 2 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        private static double Radians(double degrees) => degrees * Math.PI / 180;
    }

    public class TimeZoneResult
    {
        public TimeZoneResult(string result)
        {
            Result = result;
        }

        /// <summary>The IANA zone id, e.g. Europe/Moscow.</summary>
        public string Result { get; }
    }
}
