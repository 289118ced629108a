/*
 * Tests the Session singleton's design file lifecycle, its user monitor database and its input and
 * output setting stores through their returned statuses. It also tests the plain helpers for
 * display timing, EDID and device JSON. Names come from TestSupport.UniqueName, and the tests
 * delete the designs, monitors and settings they add, checking that each delete worked. Design
 * steps that write a file are followed by TestSupport.WaitFor on that file, because the test reads
 * or expects the file next.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MinoVan;
using MinoVan.Settings;
using SelraVio;
using Xunit;

namespace Powerwall.Tests
{
    public class SessionDesignTests
    {
        private readonly Session session = Session.SessionInstance;

        [Fact]
        public void DesignLifecycleFromNewToDelete()
        {
            var name = TestSupport.UniqueName("Runtime");
            var renamed = name + " renamed";
            Assert.True(session.NewDesign(name, DesignMode.SingleView, new PhysicalWall(300, 200, UnitMeasurement.Centimeter)));
            TestSupport.WaitFor(() => File.Exists(TestSupport.DesignFile(name)));
            // A second design with the same name fails even with a different wall.
            Assert.False(session.NewDesign(name, DesignMode.SingleView, new PhysicalWall()));
            session.Design.AddBackgroundMedia("Media", new SimpleRectangle(0, 0, 192, 108), new SourceMediaBase());
            session.Design.SelectBackgroundMedia("Media");
            var deviceId = session.Design.AddDevice("Device", MiscSettingsHelper.GetDefaultDeviceConfigs());

            Assert.True(session.SaveDesign());
            // Waits for the saved file to contain the new device's id, since the test loads this
            // design back after closing it.
            TestSupport.WaitFor(() => File.ReadAllText(TestSupport.DesignFile(name)).Contains(deviceId));
            session.SaveLastDesignName();
            Assert.Contains(name, session.DesignNameList);
            Assert.Equal(name, session.GetLastDesignName());

            Assert.True(session.CloseDesign());
            // Closing a design ends the session, so loading below has to start it again.
            Assert.False(session.IsSessionActive);
            Assert.True(session.LoadDesign(name));
            // The media info of the device configuration is rebuilt when the saved design is
            // loaded.
            Assert.NotNull(session.Design.GetDevice(deviceId).DeviceConfigList[0].DeviceConfigMediaInfo);

            Assert.True(session.RenameDesign(renamed));
            TestSupport.WaitFor(() => File.Exists(TestSupport.DesignFile(renamed)));
            Assert.DoesNotContain(name, session.DesignNameList);
            Assert.True(session.DeleteDesign(renamed));
            Assert.False(File.Exists(TestSupport.DesignFile(renamed)));
            // A second delete of the same name fails once the file is gone.
            Assert.False(session.DeleteDesign(renamed));
        }

        [Fact]
        public void MonitorDatabaseAddEditRenameAndDelete()
        {
            var manufacturer = TestSupport.UniqueName("Maker");
            var monitor = new MonitorInfo(manufacturer, "M1", 600, 340, 5, 5, 5, 5, 1920, 1080, 60, 610, 350, 92, 16, 9, 690);
            Assert.Equal(Constants.DEFAULT_MONITOR_ID, session.GetDefaultMonitorInfo().Id);

            Assert.True(session.AddMonitorInfo(monitor));
            // Adding the same monitor twice fails.
            Assert.False(session.AddMonitorInfo(monitor));
            // A copy with a new model and case width. The later read checks that the width of 620
            // was stored.
            var edited = new MonitorInfo(monitor) { Model = "M2", CaseWidthInMm = 620 };
            Assert.True(session.EditMonitorInfo(monitor.Id, edited));
            // An edit to another monitor's name fails and keeps the monitor
            Assert.False(session.EditMonitorInfo(edited.Id, new MonitorInfo(edited) { Manufacturer = Constants.DEFAULT_MONITOR_MANUFACTURER, Model = Constants.DEFAULT_MONITOR_MODEL }));
            Assert.Contains(MonitorDBHelper.GetMonitorDB(), m => m.Id == edited.Id);
            // A row that can't be read is passed over, and the next change of the user database keeps the others
            File.AppendAllText(Path.Combine(Constants.HOME_FOLDER_PATH, "WallDesigns", "Settings", "UserMonitorDB.csv"), "Unreadable|Row\r\n");
            // Deleting an id that does not exist still returns true and rewrites the user
            // database, which is the change the comment above refers to.
            Assert.True(session.DeleteMonitorInfoList(new List<string> { manufacturer + " - missing" }));
            Assert.Contains(MonitorDBHelper.GetMonitorDB(), m => m.Id == edited.Id);
            Assert.True(session.RenameMonitorManufacturer(manufacturer, manufacturer + "X"));
            // The default monitor's manufacturer cannot be renamed.
            Assert.False(session.RenameMonitorManufacturer(Constants.DEFAULT_MONITOR_MANUFACTURER, "Other"));

            var monitorDB = MonitorDBHelper.GetMonitorDB();
            var stored = monitorDB.Single(m => m.Manufacturer == manufacturer + "X");
            Assert.Equal(620, stored.CaseWidthInMm);
            // The edit changed the model, and the id of the first form is gone while the edited id
            // exists, so a monitor's id follows its model.
            Assert.DoesNotContain(monitorDB, m => m.Id == monitor.Id);

            Assert.True(session.DeleteMonitorInfoList(new List<string> { stored.Id }));
            Assert.DoesNotContain(MonitorDBHelper.GetMonitorDB(), m => m.Id == stored.Id);
        }
    }

    public class SessionSettingsTests
    {
        private readonly Session session = Session.SessionInstance;

        [Fact]
        public void InputSettingsAddRenameEditDeleteWithTheirStatuses()
        {
            var name = TestSupport.UniqueName("In");
            // The refresh is in mHz: 60000 is 60 Hz, as 59940 becomes 59.94 in
            // DeviceJsonKeepsFractionalRefreshRates.
            var setting = new InputSetting(name, 1920, 1080, 60000, true, false, new List<EdidInfo>());

            Assert.Equal(PowerWallStatus.Success, session.AddInputSetting(setting));
            Assert.Equal(PowerWallStatus.AlreadyExists, session.AddInputSetting(setting));
            // 7680 by 4320 at 60 Hz is rejected with PixelClockError rather than added.
            Assert.Equal(PowerWallStatus.PixelClockError, session.AddInputSetting(new InputSetting(name + "8K", 7680, 4320, 60000, false, false, new List<EdidInfo>())));
            Assert.Equal(PowerWallStatus.Failure, session.RenameInputSetting(name + "missing", name + "other"));
            Assert.Equal(PowerWallStatus.Success, session.RenameInputSetting(name, name + "R"));

            var renamed = InputSettingsHelper.GetInputSetting(name + "R");
            Assert.NotNull(renamed);
            // The HDMI EDID of the renamed setting is not empty, though the setting was made with
            // an empty EDID list.
            Assert.NotEmpty(InputSettingsHelper.GetInputSettingEdid(renamed, InputConnectorType.HDMI));
            var edited = new InputSetting(name + "E", 2560, 1440, 60000, false, false, new List<EdidInfo>());
            // An edit can rename a setting: after the edit to name + "E", the setting named name +
            // "R" is gone.
            Assert.Equal(PowerWallStatus.Success, session.EditInputSettingInfo(name + "R", edited));
            Assert.Null(InputSettingsHelper.GetInputSetting(name + "R"));

            Assert.Equal(PowerWallStatus.Success, session.DeleteInputSettings(new List<InputSetting> { InputSettingsHelper.GetInputSetting(name + "E") }));
            Assert.Null(InputSettingsHelper.GetInputSetting(name + "E"));
        }

        [Fact]
        public void OutputSettingsAddRenameEditDeleteWithTheirStatuses()
        {
            var name = TestSupport.UniqueName("Out");
            // Standard 1080p60 timings: 1920+88+44+148 = 2200 by 1080+4+5+36 = 1125 lines, and
            // 2200 × 1125 × 60 = 148,500 kHz, the pixel clock given.
            var setting = new OutputSetting(name, 1920, 1080, 60000, false, 1920, 1080, 148500, 88, 44, 148, 4, 5, 36, 1, 1);

            Assert.Equal(PowerWallStatus.Success, session.AddOutputSetting(setting));
            Assert.Equal(PowerWallStatus.AlreadyExists, session.AddOutputSetting(setting));
            Assert.Contains(name, OutputDetailTimingsHelper.GetOutputDetailTimingNames());
            Assert.Equal(PowerWallStatus.Failure, session.RenameOutputSetting(name + "missing", name + "other"));
            Assert.Equal(PowerWallStatus.Success, session.RenameOutputSetting(name, name + "R"));
            // Timings as a download stores them: an edit to a name that is taken fails and keeps them as they were
            OutputDetailTimingsHelper.AddUserDetailTimings(new SelraVio.JsonObjects.OutputDetailTimings { Name = name + "D", Width = 1920, Height = 1080, Refresh_mHz = 60000,
                HActive = 1920, VActive = 1080, PixelClock_kHz = 148500, HFPorch = 88, HSync = 44, HBPorch = 148, VFPorch = 4, VSync = 5, VBPorch = 36, HSyncPolarity = 1, VSyncPolarity = 1 });
            Assert.Equal(PowerWallStatus.Failure, session.EditOutputSettingInfo(name + "D", new OutputSetting(setting) { FriendlyName = "1920x1080@60" }));
            // The pixel clock is unchanged, so the failed edit wrote nothing.
            Assert.Equal(148500, OutputDetailTimingsHelper.GetOutputSetting(name + "D").PixelClock_kHz);

            var edited = new OutputSetting(name + "E", 2560, 1440, 60000, false, 2560, 1440, 241500, 48, 32, 80, 3, 5, 33, 1, 0);
            Assert.Equal(PowerWallStatus.Success, session.EditOutputSettingInfo(name + "R", edited));
            Assert.Equal(241500, OutputDetailTimingsHelper.GetOutputSetting(name + "E").PixelClock_kHz);

            // One call deletes both the edited setting and the timings added directly.
            Assert.Equal(PowerWallStatus.Success, session.DeleteOutputSettings(new List<OutputSetting> { OutputDetailTimingsHelper.GetOutputSetting(name + "E"), OutputDetailTimingsHelper.GetOutputSetting(name + "D") }));
            Assert.DoesNotContain(name + "E", OutputDetailTimingsHelper.GetOutputDetailTimingNames());
        }
    }

    public class DisplayTimingTests
    {
        [Fact]
        public void CvtReducedBlankingTimingsFor1080p60()
        {
            // CVT reduced blanking adds a fixed 160 pixels to the line (48+32+80), giving 2080
            // pixels over 1080+3+5+23 = 1111 lines. 2080 × 1111 × 60 Hz = 138.65 MHz, which the
            // 0.25 MHz clock step rounds down to 138.5.
            var timings = DisplayDeviceHelper.CalculateCVTRv1Timings(1920, 1080, 60);

            Assert.Equal(138.5, timings.PixelClock, 2);
            Assert.Equal(new uint[] { 48, 32, 80, 3, 5, 23 }, new[] { timings.HorizentalFrontPorch, timings.HorizentalSync, timings.HorizentalBackPorch,
                timings.VerticalFrontPorch, timings.VerticalSync, timings.VerticalBlackPorch });
            // Reduced blanking uses a positive horizontal sync and a negative vertical sync.
            Assert.True(timings.HorizentalSyncPolarity);
            Assert.False(timings.VerticalSyncPolarity);
        }

        [Fact]
        public void EdidHasHeaderChecksumAndAnHdmiExtension()
        {
            var timings = DisplayDeviceHelper.CalculateCVTRv1Timings(1920, 1080, 60);

            var dvi = DisplayDeviceHelper.GetDisplayDeviceDescriptor(InputConnectorType.DVI, 1920, 1080, false, timings);
            var hdmi = DisplayDeviceHelper.GetDisplayDeviceDescriptor(InputConnectorType.HDMI, 1920, 1080, true, timings);

            // The fixed 8-byte EDID header. Each 128-byte block is 256 hex characters, so DVI has
            // one block and HDMI has a base block plus one extension.
            Assert.StartsWith("00FFFFFFFFFFFF00", dvi);
            Assert.Equal(256, dvi.Length);
            Assert.Equal(512, hdmi.Length);
            var bytes = System.Convert.FromHexString(hdmi);
            // Each 128-byte block sums to 0 modulo 256, which is the EDID checksum rule.
            Assert.Equal(0, bytes.Take(128).Sum(b => b) % 256);
            Assert.Equal(0, bytes.Skip(128).Sum(b => b) % 256);
            // Tag 0x02 marks the extension block as a CEA-861 block.
            Assert.Equal(0x02, bytes[128]);
        }

        [Fact]
        public void DeviceJsonKeepsFractionalRefreshRates()
        {
            var input = new SelraVio.JsonObjects.Input { VideoMode = new SelraVio.JsonObjects.VideoMode { Width = 1920, Height = 1080, RefreshRate_mHz = 59940, ColorFormat = "RGB" } };
            var outputs = new List<SelraVio.JsonObjects.OutputStatus> { new SelraVio.JsonObjects.OutputStatus { Width = 1920, Height = 1080, RefreshRate_mHz = 59940, Active = true } };

            // 59940 mHz must give 59.94 Hz to 3 decimals, not a value rounded to 60, for both
            // inputs and outputs.
            Assert.Equal(59.94, DeviceJsonParser.JsonInputToDeviceInput(input).RefreshRate, 3);
            Assert.Equal(59.94, DeviceJsonParser.JsonOutputsToDeviceOutputs(outputs)[0].RefreshRate, 3);
        }
    }
}
