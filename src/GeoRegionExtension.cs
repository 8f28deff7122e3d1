 /*
  * Maps GeoRegion values to and from lowercase names, and picks a region from a longitude. ToName
  * and FromName round-trip the three named regions. Any other value becomes null or
  * GeoRegion.None.
  */
 using UnityEngine;

public static class GeoRegionExtension {

    public static string ToName(this GeoRegion @this)
    {
        switch (@this)
        {
            case GeoRegion.America:
                return "america";

            case GeoRegion.Europe:
                return "europe";

            case GeoRegion.Asia:
                return "asia";

            default:
                return null;
        }
    }

    public static GeoRegion FromName(string region)
    {
        if (string.IsNullOrEmpty(region)) {
            return GeoRegion.None;
        }
        // Input is lowercased before matching, so "Europe" and "EUROPE" both give
        // GeoRegion.Europe.
        switch (region.ToLower()) {
            case "america":
                return GeoRegion.America;

            case "europe":
                return GeoRegion.Europe;

            case "asia":
                return GeoRegion.Asia;

            default:
                return GeoRegion.None;
        }
    }

    /// <summary>
    /// Only longitude decides the region; the first argument is never read.
    /// </summary>
    public static GeoRegion FromGeoPoint(float inLangitude, float inLongitude)
    {
        // These loops wrap longitude into (-180, 180]. For example, 200 becomes -160 (America) and
        // -190 becomes 170 (Asia).
        for (; inLongitude > 180; inLongitude -= 360) { }
        for (; inLongitude <= -180; inLongitude += 360) { }

        // 1. America: west of Western Europe
        if (inLongitude < -30)
        {
            return GeoRegion.America;
        }
        else if (inLongitude < 60)
        {  // 2. Europe: from West Europe to Ural
            return GeoRegion.Europe;
        }
        else
        {    // 3. Asia: East to Ural
           return GeoRegion.Asia;
        }
    }
}
