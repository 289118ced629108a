using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SelraVio
{
    /// <summary>
    /// Represents settings for an input source
    /// This is the target parameters for the input source, since QH2GO will try to adapt the source parameters to this target.
    /// </summary>
    [DataContract]
    public class InputSetting : NotifyBase
    {
        private string friendlyName;
        private double refInputWidth;
        private double refInputHeight;
        private double refInputRefresh_mHz;
        private bool isAudioEnabled;
        private bool isDefault;
        private string edid;
        private List<EdidInfo> edidInfoList;

        /// <summary>
        /// Gets or sets friendly name for the input settings. This name is mainly used in the UI
        /// </summary>
        [DataMember(IsRequired = true)]
        public string FriendlyName
        {
            get { return friendlyName; }
            set { SetField(ref friendlyName, value); }
        }

        /// <summary>
        /// Gets or sets the reference width (pixels) that the input should resolve to when this setting is applied
        /// </summary>
        [DataMember(IsRequired = true)]
        public double RefInputWidth
        {
            get { return refInputWidth; }
            set { SetField(ref refInputWidth, value); }
        }

        /// <summary>
        /// Gets or sets the reference height (pixels) that the input should resolve to when this setting is applied
        /// </summary>
        [DataMember(IsRequired = true)]
        public double RefInputHeight
        {
            get { return refInputHeight; }
            set { SetField(ref refInputHeight, value); }
        }

        /// <summary>
        /// Gets or sets the reference refresh rate (mHz) that the input should resolve to when this setting is applied
        /// </summary>
        [DataMember(IsRequired = true)]
        public double RefInputRefresh_mHz
        {
            get { return refInputRefresh_mHz; }
            set { SetField(ref refInputRefresh_mHz, value); }
        }

        /// <summary>
        /// Gets or sets the status of the audio support when this setting is applied
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool IsAudioEnabled
        {
            get { return isAudioEnabled; }
            set { SetField(ref isAudioEnabled, value); }
        }

        /// <summary>
        /// Gets or sets the status (default or non-default) of the input setting,
        /// Default setting is the default parameter for an input source,
        /// and QH2GO use this one if the source does not specify its own parameter set.
        /// It is important to have one default setting for every input sources
        /// Only valid when working in embedded mode
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool IsDefault
        {
            get { return isDefault; }
            set { SetField(ref isDefault, value); }
        }

        /// <summary>
        /// Gets or sets the single EDID of this input setting
        /// </summary>
        [DataMember(IsRequired = false)]
        public string Edid
        {
            get { return edid; }
            set { SetField(ref edid, value); }
        }

        /// <summary>
        /// Gets or sets EDID info of this input setting
        /// </summary>
        [DataMember(IsRequired = false)]
        public List<EdidInfo> EdidInfoList
        {
            get { return edidInfoList; }
            set { SetField(ref edidInfoList, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InputSetting"/> class
        /// </summary>
        public InputSetting()
        {
            this.FriendlyName = "3840x2160@60";
            this.RefInputWidth = 3840;
            this.RefInputHeight = 2160;
            // Refresh is stored in millihertz, so 60000 is 60 Hz. This matches the "@60" in the
            // default friendly name.
            this.RefInputRefresh_mHz = 60000;
            // The flags are set through the fields rather than the properties. Either way the
            // result is false.
            this.isAudioEnabled = false;
            this.isDefault = false;
            this.Edid = null;
            this.EdidInfoList = new List<EdidInfo>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InputSetting"/> class
        /// </summary>
        /// <param name="other">Target object</param>
        public InputSetting(InputSetting other)
        {
            // other must not be null. Edid is never assigned here, so a copy or Clone always has a
            // null Edid.
            FriendlyName = other.FriendlyName;
            RefInputWidth = other.RefInputWidth;
            RefInputHeight = other.RefInputHeight;
            RefInputRefresh_mHz = other.RefInputRefresh_mHz;
            IsAudioEnabled = other.IsAudioEnabled;
            IsDefault = other.IsDefault;
            this.EdidInfoList = new List<EdidInfo>();
            if (other.EdidInfoList != null)
            {
                // The new list means that adding or removing entries on either object does not
                // change the other. The entries themselves are not duplicated.
                this.EdidInfoList = new List<EdidInfo>(other.EdidInfoList);
            }
            // The single Edid is carried over as a DisplayPort entry only when the list has no
            // DisplayPort entry yet. An existing DisplayPort entry wins over Edid.
            if (other.Edid != null)
            {
                if (!this.EdidInfoList.Exists(x => x.InputConnectorType == InputConnectorType.DisplayPort))
                {
                    this.EdidInfoList.Add(new EdidInfo(InputConnectorType.DisplayPort, other.Edid));
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InputSetting"/> class
        /// </summary>
        /// <param name="friendlyName"> Input source friendly name</param>
        /// <param name="refInputWidth"> Width resolution</param>
        /// <param name="refInputHeight"> Height resolution</param>
        /// <param name="refInputRefresh_mHz"> Refresh rate</param>
        /// <param name="isAudioEnabled"> Audio setting</param>
        /// <param name="isDefault"> default setting is false for this class</param>
        /// <param name="edidInfoList"> EDID of the destination device</param>
        public InputSetting(string friendlyName, int refInputWidth, int refInputHeight, int refInputRefresh_mHz, bool isAudioEnabled, bool isDefault, List<EdidInfo> edidInfoList)
        {
            this.FriendlyName = friendlyName;
            // The int arguments widen to double without loss.
            this.RefInputWidth = refInputWidth;
            this.RefInputHeight = refInputHeight;
            this.RefInputRefresh_mHz = refInputRefresh_mHz;
            this.IsAudioEnabled = isAudioEnabled;
            this.IsDefault = isDefault;
            this.Edid = null;
            this.EdidInfoList = new List<EdidInfo>();
            if (edidInfoList != null)
            {
                this.EdidInfoList = new List<EdidInfo>(edidInfoList);
            }
        }

        /// <summary>
        /// Equal operator. Returns true if input setting are the same
        /// </summary>
        /// <param name="other">Target object</param>
        /// <returns> True or false</returns>
        public override bool Equals(object other)
        {
            // Edid is not compared, so two settings that differ only in Edid are equal.
            if (!(other is InputSetting otherSet))
            {
                return false;
            }

            if (this.FriendlyName == otherSet.FriendlyName &&
                this.RefInputWidth == otherSet.RefInputWidth &&
                this.RefInputHeight == otherSet.RefInputHeight &&
                this.RefInputRefresh_mHz == otherSet.RefInputRefresh_mHz &&
                this.IsAudioEnabled == otherSet.IsAudioEnabled &&
                this.IsDefault == otherSet.IsDefault)
            {
                // A null list equals only another null list. A null list and an empty list are not
                // equal.
                if (this.EdidInfoList == null && otherSet.EdidInfoList == null)
                {
                    return true;
                }
                if (this.EdidInfoList == null || otherSet.EdidInfoList == null ||
                    this.EdidInfoList.Count != otherSet.EdidInfoList.Count)
                {
                    return false;
                }
                // The comparison depends on order: the same entries in a different order are not
                // equal. Entries are matched by connector type and EDID value.
                for (int i = 0; i < this.EdidInfoList.Count; ++i)
                {
                    if (otherSet.EdidInfoList[i] == null ||
                        this.EdidInfoList[i].InputConnectorType != otherSet.EdidInfoList[i].InputConnectorType ||
                        this.EdidInfoList[i].EdidValue != otherSet.EdidInfoList[i].EdidValue)
                    {
                        return false;
                    }
                }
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
            // Only the list count is hashed, not its entries. This keeps the hash consistent with
            // Equals, which requires equal counts. Each field is mixed in twice, once directly and
            // once through its property. The hash follows mutable properties, so do not change an
            // instance while it is a key in a hash-based collection.
            var hashCode = 1081779832;
            hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(this.friendlyName);
            hashCode = (hashCode * -1521134295) + this.refInputWidth.GetHashCode();
            hashCode = (hashCode * -1521134295) + this.refInputHeight.GetHashCode();
            hashCode = (hashCode * -1521134295) + this.refInputRefresh_mHz.GetHashCode();
            hashCode = (hashCode * -1521134295) + this.isAudioEnabled.GetHashCode();
            hashCode = (hashCode * -1521134295) + this.isDefault.GetHashCode();
            // A null list hashes like an empty one. This is allowed, because equal objects still
            // get equal hashes.
            hashCode = (hashCode * -1521134295) + (this.edidInfoList?.Count ?? 0).GetHashCode();
            hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(this.FriendlyName);
            hashCode = (hashCode * -1521134295) + this.RefInputWidth.GetHashCode();
            hashCode = (hashCode * -1521134295) + this.RefInputHeight.GetHashCode();
            hashCode = (hashCode * -1521134295) + this.RefInputRefresh_mHz.GetHashCode();
            hashCode = (hashCode * -1521134295) + this.IsAudioEnabled.GetHashCode();
            hashCode = (hashCode * -1521134295) + this.IsDefault.GetHashCode();
            hashCode = (hashCode * -1521134295) + (this.EdidInfoList?.Count ?? 0).GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Equal operator. Returns true if input commands are the same
        /// </summary>
        /// <param name="other">Target object</param>
        /// <returns>true or false</returns>
        public bool IsCoreEquals(InputSetting other)
        {
            // other must not be null. FriendlyName and EdidInfoList are ignored here, and Edid is
            // compared instead. A result of true therefore does not imply that Equals returns
            // true.
            return
                this.RefInputWidth == other.RefInputWidth &&
                this.RefInputHeight == other.RefInputHeight &&
                this.RefInputRefresh_mHz == other.RefInputRefresh_mHz &&
                this.IsAudioEnabled == other.IsAudioEnabled &&
                this.IsDefault == other.IsDefault &&
                this.Edid == other.Edid;
        }

        /// <summary>
        /// Clones this object
        /// </summary>
        /// <returns>Cloned object</returns>
        public InputSetting Clone()
        {
            // The clone gets a null Edid. A non-null Edid becomes a DisplayPort entry in
            // EdidInfoList unless one is already there.
            return new InputSetting(this);
        }

        /// <summary>
        /// Copies the content of other object into this object
        /// </summary>
        /// <param name="other">Input object to copy from</param>
        public void Copy(InputSetting other)
        {
            // other must not be null. Edid is not changed, so this object keeps its own Edid. This
            // differs from the copy constructor.
            this.FriendlyName = other.FriendlyName;
            this.RefInputWidth = other.RefInputWidth;
            this.RefInputHeight = other.RefInputHeight;
            this.RefInputRefresh_mHz = other.RefInputRefresh_mHz;
            this.IsAudioEnabled = other.IsAudioEnabled;
            this.IsDefault = other.IsDefault;
            this.EdidInfoList = new List<EdidInfo>();
            if (other.EdidInfoList != null)
            {
                this.EdidInfoList = new List<EdidInfo>(other.EdidInfoList);
            }
        }
    }
}
