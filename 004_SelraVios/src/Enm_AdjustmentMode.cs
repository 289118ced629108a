/*
 * Names the three ways an adjustment can act: translate, free or zoom.
 */
namespace SelraVio
{
    public enum AdjustmentMode
    {
        Translate = 0,
        Free = 1,
        Zoom = 2
    }
}
