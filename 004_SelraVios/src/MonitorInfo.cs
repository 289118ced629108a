using System;

namespace SelraVio
{
    /// <summary>
    /// This class represents a monitor
    /// </summary>
    public class MonitorInfo : NotifyBase
    {
        /// <summary>
        /// Every public setter below stores through SetField. Only Clone copies these fields
        /// directly.
        /// </summary>
        private string id;
        private string manufacturer;
        private string model;

        private double screenWidthInMm;

        private double screenHeightInMm;

        private double leftBezelInMm;
        
        private double rightBezelInMm;
        
        private double topBezelInMm;

        private double bottomBezelInMm;

        private int resolutionWidth;

        private int resolutionHeight;

        private int refreshRateInHz;

        private double caseWidthInMm;

        private double caseHeightInMm;

        private int screenPixelDensity;

        private int screenAspectRatioNumerator;

        private int screenAspectRatioDenominator;

        private double screenDiagonalSizeInMm;

        /// <summary>
        /// Compared in Equals but left out of GetHashCode.
        /// </summary>
        private bool isUserMonitorInfo;
        
        /// <summary>
        /// Gets the Id of this monitor
        /// This Id is a combination of the manufacturer and model strings
        /// </summary>
        public string Id
        {
            get { return id; }
            // The setter is private, so Id changes only as a side effect of setting Manufacturer
            // or Model.
            private set { SetField(ref id, value); }
        }

        /// <summary>
        /// Gets or sets the manufacturer of the monitor
        /// </summary>
        public string Manufacturer
        {
            get { return manufacturer; }
            set 
            { 
                SetField(ref manufacturer, value);
                // Id is rebuilt from both names whenever either changes, with a null part taken as
                // empty. For example, Manufacturer "Generic" with Model still null gives "Generic
                // - ".
                this.Id = (this.Manufacturer ?? string.Empty) + " - " + (this.Model ?? string.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the model of the monitor
        /// </summary>
        public string Model
        {
            get { return model; }
            set 
            { 
                SetField(ref model, value);
                // This is the same formula as in Manufacturer, so the order of assignment only
                // affects the intermediate Id, not the final one.
                this.Id = (this.Manufacturer ?? string.Empty) + " - " + (this.Model ?? string.Empty);
            }
        }

        /// <summary>
        /// Gets or sets the width (mm) of the monitor active viewing area
        /// </summary>
        public double ScreenWidthInMm
        {
            get { return screenWidthInMm; }
            set { SetField(ref screenWidthInMm, value); }
        }

        /// <summary>
        /// Gets or sets the height (mm) of the monitor active viewing area
        /// </summary>
        public double ScreenHeightInMm
        {
            get { return screenHeightInMm; }
            set { SetField(ref screenHeightInMm, value); }
        }

        /// <summary>
        /// Gets or sets the width (mm) of the left bezel
        /// Setting this value to zero for a monitor usually indicates the device is only meant to be configured individually.
        /// </summary>
        /// <remarks>
        /// The total width of the physical monitor = LeftBezel + ScreenWidth + RightBezel.
        /// The total height of the physical monitor = TopBezel + ScreenHeight + BottomBezel.
        /// </remarks>
        public double LeftBezelInMm
        {
            get { return leftBezelInMm; }
            set { SetField(ref leftBezelInMm, value); }
        }

        /// <summary>
        /// Gets or sets the width (mm) of the right bezel
        /// Setting this value to zero for a monitor usually indicates the device is only meant to be configured individually.
        /// </summary>
        /// <remarks>
        /// The total width of the physical monitor = LeftBezel + ScreenWidth + RightBezel.
        /// The total height of the physical monitor = TopBezel + ScreenHeight + BottomBezel.
        /// </remarks>
        public double RightBezelInMm
        {
            get { return rightBezelInMm; }
            set { SetField(ref rightBezelInMm, value); }
        }

        /// <summary>
        /// Gets or sets the width (mm) of the top bezel
        /// Setting this value to zero for a monitor usually indicates the device is only meant to be configured individually.
        /// </summary>
        /// <remarks>
        /// The total width of the physical monitor = LeftBezel + ScreenWidth + RightBezel.
        /// The total height of the physical monitor = TopBezel + ScreenHeight + BottomBezel.
        /// </remarks>
        public double TopBezelInMm
        {
            get { return topBezelInMm; }
            set { SetField(ref topBezelInMm, value); }
        }

        /// <summary>
        /// Gets or sets the width (mm) of the bottom bezel
        /// Setting this value to zero for a monitor usually indicates the device is only meant to be configured individually.
        /// </summary>
        /// <remarks>
        /// The total width of the physical monitor = LeftBezel + ScreenWidth + RightBezel.
        /// The total height of the physical monitor = TopBezel + ScreenHeight + BottomBezel.
        /// </remarks>
        public double BottomBezelInMm
        {
            get { return bottomBezelInMm; }
            set { SetField(ref bottomBezelInMm, value); }
        }

        /// <summary>
        /// Gets or sets the width resolution at which this monitor should run
        /// </summary>
        public int ResolutionWidth
        {
            get { return resolutionWidth; }
            set { SetField(ref resolutionWidth, value); }
        }

        /// <summary>
        /// Gets or sets the height resolution at which this monitor should run
        /// </summary>
        public int ResolutionHeight
        {
            get { return resolutionHeight; }
            set { SetField(ref resolutionHeight, value); }
        }

        /// <summary>
        /// Gets or sets the display refresh rate (Hz) at which this monitor should run
        /// </summary>
        public int RefreshRateInHz
        {
            get { return refreshRateInHz; }
            set { SetField(ref refreshRateInHz, value); }
        }

        /// <summary>
        /// Gets or sets the physical case width of this monitor
        /// </summary>
        public double CaseWidthInMm
        {
            get { return caseWidthInMm; }
            set { SetField(ref caseWidthInMm, value); }
        }

        /// <summary>
        /// Gets or sets the physical case height of this monitor
        /// </summary>
        public double CaseHeightInMm
        {
            get { return caseHeightInMm; }
            set { SetField(ref caseHeightInMm, value); }
        }

        /// <summary>
        /// Gets or sets the monitor screen pixel density (pixels/inch)
        /// </summary>
        public int ScreenPixelDensity
        {
            get { return screenPixelDensity; }
            set { SetField(ref screenPixelDensity, value); }
        }

        /// <summary>
        /// Gets or sets the monitor aspect ratio numerator
        /// example for 16:9 the numerator is 16
        /// </summary>
        public int ScreenAspectRatioNumerator 
        {
            get { return screenAspectRatioNumerator; }
            set { SetField(ref screenAspectRatioNumerator, value); }
        }

        /// <summary>
        /// Gets or sets the monitor aspect ratio denominator
        /// example for 16:9 the denominator is 9
        /// </summary>
        public int ScreenAspectRatioDenominator 
        {
            get { return screenAspectRatioDenominator; }
            set { SetField(ref screenAspectRatioDenominator, value); }
        }

        /// <summary>
        /// Gets or sets the monitor diagonal size (mm)
        /// </summary>
        public double ScreenDiagonalSizeInMm 
        {
            get { return screenDiagonalSizeInMm; }
            set { SetField(ref screenDiagonalSizeInMm, value); }
        }

        /// <summary>
        /// Gets or sets if the monitor info was from the monitor DB or it is a user-defined monitor
        /// </summary>
        public bool IsUserMonitorInfo
        {
            get { return isUserMonitorInfo; }
            set { SetField(ref isUserMonitorInfo, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorInfo"/> class
        /// </summary>
        public MonitorInfo()
        {
            // Manufacturer is set before Model, so Id passes through "Generic - " before it
            // settles on "Generic - Default HD".
            this.Manufacturer = "Generic";
            this.Model = "Default HD";

            // These defaults describe a 16:9 panel with zero bezels, so case size equals screen
            // size. Total width is 0 + 527 + 0 = 527 mm.
            this.ScreenWidthInMm = 527;
            this.ScreenHeightInMm = 296;
            this.LeftBezelInMm = 0;
            this.RightBezelInMm = 0;
            this.TopBezelInMm = 0;
            this.BottomBezelInMm = 0;
            this.ResolutionWidth = 1920;
            this.ResolutionHeight = 1080;
            this.RefreshRateInHz = 60;
            this.CaseWidthInMm = 527;
            this.CaseHeightInMm = 296;
            // 527 mm is 20.75 in, and 1920 px / 20.75 in ≈ 92.5, truncated to 92 pixels per inch.
            this.ScreenPixelDensity = 92;
            this.ScreenAspectRatioNumerator = 16;
            this.ScreenAspectRatioDenominator = 9;
            // The diagonal is √(527² + 296²) = √365345 ≈ 604.4 mm, stored as 604. The ratio
            // 527/296 ≈ 1.780 is close to 16/9 ≈ 1.778.
            this.ScreenDiagonalSizeInMm = 604;
            this.IsUserMonitorInfo = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorInfo"/> class
        /// </summary>
        /// <param name="manufacturer">Manufacturer name</param>
        /// <param name="model">Model name</param>
        /// <param name="screenWidthInMm">Screen width</param>
        /// <param name="screenHeightInMm">Screen height</param>
        /// <param name="leftBezelInMm">Left bezel width</param>
        /// <param name="rightBezelInMm">Right bezel width</param>
        /// <param name="topBezelInMm">Top bezel width</param>
        /// <param name="bottomBezelInMm">Bottom bezel width</param>
        /// <param name="resolutionWidth">Horizontal resolution</param>
        /// <param name="resolutionHeight">Vertical resolution</param>
        /// <param name="refreshRate">Refresh rate</param>
        /// <param name="caseWidthInMm">Monitor with</param>
        /// <param name="caseHeightInMm">Monitor height</param>
        /// <param name="screenPixelDensity">Screen pixel density</param>
        /// <param name="screenAspectRatioNumerator">Screen aspect ratio numerator</param>
        /// <param name="screenAspectRatioDenominator">Screen aspect ratio denominator</param>
        /// <param name="screenDiagonalSizeInMm">Screen diagonal size in mm</param>
        /// <param name="isUserMonitorInfo">Is monitor info was user-defined or from monitor database</param>
        public MonitorInfo(string manufacturer, string model, 
                           double screenWidthInMm, double screenHeightInMm, double leftBezelInMm, double rightBezelInMm, double topBezelInMm, double bottomBezelInMm,
                           int resolutionWidth, int resolutionHeight, int refreshRate, double caseWidthInMm, double caseHeightInMm,
                           int screenPixelDensity, int screenAspectRatioNumerator, int screenAspectRatioDenominator, double screenDiagonalSizeInMm,
                           bool isUserMonitorInfo = false)
        {
            // Values are stored as given, with no check that diagonal, density or ratio agree with
            // the width, height and resolution.
            this.Manufacturer = manufacturer;
            this.Model = model;
            this.ScreenWidthInMm = screenWidthInMm;
            this.ScreenHeightInMm = screenHeightInMm;
            this.LeftBezelInMm = leftBezelInMm;
            this.RightBezelInMm = rightBezelInMm;
            this.TopBezelInMm = topBezelInMm;
            this.BottomBezelInMm = bottomBezelInMm;
            this.ResolutionWidth = resolutionWidth;
            this.ResolutionHeight = resolutionHeight;
            this.RefreshRateInHz = refreshRate;
            this.CaseWidthInMm = caseWidthInMm;
            this.CaseHeightInMm = caseHeightInMm;
            this.ScreenPixelDensity = screenPixelDensity;
            this.ScreenAspectRatioNumerator = screenAspectRatioNumerator;
            this.ScreenAspectRatioDenominator = screenAspectRatioDenominator;
            this.ScreenDiagonalSizeInMm = screenDiagonalSizeInMm;
            this.IsUserMonitorInfo = isUserMonitorInfo;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorInfo"/> class
        /// </summary>
        /// <param name="newMonitorInfo">Input target object</param>
        public MonitorInfo(MonitorInfo newMonitorInfo)
        {
            // newMonitorInfo must not be null. Every field goes through its setter, so Id is
            // rebuilt from the copied names.
            this.Manufacturer =                 newMonitorInfo.Manufacturer;
            this.Model =                        newMonitorInfo.Model;
            this.ScreenWidthInMm =              newMonitorInfo.ScreenWidthInMm;
            this.ScreenHeightInMm =             newMonitorInfo.ScreenHeightInMm;
            this.LeftBezelInMm =                newMonitorInfo.LeftBezelInMm;
            this.RightBezelInMm =               newMonitorInfo.RightBezelInMm;
            this.TopBezelInMm =                 newMonitorInfo.TopBezelInMm; 
            this.BottomBezelInMm =              newMonitorInfo.BottomBezelInMm;
            this.ResolutionWidth =              newMonitorInfo.ResolutionWidth;
            this.ResolutionHeight =             newMonitorInfo.ResolutionHeight; 
            this.RefreshRateInHz =              newMonitorInfo.RefreshRateInHz;
            this.CaseWidthInMm =                newMonitorInfo.CaseWidthInMm;
            this.CaseHeightInMm =               newMonitorInfo.CaseHeightInMm;
            this.ScreenPixelDensity =           newMonitorInfo.ScreenPixelDensity;
            this.ScreenAspectRatioNumerator =   newMonitorInfo.ScreenAspectRatioNumerator;
            this.ScreenAspectRatioDenominator = newMonitorInfo.ScreenAspectRatioDenominator;
            this.ScreenDiagonalSizeInMm =       newMonitorInfo.ScreenDiagonalSizeInMm;
            this.IsUserMonitorInfo =            newMonitorInfo.IsUserMonitorInfo;
        }

        /// <summary>
        /// Gets if this MonitorInfo object is the same as another
        /// </summary>
        /// <param name="other">Input Target object</param>
        /// <returns>True or false</returns>
        public override bool Equals(object other)
        {
            // Anything that is not a MonitorInfo, including null, is unequal.
            MonitorInfo otherMonitor = other as MonitorInfo;
            if (otherMonitor == null)
            {
                return false;
            }

            // Names compare ignoring case in the current culture, so "generic" equals "Generic".
            // Every dimension must match exactly. With doubles, a NaN in any field makes an object
            // unequal even to itself.
            if (this.Manufacturer.Equals(otherMonitor.Manufacturer, System.StringComparison.CurrentCultureIgnoreCase) && 
                this.Model.Equals(otherMonitor.Model, System.StringComparison.CurrentCultureIgnoreCase) &&
                this.ScreenWidthInMm == otherMonitor.ScreenWidthInMm && this.ScreenHeightInMm == otherMonitor.ScreenHeightInMm && 
                this.LeftBezelInMm == otherMonitor.LeftBezelInMm && this.RightBezelInMm == otherMonitor.RightBezelInMm &&
                this.TopBezelInMm == otherMonitor.TopBezelInMm && this.BottomBezelInMm == otherMonitor.BottomBezelInMm &&
                this.ResolutionWidth == otherMonitor.ResolutionWidth && this.ResolutionHeight == otherMonitor.ResolutionHeight &&
                this.RefreshRateInHz == otherMonitor.RefreshRateInHz &&
                this.CaseWidthInMm == otherMonitor.CaseWidthInMm && this.CaseHeightInMm == otherMonitor.CaseHeightInMm &&
                this.ScreenPixelDensity == otherMonitor.ScreenPixelDensity && 
                this.ScreenAspectRatioNumerator == otherMonitor.ScreenAspectRatioNumerator && this.ScreenAspectRatioDenominator == otherMonitor.ScreenAspectRatioDenominator &&
                this.ScreenDiagonalSizeInMm == otherMonitor.ScreenDiagonalSizeInMm &&
                this.IsUserMonitorInfo == otherMonitor.IsUserMonitorInfo)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets hash code for this object
        /// </summary>
        /// <returns>Generated hash code</returns>
        public override int GetHashCode()
        {
            // The hash is built from the same fields as Equals, minus IsUserMonitorInfo. That
            // keeps equal objects hashing alike. Any field added here must also be compared in
            // Equals. The multiplications rely on unchecked int wrap-around.
            var hashCode = 1052736244;
            // The comparer here must stay the same as the one Equals uses for names, or two names
            // equal ignoring case could hash differently.
            hashCode = (hashCode * -1521134295) + (this.manufacturer == null ? 0 : StringComparer.CurrentCultureIgnoreCase.GetHashCode(this.manufacturer));
            hashCode = (hashCode * -1521134295) + (this.model == null ? 0 : StringComparer.CurrentCultureIgnoreCase.GetHashCode(this.model));
            hashCode = (hashCode * -1521134295) + this.screenWidthInMm.GetHashCode();
            hashCode = (hashCode * -1521134295) + this.screenHeightInMm.GetHashCode();
            hashCode = (hashCode * -1521134295) + this.leftBezelInMm.GetHashCode();
            hashCode = (hashCode * -1521134295) + this.rightBezelInMm.GetHashCode();
            hashCode = (hashCode * -1521134295) + this.topBezelInMm.GetHashCode();
            hashCode = (hashCode * -1521134295) + this.bottomBezelInMm.GetHashCode();
            hashCode = (hashCode * -1521134295) + this.resolutionWidth.GetHashCode();
            hashCode = (hashCode * -1521134295) + this.resolutionHeight.GetHashCode();
            hashCode = (hashCode * -1521134295) + this.refreshRateInHz.GetHashCode();
            hashCode = (hashCode * -1521134295) + this.caseWidthInMm.GetHashCode();
            hashCode = (hashCode * -1521134295) + this.caseHeightInMm.GetHashCode();
            hashCode = (hashCode * -1521134295) + this.screenPixelDensity.GetHashCode();
            hashCode = (hashCode * -1521134295) + this.screenAspectRatioNumerator.GetHashCode();
            hashCode = (hashCode * -1521134295) + this.screenAspectRatioDenominator.GetHashCode();
            // Every field is mutable, so changing one alters the hash. An instance changed while
            // it is a dictionary key or a set member can no longer be found there.
            hashCode = (hashCode * -1521134295) + this.screenDiagonalSizeInMm.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Clones this object
        /// </summary>
        /// <returns>Cloned object</returns>
        public MonitorInfo Clone()
        {
            // This is a shallow field copy that skips the setters. All fields are strings or
            // values, so the copy shares no mutable state through them.
            return (MonitorInfo)this.MemberwiseClone();
        }

        /// <summary>
        /// Copies the content of other object into this object
        /// </summary>
        /// <param name="other">Input object to copy from</param>
        public void Copy(MonitorInfo other)
        {
            // other must not be null. Each value goes through its setter, so Id is rebuilt from
            // the copied Manufacturer and Model.
            this.Manufacturer = other.Manufacturer;
            this.Model = other.Model;
            this.ScreenWidthInMm = other.ScreenWidthInMm;
            this.ScreenHeightInMm = other.ScreenHeightInMm;
            this.LeftBezelInMm = other.LeftBezelInMm;
            this.RightBezelInMm = other.RightBezelInMm;
            this.TopBezelInMm = other.TopBezelInMm;
            this.BottomBezelInMm = other.BottomBezelInMm;
            this.ResolutionWidth = other.ResolutionWidth;
            this.ResolutionHeight = other.ResolutionHeight;
            this.RefreshRateInHz = other.RefreshRateInHz;
            this.CaseWidthInMm = other.CaseWidthInMm;
            this.CaseHeightInMm = other.CaseHeightInMm;
            this.ScreenPixelDensity = other.ScreenPixelDensity;
            this.ScreenAspectRatioNumerator = other.ScreenAspectRatioNumerator;
            this.ScreenAspectRatioDenominator = other.ScreenAspectRatioDenominator;
            this.ScreenDiagonalSizeInMm = other.ScreenDiagonalSizeInMm;
            this.IsUserMonitorInfo = other.IsUserMonitorInfo;
        }
    }
}
