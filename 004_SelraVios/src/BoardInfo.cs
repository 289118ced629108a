using System;

namespace SelraVio
{
    /// <summary>
    /// This object contains informations about one <see cref="DeviceInfo"/>s board such as <see cref="Model"/>, <see cref="Manufacturer"/> and <see cref="Firmware"/>.
    /// </summary>
    public class BoardInfo : ICloneable
    {
        #region Properties
        /// <summary>
        /// Model of this <see cref="DeviceInfo"/>s board.
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// Manufacturer of this <see cref="DeviceInfo"/>s board.
        /// </summary>
        public string Manufacturer { get; set; }

        /// <summary>
        /// Firmware of this <see cref="DeviceInfo"/>s board.
        /// </summary>
        public string Firmware { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="model">Model of this <see cref="DeviceInfo"/>s board.</param>
        /// <param name="manufacturer">Manufacturer of this <see cref="DeviceInfo"/>s board.</param>
        /// <param name="firmware">Firmware of this <see cref="DeviceInfo"/>s board.</param>
        public BoardInfo(string model, string manufacturer, string firmware)
        {
            // The assignment order has no effect because each argument goes to its own property.
            this.Model = model;
            this.Firmware = firmware;
            this.Manufacturer = manufacturer;
        }

        /// <summary>
        /// Default constructor with empty strings as properties.
        /// </summary>
        public BoardInfo()
        {
            // A default board starts with every property as an empty string, never null.
            this.Model = string.Empty;
            this.Manufacturer = string.Empty;
            this.Firmware = string.Empty;
        }

        #endregion

        #region ICloneable Members
        /// <summary>
        /// Creates a (deep)clone/copy of this object.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // MemberwiseClone copies the three string references. Strings are immutable, so
            // changing a property on the clone never affects the original.
            return MemberwiseClone();
        }
        #endregion
    }
}
