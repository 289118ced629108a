/*
 * Keeps the wall view's state in step with the active design held by an IWallDesignService. Each
 * change from the view is written through the service, and on success a message is sent on the
 * shared messenger. This model is registered for those same message types, so its own sends come
 * back to it and trigger LoadContext. LoadContext rebuilds the wall, the active background media,
 * one PhysicalViewMonitorInfo per output and both status bar texts from the service. Preference
 * messages only re-read the unit and perspective, and an export message writes a text summary of
 * the whole design.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using QH2GOLogger;
using RaldaZa.Messages;
using RaldaZa.Model;
using RaldaZa.Views.UISettings;
using SelraVio;

namespace RaldaZa.ViewModel
{
    /// <summary>
    /// The model of the wall view: the physical wall of the active design, the monitors of the active background media's devices,
    /// the two status bars, and the changes made on the wall (wall size, media rectangle, monitor position, output rectangle, selection).
    /// </summary>
    public class DeviceWallModel : ViewModelBase, IDeviceWallModel
    {
        #region private properties

        /// <summary>
        /// All reads and writes of the design go through this service; the properties below are
        /// only copies that LoadContext rebuilds.
        /// </summary>
        private readonly IWallDesignService dataService;
        /// <summary>
        /// The shared messenger: this model sends change messages on it and, once registered in the
        /// constructor, also receives them.
        /// </summary>
        private readonly IMessenger localMessenger;

        private PhysicalWall activePhysicalWall;
        private BackgroundMedia activeBackgroundMedia;
        /// <summary>
        /// Starts empty so that a binding has a collection before the first load; LoadContext
        /// replaces it with a new collection rather than editing it.
        /// </summary>
        private ObservableCollection<PhysicalViewMonitorInfo> monitorInfos = new ObservableCollection<PhysicalViewMonitorInfo>();
        private UnitMeasurement physicalViewUnitMeasurement;
        private ViewPerspective viewPerspective;
        private bool areMonitorsGrouped;
        /// <summary>
        /// An output of the active device's selected configuration. UpdateStatusBars uses it as an
        /// index into OutputConfigList, while LoadContext compares it with each output's Id, so the
        /// two agree only while every output's Id equals its position.
        /// </summary>
        private int selectedOutput;
        private string physicalViewStatusBarText;
        private string sourceViewStatusBarText;

        #endregion

        #region public properties

        public PhysicalWall ActivePhysicalWall
        {
            get { return activePhysicalWall; }
            set { Set(ref activePhysicalWall, value); }
        }

        public BackgroundMedia ActiveBackgroundMedia
        {
            get { return activeBackgroundMedia; }
            set { Set(ref activeBackgroundMedia, value); }
        }

        /// <summary>
        /// The monitors (outputs of the selected configuration) of the active background media's devices.
        /// </summary>
        public ObservableCollection<PhysicalViewMonitorInfo> MonitorInfos
        {
            get { return monitorInfos; }
            set { Set(ref monitorInfos, value); }
        }

        public UnitMeasurement PhysicalViewUnitMeasurement
        {
            get { return physicalViewUnitMeasurement; }
            set { Set(ref physicalViewUnitMeasurement, value); }
        }

        public ViewPerspective ViewPerspective
        {
            get { return viewPerspective; }
            set { Set(ref viewPerspective, value); }
        }

        public bool AreMonitorsGrouped
        {
            get { return areMonitorsGrouped; }
            set
            {
                // Set returns true only when the value changes, so setting the same value again
                // sends no MonitorsGroupedMessage.
                if (Set(ref areMonitorsGrouped, value))
                {
                    localMessenger.Send(new MonitorsGroupedMessage(value));
                }
            }
        }

        public int SelectedOutput
        {
            get { return selectedOutput; }
            set { Set(ref selectedOutput, value); }
        }

        public string PhysicalViewStatusBarText
        {
            get { return physicalViewStatusBarText; }
            set { Set(ref physicalViewStatusBarText, value); }
        }

        public string SourceViewStatusBarText
        {
            get { return sourceViewStatusBarText; }
            set { Set(ref sourceViewStatusBarText, value); }
        }

        public RelayCommand<PhysicalWall> SetPhysicalWallCommand { get; private set; }

        public RelayCommand UpdateStatusBarsCommand { get; private set; }

        #endregion

        public DeviceWallModel(IWallDesignService dataService, IMessenger msgr)
        {
            this.Log().Debug($"{Utils.GetCurrentMethodName()} - {"Entered"}");

            this.dataService = dataService;
            this.localMessenger = msgr;

            // The command is disabled for a null wall or when no design is active, so
            // SetPhysicalWallInformation is not reached through it in those cases.
            this.SetPhysicalWallCommand = new RelayCommand<PhysicalWall>(SetPhysicalWallInformation, physicalWall => physicalWall != null && dataService.GetActiveDesign() != null);
            this.UpdateStatusBarsCommand = new RelayCommand(UpdateStatusBars);

            // Preferences load first so that the status bars built during LoadContext use the
            // preferred unit.
            GetLatestPreferenceSettings();
            LoadContext();

            // These four messages all rebuild the whole context from the service, whatever their
            // flags say.
            localMessenger.Register<UpdateActiveDesignMessage>(this, message => LoadContext());
            localMessenger.Register<UpdateActiveBackgroundMediaMessage>(this, message => LoadContext());
            localMessenger.Register<UpdateActiveDeviceMessage>(this, message => LoadContext());
            localMessenger.Register<UpdateSelectedMonitorMessage>(this, message => LoadContext());
            // An output message may change SelectedOutput before the same reload.
            localMessenger.Register<UpdateSelectedOutputMessage>(this, UpdateSelectedOutput);
            // Preference changes re-read only the unit and perspective and redraw the status bars;
            // MonitorInfos is left as it is.
            localMessenger.Register<UpdatePreferencesSetttingsMessage>(this, message => GetLatestPreferenceSettings());
            localMessenger.Register<UpdateViewPerspectiveSettingMessage>(this, message => GetLatestPreferenceSettings());
            localMessenger.Register<ExportSpecificationsMessage>(this, message => ExportSpecifications());

            this.Log().Debug($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        #region IDeviceWallModel

        /// <summary>
        /// LoadContext runs whatever SetPhysicalWall returns, and no message is sent, so only this
        /// model reloads the wall.
        /// </summary>
        public void SetPhysicalWallInformation(PhysicalWall physicalWall)
        {
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Entered"}");
            dataService.SetPhysicalWall(physicalWall);
            LoadContext();
            this.Log().Info($"{Utils.GetCurrentMethodName()} - {"Exited"}");
        }

        public void OpenBackgroundMedia(string mediaName)
        {
            // The selection is made in the service first; the message that follows then reaches
            // this model's own registration, which reloads from the new media.
            dataService.SelectBackgroundMedia(mediaName);
            localMessenger.Send(new UpdateActiveBackgroundMediaMessage(mediaName, BackgroundMediaChangeFlags.MEDIA_SELECTION_CHANGED));
        }

        public void SetMediaRectangleInMm(SimpleRectangle newMediaRectInMm)
        {
            var media = dataService.GetActiveBackgroundMedia();
            if (media == null)
            {
                return;
            }

            // The view works in millimetres, so the rectangle is converted to the unit the service
            // reports for the active design before it is stored.
            var newMediaRect = newMediaRectInMm.ConvertToUnitMeasurement(UnitMeasurement.Millimeter, dataService.GetActiveDesignUnitMeasurement());
            // The message is sent only on success; a false result leaves the view as it was until
            // the next reload.
            if (dataService.SetBackgroundMediaRectangle(media.Name, newMediaRect))
            {
                localMessenger.Send(new UpdateActiveBackgroundMediaMessage(media.Name, BackgroundMediaChangeFlags.MEDIA_RECTANGLE_CHANGED));
            }
        }

        public void SetMonitorPositionInMm(KeyValuePair<PhysicalViewMonitorInfo, SimpleRectangle> changeContext)
        {
            var monitorInfo = changeContext.Key;
            // Only Left and Top of the new rectangle are passed; its width and height are not
            // used.
            if (dataService.SetMonitorPositionInMm(monitorInfo.DeviceId, monitorInfo.DeviceConfigId, monitorInfo.OutputId, changeContext.Value.Left, changeContext.Value.Top))
            {
                localMessenger.Send(new UpdateSelectedMonitorMessage(monitorInfo.MonitorConfigId, MonitorChangeFlags.MONITOR_POSITION_CHANGED));
            }
        }

        public void SetOutputRectangle(SimpleRectangle newOutputSrcRectInPx)
        {
            var device = dataService.GetActiveDevice();
            if (device == null)
            {
                return;
            }

            // The rectangle is in pixels and targets the SelectedOutput of the active device's
            // active configuration; with no active device, nothing happens.
            if (dataService.SetOutputRectangle(device.Id, dataService.GetActiveDeviceConfigId(), SelectedOutput, newOutputSrcRectInPx))
            {
                localMessenger.Send(new UpdateSelectedOutputMessage(SelectedOutput, OutputChangeFlags.OUTPUT_RECTANGLE_CHANGED));
            }
        }

        public void SetSelectedOutput(string outputIdText)
        {
            // int.Parse throws a FormatException on text that isn't a whole number; "2" sets
            // SelectedOutput to 2 through UpdateSelectedOutput.
            localMessenger.Send(new UpdateSelectedOutputMessage(int.Parse(outputIdText), OutputChangeFlags.OUTPUT_SELECTION_CHANGED));
        }

        public void SetSelectedMonitor(string monitorConfigId)
        {
            // A configuration id that isn't among the loaded monitors is ignored.
            var monitorInfo = MonitorInfos.FirstOrDefault(info => info.MonitorConfigId == monitorConfigId);
            if (monitorInfo == null)
            {
                return;
            }

            // For a monitor on another device, that device is first made active and a
            // device-selection message is sent; for the active device, only an output-selection
            // flag is sent.
            if (monitorInfo.DeviceId != dataService.GetActiveDevice()?.Id)
            {
                dataService.SelectDevice(monitorInfo.DeviceId);
                localMessenger.Send(new UpdateActiveDeviceMessage(monitorInfo.DeviceId, DeviceChangeFlags.DEVICE_SELECTION_CHANGED));
            }
            else
            {
                localMessenger.Send(new UpdateActiveDeviceMessage(monitorInfo.DeviceId, DeviceChangeFlags.OUTPUT_SELECTION_CHANGED));
            }

            // Sent last: its handler sets SelectedOutput to the monitor's output and reloads, so
            // IsSelected marks that output on the device now active. The device message before it
            // triggers a reload of its own.
            localMessenger.Send(new UpdateSelectedOutputMessage(monitorInfo.OutputId, OutputChangeFlags.OUTPUT_SELECTION_CHANGED));
        }

        #endregion

        #region private methods

        private void GetLatestPreferenceSettings()
        {
            var userPreferences = UserPreferencesHelper.GetInstance();
            PhysicalViewUnitMeasurement = userPreferences.GetPhysicalViewUnitMeasurement();
            ViewPerspective = userPreferences.GetDefaultViewPerspective();
            UpdateStatusBars();
        }

        private void UpdateSelectedOutput(UpdateSelectedOutputMessage message)
        {
            // The flags are compared for equality, so only 0 or exactly OUTPUT_SELECTION_CHANGED
            // moves the selection; OUTPUT_RECTANGLE_CHANGED, for example, keeps the selection and
            // only reloads.
            if (message.OutputChangeFlags == 0 || message.OutputChangeFlags == OutputChangeFlags.OUTPUT_SELECTION_CHANGED)
            {
                // A negative index, such as -1, is clamped to 0.
                SelectedOutput = message.SelectedOutput >= 0 ? message.SelectedOutput : 0;
            }

            LoadContext();
        }

        /// <summary>
        /// Reads the wall, the active background media and its monitors from the data service.
        /// </summary>
        private void LoadContext()
        {
            // With no active design the wall becomes null; with no active device, no monitor is
            // marked as selected.
            var design = dataService.GetActiveDesign();
            var activeDevice = dataService.GetActiveDevice();
            ActivePhysicalWall = design?.PhysicalWall;
            ActiveBackgroundMedia = dataService.GetActiveBackgroundMedia();

            var monitors = new List<PhysicalViewMonitorInfo>();
            // With no active media the list is empty, so MonitorInfos is emptied.
            foreach (Device device in ActiveBackgroundMedia?.Devices ?? new List<Device>())
            {
                // Devices without a selected configuration add no monitors.
                var deviceConfig = device.GetSelectedDeviceConfig();
                if (deviceConfig == null)
                {
                    continue;
                }

                // One entry per output, disabled outputs included, with Enabled copied.
                foreach (OutputConfig output in deviceConfig.OutputConfigList)
                {
                    var monitor = output.MonitorConfig;
                    var info = monitor.MonitorInfo;
                    // The outside rectangle spans the bezels and the screen, and the inside one
                    // spans the screen only; both are converted from millimetres. With a left
                    // bezel of 5, a screen of 1000 and a right bezel of 5, the outside is 1010 mm
                    // wide from the monitor's left, and the screen starts 5 mm further right.
                    monitors.Add(new PhysicalViewMonitorInfo()
                    {
                        DesignName = design.DesignName,
                        BackgroundMediaName = ActiveBackgroundMedia.Name,
                        DeviceId = device.Id,
                        DeviceName = device.Name,
                        DeviceConfigId = deviceConfig.Id,
                        OutputId = output.Id,
                        Enabled = output.Enabled,
                        MonitorConfigId = monitor.Id,
                        MonitorModelId = info.Id,
                        MonitorRotation = monitor.Rotation,
                        MonitorOutputUnlinked = monitor.OutputUnlinked,
                        MonitorOutsideBorderRectInDpi = UnitMeasurementHelper.ConvertToDpi(new SimpleRectangle(monitor.LeftPositionOnWallInMm, monitor.TopPositionOnWallInMm,
                            info.LeftBezelInMm + info.ScreenWidthInMm + info.RightBezelInMm, info.TopBezelInMm + info.ScreenHeightInMm + info.BottomBezelInMm), UnitMeasurement.Millimeter),
                        MonitorInsideBorderRectInDpi = UnitMeasurementHelper.ConvertToDpi(new SimpleRectangle(monitor.LeftPositionOnWallInMm + info.LeftBezelInMm,
                            monitor.TopPositionOnWallInMm + info.TopBezelInMm, info.ScreenWidthInMm, info.ScreenHeightInMm), UnitMeasurement.Millimeter),
                        MonitorBezelThicknessInDpi = new Thickness(UnitMeasurementHelper.ConvertToDpi(info.LeftBezelInMm, UnitMeasurement.Millimeter),
                            UnitMeasurementHelper.ConvertToDpi(info.TopBezelInMm, UnitMeasurement.Millimeter), UnitMeasurementHelper.ConvertToDpi(info.RightBezelInMm, UnitMeasurement.Millimeter),
                            UnitMeasurementHelper.ConvertToDpi(info.BottomBezelInMm, UnitMeasurement.Millimeter)),
                        IsDeviceSelected = device.Id == activeDevice?.Id,
                        IsSelected = device.Id == activeDevice?.Id && output.Id == SelectedOutput
                    });
                }
            }

            // A new collection is assigned so that Set raises a change for MonitorInfos; the
            // status bars then follow the rebuilt state.
            MonitorInfos = new ObservableCollection<PhysicalViewMonitorInfo>(monitors);
            UpdateStatusBars();
        }

        /// <summary>
        /// Physical view: the selected output's monitor and its position on the wall; source view: the output's source rectangle.
        /// </summary>
        private void UpdateStatusBars()
        {
            var device = dataService.GetActiveDevice();
            var deviceConfig = dataService.GetActiveDeviceConfig();
            // Without an active device or configuration, or with SelectedOutput past the end (4
            // for a 4-output configuration), both texts are blanked.
            if (device == null || deviceConfig == null || SelectedOutput >= deviceConfig.OutputConfigList.Count)
            {
                PhysicalViewStatusBarText = "";
                SourceViewStatusBarText = "";
                return;
            }

            var output = deviceConfig.OutputConfigList[SelectedOutput];
            var monitor = output.MonitorConfig;
            // Output numbers are shown from 1 (Id 0 reads "Output 1"), and the wall position is
            // converted from millimetres to the preferred unit with up to two decimals.
            PhysicalViewStatusBarText = string.Format("{0} - {1} - Output {2}: {3} {4}, position {5:0.##}, {6:0.##} {7}",
                device.Name, deviceConfig.Name, output.Id + 1, monitor.MonitorInfo.Manufacturer, monitor.MonitorInfo.Model,
                UnitMeasurementHelper.ConvertToUnitMeasurement(monitor.LeftPositionOnWallInMm, UnitMeasurement.Millimeter, PhysicalViewUnitMeasurement),
                UnitMeasurementHelper.ConvertToUnitMeasurement(monitor.TopPositionOnWallInMm, UnitMeasurement.Millimeter, PhysicalViewUnitMeasurement),
                Views.Utils.UnitMeasurementToString(PhysicalViewUnitMeasurement, false));
            // Source values are shown rounded to whole pixels.
            SourceViewStatusBarText = string.Format("{0} - {1} - Output {2}: source {3:0}, {4:0}, {5:0} x {6:0} px",
                device.Name, deviceConfig.Name, output.Id + 1, output.SourceRectangle.Left, output.SourceRectangle.Top, output.SourceRectangle.Width, output.SourceRectangle.Height);
        }

        /// <summary>
        /// Writes the active design's specifications (wall, background media, devices, configurations, outputs) to a text file that the user chooses.
        /// </summary>
        private void ExportSpecifications()
        {
            // Nothing is written without an active design or when the dialog is cancelled.
            var design = dataService.GetActiveDesign();
            if (design == null)
            {
                return;
            }

            // A design named Lobby suggests "Lobby specifications.txt".
            var saveFileDialog = new SaveFileDialog() { FileName = design.DesignName + " specifications.txt", Filter = "Text (*.txt)|*.txt" };
            if (saveFileDialog.ShowDialog() != true)
            {
                return;
            }

            // The wall and media lines use the wall's unit, while monitor positions are written in
            // millimetres and source rectangles in pixels, unconverted.
            var unit = design.PhysicalWall.UnitMeasurement;
            var text = new StringBuilder();
            text.AppendLine(string.Format("Design: {0} ({1})", design.DesignName, design.DesignMode));
            text.AppendLine(string.Format("Physical wall: {0} x {1} {2}", design.PhysicalWall.Width, design.PhysicalWall.Height, unit));
            foreach (BackgroundMedia media in design.BackgroundMedias)
            {
                text.AppendLine(string.Format("Background media: {0} ({1}), {2}, {3}, {4} x {5} {6}",
                    media.Name, media.SourceMedia?.Path, media.MediaRect.Left, media.MediaRect.Top, media.MediaRect.Width, media.MediaRect.Height, unit));
                foreach (Device device in media.Devices)
                {
                    text.AppendLine(string.Format("  Device: {0} {1}", device.Name, device.DeviceSerialNumber));
                    // Unlike LoadContext, this lists every configuration of each device, not only
                    // the selected one.
                    foreach (DeviceConfig deviceConfig in device.DeviceConfigList)
                    {
                        // A missing input setting prints an empty name, since string.Format writes
                        // null arguments as empty text.
                        text.AppendLine(string.Format("    Configuration: {0}, layout {1}, input {2}", deviceConfig.Name, deviceConfig.OutputLayout, deviceConfig.InputSetting?.FriendlyName));
                        foreach (OutputConfig output in deviceConfig.OutputConfigList)
                        {
                            var monitor = output.MonitorConfig;
                            text.AppendLine(string.Format("      Output {0}: {1}, {2}, monitor {3} {4} at {5}, {6} mm rotated {7}, source {8}, {9}, {10} x {11} px",
                                output.Id + 1, output.Enabled ? "enabled" : "disabled", output.DetailTimingsName, monitor.MonitorInfo.Manufacturer, monitor.MonitorInfo.Model,
                                monitor.LeftPositionOnWallInMm, monitor.TopPositionOnWallInMm, monitor.Rotation,
                                output.SourceRectangle.Left, output.SourceRectangle.Top, output.SourceRectangle.Width, output.SourceRectangle.Height));
                        }
                    }
                }
            }

            // Writes the whole text at once, replacing any file of that name.
            File.WriteAllText(saveFileDialog.FileName, text.ToString());
        }

        #endregion
    }
}
