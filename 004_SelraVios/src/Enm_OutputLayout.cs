/*
 * Lists output layouts as an orientation plus a grid size, grouped in portrait and landscape
 * pairs, with clone, custom and an unknown fallback.
 */
namespace SelraVio
{
    public enum OutputLayout
    {
        PORTRAIT_2X2,
        LANDSCAPE_2X2,

        PORTRAIT_4X1,
        LANDSCAPE_4X1,

        PORTRAIT_1X4,
        LANDSCAPE_1X4,

        LANDSCAPE_1X2,
        PORTRAIT_1X2,

        LANDSCAPE_2X1,
        PORTRAIT_2X1,

        LANDSCAPE_3X1,
        PORTRAIT_3X1,

        LANDSCAPE_1X3,
        PORTRAIT_1X3,

        LANDSCAPE_CLONE,
        PORTRAIT_CLONE,

        CUSTOM,

        UNKNOWN
    }
}
