// Stand-in for the ordering API server's distance search: great-circle distance in miles.
using System;

namespace ApiServer
{
    public static class Geo
    {
        public static double MilesBetween(double lat1, double lng1, double lat2, double lng2)
        {
            const double earthRadiusMiles = 3958.8;
            double ToRad(double d) => d * Math.PI / 180.0;
            var dLat = ToRad(lat2 - lat1);
            var dLng = ToRad(lng2 - lng1);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                + Math.Cos(ToRad(lat1)) * Math.Cos(ToRad(lat2)) * Math.Sin(dLng / 2) * Math.Sin(dLng / 2);
            return earthRadiusMiles * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }
    }
}
