namespace GeodesyLib
{
    // From TN8348 Grid Converter Spread Sheet
    /*AIRY                  6 377 563.396           299.3249645
    AUSTRALIAN NATIONAL     6 378 160.000           298.2500000
    BESSEL 1841             6 377 397.155           299.1528128
    BESSEL 1841 (NAMIBIA)   6 377 483.865           299.1528128
    CLARKE 1866             6 378 206.400           294.9786982
    CLARKE 1880 mod.        6 378 249.145           293.4651670
    EVEREST                 6 377 276.345           300.8021700
    FISCHER 1960 (Mercury)  6 378 166.000           298.3000000
    FISCHER 1968            6 378 150.000           298.3000000
GRS 1967                6 378 160.000           298.2471674
GRS 1980                6 378 137.000           298.2572221
HELMERT 1906            6 378 200.000           298.3000000
HOUGH                   6 378 270.000           297.0000000
INTERNATIONAL           6 378 388.000           297.0000000
KRASSOVSKY              6 378 245.000           298.3000000
MOD. AIRY               6 377 340.189           299.3249646
MOD. EVEREST            6 377 304.063           300.8017000
MOD. FISCHER 1960       6 378 155.000           298.3000000
SOUTH AMERICAN 1969     6 378 160.000           298.2500000
WGS 60                  6 378 165.000           298.3000000
WGS 66                  6 378 145.000           298.2500000
WGS-72                  6 378 135.000           298.2600000
WGS-84                  6 378 137.000           298.2572236*/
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
