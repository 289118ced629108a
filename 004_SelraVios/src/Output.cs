using System;

namespace SelraVio
{
    /// <summary>
    /// This class represents an output port type
    /// </summary>
    public class Output : ICloneable
    {
        /// <summary>
        /// Gets or sets Extended display identification data(EDID)
        /// </summary>
        public string Edid { get; set; }

        /// <summary>
        /// Gets or sets width (pixels) of this output
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Gets or sets height (pixels) of this output
        /// </summary>
        public int Height { get; set; }

        /// <summary>
        /// Gets or sets refresh rate (Hz) of this output
        /// </summary>
        public double RefreshRate { get; set; }

        /// <summary>
        /// Gets or sets the bezel at the bottom of this output
        /// </summary>
        public double BezelBottom { get; set; }

        /// <summary>
        /// Gets or sets the bezel at the top of this output
        /// </summary>
        public double BezelTop { get; set; }

        /// <summary>
        /// Gets or sets the bezel at the left of this output
        /// </summary>
        public double BezelLeft { get; set; }

        /// <summary>
        /// Gets or sets the bezel at the right of this output
        /// </summary>
        public double BezelRight { get; set; }

        /// <summary>
        /// Gets or sets whether this output was connected or not
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Output"/> class
        /// </summary>
        /// <param name="edid"> Extended display identification data(EDID) of the device connected to this output port</param>
        /// <param name="width">Width resolution</param>
        /// <param name="height">Height resolution</param>
        /// <param name="refreshrate">Refresh rate</param>
        /// <param name="bezelBottom">Bezel size at the botton</param>
        /// <param name="bezelTop">Bezel size at the top</param>
        /// <param name="bezelLeft">Bezel size at the left</param>
        /// <param name="bezelRight">Bezel size at the right</param>
        /// <param name="isConnected">Is a output is connected to a device</param>
        public Output(string edid, int width, int height, double refreshrate, double bezelBottom, double bezelTop, double bezelLeft, double bezelRight, bool isConnected)
        {
           // The bezel parameters come in bottom, top, left, right order, not the property order.
           // Callers that pass them positionally must follow this order.
           this.Edid = edid;
           this.Width = width;
           this.Height = height;
           this.RefreshRate = refreshrate;
           this.BezelBottom = bezelBottom;
           this.BezelTop = bezelTop;
           this.BezelLeft = bezelLeft;
           this.BezelRight = bezelRight;
           this.IsConnected = isConnected;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Output"/> class
        /// </summary>
        public Output()
        {
            this.Edid = string.Empty;
            this.Width = 0;
            this.Height = 0;
            this.RefreshRate = 0;
            this.BezelBottom = 0;
            this.BezelTop = 0;
            this.BezelLeft = 0;
            this.BezelRight = 0;
            // A default Output counts as connected even though its size and refresh rate are all
            // zero.
            this.IsConnected = true;
        }

        /// <summary>
        /// Clones this object
        /// </summary>
        /// <returns>Cloned object</returns>
        public object Clone()
        {
            // A shallow copy is enough for an independent clone here because every member is a
            // value type or an immutable string. A reference-type member added later would be
            // shared between the clone and the original.
            return (Output)this.MemberwiseClone();
        }
    }
}
