/*
 * Holds fixed event message strings, here the one signalling that devices changed.
 */
namespace SelraVio
{
    public static class ServerEventMessages
    {
        public static readonly string DEVICES_CHANGED = "Devices Changed";
    }
}
