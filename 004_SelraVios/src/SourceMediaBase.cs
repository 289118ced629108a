/*
 * Represents a source media item as a name and a path, with value equality on that pair so that
 * two instances with the same strings compare equal.
 */
namespace SelraVio
{
    public class SourceMediaBase : NotifyBase
    {
        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                SetField(ref name, value);
            }
        }

        private string path;
        public string Path
        {
            get { return path; }
            set
            {
                SetField(ref path, value);
            }
        }

        public SourceMediaBase()
        {
            this.Name = string.Empty;
            this.Path = string.Empty;
        }

        public SourceMediaBase(string name, string path)
        {
            this.Name = name;
            this.Path = path;
        }

        /// <summary>
        /// Takes over both values from other; passing null throws NullReferenceException.
        /// </summary>
        public SourceMediaBase(SourceMediaBase other)
        {
            this.Name = other.name;
            this.Path = other.Path;
        }

        /// <summary>
        /// Uses string ==, which compares ordinally and case-sensitively; a null argument or one of
        /// another type yields false.
        /// </summary>
        public override bool Equals(object other)
        {
            SourceMediaBase otherSourceMedia = other as SourceMediaBase;
            if (otherSourceMedia == null)
            {
                return false;
            }

            if (this.Name == otherSourceMedia.Name && this.Path == otherSourceMedia.Path)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Combines the hashes by multiply-and-add, wrapping around in the default unchecked
        /// context and treating null strings as 0. Equal Name and Path give equal hashes, matching
        /// Equals. Both values are settable, so an instance changed while stored as a hash key will
        /// no longer be found.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -1211024872;
            hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(name);
            hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(path);
            hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(Path);
            return hashCode;
        }
    }
}
