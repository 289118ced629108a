/*
 * Pairs an input connector type with an EDID value string and gives the pair value semantics: two
 * instances are equal when both fields match, and the hash code is built from the same two fields,
 * so equal instances hash alike and can serve as dictionary or set keys. Copies are made through
 * the copy constructor rather than by sharing a reference.
 */
using System.Collections.Generic;

namespace SelraVio
{
    public class EdidInfo
    {
        #region Properties
        public InputConnectorType InputConnectorType { get; set; }

        public string EdidValue { get; set; }
        #endregion

        #region Constructors
        public EdidInfo()
        {
            this.InputConnectorType = InputConnectorType.DisplayPort;
            this.EdidValue = "0";
        }

        /// <summary>
        /// Copies both fields from other, which must not be null.
        /// </summary>
        public EdidInfo(EdidInfo other)
        {
            this.InputConnectorType = other.InputConnectorType;
            this.EdidValue = other.EdidValue;
        }

        public EdidInfo(InputConnectorType connectorType, string edidValue)
        {
            this.InputConnectorType = connectorType;
            this.EdidValue = edidValue;
        }
        #endregion

        //override object.Equals
        public override bool Equals(object other)
        {
            EdidInfo o = other as EdidInfo;
            if (o == null)
                return false;

            return EdidValue == o.EdidValue && InputConnectorType == o.InputConnectorType;
        }

        public override int GetHashCode()
        {
            var hashCode = -1489567964;
            hashCode = hashCode * -1521134295 + this.InputConnectorType.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.EdidValue);
            return hashCode;
        }
    }
}
