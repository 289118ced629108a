/*
 * Names the two states an expander can be in.
 */
namespace SelraVio
{
    public enum ExpanderState
    {
        Expanded, Collapsed
    }
}
