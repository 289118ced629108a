/*
 * Length units that UnitMeasurementHelper converts between and to DPI counts.
 */
namespace SelraVio
{
    public enum UnitMeasurement
    {
        Meter,
        Centimeter,
        Millimeter,
        Inch
    }
}
