/*
 * Describes how one video output is driven: enable and audio settings, refresh rate, rotation,
 * source and destination rectangles, four bezel widths, a forced-mode flag, a timing name and the
 * attached monitor's MonitorConfig. Most constructors start from 1920 by 1080 at 60 and the timing
 * name "1920x1080@60", while the copy constructor and Clone duplicate the rectangles and monitor
 * config. IsCoreEquals rounds rectangle and bezel values to whole numbers before comparing, so
 * 1919.6 and 1920.4 match, compares the timing name case-insensitively and ignores MonitorConfig.
 * UpdateDetailTimingsName keeps the timing name in step with Enabled.
 */
using System;

namespace SelraVio
{
    public class OutputConfig : NotifyBase
    {
        #region Fields
        private int id;
        private bool enabled;
        private bool audio;
        private int audioDelay;
        private double refreshRate;
        private int outputRotation;
        private SimpleRectangle sourceRectangle;
        private SimpleRectangle destinationRectangle;
        private double bezelLeft;
        private double bezelTop;
        private double bezelRight;
        private double bezelBottom;
        private bool forceOutputMode;
        /// <summary>
        /// Holds either a mode name such as the "1920x1080@60" default or the marker "Inactive"
        /// that UpdateDetailTimingsName writes for disabled outputs.
        /// </summary>
        private string detailTimingsName;
        private MonitorConfig monitorConfig;
        #endregion

        #region Properties
        public int Id
        {
            get { return id; }
            set { SetField(ref id, value); }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { SetField(ref enabled, value); }
        }

        public bool Audio
        {
            get { return audio; }
            set { SetField(ref audio, value); }
        }

        public int AudioDelay
        {
            get { return audioDelay; }
            set { SetField(ref audioDelay, value); }
        }

        public double RefreshRate
        {
            get { return refreshRate; }
            set { SetField(ref refreshRate, value); }
        }

        public int OutputRotation
        {
            get { return outputRotation; }
            set { SetField(ref outputRotation, value); }
        }

        public SimpleRectangle SourceRectangle
        {
            get { return sourceRectangle; }
            set { SetField(ref sourceRectangle, value); }
        }

        public SimpleRectangle DestinationRectangle
        {
            get { return destinationRectangle; }
            set { SetField(ref destinationRectangle, value); }
        }

        public double BezelLeft
        {
            get { return bezelLeft; }
            set { SetField(ref bezelLeft, value); }
        }

        public double BezelTop
        {
            get { return bezelTop; }
            set { SetField(ref bezelTop, value); }
        }

        public double BezelRight
        {
            get { return bezelRight; }
            set { SetField(ref bezelRight, value); }
        }

        public double BezelBottom
        {
            get { return bezelBottom; }
            set { SetField(ref bezelBottom, value); }
        }

        public bool ForceOutputMode
        {
            get { return forceOutputMode; }
            set { SetField(ref forceOutputMode, value); }
        }

        public string DetailTimingsName
        {
            get { return detailTimingsName; }
            set { SetField(ref detailTimingsName, value); }
        }

        public MonitorConfig MonitorConfig
        {
            get { return monitorConfig; }
            set { SetField(ref monitorConfig, value); }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Only MonitorConfig is set; every other field keeps its type default, so Id is 0, Enabled
        /// is false, and both rectangles and DetailTimingsName are null until assigned, which
        /// IsCoreEquals and the copy constructor need before use.
        /// </summary>
        public OutputConfig(MonitorInfo defaultMonitorInfo)
        {
            MonitorConfig = new MonitorConfig(defaultMonitorInfo);
        }

        /// <summary>
        /// Builds an enabled output with audio, no delay, no rotation, zero bezels and matching
        /// 1920 by 1080 source and destination rectangles at the origin, plus a MonitorConfig with
        /// a fresh Id built from defaultMonitorInfo.
        /// </summary>
        public OutputConfig(int id, MonitorInfo defaultMonitorInfo)
        {
            this.Id = id;
            this.Enabled = true;
            this.Audio = true;
            this.AudioDelay = 0;
            this.RefreshRate = 60;
            this.OutputRotation = 0;
            this.DetailTimingsName = "1920x1080@60";
            this.SourceRectangle = new SimpleRectangle(0, 0, 1920, 1080);
            this.DestinationRectangle = new SimpleRectangle(0, 0, 1920, 1080);
            this.BezelLeft = 0;
            this.BezelTop = 0;
            this.BezelRight = 0;
            this.BezelBottom = 0;
            this.MonitorConfig = new MonitorConfig(defaultMonitorInfo);
        }

        /// <summary>
        /// Stores the given rectangles and monitor config by reference, so the caller's objects are
        /// shared with this output; ForceOutputMode stays false.
        /// </summary>
        public OutputConfig(int id, bool enabled, bool audio, int audioDelay, double refreshrate, int outputRotation,
            int backgroundColor, SimpleRectangle sourceRectangle, SimpleRectangle destinationRectangle,
            MonitorConfig monitorConfig, double bezelLeft = 0, double bezelTop = 0, double bezelRight = 0, double bezelBottom = 0)
        {
            this.Id = id;
            this.Enabled = enabled;
            this.Audio = audio;
            this.AudioDelay = audioDelay;
            this.RefreshRate = refreshrate;
            this.OutputRotation = outputRotation;
            this.DetailTimingsName = "1920x1080@60";
            this.SourceRectangle = sourceRectangle;
            this.DestinationRectangle = destinationRectangle;
            this.MonitorConfig = monitorConfig;
            this.BezelLeft = bezelLeft;
            this.BezelTop = bezelTop;
            this.BezelRight = bezelRight;
            this.BezelBottom = bezelBottom;
        }

        /// <summary>
        /// Like the full constructor but enabled, with audio on, no delay and 60 as refresh rate;
        /// the rectangles and monitor config are shared by reference here too.
        /// </summary>
        public OutputConfig(int id, int outputRotation, SimpleRectangle sourceRectangle, SimpleRectangle destinationRectangle,
              MonitorConfig monitorConfig, double bezelLeft = 0, double bezelTop = 0, double bezelRight = 0, double bezelBottom = 0)
        {
            this.Id = id;
            this.Enabled = true;
            this.Audio = true;
            this.AudioDelay = 0;
            this.RefreshRate = 60;
            this.OutputRotation = outputRotation;
            this.DetailTimingsName = "1920x1080@60";
            this.SourceRectangle = sourceRectangle;
            this.DestinationRectangle = destinationRectangle;
            this.MonitorConfig = monitorConfig;
            this.BezelLeft = bezelLeft;
            this.BezelTop = bezelTop;
            this.BezelRight = bezelRight;
            this.BezelBottom = bezelBottom;
        }

        /// <summary>
        /// Produces an independent copy: both rectangles are rebuilt through the SimpleRectangle
        /// copy constructor and the monitor config is cloned; other and all three of those members
        /// must be non-null.
        /// </summary>
        public OutputConfig(OutputConfig other)
        {
            this.Id = other.Id;
            this.Enabled = other.Enabled;
            this.Audio = other.Audio;
            this.AudioDelay = other.AudioDelay;
            this.RefreshRate = other.RefreshRate;
            this.OutputRotation = other.OutputRotation;
            this.BezelLeft = other.BezelLeft;
            this.BezelTop = other.BezelTop;
            this.BezelRight = other.BezelRight;
            this.BezelBottom = other.BezelBottom;
            this.ForceOutputMode = other.ForceOutputMode;
            this.DetailTimingsName = other.DetailTimingsName;
            this.SourceRectangle = new SimpleRectangle(other.SourceRectangle);
            this.DestinationRectangle = new SimpleRectangle(other.DestinationRectangle);
            // MonitorConfig.Clone keeps the monitor's Id, so the copy still matches its source
            // under the typed MonitorConfig equality.
            this.MonitorConfig = (MonitorConfig)other.MonitorConfig.Clone();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Compares all the important attributes.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool IsCoreEquals(OutputConfig other)
        {
            //gets rid of the stupid rounding issue 224.04 - 224.03999999999636
            return this.Id == other.Id && this.Enabled == other.Enabled && this.Audio == other.Audio && this.AudioDelay == other.AudioDelay 
                && this.RefreshRate == other.RefreshRate && this.OutputRotation == other.OutputRotation
                && Math.Round(this.SourceRectangle.Left) == Math.Round(other.SourceRectangle.Left) && Math.Round(this.SourceRectangle.Top) == Math.Round(other.SourceRectangle.Top)
                && Math.Round(this.SourceRectangle.Width) == Math.Round(other.SourceRectangle.Width) && Math.Round(this.SourceRectangle.Height) == Math.Round(other.SourceRectangle.Height) 
                && Math.Round(this.DestinationRectangle.Left) == Math.Round(other.DestinationRectangle.Left) && Math.Round(this.DestinationRectangle.Top) == Math.Round(other.DestinationRectangle.Top)
                && Math.Round(this.DestinationRectangle.Width) == Math.Round(other.DestinationRectangle.Width) && Math.Round(this.DestinationRectangle.Height) == Math.Round(other.DestinationRectangle.Height) 
                && Math.Round(this.BezelLeft) == Math.Round(other.BezelLeft) && Math.Round(this.BezelTop) == Math.Round(other.BezelTop)
                && Math.Round(this.BezelRight) == Math.Round(other.BezelRight) && Math.Round(this.BezelBottom) == Math.Round(other.BezelBottom)
                && this.ForceOutputMode == other.ForceOutputMode 
                && this.DetailTimingsName.Equals(other.DetailTimingsName, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Returns the concrete type through the copy constructor, so the result owns its own
        /// rectangles and MonitorConfig.
        /// </summary>
        public OutputConfig Clone()
        {
            return new OutputConfig(this);
        }

        /// <summary>
        /// Ties the timing name to Enabled: disabling always writes "Inactive", while enabling
        /// restores "1920x1080@60" only when the name is still "Inactive". Example: an enabled
        /// output named "3840x2160@30" is left alone, the same output disabled becomes "Inactive",
        /// and re-enabling it yields "1920x1080@60", not the earlier name.
        /// </summary>
        public void UpdateDetailTimingsName()
        {
            // The comparison is exact and case-sensitive, so a name like "inactive" is not treated
            // as the marker.
            if (Enabled && DetailTimingsName == "Inactive")
                DetailTimingsName = "1920x1080@60";
            else if (!Enabled && DetailTimingsName != "Inactive")
                DetailTimingsName = "Inactive";
        }
        #endregion
    }
}
