/*
 * Stores a rectangle as doubles for left, top, width and height, with optional Min and Max bounds
 * that validate Width and Height on every set through NotifyBase's ClearErrors and AddError.
 * Out-of-range sizes are still stored; the error is only recorded. Helpers derive right and bottom
 * edges, test containment, intersect by rounding to System.Drawing.Rectangle, and clip to
 * non-negative coordinates. Equality compares all four values and, by default, both bounds.
 */
using System;
using System.Drawing;
using System.Linq;

namespace SelraVio
{
    /// <summary>
    /// Simple rectangle class.
    /// </summary>
    public class SimpleRectangle : NotifyBase
    {

        #region Members
        private double top;

        private double left;

        private double width;

        private double height;

        private double? min;

        private double? max;

        /// <summary>
        /// Error key recorded for Width or Height when a value lies outside Min to Max.
        /// </summary>
        public static string OUT_OF_RANGE_ERROR = "RsMediaSizeOutOfRangeError";
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets top.
        /// </summary>
        public double Top
        {
            get { return this.top; }
            set { SetField(ref top, value); }
        }

        /// <summary>
        /// Gets or sets left.
        /// </summary>
        public double Left
        {
            get { return this.left; }
            set { SetField(ref left, value); }
        }

        /// <summary>
        /// Gets or sets width.
        /// </summary>
        public double Width
        {
            get { return this.width; }
            set
            {
                ValidateProperty("Width", value);
                SetField(ref width, value);
            }
        }

        /// <summary>
        /// Gets or sets height.
        /// </summary>
        public double Height
        {
            get { return this.height; }
            set
            {
                ValidateProperty("Height", value);
                SetField(ref height, value);
            }
        }

        public double? Min
        {
            get { return this.min; }
            set
            {
                SetField(ref min, value);
            }
        }

        public double? Max
        {
            get { return this.max; }
            set { SetField(ref max, value); }
        }
        #endregion

        #region Constructors
        public SimpleRectangle()
        {
            this.Min = null;
            this.Max = null;
            this.Top = 0;
            this.Left = 0;
            this.Width = 0;
            this.Height = 0;
        }

        public SimpleRectangle(double left, double top, double width, double height, double? min = null, double? max = null)
        {
            // Bounds are assigned before Width and Height so validation of the initial size
            // already sees them; in the other order the first checks would find no bounds and
            // record nothing.
            this.Min = min;
            this.Max = max;
            this.Top = top;
            this.Left = left;
            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// other must not be null; the bounds are copied first for the same reason as in the
        /// constructor above.
        /// </summary>
        public SimpleRectangle(SimpleRectangle other)
        {
            this.Min = other.Min;
            this.Max = other.Max;
            this.Top = other.Top;
            this.Left = other.Left;
            this.Width = other.Width;
            this.Height = other.Height;
        }
        #endregion

        public double GetRight()
        {
            return Left + Width;
        }

        public double GetBottom()
        {
            return Top + Height;
        }

        /// <summary>
        /// Edges are inclusive, so a rectangle contains itself and any rectangle that shares a
        /// border with it from inside; null gives false.
        /// </summary>
        public bool Contains(SimpleRectangle other)
        {
            if (other != null)
            {
                if (Left <= other.Left
                    && GetRight() >= other.GetRight()
                    && top <= other.top
                    && GetBottom() >= other.GetBottom()) return true;
            }
            return false;
        }

        /// <summary>
        /// A contained other is returned with its exact doubles; otherwise both rectangles are
        /// rounded to integer System.Drawing rectangles, which Rectangle.Intersect turns into an
        /// empty rectangle when they do not overlap. Example: this (0, 0, 10.4, 10) and other (5.6,
        /// 2, 20, 3) round to (0, 0, 10, 10) and (6, 2, 20, 3), giving (6, 2, 4, 3). A null other
        /// yields all zeros, and the result never carries Min or Max.
        /// </summary>
        public SimpleRectangle Intersect(SimpleRectangle other)
        {
            var ret = new SimpleRectangle(0, 0, 0, 0);
            if (other != null)
            {
                if (Contains(other))
                {
                    ret.Left = other.Left;
                    ret.Top = other.Top;
                    ret.Width = other.Width;
                    ret.Height = other.Height;
                    return ret;
                }

                var tmp1 = new Rectangle((int)Math.Round(left), (int)Math.Round(Top), (int)Math.Round(Width), (int)Math.Round(Height));
                var tmp2 = new Rectangle((int)Math.Round(other.left), (int)Math.Round(other.Top), (int)Math.Round(other.Width), (int)Math.Round(other.Height));

                var tmp3 = Rectangle.Intersect(tmp1, tmp2);
                ret.Left = tmp3.Left;
                ret.Top = tmp3.Top;
                ret.Width = tmp3.Width;
                ret.Height = tmp3.Height;
            }
            return ret;
        }

        /// <summary>
        /// Clips the rectangle to x and y not below zero. Example: (-5, 3, 10, 4) has right 5 and
        /// bottom 7, giving (0, 3, 5, 4); (-20, 0, 10, 5) ends at -10, so its width becomes 0 and
        /// null is returned.
        /// </summary>
        public SimpleRectangle GetPositiveRegion()
        {
            var tmpLeft = Math.Max(0, Left);
            var tmpTop = Math.Max(0, Top);
            var tmpBottom = Math.Max(0, GetBottom());
            var tmpWidth = Math.Max(0, GetRight()) - tmpLeft;
            var tmpHeight = tmpBottom - tmpTop;

            return tmpWidth == 0 || tmpHeight == 0 ? null : new SimpleRectangle(tmpLeft, tmpTop, tmpWidth, tmpHeight);
        }

        public SimpleRectangle Clone()
        {
            return new SimpleRectangle(this);
        }

        /// <summary>
        /// Clears any earlier error for the property first, so a valid value removes a stale
        /// out-of-range error; checking only happens when both bounds are set. Bounds are
        /// inclusive: with Min 10 and Max 100, 100 passes and 100.5 is flagged.
        /// </summary>
        private void ValidateProperty(string propertyName, double newValue)
        {
            ClearErrors(propertyName);

            if (!(Min.HasValue && Max.HasValue))
                return;

            switch (propertyName)
            {
                case "Width":
                    if (newValue < Min.Value || newValue > Max.Value)
                    {
                        AddError(propertyName, OUT_OF_RANGE_ERROR);
                    }
                    break;
                case "Height":
                    if (newValue < Min.Value || newValue > Max.Value)
                    {
                        AddError(propertyName, OUT_OF_RANGE_ERROR);
                    }
                    break;
            }
        }

        /// <summary>
        /// Compares all four values exactly and Min and Max as nullables, where two nulls count as
        /// equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            SimpleRectangle other = obj as SimpleRectangle;

            return other != null
                   && Top == other.Top
                   && Left == other.Left
                   && Width == other.Width
                   && Height == other.Height
                   && (Min == other.Min
                       && Max == other.Max);
        }

        /// <summary>
        /// With compareMinMaxValues false only position and size are compared, so rectangles with
        /// different bounds can still be equal.
        /// </summary>
        public bool Equals(object obj, bool compareMinMaxValues)
        {
            if (compareMinMaxValues)
            {
                return Equals(obj);
            }
            else
            {
                SimpleRectangle other = obj as SimpleRectangle;

                return other != null
                       && Top == other.Top
                       && Left == other.Left
                       && Width == other.Width
                       && Height == other.Height;
            }
        }

        /// <summary>
        /// Includes Min and Max, which contribute 0 when null, so rectangles equal only under the
        /// bound-ignoring overload may hash differently.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 2031530397;
            hashCode = hashCode * -1521134295 + Top.GetHashCode();
            hashCode = hashCode * -1521134295 + Left.GetHashCode();
            hashCode = hashCode * -1521134295 + Width.GetHashCode();
            hashCode = hashCode * -1521134295 + Height.GetHashCode();
            hashCode = hashCode * -1521134295 + Min.GetHashCode();
            hashCode = hashCode * -1521134295 + Max.GetHashCode();
            return hashCode;
        }

    }
}
