namespace IXROREL.CommonLibrary.Model.Bridge
{
    /// <summary>
    /// The values are implicit and mirror driver numbering, so the position of each member fixes
    /// its number.
    /// </summary>
    public enum GFX_PRODUCT_FAMILY_PAYLOAD
    {
        IGFX_UNKNOWN,      ////!< 0 //!< Unknown family
        IGFX_GRANTSDALE_G, ////!< 1 //!< Grantsdale-G family
        IGFX_ALVISO_G, ////!< 2 //!< Alviso-G family
        IGFX_LAKEPORT_G, ////!< 3 //!< Lakeport-G family
        IGFX_CALISTOGA_G, ////!< 4 //!< Calistoga-G family
        IGFX_BROADWATER_G, ////!< 5 //!< Broadwater-G family
        IGFX_CRESTLINE_G, ////!< 6 //!< Crestline-G family
        IGFX_BEARLAKE_G, ////!< 7 //!< Bearlake-G family
        IGFX_CANTIGA_G, ////!< 8 //!< Cantiga-G family
        IGFX_CEDARVIEW_G, ////!< 9 //!< Cedarview-G family
        IGFX_EAGLELAKE_G, ////!< 10 //!< Eaglelake-G family
        IGFX_IRONLAKE_G, ////!< 11 //!< Ironlake-G family
        IGFX_GT, ////!< 12 //!< Sandybridge-G family
        IGFX_IVYBRIDGE, ////!< 13 //!< Ivybridge family
        IGFX_HASWELL, ////!< 14 //!< Haswell family
        IGFX_VALLEYVIEW, ////!< 15 //!< Baytrail Valleyview.
        IGFX_BROADWELL, ////!< 16 //!< Broadwell family
        IGFX_CHERRYVIEW, ////!< 17 //!< Cherryview family
        IGFX_SKYLAKE, ////!< 18 //!< Skylake family
        IGFX_KABYLAKE, ////!< 19 //!< Kabylake family
        IGFX_COFFEELAKE, ////!< 20 //!< Coffeelake family
        IGFX_WILLOWVIEW, ////!< 21 //!< Willowview (aka BSW) family
        IGFX_BROXTON, ////!< 22 //!< Broxton family
        IGFX_GEMINILAKE, ////!< 23 //!< Geminilake family
        IGFX_GLENVIEW, ////!< 24 //!< Glenview family
        IGFX_GOLDWATERLAKE, ////!< 25 //!< Goldwaterlake family
        IGFX_CANNONLAKE, ////!< 26 //!< Cannonlake family
        IGFX_CNX_G, ////!< 27 //!< Cinnamon family
        IGFX_ICELAKE, ////!< 28 //!< Icelake family
        IGFX_ICELAKE_LP, ////!< 29 //!< Icelake LP family
        IGFX_LAKEFIELD, ////!< 30 //!< Lakefield family
        IGFX_JASPERLAKE, ////!< 31 //!< Jasperlake family
        /// <summary>
        /// This explicitly shares 31 with IGFX_JASPERLAKE, so the two compare equal. Counting
        /// resumes from here, which puts IGFX_TIGERLAKE_LP at 32.
        /// </summary>
        IGFX_ELKHARTLAKE = 31, ////!< 31 //!< Elkhartlake family
        IGFX_TIGERLAKE_LP, ////!< 32 //!< TigerLake LP family
        IGFX_TIGERLAKE_HP, ////!< 33 //!< TigerLake HP family
        IGFX_RYEFIELD, ////!< 34 //!< RyeField family
        IGFX_DG1, ////!< 35 //!< DG1. Dedicated Graphics 1. (aka RGB).
        IGFX_ROCKETLAKE, ////!< 36 //!< RocketLake family
        IGFX_DG2, ////!< 37 //!< DG2 dGfx
        IGFX_LAKEFILED_R, ////!< 38 //!< Lakefield-R family
        IGFX_ALDERLAKE_S, ////!< 39 //!< AlderLake-S family
        IGFX_ALDERLAKE_P, ////!< 40 //!< AlderLake-P family
        /// <summary>
        /// Explicit values start again here. IGFX_PRODUCT_FAMILY_FORCE_ULONG is int.MaxValue, the
        /// largest value the enum can hold.
        /// </summary>
        IGFX_PVC = 1271, ////!< 1271 //!< Product Verification Chip
        IGFX_MAX_PRODUCT = 1272, ////!< Some unclassified product (not in above list).
        IGFX_GENNEXT = 2147483646, ////!< Next-generation family
        PRODUCT_FAMILY_FORCE_ULONG = 2147483647,
    }
}
