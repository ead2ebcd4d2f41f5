using System; using global::System.Collections.Generic; using global::System.Linq; using global::System.Text;

#pragma warning disable 1591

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
}

#pragma warning restore 1591
