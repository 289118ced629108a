/*
 * Holds one display configuration: up to four output slots, each with its own monitor settings,
 * plus the input setting, layout type and media info. The constructor builds a default split of
 * the input into four quadrants. UpdateMonitorArrangement places the monitors on the wall in
 * millimetres according to OutputLayout. UpdateOutputArrangement then turns those wall positions
 * into source-rectangle offsets in input pixels, so it should run after the monitors are placed.
 * Each property setter passes its own name to the inherited SetField, and the remaining methods
 * compare configurations or query the output list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using SelraVio;

namespace SelraVio
{
    public class DeviceConfig : NotifyBase
    {
        /// <summary>
        /// Chooses the branch taken in both UpdateMonitorArrangement and UpdateOutputArrangement;
        /// the constructor starts it at LANDSCAPE_2X2 and UpdateLayoutType can re-derive it from
        /// the outputs.
        /// </summary>
        private OutputLayout outputLayout;

        public OutputLayout OutputLayout
        {
            get { return outputLayout; }
            set { SetField(ref outputLayout, value, nameof(OutputLayout)); }
        }
        /// <summary>
        /// Position in this list matters: UpdateMonitorArrangement treats indices 0 to 3 as fixed
        /// places in the grid, and GetFirstEnabledOutputId returns an index, not an
        /// OutputConfig.Id.
        /// </summary>
        private ObservableCollection<OutputConfig> outputConfigList;
        public ObservableCollection<OutputConfig> OutputConfigList
        {
            get { return outputConfigList; }
            set { SetField(ref outputConfigList, value, nameof(OutputConfigList)); }
        }
        private string name;
        public string Name
        {
            get { return name; }
            set { SetField(ref name, value, nameof(Name)); }
        }
        private int id;
        public int Id
        {
            get { return id; }
            set { SetField(ref id, value, nameof(Id)); }
        }
        /// <summary>
        /// Stored as a plain int and compared by value in IsCoreEquals.
        /// </summary>
        private int backgroundColor;
        public int BackgroundColor
        {
            get { return backgroundColor; }
            set { SetField(ref backgroundColor, value, nameof(BackgroundColor)); }
        }

        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set { SetField(ref isSelected, value, nameof(IsSelected)); }
        }

        private bool isCurrentlyApplied;

        public bool IsCurrentlyApplied
        {
            get { return isCurrentlyApplied; }
            set { SetField(ref isCurrentlyApplied, value, nameof(IsCurrentlyApplied)); }
        }

        /// <summary>
        /// Its RefInputWidth and RefInputHeight are the input pixel size used for the default
        /// quadrant sizes, the mm-to-pixel scale and the default aspect ratio.
        /// </summary>
        private InputSetting inputSetting;

        public InputSetting InputSetting
        {
            get { return inputSetting; }
            set { SetField(ref inputSetting, value, nameof(InputSetting)); }
        }

        private DeviceConfigMediaInfo deviceConfigMediaInfo;

        public DeviceConfigMediaInfo DeviceConfigMediaInfo
        {
            get { return deviceConfigMediaInfo; }
            set { SetField(ref deviceConfigMediaInfo, value, nameof(DeviceConfigMediaInfo)); }
        }

        /// <summary>
        /// Leaves every member at its default, so OutputConfigList and InputSetting are null until
        /// assigned; the other methods index or dereference them and need them set first.
        /// </summary>
        public DeviceConfig()
        {

        }

        /// <summary>
        /// Builds a four-output configuration where each output shows one quadrant of the input at
        /// its own size; the dst argument is not read here.
        /// </summary>
        public DeviceConfig(int Id, MonitorInfo defaultMonitorInfo, InputSetting inputSetting = null, SimpleRectangle dst = null)
        {
            this.Id = Id;
            // Names are one-based while Id is zero-based, so Id 0 gives "Config 1".
            this.Name = "Config " + (Id + 1);
            this.OutputLayout = OutputLayout.LANDSCAPE_2X2;
            this.OutputConfigList = new ObservableCollection<OutputConfig>();

            double srcOutputWidth, srcOutputHeight, dstOutputWidth, dstOutputHeight;

            // Without an input setting each quadrant is 1920x1080; otherwise it is half the
            // reference input in each direction, e.g. a 3840x2160 input gives 1920x1080 quadrants.
            if (inputSetting == null)
            {
                srcOutputWidth = 1920;
                srcOutputHeight = 1080;
            }
            else
            {
                srcOutputWidth = inputSetting.RefInputWidth / 2d;
                srcOutputHeight = inputSetting.RefInputHeight / 2d;
            }
            // Destination rectangles keep the quadrant size, so each output is shown one-to-one at
            // its own origin.
            dstOutputWidth = srcOutputWidth;
            dstOutputHeight = srcOutputHeight;

            // Output 0 takes the top-left quadrant; outputs 1, 2 and 3 below take top-right,
            // bottom-left and bottom-right by offsetting Left and Top by one quadrant width or
            // height. Each gets a fresh MonitorConfig built from the same defaultMonitorInfo.
            OutputConfigList.Add(new OutputConfig(0, 0,
                new SimpleRectangle(0, 0, srcOutputWidth, srcOutputHeight), // SRC
                new SimpleRectangle(0, 0, dstOutputWidth, dstOutputHeight), // DST
                new MonitorConfig(defaultMonitorInfo), 0, 0, 0, 0));

            OutputConfigList.Add(new OutputConfig(1, 0,
                new SimpleRectangle(srcOutputWidth, 0, srcOutputWidth, srcOutputHeight), // SRC
                new SimpleRectangle(0, 0, dstOutputWidth, dstOutputHeight), // DST
                new MonitorConfig(defaultMonitorInfo), 0, 0, 0, 0));

            OutputConfigList.Add(new OutputConfig(2, 0,
                new SimpleRectangle(0, srcOutputHeight, srcOutputWidth, srcOutputHeight), // SRC
                new SimpleRectangle(0, 0, dstOutputWidth, dstOutputHeight), // DST
                   new MonitorConfig(defaultMonitorInfo), 0, 0, 0, 0));

            OutputConfigList.Add(new OutputConfig(3, 0,
                new SimpleRectangle(srcOutputWidth, srcOutputHeight, srcOutputWidth, srcOutputHeight), // SRC
                new SimpleRectangle(0, 0, dstOutputWidth, dstOutputHeight), // DST
                        new MonitorConfig(defaultMonitorInfo), 0, 0, 0, 0));

            // Stored after the quadrants are sized, so a null argument still leaves InputSetting
            // non-null for UpdateOutputArrangement, IsCoreEquals and SetDefaultMediaInfo.
            this.InputSetting = inputSetting ?? new InputSetting();
        }

        /// <summary>
        /// Infers the layout from the current outputs; LayoutHelper receives a List copy of the
        /// collection, not the collection itself.
        /// </summary>
        public void UpdateLayoutType()
        {
            this.OutputLayout = LayoutHelper.GetOutputLayoutType(OutputConfigList.ToList());
        }

        /// <summary>
        /// Matches on OutputConfig.Id rather than list position; gives null when no output has that
        /// Id and the first match when several do.
        /// </summary>
        public OutputConfig GetOutputConfig(int outputConfigId)
        {
            return OutputConfigList.FirstOrDefault((outputConfig) => { return outputConfig.Id == outputConfigId; });
        }

        /// <summary>
        /// Places each monitor's case on the wall so that the first monitor's visible area starts
        /// at (leftInMm, topInMm). It then sets every monitor's Rotation, enables the outputs the
        /// layout uses and refreshes each output's timing name. The list must hold at least four
        /// outputs, because all four are indexed up front even for layouts that use fewer.
        /// </summary>
        public void UpdateMonitorArrangement(double leftInMm, double topInMm)
        {
            OutputConfig output0 = OutputConfigList[0];
            OutputConfig output1 = OutputConfigList[1];
            OutputConfig output2 = OutputConfigList[2];
            OutputConfig output3 = OutputConfigList[3];

            MonitorConfig monitor0 = output0.MonitorConfig;
            MonitorConfig monitor1 = output1.MonitorConfig;
            MonitorConfig monitor2 = output2.MonitorConfig;
            MonitorConfig monitor3 = output3.MonitorConfig;

            // Every spacing step uses monitor 0's case size, so all monitors are spaced as if they
            // matched monitor 0. Landscape layouts subtract the left and top bezels and step by
            // CaseWidth across and CaseHeight down. Portrait layouts subtract the bottom bezel
            // horizontally and the left bezel vertically, and step by CaseHeight across and
            // CaseWidth down. Example for landscape 2x2 with left 100, top 50, LeftBezel 10,
            // TopBezel 8, CaseWidth 1200 and CaseHeight 700: monitors land at (90,42), (1290,42),
            // (90,742) and (1290,742).
            switch (OutputLayout)
            {
                case OutputLayout.PORTRAIT_2X2:
                    monitor0.LeftPositionOnWallInMm = leftInMm - monitor0.MonitorInfo.BottomBezelInMm;
                    monitor0.TopPositionOnWallInMm = topInMm - monitor0.MonitorInfo.LeftBezelInMm;

                    monitor1.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm + monitor0.MonitorInfo.CaseHeightInMm;
                    monitor1.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm;

                    monitor2.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm;
                    monitor2.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm + monitor0.MonitorInfo.CaseWidthInMm;

                    // Monitor 3 closes the square by taking monitor 1's column and monitor 2's
                    // row.
                    monitor3.LeftPositionOnWallInMm = monitor1.LeftPositionOnWallInMm;
                    monitor3.TopPositionOnWallInMm = monitor2.TopPositionOnWallInMm;

                    foreach (var outputConfig in OutputConfigList)
                    {
                        outputConfig.MonitorConfig.Rotation = 90;
                    }
                    output0.Enabled = true;
                    output1.Enabled = true;
                    output2.Enabled = true;
                    output3.Enabled = true;
                    break;
                case OutputLayout.LANDSCAPE_2X2:
                    monitor0.LeftPositionOnWallInMm = leftInMm - monitor0.MonitorInfo.LeftBezelInMm;
                    monitor0.TopPositionOnWallInMm = topInMm - monitor0.MonitorInfo.TopBezelInMm;

                    monitor1.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm + monitor0.MonitorInfo.CaseWidthInMm;
                    monitor1.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm;

                    monitor2.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm;
                    monitor2.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm + monitor0.MonitorInfo.CaseHeightInMm;

                    monitor3.LeftPositionOnWallInMm = monitor1.LeftPositionOnWallInMm;
                    monitor3.TopPositionOnWallInMm = monitor2.TopPositionOnWallInMm;

                    foreach (var outputConfig in OutputConfigList)
                    {
                        outputConfig.MonitorConfig.Rotation = 0;
                    }
                    output0.Enabled = true;
                    output1.Enabled = true;
                    output2.Enabled = true;
                    output3.Enabled = true;
                    break;
                // In the NX1 layouts the monitors form one row, each placed one case further right
                // than the previous one; the 1XN layouts below stack them in one column instead.
                case OutputLayout.PORTRAIT_4X1:
                    monitor0.LeftPositionOnWallInMm = leftInMm - monitor0.MonitorInfo.BottomBezelInMm;
                    monitor0.TopPositionOnWallInMm = topInMm - monitor0.MonitorInfo.LeftBezelInMm;

                    monitor1.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm + monitor0.MonitorInfo.CaseHeightInMm;
                    monitor1.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm;

                    monitor2.LeftPositionOnWallInMm = monitor1.LeftPositionOnWallInMm + monitor0.MonitorInfo.CaseHeightInMm;
                    monitor2.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm;

                    monitor3.LeftPositionOnWallInMm = monitor2.LeftPositionOnWallInMm + monitor0.MonitorInfo.CaseHeightInMm;
                    monitor3.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm;

                    foreach (var outputConfig in OutputConfigList)
                    {
                        outputConfig.MonitorConfig.Rotation = 90;
                    }
                    output0.Enabled = true;
                    output1.Enabled = true;
                    output2.Enabled = true;
                    output3.Enabled = true;
                    break;
                case OutputLayout.LANDSCAPE_4X1:
                    monitor0.LeftPositionOnWallInMm = leftInMm - monitor0.MonitorInfo.LeftBezelInMm;
                    monitor0.TopPositionOnWallInMm = topInMm - monitor0.MonitorInfo.TopBezelInMm;

                    monitor1.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm + monitor0.MonitorInfo.CaseWidthInMm;
                    monitor1.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm;

                    monitor2.LeftPositionOnWallInMm = monitor1.LeftPositionOnWallInMm + monitor0.MonitorInfo.CaseWidthInMm;
                    monitor2.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm;

                    monitor3.LeftPositionOnWallInMm = monitor2.LeftPositionOnWallInMm + monitor0.MonitorInfo.CaseWidthInMm;
                    monitor3.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm;

                    foreach (var outputConfig in OutputConfigList)
                    {
                        outputConfig.MonitorConfig.Rotation = 0;
                    }
                    output0.Enabled = true;
                    output1.Enabled = true;
                    output2.Enabled = true;
                    output3.Enabled = true;
                    break;
                case OutputLayout.PORTRAIT_1X4:
                    monitor0.LeftPositionOnWallInMm = leftInMm - monitor0.MonitorInfo.BottomBezelInMm;
                    monitor0.TopPositionOnWallInMm = topInMm - monitor0.MonitorInfo.LeftBezelInMm;

                    monitor1.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm;
                    monitor1.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm + monitor0.MonitorInfo.CaseWidthInMm;

                    monitor2.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm;
                    monitor2.TopPositionOnWallInMm = monitor1.TopPositionOnWallInMm + monitor0.MonitorInfo.CaseWidthInMm;

                    monitor3.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm;
                    monitor3.TopPositionOnWallInMm = monitor2.TopPositionOnWallInMm + monitor0.MonitorInfo.CaseWidthInMm;

                    foreach (var outputConfig in OutputConfigList)
                    {
                        outputConfig.MonitorConfig.Rotation = 90;
                    }
                    output0.Enabled = true;
                    output1.Enabled = true;
                    output2.Enabled = true;
                    output3.Enabled = true;
                    break;
                case OutputLayout.LANDSCAPE_1X4:
                    monitor0.LeftPositionOnWallInMm = leftInMm - monitor0.MonitorInfo.LeftBezelInMm;
                    monitor0.TopPositionOnWallInMm = topInMm - monitor0.MonitorInfo.TopBezelInMm;

                    monitor1.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm;
                    monitor1.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm + monitor0.MonitorInfo.CaseHeightInMm;

                    monitor2.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm;
                    monitor2.TopPositionOnWallInMm = monitor1.TopPositionOnWallInMm + monitor0.MonitorInfo.CaseHeightInMm;

                    monitor3.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm;
                    monitor3.TopPositionOnWallInMm = monitor2.TopPositionOnWallInMm + monitor0.MonitorInfo.CaseHeightInMm;

                    foreach (var outputConfig in OutputConfigList)
                    {
                        outputConfig.MonitorConfig.Rotation = 0;
                    }
                    output0.Enabled = true;
                    output1.Enabled = true;
                    output2.Enabled = true;
                    output3.Enabled = true;
                    break;
                // Two-output layouts move only monitors 0 and 1. Monitors 2 and 3 keep their
                // earlier wall positions but are disabled, while the rotation loop still sets all
                // four.
                case OutputLayout.LANDSCAPE_1X2:
                    monitor0.LeftPositionOnWallInMm = leftInMm - monitor0.MonitorInfo.LeftBezelInMm;
                    monitor0.TopPositionOnWallInMm = topInMm - monitor0.MonitorInfo.TopBezelInMm;

                    monitor1.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm;
                    monitor1.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm + monitor0.MonitorInfo.CaseHeightInMm;
                    foreach (var outputConfig in OutputConfigList)
                    {
                        outputConfig.MonitorConfig.Rotation = 0;
                    }
                    output0.Enabled = true;
                    output1.Enabled = true;
                    output2.Enabled = false;
                    output3.Enabled = false;
                    break;
                case OutputLayout.PORTRAIT_1X2:
                    monitor0.LeftPositionOnWallInMm = leftInMm - monitor0.MonitorInfo.BottomBezelInMm;
                    monitor0.TopPositionOnWallInMm = topInMm - monitor0.MonitorInfo.LeftBezelInMm;

                    monitor1.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm;
                    monitor1.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm + monitor0.MonitorInfo.CaseWidthInMm;
                    foreach (var outputConfig in OutputConfigList)
                    {
                        outputConfig.MonitorConfig.Rotation = 90;
                    }
                    output0.Enabled = true;
                    output1.Enabled = true;
                    output2.Enabled = false;
                    output3.Enabled = false;
                    break;
                case OutputLayout.LANDSCAPE_2X1:
                    monitor0.LeftPositionOnWallInMm = leftInMm - monitor0.MonitorInfo.LeftBezelInMm;
                    monitor0.TopPositionOnWallInMm = topInMm - monitor0.MonitorInfo.TopBezelInMm;

                    monitor1.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm + monitor0.MonitorInfo.CaseWidthInMm;
                    monitor1.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm;
                    foreach (var outputConfig in OutputConfigList)
                    {
                        outputConfig.MonitorConfig.Rotation = 0;
                    }
                    output0.Enabled = true;
                    output1.Enabled = true;
                    output2.Enabled = false;
                    output3.Enabled = false;
                    break;
                case OutputLayout.PORTRAIT_2X1:
                    monitor0.LeftPositionOnWallInMm = leftInMm - monitor0.MonitorInfo.BottomBezelInMm;
                    monitor0.TopPositionOnWallInMm = topInMm - monitor0.MonitorInfo.LeftBezelInMm;

                    monitor1.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm + monitor0.MonitorInfo.CaseHeightInMm;
                    monitor1.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm;
                    foreach (var outputConfig in OutputConfigList)
                    {
                        outputConfig.MonitorConfig.Rotation = 90;
                    }
                    output0.Enabled = true;
                    output1.Enabled = true;
                    output2.Enabled = false;
                    output3.Enabled = false;
                    break;
                // Three-output layouts leave monitor 3 where it was and disable output 3.
                case OutputLayout.LANDSCAPE_3X1:
                    monitor0.LeftPositionOnWallInMm = leftInMm - monitor0.MonitorInfo.LeftBezelInMm;
                    monitor0.TopPositionOnWallInMm = topInMm - monitor0.MonitorInfo.TopBezelInMm;

                    monitor1.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm + monitor0.MonitorInfo.CaseWidthInMm;
                    monitor1.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm;

                    monitor2.LeftPositionOnWallInMm = monitor1.LeftPositionOnWallInMm + monitor0.MonitorInfo.CaseWidthInMm;
                    monitor2.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm;
                    foreach (var outputConfig in OutputConfigList)
                    {
                        outputConfig.MonitorConfig.Rotation = 0;
                    }
                    output0.Enabled = true;
                    output1.Enabled = true;
                    output2.Enabled = true;
                    output3.Enabled = false;
                    break;
                case OutputLayout.PORTRAIT_3X1:
                    monitor0.LeftPositionOnWallInMm = leftInMm - monitor0.MonitorInfo.BottomBezelInMm;
                    monitor0.TopPositionOnWallInMm = topInMm - monitor0.MonitorInfo.LeftBezelInMm;

                    monitor1.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm + monitor0.MonitorInfo.CaseHeightInMm;
                    monitor1.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm;

                    monitor2.LeftPositionOnWallInMm = monitor1.LeftPositionOnWallInMm + monitor0.MonitorInfo.CaseHeightInMm;
                    monitor2.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm;
                    foreach (var outputConfig in OutputConfigList)
                    {
                        outputConfig.MonitorConfig.Rotation = 90;
                    }
                    output0.Enabled = true;
                    output1.Enabled = true;
                    output2.Enabled = true;
                    output3.Enabled = false;
                    break;
                case OutputLayout.LANDSCAPE_1X3:
                    monitor0.LeftPositionOnWallInMm = leftInMm - monitor0.MonitorInfo.LeftBezelInMm;
                    monitor0.TopPositionOnWallInMm = topInMm - monitor0.MonitorInfo.TopBezelInMm;

                    monitor1.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm;
                    monitor1.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm + monitor0.MonitorInfo.CaseHeightInMm;

                    monitor2.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm;
                    monitor2.TopPositionOnWallInMm = monitor1.TopPositionOnWallInMm + monitor0.MonitorInfo.CaseHeightInMm;
                    foreach (var outputConfig in OutputConfigList)
                    {
                        outputConfig.MonitorConfig.Rotation = 0;
                    }
                    output0.Enabled = true;
                    output1.Enabled = true;
                    output2.Enabled = true;
                    output3.Enabled = false;
                    break;
                case OutputLayout.PORTRAIT_1X3:
                    monitor0.LeftPositionOnWallInMm = leftInMm - monitor0.MonitorInfo.BottomBezelInMm;
                    monitor0.TopPositionOnWallInMm = topInMm - monitor0.MonitorInfo.LeftBezelInMm;

                    monitor1.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm;
                    monitor1.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm + monitor0.MonitorInfo.CaseWidthInMm;

                    monitor2.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm;
                    monitor2.TopPositionOnWallInMm = monitor1.TopPositionOnWallInMm + monitor0.MonitorInfo.CaseWidthInMm;
                    foreach (var outputConfig in OutputConfigList)
                    {
                        outputConfig.MonitorConfig.Rotation = 90;
                    }
                    output0.Enabled = true;
                    output1.Enabled = true;
                    output2.Enabled = true;
                    output3.Enabled = false;
                    break;
                // Clone layouts put all four monitors at the same wall position and keep all four
                // outputs enabled.
                case OutputLayout.LANDSCAPE_CLONE:
                    monitor0.LeftPositionOnWallInMm = leftInMm - monitor0.MonitorInfo.LeftBezelInMm;
                    monitor0.TopPositionOnWallInMm = topInMm - monitor0.MonitorInfo.TopBezelInMm;

                    monitor1.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm;
                    monitor1.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm;

                    monitor2.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm;
                    monitor2.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm;

                    monitor3.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm;
                    monitor3.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm;
                    foreach (var outputConfig in OutputConfigList)
                    {
                        outputConfig.MonitorConfig.Rotation = 0;
                    }
                    output0.Enabled = true;
                    output1.Enabled = true;
                    output2.Enabled = true;
                    output3.Enabled = true;
                    break;
                case OutputLayout.PORTRAIT_CLONE:
                    monitor0.LeftPositionOnWallInMm = leftInMm - monitor0.MonitorInfo.BottomBezelInMm;
                    monitor0.TopPositionOnWallInMm = topInMm - monitor0.MonitorInfo.LeftBezelInMm;

                    monitor1.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm;
                    monitor1.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm;

                    monitor2.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm;
                    monitor2.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm;

                    monitor3.LeftPositionOnWallInMm = monitor0.LeftPositionOnWallInMm;
                    monitor3.TopPositionOnWallInMm = monitor0.TopPositionOnWallInMm;
                    foreach (var outputConfig in OutputConfigList)
                    {
                        outputConfig.MonitorConfig.Rotation = 90;
                    }
                    output0.Enabled = true;
                    output1.Enabled = true;
                    output2.Enabled = true;
                    output3.Enabled = true;
                    break;
                // UNKNOWN and any other value, including CUSTOM, change no positions, rotations or
                // enabled flags, but the timing-name refresh below still runs.
                case OutputLayout.UNKNOWN:
                    break;
                default:
                    break;
            }

            // Runs after the switch for every layout, so each output's timing name reflects the
            // Rotation and Enabled values just set.
            foreach (var output in OutputConfigList)
            {
                output.UpdateDetailTimingsName();
            }
        }

        /// <summary>
        /// Converts each linked monitor's wall position into its source rectangle's Left and Top in
        /// input pixels, measured from the given origin. Only Left and Top are written here. A
        /// media rectangle with zero width or height makes the scale infinite or NaN through double
        /// division.
        /// </summary>
        public void UpdateOutputArrangement(SimpleRectangle mediaRectInMm, double originLeftInMm, double originTopInMm)
        {
            // Input pixels per millimetre; e.g. a RefInputWidth of 3840 over a 2400 mm media width
            // gives 1.6.
            double scaleX = InputSetting.RefInputWidth / mediaRectInMm.Width;
            double scaleY = InputSetting.RefInputHeight / mediaRectInMm.Height;
            // Bezels come from output 0's monitor, matching UpdateMonitorArrangement, which
            // offsets every monitor using monitor 0's sizes.
            double bezelLeft = OutputConfigList[0].MonitorConfig.MonitorInfo.LeftBezelInMm;
            double bezelTop = OutputConfigList[0].MonitorConfig.MonitorInfo.TopBezelInMm;
            double bezelBottom = OutputConfigList[0].MonitorConfig.MonitorInfo.BottomBezelInMm;

            switch (OutputLayout)
            {
                case OutputLayout.LANDSCAPE_2X2:
                case OutputLayout.LANDSCAPE_4X1:
                case OutputLayout.LANDSCAPE_1X4:
                case OutputLayout.LANDSCAPE_1X2:
                case OutputLayout.LANDSCAPE_2X1:
                case OutputLayout.LANDSCAPE_3X1:
                case OutputLayout.LANDSCAPE_1X3:
                case OutputLayout.LANDSCAPE_CLONE:
                    foreach (OutputConfig outputConfig in OutputConfigList)
                    {
                        if (!outputConfig.MonitorConfig.OutputUnlinked)
                        {
                            // Adding the bezel back undoes the subtraction in
                            // UpdateMonitorArrangement, giving the edge of the visible panel. With
                            // left 1290, bezel 10, origin 100 and scale 1.6, Left becomes (1290 +
                            // 10 - 100) * 1.6 = 1920.
                            outputConfig.SourceRectangle.Left = (outputConfig.MonitorConfig.LeftPositionOnWallInMm + bezelLeft - originLeftInMm) * scaleX;
                            outputConfig.SourceRectangle.Top = (outputConfig.MonitorConfig.TopPositionOnWallInMm + bezelTop - originTopInMm) * scaleY;
                            // Landscape outputs are brought to OutputRotation 0. Only a quarter
                            // turn (90 or 270) has ChangeOutputRectangleOrientation reshape the
                            // output rectangle first; 180 is reset to 0 without that call.
                            if (outputConfig.OutputRotation != 0)
                            {
                                if (outputConfig.OutputRotation == 90 || outputConfig.OutputRotation == 270)
                                {
                                    this.ChangeOutputRectangleOrientation(outputConfig.Id, mediaRectInMm.Width, mediaRectInMm.Height);
                                }
                                outputConfig.OutputRotation = 0;
                            }
                        }
                    }
                    break;
                case OutputLayout.PORTRAIT_2X2:
                case OutputLayout.PORTRAIT_4X1:
                case OutputLayout.PORTRAIT_1X4:
                case OutputLayout.PORTRAIT_1X2:
                case OutputLayout.PORTRAIT_2X1:
                case OutputLayout.PORTRAIT_3X1:
                case OutputLayout.PORTRAIT_1X3:
                case OutputLayout.PORTRAIT_CLONE:
                    foreach (OutputConfig outputConfig in OutputConfigList)
                    {
                        // Outputs marked OutputUnlinked keep their current source rectangle and
                        // OutputRotation in both branches.
                        if (!outputConfig.MonitorConfig.OutputUnlinked)
                        {
                            // Portrait mirrors the offsets used in UpdateMonitorArrangement: the
                            // bottom bezel is added horizontally and the left bezel vertically.
                            outputConfig.SourceRectangle.Left = (outputConfig.MonitorConfig.LeftPositionOnWallInMm + bezelBottom - originLeftInMm) * scaleX;
                            outputConfig.SourceRectangle.Top = (outputConfig.MonitorConfig.TopPositionOnWallInMm + bezelLeft - originTopInMm) * scaleY;
                            // Portrait outputs are brought to OutputRotation 90. Only 0 or 180
                            // triggers the orientation change, and 270 is set to 90 without it.
                            if (outputConfig.OutputRotation != 90)
                            {
                                if (outputConfig.OutputRotation == 0 || outputConfig.OutputRotation == 180)
                                {
                                    this.ChangeOutputRectangleOrientation(outputConfig.Id, mediaRectInMm.Width, mediaRectInMm.Height);
                                }
                                outputConfig.OutputRotation = 90;
                            }
                        }
                    }
                    break;
                // CUSTOM, UNKNOWN and any other value leave every source rectangle untouched.
                case OutputLayout.CUSTOM:
                case OutputLayout.UNKNOWN:
                default:
                    break;
            }
        }

        /// <summary>
        /// Compares the fields that define the configuration's content. Id, OutputLayout,
        /// IsSelected, IsCurrentlyApplied and DeviceConfigMediaInfo are not compared. A null other,
        /// or a null Name on this side, throws NullReferenceException.
        /// </summary>
        public bool IsCoreEquals(DeviceConfig other)
        {
            // Names that differ only in letter case count as equal, e.g. "Config 1" and "config
            // 1".
            if (!this.Name.Equals(other.Name, StringComparison.InvariantCultureIgnoreCase))
            {
                return false;
            }
            if (this.BackgroundColor != other.BackgroundColor)
            {
                return false;
            }
            if (this.OutputConfigList.Count != other.OutputConfigList.Count)
            {
                return false;
            }
            // Outputs are paired by list index, not by Id. A pair is skipped when both sides are
            // disabled, so disabled outputs may differ freely; if either side is enabled the pair
            // must match.
            for (int i = 0; i < this.OutputConfigList.Count; i++)
            {
                if (this.OutputConfigList[i].Enabled || other.OutputConfigList[i].Enabled)
                {
                    if (!this.OutputConfigList[i].IsCoreEquals(other.OutputConfigList[i]))
                    {
                        return false;
                    }
                }
            }

            // Runs only after every output check has passed.
            if (!this.InputSetting.IsCoreEquals(other.InputSetting))
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Replaces any existing media info with a default one, without keeping the aspect ratio.
        /// Monitor positions should already be arranged, because the enclosing rectangle is
        /// measured from this configuration's monitors.
        /// </summary>
        public void SetDefaultMediaInfo()
        {
            this.DeviceConfigMediaInfo = new DeviceConfigMediaInfo();
            this.DeviceConfigMediaInfo.AspectRatioInfo.KeepAspectRatio = false;
            // The reference input size is truncated to whole numbers. SimplifyIntegers receives
            // the array, and its two entries are read back as RatioX and RatioY.
            int[] simplifiedRatios = new int[]
            {
                (int)this.InputSetting.RefInputWidth,
                (int)this.InputSetting.RefInputHeight
            };
            Utils.SimplifyIntegers(simplifiedRatios);
            this.DeviceConfigMediaInfo.AspectRatioInfo.RatioX = simplifiedRatios[0];
            this.DeviceConfigMediaInfo.AspectRatioInfo.RatioY = simplifiedRatios[1];

            // Measured in millimetres for a single view of the monitors arranged in this
            // configuration.
            this.DeviceConfigMediaInfo.MediaRectInMm = LayoutHelper.GetMonitorsEnclosingRectangle(this, UnitMeasurement.Millimeter, DesignMode.SingleView);
        }

        /// <summary>
        /// Compares monitor models by MonitorInfo.Id against output 0's, counting disabled outputs
        /// too. A single output gives true; an empty list throws ArgumentOutOfRangeException at the
        /// index 0 read.
        /// </summary>
        public bool AreAllMonitorsIdentical()
        {
            MonitorInfo refMonitorInfo = outputConfigList[0].MonitorConfig.MonitorInfo;

            for (int i = 1; i < outputConfigList.Count; i++)
            {
                MonitorInfo currMonitorInfo = outputConfigList[i].MonitorConfig.MonitorInfo;
                if (refMonitorInfo.Id != currMonitorInfo.Id)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Disabled outputs count as well; an empty list gives true.
        /// </summary>
        public bool AreAllMonitorsInLinkedMode()
        {
            for (int i = 0; i < outputConfigList.Count; i++)
            {
                if (outputConfigList[i].MonitorConfig.OutputUnlinked)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns a list index, not an OutputConfig.Id, and -1 when no output is enabled. The two
        /// match for lists built by the constructor, whose Ids run 0 to 3 in order.
        /// </summary>
        public int GetFirstEnabledOutputId()
        {
            for (int i = 0; i < outputConfigList.Count; i++)
            {
                if (outputConfigList[i].Enabled)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
