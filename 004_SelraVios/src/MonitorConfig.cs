/*
 * Places one monitor on a wall layout: it stores a MonitorInfo, the monitor's top-left position on
 * the wall in millimetres, a rotation and an unlinked flag, and derives the visible screen area
 * from them. Every constructor except the copy constructor gives the instance a fresh GUID string
 * as Id, while the copy constructor and Clone keep the source's Id and build a separate
 * MonitorInfo. GetScreenRectangleInMillimeter combines position, bezel widths and rotation into a
 * SimpleRectangle. Equals(object) compares layout values without Id, while the typed Equals also
 * requires matching Ids.
 */
using System;
using System.Collections.Generic;

namespace SelraVio
{
    public class MonitorConfig : NotifyBase, ICloneable, IEquatable<MonitorConfig>
    {
        #region Fields
        private string id;
        private MonitorInfo monitorInfo;
        private double leftPositionOnWallInMm;
        private double topPositionOnWallInMm;
        /// <summary>
        /// Rotation in degrees; GetScreenRectangleInMillimeter handles 90, 180 and 270 specially
        /// and treats every other value like 0.
        /// </summary>
        private int rotation;
        private bool outputUnlinked;
        #endregion

        #region Properties

        public string Id
        {
            get { return id; }
            set { SetField(ref id, value); }
        }

        public MonitorInfo MonitorInfo
        {
            get { return monitorInfo; }
            set { SetField(ref monitorInfo, value); }
        }

        public double LeftPositionOnWallInMm
        {
            get { return leftPositionOnWallInMm; }
            set { SetField(ref leftPositionOnWallInMm, value); }
        }

        public double TopPositionOnWallInMm
        {
            get { return topPositionOnWallInMm; }
            set { SetField(ref topPositionOnWallInMm, value); }
        }

        public int Rotation
        {
            get { return rotation; }
            set { SetField(ref rotation, value); }
        }

        public bool OutputUnlinked
        {
            get { return outputUnlinked; }
            set { SetField(ref outputUnlinked, value); }
        }
        #endregion

        #region Constructors
        public MonitorConfig()
        {
            // Each new config gets its own GUID-based Id; only the copy constructor reuses an
            // existing one.
            this.Id = Guid.NewGuid().ToString();
            this.MonitorInfo = new MonitorInfo();
            this.LeftPositionOnWallInMm = 0;
            this.TopPositionOnWallInMm = 0;
            this.Rotation = 0;
            this.OutputUnlinked = false;
        }

        public MonitorConfig(MonitorInfo defaultMonitorInfo)
        {
            this.Id = Guid.NewGuid().ToString();
            this.MonitorInfo = new MonitorInfo(defaultMonitorInfo);
            this.LeftPositionOnWallInMm = 0;
            this.TopPositionOnWallInMm = 0;
            this.Rotation = 0;
            this.OutputUnlinked = false;
        }

        public MonitorConfig(MonitorInfo monitorInfo, double leftPositionOnWallInMm, 
            double topPositionOnWallInMm, int rotation, bool outputUnlinked)
        {
            this.Id = Guid.NewGuid().ToString();
            this.MonitorInfo = new MonitorInfo(monitorInfo); //in order to not give a reference of eg. to default monitor info
            this.LeftPositionOnWallInMm = leftPositionOnWallInMm;
            this.TopPositionOnWallInMm = topPositionOnWallInMm;
            this.Rotation = rotation;
            this.OutputUnlinked = outputUnlinked;
        }

        public MonitorConfig(MonitorConfig newMonitorConfig)
        {
            // The Id is copied, not regenerated, so a clone still matches its source under the
            // typed Equals.
            this.Id = newMonitorConfig.Id;
            this.MonitorInfo = new MonitorInfo(newMonitorConfig.MonitorInfo); //in order to not give a reference of eg. to default monitor info
            this.LeftPositionOnWallInMm = newMonitorConfig.LeftPositionOnWallInMm;
            this.TopPositionOnWallInMm = newMonitorConfig.TopPositionOnWallInMm;
            this.Rotation = newMonitorConfig.Rotation;
            this.OutputUnlinked = newMonitorConfig.OutputUnlinked;
        }
        #endregion

        /// <summary>
        /// Offsets the monitor's outer position by whichever bezels end up on the left and top
        /// after rotation, and swaps width and height for 90 and 270. Example: position (100, 200),
        /// bezels left 10, top 12, right 14, bottom 16, screen 1000 by 600; at 0 this gives (110,
        /// 212, 1000, 600), at 90 it gives (116, 210, 600, 1000).
        /// </summary>
        public SimpleRectangle GetScreenRectangleInMillimeter()
        {
            double left;
            double top;
            double width;
            double height;

            switch (this.Rotation)
            {
                // Any rotation not listed, such as 45 or -90, falls through to the unrotated
                // layout.
                case 0:
                default:
                    left = this.LeftPositionOnWallInMm + this.MonitorInfo.LeftBezelInMm;
                    top = this.TopPositionOnWallInMm + this.MonitorInfo.TopBezelInMm;
                    width = this.monitorInfo.ScreenWidthInMm;
                    height = this.monitorInfo.ScreenHeightInMm;
                    break;
                // At 90 degrees the bottom bezel sits on the left and the left bezel on top.
                case 90:
                    left = this.LeftPositionOnWallInMm + this.MonitorInfo.BottomBezelInMm;
                    top = this.TopPositionOnWallInMm + this.MonitorInfo.LeftBezelInMm;
                    width = this.monitorInfo.ScreenHeightInMm;
                    height = this.monitorInfo.ScreenWidthInMm;
                    break;
                // At 180 the right and bottom bezels end up on the left and top; width and height
                // stay unswapped.
                case 180:
                    left = this.LeftPositionOnWallInMm + this.MonitorInfo.RightBezelInMm;
                    top = this.TopPositionOnWallInMm + this.MonitorInfo.BottomBezelInMm;
                    width = this.monitorInfo.ScreenWidthInMm;
                    height = this.monitorInfo.ScreenHeightInMm;
                    break;
                // At 270 the top bezel sits on the left and the right bezel on top.
                case 270:
                    left = this.LeftPositionOnWallInMm + this.MonitorInfo.TopBezelInMm;
                    top = this.TopPositionOnWallInMm + this.MonitorInfo.RightBezelInMm;
                    width = this.monitorInfo.ScreenHeightInMm;
                    height = this.monitorInfo.ScreenWidthInMm;
                    break;
            }

            return new SimpleRectangle(left, top, width, height);
        }
        #region ICloneable Members

        /// <summary>
        /// Goes through the copy constructor, so the clone keeps the same Id but holds its own
        /// MonitorInfo instance.
        /// </summary>
        public object Clone()
        {
            return new MonitorConfig(this);
        }
        #endregion

        /// <summary>
        /// Compares position, rotation, the unlinked flag and MonitorInfo but not Id, so two
        /// configs created separately for the same placement are equal here.
        /// </summary>
        public override bool Equals(object other)
        {
            MonitorConfig o = other as MonitorConfig;
            if (null == o)
                return false;

            if (this.LeftPositionOnWallInMm == o.LeftPositionOnWallInMm
                && this.TopPositionOnWallInMm == o.TopPositionOnWallInMm
                && this.Rotation == o.Rotation
                && this.OutputUnlinked == o.OutputUnlinked)
            {
                // Two missing MonitorInfo objects count as equal; if only this one is missing the
                // configs differ.
                if (null == this.MonitorInfo && null == o.MonitorInfo)
                    return true;
                if (null == this.MonitorInfo)
                    return false;
                if (this.MonitorInfo.Equals(o.MonitorInfo))
                    return true;
            }
            return false;
        }

        #region IEquatable Members
        /// <summary>
        /// Stricter than the object overload: Id must match too, and MonitorInfo is compared
        /// through the default equality comparer, which also treats two nulls as equal.
        /// </summary>
        public bool Equals(MonitorConfig other)
        {
            return other != null && this.Id == other.Id &&
                   EqualityComparer<MonitorInfo>.Default.Equals(this.MonitorInfo, other.MonitorInfo) &&
                   this.LeftPositionOnWallInMm == other.LeftPositionOnWallInMm &&
                   this.TopPositionOnWallInMm == other.TopPositionOnWallInMm &&
                   this.Rotation == other.Rotation &&
                   this.OutputUnlinked == other.OutputUnlinked;
        }
        #endregion

        /// <summary>
        /// Folds Id, MonitorInfo, both positions, rotation and the unlinked flag into one value in
        /// a fixed order.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -1359260596;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.Id);
            hashCode = hashCode * -1521134295 + EqualityComparer<MonitorInfo>.Default.GetHashCode(this.MonitorInfo);
            hashCode = hashCode * -1521134295 + this.LeftPositionOnWallInMm.GetHashCode();
            hashCode = hashCode * -1521134295 + this.TopPositionOnWallInMm.GetHashCode();
            hashCode = hashCode * -1521134295 + this.Rotation.GetHashCode();
            hashCode = hashCode * -1521134295 + this.OutputUnlinked.GetHashCode();
            return hashCode;
        }
    }
}
