// Stand-in for the CoordinateSharp library (not served by any registry): sunrise and sunset for a place
// and date, written from this project's scheduler and the public NOAA solar calculation (sunrise and
// sunset when the sun's centre is 0.833 degrees below the horizon). Times are UTC; latitude is north
// positive, longitude east positive.
namespace CoordinateSharp
{
    public static class Celestial
    {
        /// <summary>The first sunrise at or after the given UTC time.</summary>
        public static DateTime Get_Next_SunRise(double lat, double longi, DateTime date)
        {
            return FindEvent(lat, longi, date, isSunrise: true, forward: true);
        }

        /// <summary>The last sunrise at or before the given UTC time.</summary>
        public static DateTime Get_Last_SunRise(double lat, double longi, DateTime date)
        {
            return FindEvent(lat, longi, date, isSunrise: true, forward: false);
        }

        /// <summary>The first sunset at or after the given UTC time.</summary>
        public static DateTime Get_Next_SunSet(double lat, double longi, DateTime date)
        {
            return FindEvent(lat, longi, date, isSunrise: false, forward: true);
        }

        /// <summary>The last sunset at or before the given UTC time.</summary>
        public static DateTime Get_Last_SunSet(double lat, double longi, DateTime date)
        {
            return FindEvent(lat, longi, date, isSunrise: false, forward: false);
        }

        /// <summary>
        /// Walks day by day from the given time (a day before it, or after it when going back, since an
        /// event computed for one UTC day may fall in the day next to it) until an event lies on the
        /// wanted side. Days without the event (polar day or night) are passed over.
        /// </summary>
        private static DateTime FindEvent(double lat, double longi, DateTime date, bool isSunrise, bool forward)
        {
            var day = date.Date.AddDays(forward ? -1 : 1);
            for (var i = 0; i < 370; i++, day = day.AddDays(forward ? 1 : -1))
            {
                var minutes = EventMinutesUtc(lat, longi, day, isSunrise);
                if (double.IsNaN(minutes))
                {
                    continue;
                }
                var time = day.AddMinutes(minutes);
                if (forward ? time >= date : time <= date)
                {
                    return DateTime.SpecifyKind(time, DateTimeKind.Utc);
                }
            }
            throw new InvalidOperationException($"No {(isSunrise ? "sunrise" : "sunset")} within a year of {date:u} at {lat}, {longi}.");
        }

        /// <summary>
        /// Minutes after 00:00 UTC of the day at which the sun rises or sets (may be below 0 or past
        /// 1440); NaN when it does not that day. Solved once at 0h and once more at the time found.
        /// </summary>
        private static double EventMinutesUtc(double lat, double longi, DateTime day, bool isSunrise)
        {
            var julianDay = (day - new DateTime(2000, 1, 1, 12, 0, 0)).TotalDays + 2451545.0;
            var minutes = SolveEventMinutes(lat, longi, julianDay, isSunrise);
            return double.IsNaN(minutes) ? minutes : SolveEventMinutes(lat, longi, julianDay + minutes / 1440.0, isSunrise);
        }

        private static double SolveEventMinutes(double lat, double longi, double julianDay, bool isSunrise)
        {
            var t = (julianDay - 2451545.0) / 36525.0;

            var meanLongitude = Normalize(280.46646 + t * (36000.76983 + t * 0.0003032));
            var meanAnomaly = 357.52911 + t * (35999.05029 - 0.0001537 * t);
            var eccentricity = 0.016708634 - t * (0.000042037 + 0.0000001267 * t);
            var m = Radians(meanAnomaly);
            var equationOfCentre = Math.Sin(m) * (1.914602 - t * (0.004817 + 0.000014 * t))
                                   + Math.Sin(2 * m) * (0.019993 - 0.000101 * t)
                                   + Math.Sin(3 * m) * 0.000289;
            var omega = Radians(125.04 - 1934.136 * t);
            var apparentLongitude = meanLongitude + equationOfCentre - 0.00569 - 0.00478 * Math.Sin(omega);
            var meanObliquity = 23 + (26 + (21.448 - t * (46.815 + t * (0.00059 - t * 0.001813))) / 60) / 60;
            var obliquity = meanObliquity + 0.00256 * Math.Cos(omega);
            var declination = Math.Asin(Math.Sin(Radians(obliquity)) * Math.Sin(Radians(apparentLongitude)));

            var y = Math.Pow(Math.Tan(Radians(obliquity) / 2), 2);
            var l0 = Radians(meanLongitude);
            var equationOfTime = 4 * Degrees(y * Math.Sin(2 * l0)
                                             - 2 * eccentricity * Math.Sin(m)
                                             + 4 * eccentricity * y * Math.Sin(m) * Math.Cos(2 * l0)
                                             - 0.5 * y * y * Math.Sin(4 * l0)
                                             - 1.25 * eccentricity * eccentricity * Math.Sin(2 * m));

            var latitude = Radians(lat);
            var cosHourAngle = Math.Cos(Radians(90.833)) / (Math.Cos(latitude) * Math.Cos(declination))
                               - Math.Tan(latitude) * Math.Tan(declination);
            if (cosHourAngle < -1 || cosHourAngle > 1)
            {
                return double.NaN;
            }
            var hourAngle = Degrees(Math.Acos(cosHourAngle));
            return 720 - 4 * (longi + (isSunrise ? hourAngle : -hourAngle)) - equationOfTime;
        }

        private static double Normalize(double degrees)
        {
            degrees %= 360;
            return degrees < 0 ? degrees + 360 : degrees;
        }

        private static double Radians(double degrees) => degrees * Math.PI / 180;

        private static double Degrees(double radians) => radians * 180 / Math.PI;
    }
}
