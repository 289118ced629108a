/*
 * Converts lengths between meter, centimeter, millimeter and inch, and to and from a DPI count,
 * for single values and for SimpleRectangle coordinates. Every conversion is a switch on the units
 * that multiplies or divides by a fixed factor, and the single-target helpers and rectangle
 * overloads all funnel into the two scalar methods. Rectangle conversion between real units also
 * attaches the minimum and maximum media sizes from Utils for the target unit, while the DPI
 * rectangle overloads build rectangles from the four coordinates only.
 */
using System;

namespace SelraVio
{
    public static class UnitMeasurementHelper
    {
        #region Other measurement units

        /// <summary>
        /// Picks the block for the source unit, then the case for the target; a pair with no case,
        /// which only happens for values outside the enum, leaves the result at 0.0. Meter and inch
        /// are linked by 39.37 while centimeter and millimeter use 2.54 and 25.4, so 1 m gives
        /// 39.37 in but 1000 mm gives about 39.3701 in.
        /// </summary>
        public static double ConvertToUnitMeasurement(double value, UnitMeasurement sourceUnit, UnitMeasurement destinationUnit)
        {
            double convertedValue = 0.0;

            // Same unit returns the input unchanged, with no factor applied.
            if (sourceUnit == destinationUnit)
                return value;

            #region Source in meter
            if(sourceUnit == UnitMeasurement.Meter)
            {
                switch(destinationUnit)
                {
                    case UnitMeasurement.Centimeter:
                        convertedValue = (value * 100);
                        break;
                    case UnitMeasurement.Millimeter:
                        convertedValue = (value * 1000);
                        break;
                    case UnitMeasurement.Inch:
                        convertedValue = (value * 39.37);
                        break;
                }
            }
            #endregion Source in meter

            #region Source in centimeter
            if (sourceUnit == UnitMeasurement.Centimeter)
            {
                switch (destinationUnit)
                {
                    case UnitMeasurement.Meter:
                        convertedValue = (value / 100);
                        break;
                    case UnitMeasurement.Millimeter:
                        convertedValue = (value * 10);
                        break;
                    case UnitMeasurement.Inch:
                        convertedValue = (value / 2.54);
                        break;
                }
            }
            #endregion Source in centimeter

            #region Source in millimeter
            if (sourceUnit == UnitMeasurement.Millimeter)
            {
                switch (destinationUnit)
                {
                    case UnitMeasurement.Meter:
                        convertedValue = (value / 1000);
                        break;
                    case UnitMeasurement.Centimeter:
                        convertedValue = (value / 10);
                        break;
                    case UnitMeasurement.Inch:
                        convertedValue = (value / 25.4);
                        break;
                }
            }
            #endregion Source in millimeter

            #region Source in inch
            if (sourceUnit == UnitMeasurement.Inch)
            {
                switch (destinationUnit)
                {
                    case UnitMeasurement.Meter:
                        convertedValue = (value / 39.37);
                        break;
                    case UnitMeasurement.Centimeter:
                        convertedValue = (value * 2.54);
                        break;
                    case UnitMeasurement.Millimeter:
                        convertedValue = (value * 25.4);
                        break;
                }
            }
            #endregion Source in inch

            return convertedValue;
        }

        /// <summary>
        /// Unlike the other three single-target helpers this one is an extension method, so it can
        /// be called as value.ConvertToMillimeter(unit).
        /// </summary>
        public static double ConvertToMillimeter(this double value, UnitMeasurement sourceUnit)
        {
            return ConvertToUnitMeasurement(value, sourceUnit, UnitMeasurement.Millimeter);
        }

        public static double ConvertToCentimeter(double value, UnitMeasurement sourceUnit)
        {
            return ConvertToUnitMeasurement(value, sourceUnit, UnitMeasurement.Centimeter);
        }

        public static double ConvertToMeter(double value, UnitMeasurement sourceUnit)
        {
            return ConvertToUnitMeasurement(value, sourceUnit, UnitMeasurement.Meter);
        }

        public static double ConvertToInch(double value, UnitMeasurement sourceUnit)
        {
            return ConvertToUnitMeasurement(value, sourceUnit, UnitMeasurement.Inch);
        }

        #endregion Other measurement units

        #region DPI measurement unit
        /// <summary>
        /// Uses 0.2 DPI units per millimeter, hence 2 per centimeter and 200 per meter, so 250 mm
        /// gives 50. Inch uses Constants.INCH_TO_DPI_FACTOR, and a unit outside the enum returns
        /// 0.0.
        /// </summary>
        public static double ConvertToDpi(double value, UnitMeasurement sourceUnit)
        {
            double convertedValue = 0.0;

            switch (sourceUnit)
            {
                case UnitMeasurement.Meter:
                    convertedValue = (value * 200);
                    break;

                case UnitMeasurement.Centimeter:
                    convertedValue = (value * 2);
                    break;

                case UnitMeasurement.Millimeter:
                    convertedValue = (value * 0.2);
                    break;

                case UnitMeasurement.Inch:
                    convertedValue = ( value * Convert.ToDouble(Constants.INCH_TO_DPI_FACTOR) );
                    break;
            }

            return convertedValue;
        }

        /// <summary>
        /// Converts left, top, width and height each on their own and builds the rectangle with the
        /// four-argument constructor, so no minimum or maximum is set here.
        /// </summary>
        public static SimpleRectangle ConvertToDpi(SimpleRectangle sourceRectangle, UnitMeasurement sourceUnit)
        {
            return new SimpleRectangle(
                UnitMeasurementHelper.ConvertToDpi(sourceRectangle.Left, sourceUnit),
                UnitMeasurementHelper.ConvertToDpi(sourceRectangle.Top, sourceUnit),
                UnitMeasurementHelper.ConvertToDpi(sourceRectangle.Width, sourceUnit),
                UnitMeasurementHelper.ConvertToDpi(sourceRectangle.Height, sourceUnit)
                );
        }

        /// <summary>
        /// Inverse of ConvertToDpi: divides by the same factor, so 50 DPI units give 250 mm or 0.25
        /// m.
        /// </summary>
        public static double ConvertDpiToUnitMeasurement(double dpiCount, UnitMeasurement destinationUnit)
        {
            double convertedValue = 0.0;

            switch (destinationUnit)
            {
                case UnitMeasurement.Meter:
                    convertedValue = (dpiCount / 200);
                    break;

                case UnitMeasurement.Centimeter:
                    convertedValue = (dpiCount / 2);
                    break;

                case UnitMeasurement.Millimeter:
                    convertedValue = (dpiCount / 0.2);
                    break;

                case UnitMeasurement.Inch:
                    convertedValue = (dpiCount / Convert.ToDouble(Constants.INCH_TO_DPI_FACTOR) );
                    break;
            }

            return convertedValue;
        }

        /// <summary>
        /// Scalar shortcut for millimeters; 4000 DPI units give 20000 mm.
        /// </summary>
        public static double ConvertDpiToMillimeter(double dpiCount)
        {
            return ConvertDpiToUnitMeasurement(dpiCount, UnitMeasurement.Millimeter);
        }

        public static SimpleRectangle ConvertDpiToMillimeter(SimpleRectangle dpiRectangle)
        {
            return ConvertDpiToUnitMeasurement(dpiRectangle, UnitMeasurement.Millimeter);
        }

        /// <summary>
        /// Same per-coordinate pattern as the rectangle overload of ConvertToDpi, again without min
        /// or max bounds.
        /// </summary>
        public static SimpleRectangle ConvertDpiToUnitMeasurement(SimpleRectangle dpiRectangle, UnitMeasurement destinationUnit)
        {
            return new SimpleRectangle(
                UnitMeasurementHelper.ConvertDpiToUnitMeasurement(dpiRectangle.Left, destinationUnit),
                UnitMeasurementHelper.ConvertDpiToUnitMeasurement(dpiRectangle.Top, destinationUnit),
                UnitMeasurementHelper.ConvertDpiToUnitMeasurement(dpiRectangle.Width, destinationUnit),
                UnitMeasurementHelper.ConvertDpiToUnitMeasurement(dpiRectangle.Height, destinationUnit)
                );
        }

        #endregion DPI measurement unit

        #region SimpleRectangle convertion
        /// <summary>
        /// Converts the four coordinates through the scalar method and sets the bounds from Utils
        /// for the target unit, e.g. 250 and 20000 for millimeter, so the result is bounded in the
        /// unit it is now expressed in.
        /// </summary>
        public static SimpleRectangle ConvertToUnitMeasurement(this SimpleRectangle sourceRectangle, UnitMeasurement sourceUnit, UnitMeasurement destinationUnit)
        {
            return new SimpleRectangle(
                UnitMeasurementHelper.ConvertToUnitMeasurement(sourceRectangle.Left, sourceUnit, destinationUnit),
                UnitMeasurementHelper.ConvertToUnitMeasurement(sourceRectangle.Top, sourceUnit, destinationUnit),
                UnitMeasurementHelper.ConvertToUnitMeasurement(sourceRectangle.Width, sourceUnit, destinationUnit),
                UnitMeasurementHelper.ConvertToUnitMeasurement(sourceRectangle.Height, sourceUnit, destinationUnit),
                Utils.GetMinimumMediaRectangleSize(destinationUnit),
                Utils.GetMaximumMediaRectangleSize(destinationUnit)
                );
        }

        /// <summary>
        /// Extension shortcut for a millimeter target, so the bounds become 250 and 20000.
        /// </summary>
        public static SimpleRectangle ConvertToMillimeter(this SimpleRectangle sourceRectangle, UnitMeasurement sourceUnit)
        {
            return ConvertToUnitMeasurement(sourceRectangle, sourceUnit, UnitMeasurement.Millimeter);
        }

        #endregion SimpleRectangle convertion
    }
}
