/*
 * Names three input connector kinds: DisplayPort, HDMI and DVI.
 */
namespace SelraVio
{
    public enum InputConnectorType
    {
        DisplayPort,
        HDMI,
        DVI
    }
}
