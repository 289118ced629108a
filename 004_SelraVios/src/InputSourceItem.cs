namespace SelraVio
{
    /// <summary>
    /// This class represents a single source on the QH2GO device
    /// </summary>
    public class InputSourceItem : NotifyBase
    {
        private string description;
        private string id;

        /// <summary>
        /// Gets or sets description of the input source
        /// </summary>
        public string Description
        {
            get { return description; }
            set { SetField(ref description, value); }
        }

        /// <summary>
        /// Gets or sets the ID for the input source
        /// </summary>
        public string Id
        {
            get { return id; }
            set { SetField(ref id, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InputSourceItem"/> class
        /// </summary>
        public InputSourceItem()
        {
            this.Description = string.Empty;
            this.Id = string.Empty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InputSourceItem"/> class
        /// </summary>
        /// <param name="description">Input source name</param>
        /// <param name="id">Input source Id</param>
        public InputSourceItem(string description, string id)
        {
            this.Description = description;
            this.Id = id;
        }

        /// <summary>
        /// Equal operator. Returns true if input setting are the same
        /// </summary>
        /// <param name="other">Target object</param>
        /// <returns>True or false</returns>
        public override bool Equals(object other)
        {
            // Anything that is not an InputSourceItem, including null, is never equal.
            InputSourceItem otherSet = other as InputSourceItem;
            if (otherSet == null)
            {
                return false;
            }

            // Ordinal, case-sensitive string comparison; two null values count as equal, so a
            // default item equals another default item.
            if (this.Description == otherSet.Description && this.Id == otherSet.Id)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Generates hash code for this object
        /// </summary>
        /// <returns>Generated hash code</returns>
        public override int GetHashCode()
        {
            // Reads the same two values that Equals compares, so equal items always produce equal
            // hash codes. Changing Description or Id afterwards changes the hash, so an item held
            // in a hash-based collection would no longer be found there.
            var hashCode = -811016014;
            hashCode = (hashCode * -1521134295) + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(this.description);
            hashCode = (hashCode * -1521134295) + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(this.id);
            hashCode = (hashCode * -1521134295) + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(this.Description);
            hashCode = (hashCode * -1521134295) + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(this.Id);
            return hashCode;
        }
    }
}
