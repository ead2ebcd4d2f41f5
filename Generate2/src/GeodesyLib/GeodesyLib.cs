using System;

namespace GeodesyLib
{
    /// <summary>
    /// Transverse Mercator (UTM) conversions on the ellipsoids of the table in Ellipsoids.cs,
    /// by the series of Snyder, "Map Projections - A Working Manual" (USGS 1987).
    /// </summary>
    public static class GeodesyLib
    {
        // Semi-major axis (m) and inverse flattening of each ellipsoid, in Ellipsoids order.
        private static readonly double[] m_SemiMajorAxis = { 6377563.396, 6378160.0, 6377397.155, 6377483.865, 6378206.4, 6378249.145, 6377276.345, 6378166.0, 6378150.0, 6378160.0, 6378137.0, 6378200.0, 6378270.0, 6378388.0, 6378245.0, 6377340.189, 6377304.063, 6378155.0, 6378160.0, 6378165.0, 6378145.0, 6378135.0, 6378137.0 };
        private static readonly double[] m_InverseFlattening = { 299.3249645, 298.25, 299.1528128, 299.1528128, 294.9786982, 293.465167, 300.80217, 298.3, 298.3, 298.2471674, 298.2572221, 298.3, 297.0, 297.0, 298.3, 299.3249646, 300.8017, 298.3, 298.25, 298.3, 298.25, 298.26, 298.2572236 };
        private const double m_dScale = 0.9996;
        private const double m_dFalseEasting = 500000.0;
        private const double m_dFalseNorthingSouth = 10000000.0;

        /// <summary>
        /// Latitude and longitude (degrees) to UTM northing and easting (m) in the given zone, such
        /// as "31U": the number picks the central meridian, a band letter below N the southern
        /// hemisphere.
        /// </summary>
        public static void ConvertLLtoUTM(Ellipsoids eEllipsoid, double dLat, double dLong, out double dNorthing, out double dEasting, string sZone)
        {
            double a, e2, ep2, dLong0;
            bool bSouth;
            GetParameters(eEllipsoid, sZone, out a, out e2, out ep2, out dLong0, out bSouth);

            double phi = dLat * Math.PI / 180.0;
            double sin = Math.Sin(phi), cos = Math.Cos(phi), tan = Math.Tan(phi);
            double N = a / Math.Sqrt(1 - e2 * sin * sin);
            double T = tan * tan;
            double C = ep2 * cos * cos;
            double A = cos * (dLong - dLong0) * Math.PI / 180.0;
            double M = MeridianArc(a, e2, phi);

            dEasting = m_dFalseEasting + m_dScale * N * (A + (1 - T + C) * Math.Pow(A, 3) / 6
                + (5 - 18 * T + T * T + 72 * C - 58 * ep2) * Math.Pow(A, 5) / 120);
            dNorthing = m_dScale * (M + N * tan * (A * A / 2 + (5 - T + 9 * C + 4 * C * C) * Math.Pow(A, 4) / 24
                + (61 - 58 * T + T * T + 600 * C - 330 * ep2) * Math.Pow(A, 6) / 720));
            if (bSouth)
            {
                dNorthing += m_dFalseNorthingSouth;
            }
        }

        /// <summary>
        /// UTM northing and easting (m) in the given zone back to latitude and longitude
        /// (degrees); the inverse of ConvertLLtoUTM.
        /// </summary>
        public static void ConvertUTMtoLL(Ellipsoids eEllipsoid, double dNorthing, double dEasting, string sZone, out double dLat, out double dLong)
        {
            double a, e2, ep2, dLong0;
            bool bSouth;
            GetParameters(eEllipsoid, sZone, out a, out e2, out ep2, out dLong0, out bSouth);

            double x = dEasting - m_dFalseEasting;
            double y = bSouth ? dNorthing - m_dFalseNorthingSouth : dNorthing;
            double e1 = (1 - Math.Sqrt(1 - e2)) / (1 + Math.Sqrt(1 - e2));
            double mu = y / m_dScale / (a * (1 - e2 / 4 - 3 * e2 * e2 / 64 - 5 * Math.Pow(e2, 3) / 256));
            double phi1 = mu + (3 * e1 / 2 - 27 * Math.Pow(e1, 3) / 32) * Math.Sin(2 * mu)
                + (21 * e1 * e1 / 16 - 55 * Math.Pow(e1, 4) / 32) * Math.Sin(4 * mu)
                + 151 * Math.Pow(e1, 3) / 96 * Math.Sin(6 * mu) + 1097 * Math.Pow(e1, 4) / 512 * Math.Sin(8 * mu);

            double sin = Math.Sin(phi1), cos = Math.Cos(phi1), tan = Math.Tan(phi1);
            double N1 = a / Math.Sqrt(1 - e2 * sin * sin);
            double T1 = tan * tan;
            double C1 = ep2 * cos * cos;
            double R1 = a * (1 - e2) / Math.Pow(1 - e2 * sin * sin, 1.5);
            double D = x / (N1 * m_dScale);

            dLat = (phi1 - N1 * tan / R1 * (D * D / 2 - (5 + 3 * T1 + 10 * C1 - 4 * C1 * C1 - 9 * ep2) * Math.Pow(D, 4) / 24
                + (61 + 90 * T1 + 298 * C1 + 45 * T1 * T1 - 252 * ep2 - 3 * C1 * C1) * Math.Pow(D, 6) / 720)) * 180.0 / Math.PI;
            dLong = dLong0 + (D - (1 + 2 * T1 + C1) * Math.Pow(D, 3) / 6
                + (5 - 2 * C1 + 28 * T1 - 3 * C1 * C1 + 8 * ep2 + 24 * T1 * T1) * Math.Pow(D, 5) / 120) / cos * 180.0 / Math.PI;
        }

        /// <summary>
        /// Grid convergence (degrees) at a position, in the UTM zone that holds its longitude:
        /// the angle from true north to grid north, positive east of the central meridian in the
        /// northern hemisphere.
        /// </summary>
        public static double CalculateConvergence(double dLat, double dLong)
        {
            double dLong0 = Math.Floor((dLong + 180.0) / 6.0) * 6.0 - 177.0;
            return Math.Atan(Math.Tan((dLong - dLong0) * Math.PI / 180.0) * Math.Sin(dLat * Math.PI / 180.0)) * 180.0 / Math.PI;
        }

        private static void GetParameters(Ellipsoids eEllipsoid, string sZone, out double a, out double e2, out double ep2, out double dLong0, out bool bSouth)
        {
            a = m_SemiMajorAxis[(int)eEllipsoid];
            double f = 1.0 / m_InverseFlattening[(int)eEllipsoid];
            e2 = f * (2 - f);
            ep2 = e2 / (1 - e2);

            string sNumber = sZone.TrimEnd("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz".ToCharArray());
            dLong0 = int.Parse(sNumber) * 6.0 - 183.0;
            bSouth = sNumber.Length < sZone.Length && char.ToUpperInvariant(sZone[sZone.Length - 1]) < 'N';
        }

        private static double MeridianArc(double a, double e2, double phi)
        {
            double e4 = e2 * e2, e6 = e4 * e2;
            return a * ((1 - e2 / 4 - 3 * e4 / 64 - 5 * e6 / 256) * phi
                - (3 * e2 / 8 + 3 * e4 / 32 + 45 * e6 / 1024) * Math.Sin(2 * phi)
                + (15 * e4 / 256 + 45 * e6 / 1024) * Math.Sin(4 * phi)
                - 35 * e6 / 3072 * Math.Sin(6 * phi));
        }
    }
}
