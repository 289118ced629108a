/*
 * Classifies the outputs of a wall into a named OutputLayout from their monitors' wall positions,
 * and computes the rectangle enclosing all enabled screens. All enabled outputs must share one
 * monitor model and rotation. The classifier then tests 2x2, row, column and clone patterns in a
 * fixed order, mostly with a 1 mm tolerance, and falls back to CUSTOM. The enclosing rectangle is
 * built in millimetres and converted to the requested unit. The media's aspect ratio can then
 * widen it, capped at 20000 mm in that unit.
 */
namespace SelraVio
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class LayoutHelper
    {
        public static OutputLayout GetOutputLayoutType(List<OutputConfig> outputConfigs)
        {
            // Output 0's model and rotation are the reference even if output 0 is disabled.
            // Disabled outputs among the rest are skipped in this check. The list must hold at
            // least four entries, because indices 0 to 3 are read below.
            string outputId = outputConfigs[0].MonitorConfig.MonitorInfo.Id;
            int rotation = outputConfigs[0].MonitorConfig.Rotation;
            for (int i = 1; i < outputConfigs.Count; i++)
            {
                if(outputConfigs[i].Enabled && (outputConfigs[i].MonitorConfig.MonitorInfo.Id != outputId || outputConfigs[i].MonitorConfig.Rotation != rotation))
                {
                    return OutputLayout.CUSTOM;
                }
            }

            bool evenRotation = rotation == 0 || rotation == 180;
            // The grid step is the case size, not the screen size, because neighbouring monitors
            // touch case to case. Width and height swap for a quarter turn.
            double monitorWidth = evenRotation ? outputConfigs[0].MonitorConfig.MonitorInfo.CaseWidthInMm : outputConfigs[0].MonitorConfig.MonitorInfo.CaseHeightInMm;
            double monitorHeight = evenRotation ? outputConfigs[0].MonitorConfig.MonitorInfo.CaseHeightInMm : outputConfigs[0].MonitorConfig.MonitorInfo.CaseWidthInMm;

            // Positions are rounded to two decimals. Most comparisons below then accept any
            // difference under 1 mm.
            double output0LeftPositionInMm = Math.Round(outputConfigs[0].MonitorConfig.LeftPositionOnWallInMm, 2);
            double output0TopPositionInMm = Math.Round(outputConfigs[0].MonitorConfig.TopPositionOnWallInMm, 2);

            double output1LeftPositionInMm = Math.Round(outputConfigs[1].MonitorConfig.LeftPositionOnWallInMm, 2);
            double output1TopPositionInMm = Math.Round(outputConfigs[1].MonitorConfig.TopPositionOnWallInMm, 2);

            double output2LeftPositionInMm = Math.Round(outputConfigs[2].MonitorConfig.LeftPositionOnWallInMm, 2);
            double output2TopPositionInMm = Math.Round(outputConfigs[2].MonitorConfig.TopPositionOnWallInMm, 2);

            double output3LeftPositionInMm = Math.Round(outputConfigs[3].MonitorConfig.LeftPositionOnWallInMm, 2);
            double output3TopPositionInMm = Math.Round(outputConfigs[3].MonitorConfig.TopPositionOnWallInMm, 2);

            // An output is ready when it is enabled and has a non-zero source rectangle. Patterns
            // with fewer screens require the unused outputs to be not ready.
            bool output0Ready = outputConfigs[0].Enabled && outputConfigs[0].SourceRectangle.Width != 0 &&  outputConfigs[0].SourceRectangle.Height != 0;
            bool output1Ready = outputConfigs[1].Enabled && outputConfigs[1].SourceRectangle.Width != 0 &&  outputConfigs[1].SourceRectangle.Height != 0;
            bool output2Ready = outputConfigs[2].Enabled && outputConfigs[2].SourceRectangle.Width != 0 &&  outputConfigs[2].SourceRectangle.Height != 0;
            bool output3Ready = outputConfigs[3].Enabled && outputConfigs[3].SourceRectangle.Width != 0 &&  outputConfigs[3].SourceRectangle.Height != 0;

            // 2x2 grid: output 1 one case width right of output 0, output 2 one case height below
            // output 0, and output 3 under output 1. Output 3's top must equal output 2's exactly,
            // with no tolerance. For example, 500 mm cases starting at left 0 need output 1 at
            // left 500 ±1.
            if (Math.Abs(output1LeftPositionInMm - Math.Round(output0LeftPositionInMm + monitorWidth, 2)) < 1 &&
                Math.Abs(output1TopPositionInMm - output0TopPositionInMm) < 1 &&

                Math.Abs(output2LeftPositionInMm - output0LeftPositionInMm) < 1 &&
                Math.Abs(output2TopPositionInMm - Math.Round(output0TopPositionInMm + monitorHeight, 2)) < 1 &&

                Math.Abs(output3LeftPositionInMm - output1LeftPositionInMm) < 1 &&
                output3TopPositionInMm == output2TopPositionInMm &&

                output0Ready && output1Ready && output2Ready && output3Ready)
            {
                // Every named result below requires rotation 0 or 90. Rotations of 180 or 270 get
                // no named layout and end as CUSTOM.
                if (rotation == 0)
                {
                    return OutputLayout.LANDSCAPE_2X2;
                }
                else if (rotation == 90)
                {
                    return OutputLayout.PORTRAIT_2X2;
                }
            }

            // Four in a row: each output one case width right of the one before, all level with
            // output 0 within 1 mm.
            if (Math.Abs(output1LeftPositionInMm - Math.Round(output0LeftPositionInMm + monitorWidth, 2)) < 1 &&
                Math.Abs(output1TopPositionInMm - output0TopPositionInMm) < 1 &&

                Math.Abs(output2LeftPositionInMm - Math.Round(output1LeftPositionInMm + monitorWidth, 2)) < 1 &&
                Math.Abs(output2TopPositionInMm - output0TopPositionInMm) < 1 &&

                Math.Abs(output3LeftPositionInMm - Math.Round(output2LeftPositionInMm + monitorWidth, 2)) < 1 &&
                Math.Abs(output3TopPositionInMm - output0TopPositionInMm) < 1 && output0Ready && output1Ready && output2Ready && output3Ready)
            {
                if (rotation == 0)
                {
                    return OutputLayout.LANDSCAPE_4X1;
                }
                else if (rotation == 90)
                {
                    return OutputLayout.PORTRAIT_4X1;
                }
            }

            // Four in a column: each output one case height below the one before. Output 1's left
            // must equal output 0's exactly, while outputs 2 and 3 use the 1 mm tolerance.
            if (output1LeftPositionInMm == output0LeftPositionInMm && 
                Math.Abs(output1TopPositionInMm - Math.Round(output0TopPositionInMm + monitorHeight, 2)) < 1 &&

                Math.Abs(output2LeftPositionInMm - output0LeftPositionInMm) < 1 && 
                Math.Abs(output2TopPositionInMm - Math.Round(output1TopPositionInMm + monitorHeight, 2)) < 1 && 

                Math.Abs(output3LeftPositionInMm - output0LeftPositionInMm) < 1 && 
                Math.Abs(output3TopPositionInMm - Math.Round(output2TopPositionInMm + monitorHeight, 2)) < 1 &&

                output0Ready && output1Ready && output2Ready && output3Ready)
            {
                if (rotation == 0)
                {
                    return OutputLayout.LANDSCAPE_1X4;
                }
                else if (rotation == 90)
                {
                    return OutputLayout.PORTRAIT_1X4;
                }
            }

            // Two stacked vertically, with outputs 2 and 3 not ready.
            if (Math.Abs(output1LeftPositionInMm - output0LeftPositionInMm) < 1 &&
                Math.Abs(output1TopPositionInMm - Math.Round(output0TopPositionInMm + monitorHeight, 2)) < 1 && 
                output0Ready && output1Ready  && !output2Ready && !output3Ready)
            {
                if (rotation == 0)
                {
                    return OutputLayout.LANDSCAPE_1X2;
                }
                else if (rotation == 90)
                {
                    return OutputLayout.PORTRAIT_1X2;
                }
            }

            // Two side by side, with outputs 2 and 3 not ready.
            if (Math.Abs(output1LeftPositionInMm - Math.Round((output0LeftPositionInMm + monitorWidth), 2)) < 1 &&
                Math.Abs(output1TopPositionInMm - output0TopPositionInMm) < 1 && 
                output0Ready && output1Ready && !output2Ready && !output3Ready)
            {
                if (rotation == 0)
                {
                    return OutputLayout.LANDSCAPE_2X1;
                }
                else if (rotation == 90)
                {
                    return OutputLayout.PORTRAIT_2X1;
                }
            }

            // Three in a row, with output 3 not ready.
            if (Math.Abs(output1LeftPositionInMm - Math.Round((output0LeftPositionInMm + monitorWidth), 2)) < 1 && 
                Math.Abs(output1TopPositionInMm - output0TopPositionInMm) < 1 &&
                Math.Abs(output2LeftPositionInMm - Math.Round(output1LeftPositionInMm + monitorWidth, 2)) < 1 && 
                Math.Abs(output2TopPositionInMm - output0TopPositionInMm) < 1 && output0Ready && output1Ready && output2Ready && !output3Ready)
            {
                if (rotation == 0)
                {
                    return OutputLayout.LANDSCAPE_3X1;
                }
                else if (rotation == 90)
                {
                    return OutputLayout.PORTRAIT_3X1;
                }
            }

            // Three in a column, with output 3 not ready.
            if (Math.Abs(output1LeftPositionInMm - output0LeftPositionInMm) < 1 && 
                Math.Abs(output1TopPositionInMm - Math.Round((output0TopPositionInMm + monitorHeight), 2)) < 1 &&
                Math.Abs(output2LeftPositionInMm - output0LeftPositionInMm) < 1 && 
                Math.Abs(output2TopPositionInMm - Math.Round(output1TopPositionInMm + monitorHeight, 2)) < 1 && 
                output0Ready && output1Ready && output2Ready && !output3Ready)
            {
                if (rotation == 0)
                {
                    return OutputLayout.LANDSCAPE_1X3;
                }
                else if (rotation == 90)
                {
                    return OutputLayout.PORTRAIT_1X3;
                }
            }

            // Clone: all four ready outputs sit at output 0's position within 1 mm.
            if (Math.Abs(output1LeftPositionInMm - output0LeftPositionInMm) < 1 && 
                Math.Abs(output1TopPositionInMm - output0TopPositionInMm) < 1 &&
                Math.Abs(output2LeftPositionInMm - output0LeftPositionInMm) < 1 && 
                Math.Abs(output2TopPositionInMm - output0TopPositionInMm) < 1 &&
                Math.Abs(output3LeftPositionInMm - output0LeftPositionInMm) < 1 && 
                Math.Abs(output3TopPositionInMm - output0TopPositionInMm) < 1 && 
                output0Ready && output1Ready && output2Ready && output3Ready)
            {
                if (rotation == 0)
                {
                    return OutputLayout.LANDSCAPE_CLONE;
                }
                else if (rotation == 90)
                {
                    return OutputLayout.PORTRAIT_CLONE;
                }
            }

            return OutputLayout.CUSTOM;
        }

        /// <summary>
        /// <para>This API is used for calculating ups and max design enclosing rectangle.</para>
        /// <para>Returns the amalgamation of all monitors based on its MonitorInfo and MonitorConfig.</para>
        /// </summary>
        /// <param name="deviceConfig"></param>
        /// <param name="designMode">Determine overflow (resume, fill and stretch), default to single view</param>
        /// <returns>Enclosing rectangle</returns>
        public static SimpleRectangle GetMonitorsEnclosingRectangle(DeviceConfig deviceConfig, UnitMeasurement unitMeasurement = UnitMeasurement.Millimeter, DesignMode designMode = DesignMode.SingleView)
        {
            SimpleRectangle enclosingRectangle = null;

            // The cap is 20000 mm converted to the requested unit and truncated to two decimals.
            // ApplyAspectRatioInfo uses it as the largest side allowed.
            double DisplayPixelSize = UnitMeasurementHelper.ConvertToUnitMeasurement(20000, UnitMeasurement.Millimeter, unitMeasurement);
            DisplayPixelSize = (Math.Truncate(DisplayPixelSize * 100) / 100);

            // With no enabled output there is nothing to enclose, so the result is null.
            if (deviceConfig.GetFirstEnabledOutputId() == -1)
            {
                return null;
            }

            var allScreenRecs = new List<SimpleRectangle>();

            foreach (var outputConfig in deviceConfig.OutputConfigList)
            {
                var screenRec = outputConfig.MonitorConfig.GetScreenRectangleInMillimeter();
                screenRec = screenRec.GetPositiveRegion();
                // Disabled outputs, and those whose positive region comes back null, are left out
                // of the union.
                if (outputConfig.Enabled && screenRec != null)
                {
                    allScreenRecs.Add(screenRec);
                }
            }

            // Null is returned when no screen rectangle remains.
            if (allScreenRecs.Count == 0)
            {
                return null;
            }

            var firstScreenRec = allScreenRecs.First();
            double screenLeft = firstScreenRec.Left;
            double screenTop = firstScreenRec.Top;
            double screenRight = firstScreenRec.GetRight();
            double screenBottom = firstScreenRec.GetBottom();
            // Bounding box of all screens: smallest left and top, largest right and bottom. For
            // example, screens (0,0,500,300) and (500,0,500,300) enclose 0,0 to 1000,300.
            for (int i = 1; i < allScreenRecs.Count; i++)
            {
                if(screenLeft > allScreenRecs[i].Left)
                {
                    screenLeft = allScreenRecs[i].Left;
                }

                if(screenTop > allScreenRecs[i].Top)
                {
                    screenTop = allScreenRecs[i].Top;
                }

                double screenRecRight = allScreenRecs[i].GetRight();
                if( screenRight < screenRecRight)
                {
                    screenRight = screenRecRight;
                }

                double screenRecBottom = allScreenRecs[i].GetBottom();
                if(screenBottom < screenRecBottom)
                {
                    screenBottom = screenRecBottom;
                }
            }

            // In SingleView the origin is clamped to zero. Other modes keep the computed origin.
            // Width and height are taken from the clamped origin.
            if(designMode == DesignMode.SingleView)
            {
                screenLeft = Math.Max(0, screenLeft);
                screenTop = Math.Max(0, screenTop);
            }

            // Sizes are worked out in millimetres, then each value is converted. The unit's
            // minimum and maximum media sizes from Utils are passed along.
            enclosingRectangle = new SimpleRectangle(UnitMeasurementHelper.ConvertToUnitMeasurement(screenLeft, UnitMeasurement.Millimeter, unitMeasurement),
                                                     UnitMeasurementHelper.ConvertToUnitMeasurement(screenTop, UnitMeasurement.Millimeter, unitMeasurement),
                                                     UnitMeasurementHelper.ConvertToUnitMeasurement(screenRight - screenLeft, UnitMeasurement.Millimeter, unitMeasurement),
                                                     UnitMeasurementHelper.ConvertToUnitMeasurement(screenBottom - screenTop, UnitMeasurement.Millimeter, unitMeasurement),
                                                     Utils.GetMinimumMediaRectangleSize(unitMeasurement),
                                                     Utils.GetMaximumMediaRectangleSize(unitMeasurement));

            if(deviceConfig.DeviceConfigMediaInfo.AspectRatioInfo.KeepAspectRatio == true)
            {
                ApplyAspectRatioInfo(ref enclosingRectangle, deviceConfig.DeviceConfigMediaInfo.AspectRatioInfo, DisplayPixelSize);
            }
            return enclosingRectangle;
        }

        /// <summary>
        /// Grows the rectangle to RatioX:RatioY and never shrinks it. The growth is centred, but
        /// the origin cannot go below 0. For example, 1600x600 at 16:9 gives height 900 from the
        /// width, so height becomes 900 and top moves up by 150. For 800x900 at 16:9 the
        /// width-based height of 450 is too small, so width becomes 1600 and left moves by 400.
        /// </summary>
        private static void ApplyAspectRatioInfo(ref SimpleRectangle simpleRec, AspectRatioInfo aspectRatioInfo, double maxSize)
        {
            if (!aspectRatioInfo.KeepAspectRatio)
            {
                return;
            }

            double newHeight = simpleRec.Width * aspectRatioInfo.RatioY / aspectRatioInfo.RatioX;
            double newWidth = simpleRec.Width;

            if (newHeight < simpleRec.Height)
            {
                newHeight = simpleRec.Height;
                newWidth = simpleRec.Height * aspectRatioInfo.RatioX / aspectRatioInfo.RatioY;
            }

            // Only one side changes: height when the width-based height was kept, otherwise width.
            if (newHeight != simpleRec.Height)
            {
                double deltaHeight = newHeight - simpleRec.Height;
                simpleRec.Top = Math.Max(0, simpleRec.Top - deltaHeight / 2);
                simpleRec.Height = newHeight;
            }
            else if (newWidth != simpleRec.Width)
            {
                double deltaWidth = newWidth - simpleRec.Width;
                simpleRec.Left = Math.Max(0, simpleRec.Left - deltaWidth / 2);
                simpleRec.Width = newWidth;
            }

            // When a side exceeds the cap, the side with the larger ratio term is set to the cap
            // and the other is derived from it. For example, a cap of 20000 at 16:9 gives
            // 20000x11250. Left and Top are not moved.
            if (simpleRec.Width > maxSize  || simpleRec.Height > maxSize)
            {
                if (aspectRatioInfo.RatioX >= aspectRatioInfo.RatioY)
                {
                    simpleRec.Width = maxSize;
                    simpleRec.Height = simpleRec.Width * aspectRatioInfo.RatioY / aspectRatioInfo.RatioX;
                }
                else
                {
                    simpleRec.Height = maxSize;
                    simpleRec.Width = simpleRec.Height * aspectRatioInfo.RatioX / aspectRatioInfo.RatioY;
                }
            }
        }
    }
}
