/*
 * Geometry helpers on DeviceConfig that map wall millimetres into the input's reference pixel
 * space. The scale is RefInputWidth and RefInputHeight divided by the media rectangle's size in
 * mm. Each output's SourceRectangle is sized from its monitor's screen size, with width and height
 * swapped for a quarter turn. Other methods rescale those rectangles when the media rectangle is
 * resized, reposition them when a monitor moves, swap their proportions when an output changes
 * between landscape and portrait, and shift a monitor's wall position when it is rotated. Most
 * methods change the passed DeviceConfig in place. The two Get methods return new rectangles
 * instead.
 */
namespace SelraVio
{
    public static class DeviceConfigExtension
    {
        public static void ResetAllOutputRectangles(this DeviceConfig deviceConfig, SimpleRectangle mediaRecInMm)
        {
            // Reference pixels per millimetre of media. For example, RefInputWidth 1920 over a 960
            // mm media width gives 2, so a 480 mm screen maps to a 960 px source width.
            double scaleFactorX = deviceConfig.InputSetting.RefInputWidth / mediaRecInMm.Width;
            double scaleFactorY = deviceConfig.InputSetting.RefInputHeight / mediaRecInMm.Height;
            foreach (OutputConfig outputConfig in deviceConfig.OutputConfigList)
            {
                double outputWidth = outputConfig.MonitorConfig.MonitorInfo.ScreenWidthInMm;
                double outputHeight = outputConfig.MonitorConfig.MonitorInfo.ScreenHeightInMm;

                // A monitor turned by 90 or 270 degrees shows its long side vertically, so width
                // and height are swapped before scaling. Any other value, including 180, keeps
                // them as they are.
                int rotation = outputConfig.MonitorConfig.Rotation;
                if (rotation == 90 || rotation == 270)
                {
                    double tempOutputWidth = outputWidth;
                    outputWidth = outputHeight;
                    outputHeight = tempOutputWidth;
                }

                // Only the size is reset. Left and Top of the source rectangle keep their current
                // values.
                outputConfig.SourceRectangle.Width = outputWidth * scaleFactorX;
                outputConfig.SourceRectangle.Height = outputHeight * scaleFactorY;
            }
        }

        /// <summary>
        /// Same computation as ResetAllOutputRectangles, applied to one output. outputId must be a
        /// valid index into OutputConfigList.
        /// </summary>
        public static void ResetOutputRectangle(this DeviceConfig deviceConfig, int outputId, SimpleRectangle mediaRecInMm)
        {
            double scaleFactorX = deviceConfig.InputSetting.RefInputWidth / mediaRecInMm.Width;
            double scaleFactorY = deviceConfig.InputSetting.RefInputHeight / mediaRecInMm.Height;

            double outputWidth = deviceConfig.OutputConfigList[outputId].MonitorConfig.MonitorInfo.ScreenWidthInMm;
            double outputHeight = deviceConfig.OutputConfigList[outputId].MonitorConfig.MonitorInfo.ScreenHeightInMm;

            int rotation = deviceConfig.OutputConfigList[outputId].MonitorConfig.Rotation;
            if (rotation == 90 || rotation == 270)
            {
                double tempOutputWidth = outputWidth;
                outputWidth = outputHeight;
                outputHeight = tempOutputWidth;
            }

            deviceConfig.OutputConfigList[outputId].SourceRectangle.Width = outputWidth * scaleFactorX;
            deviceConfig.OutputConfigList[outputId].SourceRectangle.Height = outputHeight * scaleFactorY;
        }

        /// <summary>
        /// Keeps each linked output covering the same physical area after the media rectangle
        /// changes size. Pixels per mm scale with 1/media size, so sizes are multiplied by old/new.
        /// For example, media width 1000 to 2000 mm turns a 960 px source width into 480. Outputs
        /// whose monitor is OutputUnlinked are skipped.
        /// </summary>
        public static void UpdateOutputsRectangleOnBackgroundMediaResizing(this DeviceConfig deviceConfig,
                                                                           SimpleRectangle oldMediaRec,
                                                                           SimpleRectangle newMediaRec)
        {
            double oldMediaRecWidth = oldMediaRec.Width;
            double oldMediaRecHeight = oldMediaRec.Height;

            double newMediaRecWidth = newMediaRec.Width;
            double newMediaRecHeight = newMediaRec.Height;

            foreach (OutputConfig outputConfig in deviceConfig.OutputConfigList)
            {
                if (outputConfig.MonitorConfig.OutputUnlinked)
                {
                    continue;
                }

                outputConfig.SourceRectangle.Width = outputConfig.SourceRectangle.Width * (oldMediaRecWidth / newMediaRecWidth);
                outputConfig.SourceRectangle.Height = outputConfig.SourceRectangle.Height * (oldMediaRecHeight / newMediaRecHeight);
            }
        }

        /// <summary>
        /// Return the output rectangle based on old output SourceRectangle (based on new MediaRectangle proportion).
        /// </summary>
        public static SimpleRectangle GetOutputRectangleOnBackgroundMediaResizing(SimpleRectangle oldOutputRect,
                                                                                  double monitorScreenLeftInMm,
                                                                                  double monitorScreenTopInMm,
                                                                                  SimpleRectangle oldMediaRectInMm,
                                                                                  SimpleRectangle newMediaRectInMm,
                                                                                  InputSetting inputSetting)
        {
            // The factors come from the new media rectangle, so the position is the monitor's
            // offset from the new media origin in reference pixels. For example, monitor left 500
            // mm, media left 100 mm and 1920 px over 1600 mm give (500-100)*1.2 = 480.
            double scaleFactorX = inputSetting.RefInputWidth / newMediaRectInMm.Width;
            double scaleFactorY = inputSetting.RefInputHeight / newMediaRectInMm.Height;

            double outputLeft = (monitorScreenLeftInMm - newMediaRectInMm.Left) * scaleFactorX;
            double outputTop = (monitorScreenTopInMm - newMediaRectInMm.Top) * scaleFactorY;
            // The size is not recomputed from the monitor. The old rectangle is rescaled by
            // old/new media size, so a custom size keeps its proportion.
            double outputWidth = oldOutputRect.Width * (oldMediaRectInMm.Width / newMediaRectInMm.Width);
            double outputHeight = oldOutputRect.Height * (oldMediaRectInMm.Height / newMediaRectInMm.Height);

            return new SimpleRectangle(outputLeft, outputTop, outputWidth, outputHeight);
        }

        /// <summary>
        /// Return the output rectangle based on the new Monitor position and mediaRecInMillimeter.
        /// </summary>
        /// <returns>The output rectangle based on new monitor position and mediaRecInMillimeter</returns>
        public static SimpleRectangle GetOutputRectangleOnMonitorPositionChanged(this DeviceConfig deviceConfig,
                                                                                 int outputId, SimpleRectangle mediaRectInMm,
                                                                                 double monitorLeftInMm, double monitorTopInMm)
        {
            // Only outputs 0 to 3 are accepted. Any other id yields null, which callers must
            // handle.
            if (outputId < 0 || outputId > 3)
            {
                return null;
            }

            double scaleFactorX = deviceConfig.InputSetting.RefInputWidth / mediaRectInMm.Width;
            double scaleFactorY = deviceConfig.InputSetting.RefInputHeight / mediaRectInMm.Height;

            double outputLeft;
            double outputTop;
            OutputConfig outputConfig = deviceConfig.OutputConfigList[outputId];
            // The visible screen starts inside the bezel, so the bezel thickness is added to the
            // case position before the media origin is subtracted.
            double leftBezel = outputConfig.MonitorConfig.MonitorInfo.LeftBezelInMm;
            double topBezel = outputConfig.MonitorConfig.MonitorInfo.TopBezelInMm;
            // This reads OutputConfig.OutputRotation, not MonitorConfig.Rotation. For a quarter
            // turn, the top bezel lies along the left edge and the left bezel along the top, hence
            // the swap.
            if (outputConfig.OutputRotation == 0 || outputConfig.OutputRotation == 180)
            {
                outputLeft = (monitorLeftInMm + leftBezel - mediaRectInMm.Left) * scaleFactorX;
                outputTop = (monitorTopInMm + topBezel - mediaRectInMm.Top) * scaleFactorY;
            }
            else
            {
                outputLeft = (monitorLeftInMm + topBezel - mediaRectInMm.Left) * scaleFactorX;
                outputTop = (monitorTopInMm + leftBezel - mediaRectInMm.Top) * scaleFactorY;
            }

            // Only the position is new. Width and height are copied from the output's current
            // SourceRectangle.
            return new SimpleRectangle(outputLeft, outputTop, outputConfig.SourceRectangle.Width, outputConfig.SourceRectangle.Height);
        }

        /// <summary>
        /// Rotates the portion of MAX displayed for a given output when the device orientation
        /// is input as portrait while the MAX input is in landscape (or vice-versa). This assumes
        /// that the device itself has been rotated by ninety degrees and the input scaling is
        /// to 'fit' the input into the output device in an overlapping fashion.
        /// </summary>
        /// <param name="physicalViewRatioX">Horizontal ratio of the viewing geometry.</param>
        /// <param name="physicalViewRatioY">Vertical ratio of the viewing geometry.</param>
        public static void ChangeOutputRectangleOrientation(this DeviceConfig deviceConfig,
                                                            int outputId, double physicalViewRatioX, double physicalViewRatioY)
        {
            double refInputWidth = deviceConfig.InputSetting.RefInputWidth;
            double refInputHeight = deviceConfig.InputSetting.RefInputHeight;

            // SourceRectangle is a reference type, since it can be null, so the writes below
            // change the stored rectangle directly.
            SimpleRectangle oldOutputRectangle = deviceConfig.OutputConfigList[outputId].SourceRectangle;

            double oldWidth = oldOutputRectangle.Width;

            // The new width is derived from the old height and the new height from the old width,
            // corrected for input and viewing proportions. For example, with a 1920x1080 input and
            // ratios 16:9, a 1920x1080 rectangle becomes 1080x1920.
            double newWidth = oldOutputRectangle.Height * (refInputWidth / refInputHeight) * (physicalViewRatioY / physicalViewRatioX);
            double newHeight = oldWidth * (physicalViewRatioX / physicalViewRatioY) * (refInputHeight / refInputWidth);

            oldOutputRectangle.Width = newWidth;
            oldOutputRectangle.Height = newHeight;
        }

        public static void RotateOutputRectangle(this DeviceConfig deviceConfig, int outputId, int newRotation,
                                                 double physicalViewRatioX, double physicalViewRatioY)
        {
            int currentRotation = deviceConfig.OutputConfigList[outputId].OutputRotation;

            bool rotated = false;

            // Only a change between the 0/180 group and the 90/270 group flips orientation. A
            // change from 0 to 180, or from 90 to 270, just stores the new value and leaves the
            // rectangle alone.
            if (currentRotation == 0 || currentRotation == 180)
            {
                if (newRotation == 90 || newRotation == 270)
                {
                    rotated = true;
                }
            }

            if ((currentRotation == 90 || currentRotation == 270) && (newRotation == 0 || newRotation == 180))
            {
                rotated = true;
            }
 
            // ChangeOutputRectangleOrientation does not read OutputRotation, so storing the
            // rotation before resizing does not change its result.
            deviceConfig.OutputConfigList[outputId].OutputRotation = newRotation;
            if (rotated)
            {
                deviceConfig.ChangeOutputRectangleOrientation(outputId, physicalViewRatioX, physicalViewRatioY);
            }
        }

        public static void RotateMonitor(this DeviceConfig deviceConfig, int outputId, int newRotation)
        {
            MonitorConfig monitor = deviceConfig.GetOutputConfig(outputId).MonitorConfig;

            double leftBezelInMm = monitor.MonitorInfo.LeftBezelInMm;
            double topBezelInMm = monitor.MonitorInfo.TopBezelInMm;
            double rightBezelInMm = monitor.MonitorInfo.RightBezelInMm;
            double bottomBezelInMm = monitor.MonitorInfo.BottomBezelInMm;

            // The position is first moved to the screen's top-left corner by adding the bezel that
            // sits at the top-left under the current rotation. The bezel for the new rotation is
            // then subtracted, so the visible screen corner stays fixed on the wall. For example,
            // left bezel 10 and bottom bezel 15, turning from 0 to 90: left gets +10 then -15, a
            // net -5. Unrecognised rotations are treated like 0.
            int currentRotation = monitor.Rotation;

            // Monitor position depends on current monitor rotation.
            switch (currentRotation)
            {
            case 0:
            default:
                monitor.LeftPositionOnWallInMm += leftBezelInMm;
                monitor.TopPositionOnWallInMm += topBezelInMm;
                break;
            case 90:
                monitor.LeftPositionOnWallInMm += bottomBezelInMm;
                monitor.TopPositionOnWallInMm += leftBezelInMm;
                break;
            case 180:
                monitor.LeftPositionOnWallInMm += rightBezelInMm;
                monitor.TopPositionOnWallInMm += bottomBezelInMm;
                break;
            case 270:
                monitor.LeftPositionOnWallInMm += topBezelInMm;
                monitor.TopPositionOnWallInMm += rightBezelInMm;
                break;
            }

            // Then calculate and set new monitor position relative to new rotation.
            switch (newRotation)
            {
            case 0:
            default:
                monitor.LeftPositionOnWallInMm -= leftBezelInMm;
                monitor.TopPositionOnWallInMm -= topBezelInMm;
                break;
            case 90:
                monitor.LeftPositionOnWallInMm -= bottomBezelInMm;
                monitor.TopPositionOnWallInMm -= leftBezelInMm;
                break;
            case 180:
                monitor.LeftPositionOnWallInMm -= rightBezelInMm;
                monitor.TopPositionOnWallInMm -= bottomBezelInMm;
                break;
            case 270:
                monitor.LeftPositionOnWallInMm -= topBezelInMm;
                monitor.TopPositionOnWallInMm -= rightBezelInMm;
                break;
            }

            // The rotation is written only after both switches, because the first switch has to
            // see the old value.
            monitor.Rotation = newRotation;
        }
    }
}
