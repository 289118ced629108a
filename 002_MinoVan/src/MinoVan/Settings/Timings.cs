namespace MinoVan.Settings
{
    /// <summary>
    /// Detailed timings of one video mode (active area, porches, syncs, pixel clock).
    /// </summary>
    public class Timings
    {
        /// <summary>
        /// Gets or sets the active width in pixels.
        /// </summary>
        public uint Width { get; set; }

        /// <summary>
        /// Gets or sets the active height in lines.
        /// </summary>
        public uint Height { get; set; }

        /// <summary>
        /// Gets or sets the actual vertical refresh rate in Hz.
        /// </summary>
        public double VerticalRefresh { get; set; }

        /// <summary>
        /// Gets or sets the pixel clock in MHz.
        /// </summary>
        public double PixelClock { get; set; }

        /// <summary>
        /// Gets or sets the horizontal front porch in pixels.
        /// </summary>
        public uint HorizentalFrontPorch { get; set; }

        /// <summary>
        /// Gets or sets the horizontal sync width in pixels.
        /// </summary>
        public uint HorizentalSync { get; set; }

        /// <summary>
        /// Gets or sets the horizontal back porch in pixels.
        /// </summary>
        public uint HorizentalBackPorch { get; set; }

        /// <summary>
        /// Gets or sets the vertical front porch in lines.
        /// </summary>
        public uint VerticalFrontPorch { get; set; }

        /// <summary>
        /// Gets or sets the vertical sync width in lines.
        /// </summary>
        public uint VerticalSync { get; set; }

        /// <summary>
        /// Gets or sets the vertical back porch in lines.
        /// </summary>
        public uint VerticalBlackPorch { get; set; }

        /// <summary>
        /// Gets or sets the horizontal sync polarity, <c>true</c> for positive.
        /// </summary>
        public bool HorizentalSyncPolarity { get; set; }

        /// <summary>
        /// Gets or sets the vertical sync polarity, <c>true</c> for positive.
        /// </summary>
        public bool VerticalSyncPolarity { get; set; }
    }
}
