/*
 * Computes the great-circle distance between two coordinates with the haversine formula on a
 * sphere of radius 6378.16 km, then converts kilometres to miles.
 */
using System;

namespace ZalbeRio
{
    static class LocationUtils
    {
        // radius in km
        private const double radius = 6378.16;

        /// <summary>
        /// Converts degrees to radians, e.g. 180 gives Math.PI.
        /// </summary>
        private static double Radians(double x)
        {
            return x * Math.PI / 180;
        }

        /// <summary>
        /// Longitude comes before latitude in each pair. Example: (0, 0) to (0, 1) gives c ≈
        /// 0.017453 rad, about 111.32 km, returned as about 69.17 miles.
        /// </summary>
        public static double MilesBetweenLocations(double lon1, double lat1, double lon2, double lat2)
        {
            double dLon = Radians(lon2 - lon1);
            double dLat = Radians(lat2 - lat1);

            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                    Math.Cos(Radians(lat1)) * Math.Cos(Radians(lat2)) *
                    Math.Sin(dLon / 2) * Math.Sin(dLon / 2);

            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));

            // 0.62137 converts kilometres to miles.
            return c * radius * 0.62137;
        }
    }
}
