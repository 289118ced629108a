/*
 * Holds one video output mode: a named core resolution and refresh rate, plus detailed timing
 * values for a custom mode. Each public property stores into a private field through the inherited
 * SetField. Every member except IsDefault is marked as required in the data contract. Three
 * constructors build an instance from fixed defaults, from another instance, or from explicit
 * arguments. Equals and GetHashCode cover every value, including the name and the default flag.
 * IsCoreEquals compares only the mode values, and Clone and Copy duplicate all values into a new
 * or an existing instance.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SelraVio
{
    [DataContract]
    public class OutputSetting : NotifyBase
    {
        #region Core parameters

        /// <summary>
        /// Each property below is backed by a private field like this one; some constructors write
        /// these fields directly instead of going through the setter.
        /// </summary>
        string friendlyName;

        [DataMember(IsRequired = true)]
        public string FriendlyName
        { get => friendlyName; set => SetField(ref friendlyName, value); }

        double outputWidth;

        [DataMember(IsRequired = true)]
        public double OutputWidth
        { get => outputWidth; set => SetField(ref outputWidth, value); }
        double outputHeight;

        [DataMember(IsRequired = true)]
        public double OutputHeight
        { get => outputHeight; set => SetField(ref outputHeight, value); }

        /// <summary>
        /// The refresh rate is stored in millihertz, so 60 Hz is held as 60000, matching the
        /// default "3840x2160@60" name.
        /// </summary>
        double outputRefresh_mHz;

        [DataMember(IsRequired = true)]
        public double OutputRefresh_mHz
        { get => outputRefresh_mHz; set => SetField(ref outputRefresh_mHz, value); }

        bool isDefault;
        /// <summary>
        /// IsDefault is the only member not required by the contract, so serialized data without it
        /// can still be read.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool IsDefault { get => isDefault; set => SetField(ref isDefault, value); }


        #endregion

        #region Detailed parameters for Custom Mode

        /// <summary>
        /// Raw timing values for a custom mode; all of them start at 0 in the default constructor.
        /// </summary>
        int hActive;

        [DataMember(IsRequired = true)]
        public int HActive
        { get => hActive; set => SetField(ref hActive, value); }

        int vActive;

        [DataMember(IsRequired = true)]
        public int VActive
        { get => vActive; set => SetField(ref vActive, value); }

        int pixelClock_kHz;

        [DataMember(IsRequired = true)]
        public int PixelClock_kHz
        { get => pixelClock_kHz; set => SetField(ref pixelClock_kHz, value); }

        int hFPorch;

        [DataMember(IsRequired = true)]
        public int HFPorch
        { get => hFPorch; set => SetField(ref hFPorch, value); }

        int hSync;

        [DataMember(IsRequired = true)]
        public int HSync
        { get => hSync; set => SetField(ref hSync, value); }

        int hBPorch;

        [DataMember(IsRequired = true)]
        public int HBPorch
        { get => hBPorch; set => SetField(ref hBPorch, value); }

        int vFPorch;

        [DataMember(IsRequired = true)]
        public int VFPorch
        { get => vFPorch; set => SetField(ref vFPorch, value); }

        int vSync;

        [DataMember(IsRequired = true)]
        public int VSync
        { get => vSync; set => SetField(ref vSync, value); }

        int vBPorch;

        [DataMember(IsRequired = true)]
        public int VBPorch
        { get => vBPorch; set => SetField(ref vBPorch, value); }

        int hSyncPolarity;

        [DataMember(IsRequired = true)]
        public int HSyncPolarity
        { get => hSyncPolarity; set => SetField(ref hSyncPolarity, value); }

        int vSyncPolarity;

        [DataMember(IsRequired = true)]
        public int VSyncPolarity
        { get => vSyncPolarity; set => SetField(ref vSyncPolarity, value); }
        #endregion
        #region methods

        /// <summary>
        /// Fills the name, size and refresh through their setters, but assigns isDefault and every
        /// timing value straight to its field.
        /// </summary>
        public OutputSetting()
        {
            FriendlyName = "3840x2160@60";
            OutputWidth = 3840;
            OutputHeight = 2160;
            OutputRefresh_mHz = 60000;
            isDefault = false;

            // detailed parameters for Custom Mode
            hActive = 0;
            vActive = 0;
            pixelClock_kHz = 0;
            hFPorch = 0;
            hSync = 0;
            hBPorch = 0;
            vFPorch = 0;
            vSync = 0;
            vBPorch = 0;
            hSyncPolarity = 0;
            vSyncPolarity = 0;
        }

        /// <summary>
        /// Copies every value from other, which must not be null. The core values go through the
        /// setters, while the timing values are written straight into the fields.
        /// </summary>
        public OutputSetting(OutputSetting other)
        {
            this.FriendlyName = other.FriendlyName;
            this.OutputWidth = other.OutputWidth;
            this.OutputHeight = other.OutputHeight;
            this.OutputRefresh_mHz = other.OutputRefresh_mHz;
            this.IsDefault = other.IsDefault;
            this.hActive = other.HActive;
            this.vActive = other.VActive;
            this.pixelClock_kHz = other.PixelClock_kHz;
            this.hFPorch = other.HFPorch;
            this.hSync = other.HSync;
            this.hBPorch = other.HBPorch;
            this.vFPorch = other.VFPorch;
            this.vSync = other.vSync;
            this.vBPorch = other.VBPorch;
            this.hSyncPolarity = other.HSyncPolarity;
            this.vSyncPolarity = other.vSyncPolarity;
        }

        /// <summary>
        /// Width, height and refresh arrive as int and widen to the double properties. Every value
        /// is assigned through its setter.
        /// </summary>
        public OutputSetting(string friendlyName, int outputWidth, int outputHeight, int outputRefresh_mHz, bool isDefault,
            int hActive, int vActive, int pixelClock_kHz, int hFPorch, int hSync, int hBPorch, int vFPorch, int vSync, int vBPorch, int hSyncPolarity, int vSyncPolarity)
        {
            this.FriendlyName = friendlyName;
            this.OutputWidth = outputWidth;
            this.OutputHeight = outputHeight;
            this.OutputRefresh_mHz = outputRefresh_mHz;
            this.IsDefault = isDefault;
            this.HActive = hActive;
            this.VActive = vActive;
            this.PixelClock_kHz = pixelClock_kHz;
            this.HFPorch = hFPorch;
            this.HSync = hSync;
            this.HBPorch = hBPorch;
            this.VFPorch = vFPorch;
            this.VSync = vSync;
            this.VBPorch = vBPorch;
            this.HSyncPolarity = hSyncPolarity;
            this.VSyncPolarity = vSyncPolarity;
        }

        /// <summary>
        /// Returns false for null or for any object that is not an OutputSetting. Otherwise it
        /// requires every value to match, including FriendlyName and IsDefault. The double values
        /// are compared exactly with ==.
        /// </summary>
        public override bool Equals(object other)
        {
            OutputSetting otherSetting = other as OutputSetting;
            if (otherSetting == null)
            {
                return false;
            }

            return this.FriendlyName == otherSetting.FriendlyName &&
            this.OutputWidth == otherSetting.OutputWidth &&
            this.OutputHeight == otherSetting.OutputHeight &&
            this.OutputRefresh_mHz == otherSetting.OutputRefresh_mHz &&
            this.IsDefault == otherSetting.IsDefault &&
            this.hActive == otherSetting.HActive &&
            this.vActive == otherSetting.VActive &&
            this.pixelClock_kHz == otherSetting.PixelClock_kHz &&
            this.hFPorch == otherSetting.HFPorch &&
            this.hSync == otherSetting.HSync &&
            this.hBPorch == otherSetting.HBPorch &&
            this.vFPorch == otherSetting.VFPorch &&
            this.vSync == otherSetting.vSync &&
            this.vBPorch == otherSetting.VBPorch &&
            this.hSyncPolarity == otherSetting.HSyncPolarity &&
            this.vSyncPolarity == otherSetting.vSyncPolarity;
        }

        /// <summary>
        /// Starts from a fixed seed and, for each value, multiplies the running hash by a constant
        /// and adds that value's hash. The arithmetic wraps on overflow in the default unchecked
        /// context. The backing fields are combined first and then the same values again through
        /// the properties. A null name hashes to 0 through EqualityComparer&lt;string&gt;.Default.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 1081779832;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(friendlyName);
            hashCode = hashCode * -1521134295 + outputWidth.GetHashCode();
            hashCode = hashCode * -1521134295 + outputHeight.GetHashCode();
            hashCode = hashCode * -1521134295 + outputRefresh_mHz.GetHashCode();
            hashCode = hashCode * -1521134295 + isDefault.GetHashCode();
            hashCode = hashCode * -1521134295 + hActive.GetHashCode();
            hashCode = hashCode * -1521134295 + vActive.GetHashCode();
            hashCode = hashCode * -1521134295 + pixelClock_kHz.GetHashCode();
            hashCode = hashCode * -1521134295 + hFPorch.GetHashCode();
            hashCode = hashCode * -1521134295 + hSync.GetHashCode();
            hashCode = hashCode * -1521134295 + hBPorch.GetHashCode();
            hashCode = hashCode * -1521134295 + vFPorch.GetHashCode();
            hashCode = hashCode * -1521134295 + vSync.GetHashCode();
            hashCode = hashCode * -1521134295 + vBPorch.GetHashCode();
            hashCode = hashCode * -1521134295 + hSyncPolarity.GetHashCode();
            hashCode = hashCode * -1521134295 + vSyncPolarity.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(FriendlyName);
            hashCode = hashCode * -1521134295 + OutputWidth.GetHashCode();
            hashCode = hashCode * -1521134295 + OutputHeight.GetHashCode();
            hashCode = hashCode * -1521134295 + OutputRefresh_mHz.GetHashCode();
            hashCode = hashCode * -1521134295 + IsDefault.GetHashCode();
            hashCode = hashCode * -1521134295 + HActive.GetHashCode();
            hashCode = hashCode * -1521134295 + VActive.GetHashCode();
            hashCode = hashCode * -1521134295 + PixelClock_kHz.GetHashCode();
            hashCode = hashCode * -1521134295 + HFPorch.GetHashCode();
            hashCode = hashCode * -1521134295 + HSync.GetHashCode();
            hashCode = hashCode * -1521134295 + HBPorch.GetHashCode();
            hashCode = hashCode * -1521134295 + VFPorch.GetHashCode();
            hashCode = hashCode * -1521134295 + VSync.GetHashCode();
            hashCode = hashCode * -1521134295 + VBPorch.GetHashCode();
            hashCode = hashCode * -1521134295 + HSyncPolarity.GetHashCode();
            hashCode = hashCode * -1521134295 + VSyncPolarity.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// Like Equals, but it ignores FriendlyName and IsDefault, so two modes with the same
        /// timing but different labels compare as equal. It dereferences other without a check, so
        /// a null argument throws a NullReferenceException.
        /// </summary>
        public bool IsCoreEquals(OutputSetting other)
        {
            return this.OutputWidth == other.OutputWidth &&
            this.OutputHeight == other.OutputHeight &&
            this.OutputRefresh_mHz == other.OutputRefresh_mHz &&
            this.hActive == other.HActive &&
            this.vActive == other.VActive &&
            this.pixelClock_kHz == other.PixelClock_kHz &&
            this.hFPorch == other.HFPorch &&
            this.hSync == other.HSync &&
            this.hBPorch == other.HBPorch &&
            this.vFPorch == other.VFPorch &&
            this.vSync == other.vSync &&
            this.vBPorch == other.VBPorch &&
            this.hSyncPolarity == other.HSyncPolarity &&
            this.vSyncPolarity == other.vSyncPolarity;
        }

        /// <summary>
        /// Returns a new, independent instance built by the copy constructor.
        /// </summary>
        public OutputSetting Clone() => new OutputSetting(this);

        /// <summary>
        /// Overwrites this instance in place through its public setters, so SetField runs for each
        /// value and the existing reference stays the same.
        /// </summary>
        public void Copy(OutputSetting other)
        {
            this.FriendlyName = other.FriendlyName;
            this.OutputWidth = other.OutputWidth;
            this.OutputHeight = other.OutputHeight;
            this.OutputRefresh_mHz = other.OutputRefresh_mHz;
            this.IsDefault = other.IsDefault;
            this.HActive = other.HActive;
            this.VActive = other.VActive;
            this.PixelClock_kHz = other.PixelClock_kHz;
            this.HFPorch = other.HFPorch;
            this.HSync = other.HSync;
            this.HBPorch = other.HBPorch;
            this.VFPorch = other.vFPorch;
            this.VSync = other.VSync;
            this.VBPorch = other.VBPorch;
            this.HSyncPolarity = other.HSyncPolarity;
            this.VSyncPolarity = other.VSyncPolarity;
        }

        #endregion
    }
}
