/*
 * Holds an integer X:Y aspect ratio with a keep-ratio flag, and revalidates the ratio pair
 * whenever either value is set, recording errors through the inherited error helpers.
 */
namespace SelraVio
{
    #region Aspect Ratio Info Class
    public class AspectRatioInfo : NotifyBase
    {
        /// <summary>
        /// One error code covers both a zero component and a ratio outside the allowed range.
        /// </summary>
        public static string OUT_OF_RANGE_ERROR = "RsOutOfRangeFinalRatio";
        private int ratioX = 0;
        public int RatioX
        {
            get { return ratioX; }
            set { SetField(ref ratioX, value, nameof(RatioX)); ValidateProperty(nameof(RatioX)); }
        }

        private int ratioY = 0;
        public int RatioY
        {
            get { return ratioY; }
            set { SetField(ref ratioY, value, nameof(RatioY)); ValidateProperty(nameof(RatioY)); }
        }

        private bool keepAspectRatio;
        public bool KeepAspectRatio
        {
            get { return keepAspectRatio; }
            set
            {
                SetField(ref keepAspectRatio, value, nameof(KeepAspectRatio));
            }
        }

        /// <summary>
        /// Setting RatioX while RatioY is still 0 briefly flags RatioY as an error; assigning
        /// RatioY on the next line clears it again.
        /// </summary>
        public AspectRatioInfo()
        {
            RatioX = 16;
            RatioY = 9;
            KeepAspectRatio = true;
        }

        public AspectRatioInfo(AspectRatioInfo newInfo)
        {
            RatioX = newInfo.RatioX;
            RatioY = newInfo.RatioY;
            KeepAspectRatio = newInfo.KeepAspectRatio;
        }

        /// <summary>
        /// Both properties' errors are cleared first, so the error state always reflects the
        /// current pair and never builds up. A zero component is flagged on its own axis and skips
        /// the division. Otherwise a range error goes only on the property just set. Example: with
        /// RatioY at 1, setting RatioX to 200 gives 200 &gt; 114, so RatioX is flagged.
        /// </summary>
        private void ValidateProperty(string propertyName)
        {
            ClearErrors(nameof(RatioX));
            ClearErrors(nameof(RatioY));

            if (RatioX == 0)
            {
                AddError(nameof(RatioX), OUT_OF_RANGE_ERROR);
            }

            if (RatioY == 0)
            {
                AddError(nameof(RatioY), OUT_OF_RANGE_ERROR);
            }

            if (RatioX == 0 || RatioY == 0)
            {
                return;
            }

            var ratio = (double)RatioX / (double)RatioY;

            if (ratio < Constants.MIN_INPUT_ASPECT_RATIO || ratio > Constants.MAX_INPUT_ASPECT_RATIO)
            {
                AddError(propertyName, OUT_OF_RANGE_ERROR);
            }
        }

        public void ClearInfo()
        {
            RatioX = 16;
            RatioY = 9;
            KeepAspectRatio = true;
        }

        public void Copy(AspectRatioInfo other)
        {
            RatioX = other.RatioX;
            RatioY = other.RatioY;
            KeepAspectRatio = other.KeepAspectRatio;
        }

        public AspectRatioInfo Clone()
        {
            return new AspectRatioInfo(this);
        }
    }
    #endregion
}
