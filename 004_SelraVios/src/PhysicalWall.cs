/*
 * Describes the wall's width, height and unit of measurement, defaulting to 300 by 200
 * centimetres, and compares walls by value. Equals and GetHashCode use the same three values, so
 * equal walls hash alike; because every property is settable, a wall's hash changes when it is
 * edited.
 */
namespace SelraVio
{
    public class PhysicalWall : NotifyBase
    {
        #region Properties

        private double width;
        public double Width
        {
            get => width;
            set => SetField(ref width, value);
        }

        private double height;
        public double Height
        {
            get => height;
            set => SetField(ref height, value);
        }

        private UnitMeasurement unitMeasurement;
        public UnitMeasurement UnitMeasurement
        {
            get => unitMeasurement;
            set => SetField(ref unitMeasurement, value);
        }
        #endregion

        public PhysicalWall()
        {
            Width = 300.0;
            Height = 200.0;
            UnitMeasurement = UnitMeasurement.Centimeter;
        }

        public PhysicalWall(double width, double height, UnitMeasurement unitMeasurement)
        {
            // Only an exact zero falls back to the default; negative sizes pass through unchanged.
            // Example: width 0 and height 150 give a 300 by 150 wall.
            Width = width == 0 ? 300.0 : width;
            Height = height == 0 ? 200.0 : height;
            UnitMeasurement = unitMeasurement;
        }

        /// <summary>
        /// A null argument throws as soon as its Width is read.
        /// </summary>
        public PhysicalWall(PhysicalWall physicalWall)
        {
            Width = physicalWall.Width;
            Height = physicalWall.Height;
            UnitMeasurement = physicalWall.UnitMeasurement;
        }

        public override bool Equals(object obj)
        {
            var item = obj as PhysicalWall;

            if (item == null)
            {
                return false;
            }

            // Doubles are compared exactly, so 200.0 and a computed 199.9999999 count as different
            // walls.
            if (Width == item.Width && Height == item.Height && UnitMeasurement == item.UnitMeasurement)
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            var hashCode = -1059062804;
            // Each value is mixed in twice, once from the field and once from its property, which
            // read the same data.
            hashCode = hashCode * -1521134295 + width.GetHashCode();
            hashCode = hashCode * -1521134295 + height.GetHashCode();
            hashCode = hashCode * -1521134295 + unitMeasurement.GetHashCode();
            hashCode = hashCode * -1521134295 + Width.GetHashCode();
            hashCode = hashCode * -1521134295 + Height.GetHashCode();
            hashCode = hashCode * -1521134295 + UnitMeasurement.GetHashCode();
            return hashCode;
        }
    }
}
