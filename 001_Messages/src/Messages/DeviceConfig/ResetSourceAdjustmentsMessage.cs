namespace RaldaZa.Messages.DeviceConfig
{
    /// <summary>
    /// Message that is sent to GO-UI if all source adjustments should be reset to default values.
    /// </summary>
    public class ResetSourceAdjustmentsMessage
    {
    }
}
