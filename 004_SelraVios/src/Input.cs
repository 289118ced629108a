/*
 * Holds the signal state reported for a device input: copy protection, resolution, refresh rate, a
 * status flag and a color format. It only stores data and checks nothing, so any width, height or
 * rate is kept as given.
 */
namespace SelraVio
{
    /// <summary>
    /// Information object about a <see cref="DeviceInfo"/>s input (e.g. DisplayPort, HDMI).
    /// </summary>
    public class Input
    {
        /// <summary>
        /// Unknown is the value the parameterless constructor starts with.
        /// </summary>
        public enum ColorFormat { RGB, YUV, Unknown }

        #region Properties
        public bool CopyProtected { get; set; }
        
        public int ResolutionWidth { get; set; }
        
        public int ResolutionHeight { get; set; }
        
        public double RefreshRate { get; set; }
        
        public bool Status { get; set; }

        public ColorFormat ColorFormatInfo { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        public Input(bool copyProtected, int resolutionWidth, int resolutionHeight, double refreshRate, bool status, ColorFormat colorFormatInfo)
        {
            this.CopyProtected = copyProtected;
            this.ResolutionWidth = resolutionWidth;
            this.ResolutionHeight = resolutionHeight;
            this.RefreshRate = refreshRate;
            this.Status = status;
            this.ColorFormatInfo = colorFormatInfo;
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public Input()
        {
            // Without arguments the input starts at 3840 by 2160 at 60, with status false and
            // color format Unknown, rather than at zero sizes.
            this.CopyProtected = false;
            this.ResolutionWidth = 3840;
            this.ResolutionHeight = 2160;
            this.RefreshRate = 60;
            this.Status = false;
            this.ColorFormatInfo = ColorFormat.Unknown;
        }

        #endregion
    }
}
