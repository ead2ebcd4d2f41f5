namespace GeodesyLib
{
    /// <summary>
    /// Enum to refer to various possibles ellipsoids.
    /// </summary>
    public enum Ellipsoids
    {
        /// <summary>
        /// Airy is pinned to 0 and every later member counts up by one, so inserting or reordering
        /// entries renumbers all the ellipsoids after it.
        /// </summary>
        Airy = 0,
        AustralianNational,
        Bessel1841,
        Bessel1841Nambia,
        Clarke1866,
        Clarke1880,
        Everest,
        Fischer1960Mercury,
        Fischer1968,
        GRS1967,
        GRS1980,
        Helmert1906,
        Hough,
        International,
        Krassovsky,
        ModifiedAiry,
        ModifiedEverest,
        ModifiedFischer1960,
        SouthAmerican1969,
        WGS60,
        WGS66,
        WGS72,
        WGS84,
        /// <summary>
        /// This is a sentinel, not an ellipsoid. Because it comes last, its value (23) equals the
        /// number of real ellipsoids before it.
        /// </summary>
        EndOfEllipsoids
    };
}
