/*
 * Names the four bezel sides: left, top, right and bottom.
 */
namespace SelraVio
{
    public enum BezelType
    {
        Left,
        Top,
        Right,
        Bottom
    }
}
