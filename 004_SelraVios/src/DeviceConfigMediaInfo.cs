namespace SelraVio
{
    /// <summary>
    /// The media rectangle (in mm) and aspect ratio of one device configuration, for single view designs.
    /// </summary>
    public class DeviceConfigMediaInfo
    {
        public AspectRatioInfo AspectRatioInfo { get; set; }

        public SimpleRectangle MediaRectInMm { get; set; }

        public DeviceConfigMediaInfo()
        {
            AspectRatioInfo = new AspectRatioInfo();
        }
    }
}
