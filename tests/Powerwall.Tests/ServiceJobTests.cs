using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using DeviceStandIn;
using SelraVio;
using ServiceStack;
using Xunit;
using Json = SelraVio.JsonObjects;

namespace Powerwall.Tests
{
    /// <summary>
    /// The service started as Program starts it (on a test port), and one stand-in device for the device jobs.
    /// </summary>
    public sealed class ServiceHostFixture : IDisposable
    {
        /// <summary>
        /// The tests join relative routes such as "GetWallDesigns.json" onto this base, so it ends
        /// in a slash.
        /// </summary>
        public const string BaseUrl = "http://localhost:8190/";
        private readonly IxriRio.AppHost appHost = new IxriRio.AppHost();

        public ServiceHostFixture()
        {
            // The host starts before the device, and Dispose stops them in the opposite order.
            appHost.Start(BaseUrl);
            // This is the fixture's long-lived device, which the device tests find through
            // KnownDevice; per-test devices from StartStandIn use other addresses.
            Device = new StandInDevice(new StandInOptions { Address = "127.0.0.32" });
            Device.Start();
        }

        public StandInDevice Device { get; }

        public void Dispose()
        {
            Device.Stop();
            appHost.Stop();
        }
    }

    /// <summary>
    /// Every job of the service over HTTP, called as the client's data link calls it (relative ".json" URLs, MyResponse answers).
    /// Each test's designs, stand-ins and settings are undone when it ends.
    /// </summary>
    public class ServiceJobTests : IClassFixture<ServiceHostFixture>, IDisposable
    {
        private const string ConfigName = "Config 1";
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
        /// <summary>
        /// One client per test instance. The wrappers below read every answer as
        /// MyResponse&lt;T&gt;, except the plain-string check in S17.
        /// </summary>
        private readonly JsonServiceClient client = new JsonServiceClient(ServiceHostFixture.BaseUrl);
        private readonly List<Action> cleanups = new List<Action>();
        /// <summary>
        /// The fixture's device, shared by every test in the class; per-test devices come from
        /// StartStandIn instead.
        /// </summary>
        private readonly StandInDevice device;

        public ServiceJobTests(ServiceHostFixture host)
        {
            device = host.Device;
        }

        public void Dispose()
        {
            cleanups.Reverse();
            cleanups.ForEach(cleanup => cleanup());
        }

        [Fact]
        public void S1_WallDesignLifecycle()
        {
            // The name starts unused, which the next line checks, so the list assertions below
            // only see this test's design.
            var name = TestSupport.UniqueName("Service");
            var renamed = name + " renamed";
            Assert.DoesNotContain(name, Get<List<string>>("GetWallDesigns.json").ResponseObject);

            NewDesign(name, DesignMode.MultiViews);
            Assert.Contains(name, Get<List<string>>("GetWallDesigns.json").ResponseObject);
            Assert.Equal(DesignMode.MultiViews, Design().DesignMode);
            // Replaces the 300 x 200 cm wall that NewDesign set with 4 x 2.5 m; the body is the
            // wall's JSON text, as NewDesign sends it.
            Assert.True(Put<bool>("SetPhysicalWall.json", new PhysicalWall(4, 2.5, UnitMeasurement.Meter).ToJson()).ResponseObject);
            Assert.True(Post<string>("SaveWallDesign.json", new object()).IsSuccess);
            // The save counts as written only once the file text contains "Meter", the unit just
            // set.
            WaitForSaved(name, "Meter");
            // No name goes in the path: the test expects the open design's name to be remembered
            // and returned by GetLastWallDesignName.
            Assert.True(Put<string>("SaveLastWallDesignName.json", new object()).IsSuccess);
            Assert.Equal(name, Get<string>("GetLastWallDesignName.json").ResponseObject);

            Assert.True(Post<string>("CloseWallDesign.json", new object()).IsSuccess);
            // With the design closed, GetActiveWallDesign answers with a Forbidden error code
            // instead of a design.
            Assert.Equal(HttpStatusCode.Forbidden, Get<WallDesign>("GetActiveWallDesign.json").ErrorCode);
            var opened = Post<WallDesign>("OpenWallDesign/" + name + ".json", new object()).ResponseObject;
            // PhysicalWall is compared with Equal, so the reopened wall must match the saved 4 x
            // 2.5 m in both size and unit.
            Assert.Equal(new PhysicalWall(4, 2.5, UnitMeasurement.Meter), opened.PhysicalWall);

            // The rename writes the design under the new name with no SaveWallDesign call.
            // WaitForSaved on the new name waits for that write before the old file is checked.
            Assert.True(Put<string>("RenameWallDesign/" + renamed + ".json", new object()).IsSuccess);
            Assert.Equal(renamed, Design().DesignName);
            WaitForSaved(renamed, renamed);
            Assert.False(File.Exists(TestSupport.DesignFile(name)));
            // After deletion, the file, the list entry and the active design must all be gone.
            Assert.True(Delete<string>("DeleteWallDesign/" + renamed + ".json").IsSuccess);
            Assert.False(File.Exists(TestSupport.DesignFile(renamed)));
            Assert.DoesNotContain(renamed, Get<List<string>>("GetWallDesigns.json").ResponseObject);
            Assert.False(Get<WallDesign>("GetActiveWallDesign.json").IsSuccess);
        }

        [Fact]
        public void S2_BackgroundMediaAddSelectRenameEditAndMaximize()
        {
            var name = NewDesignWithDevice(out _);
            // Second starts at 5,5 with size 50 x 40. The steps below select it, rename it to
            // Third, hide it, change its source, set a kept 4:3 ratio and move it to 10,20 with
            // size 80 x 60, and each step must answer true.
            Assert.True(Post<bool>("AddBackgroundMedia/Second.json", new { Name = "Pink", Path = "pink.jpg", Left = 5, Top = 5, Width = 50, Height = 40 }).ResponseObject);
            Assert.True(Put<bool>("SelectBackgroundMedia/Second.json", new object()).ResponseObject);
            Assert.True(Put<bool>("RenameBackgroundMedia/Second/Third.json", new object()).ResponseObject);
            Assert.True(Put<bool>("SetBackgroundMediaVisibility/Third/" + false.ToJson() + ".json", new object()).ResponseObject);
            Assert.True(Put<bool>("SetBackgroundMediaSource/Third.json", new SourceMediaBase("Default_Source", "default_input.jpg")).ResponseObject);
            Assert.True(Put<bool>("SetBackgroundMediaAspectRatioInfo/Third.json", new AspectRatioInfo { RatioX = 4, RatioY = 3, KeepAspectRatio = true }).ResponseObject);
            Assert.True(Put<bool>("SetBackgroundMediaRectangle/Third.json", new SimpleRectangle(10, 20, 80, 60)).ResponseObject);

            // The design is read back over HTTP, so each step is checked as the service stored it,
            // not as the test sent it.
            var third = Design().GetBackgroundMedia("Third");
            Assert.True(third.IsSelected);
            Assert.False(third.IsVisible);
            Assert.Equal("default_input.jpg", third.SourceMedia.Path);
            Assert.Equal(new[] { 4, 3 }, new[] { third.AspectRatioInfo.RatioX, third.AspectRatioInfo.RatioY });
            Assert.Equal(new[] { 10.0, 20, 80, 60 }, new[] { third.MediaRect.Left, third.MediaRect.Top, third.MediaRect.Width, third.MediaRect.Height });

            // EditBackgroundMedia takes a whole media object. This one keeps every value set
            // above, with only visibility and source changed back.
            third.IsVisible = true;
            third.SourceMedia = new SourceMediaBase("Pink", "pink.jpg");
            Assert.True(Put<bool>("EditBackgroundMedia.json", third).ResponseObject);
            // Media is the background media from NewDesignWithDevice. The reopened size checked
            // below works out as 2 x 527 mm = 105.4 cm by 2 x 296 mm = 59.2 cm.
            Assert.True(Put<bool>("MaximizeBackgroundMediaSize/Media.json", new object()).ResponseObject);
            Assert.True(Delete<bool>("DeleteBackgroundMedia/Second.json").ResponseObject);

            // pink.jpg only reaches the file through the edit, so finding it means the save has
            // written that state.
            var design = SaveAndReopen(name, "pink.jpg");
            // Only Media and Third remain, in that order.
            Assert.Equal(new[] { "Media", "Third" }, design.BackgroundMedias.Select(m => m.Name));
            Assert.True(design.GetBackgroundMedia("Third").IsVisible);
            Assert.Equal("Pink", design.GetBackgroundMedia("Third").SourceMedia.Name);
            // The selected configuration's 2 x 2 HD monitors (527 x 296 mm each), in centimeters
            Assert.Equal(new[] { 105.4, 59.2 }, new[] { design.GetBackgroundMedia("Media").MediaRect.Width, design.GetBackgroundMedia("Media").MediaRect.Height });
        }

        [Fact]
        public void S3_DevicesAddWithChosenConfigurationsSelectEditAndDelete()
        {
            // first is the device from NewDesignWithDevice, added with the default configurations;
            // second gets only Config 2.
            var name = NewDesignWithDevice(out var first);
            var second = Post<string>("AddDevice/Second.json", new { SelectedDeviceConfigsNames = new List<string> { "Config 2" } }).ResponseObject;
            Assert.True(Put<string>("SelectDevice/" + second + ".json", new object()).IsSuccess);
            // SelectDevice moves the selection from first to second.
            Assert.Equal(second, Design().GetSelectedDevice().Id);

            var device = Get<Device>("GetDevice/" + second + ".json").ResponseObject;
            Assert.Equal("Second", device.Name);
            // A device added with chosen names gets just those configurations, and its single
            // configuration is both selected and applied.
            Assert.Equal("Config 2", device.DeviceConfigList.Single().Name);
            Assert.True(device.DeviceConfigList[0].IsSelected && device.DeviceConfigList[0].IsCurrentlyApplied);
            device.Name = "Renamed";
            // Only the timing name changes here; the size and refresh rate checked below are
            // derived by the service from that timing.
            device.DeviceConfigList[0].OutputConfigList[0].DetailTimingsName = "2560x1440@60";
            Assert.True(Put<string>("EditDevice.json", device).IsSuccess);
            var output = Get<Device>("GetDevice/" + second + ".json").ResponseObject.DeviceConfigList[0].OutputConfigList[0];
            // The output takes the timing's size and refresh rate (59.95 Hz, as a download from the device gives it)
            Assert.Equal(new[] { 2560.0, 1440, 59.95 }, new[] { output.DestinationRectangle.Width, output.DestinationRectangle.Height, output.RefreshRate });

            // Chosen configurations that name no default one add no device
            Assert.Equal("False BadRequest Unable to Add", Outcome(Post<string>("AddDevice/None.json", new { SelectedDeviceConfigsNames = new List<string> { "No such config" } })));

            Assert.True(Delete<string>("DeleteDevice/" + first + ".json").IsSuccess);
            // After DeleteDevice, GetDevice for that id answers with a null object.
            Assert.Null(Get<Device>("GetDevice/" + first + ".json").ResponseObject);
            // "Renamed" is the save marker. After reopening, the Media background media holds
            // exactly one device: the edited second one.
            Assert.Equal("Renamed", SaveAndReopen(name, "Renamed").GetBackgroundMedia("Media").Devices.Single().Name);
        }

        [Fact]
        public void S4_DeviceConfigurationsAddSelectApplyAndDelete()
        {
            // These are the configuration names a device gets when it is added with no chosen
            // list.
            var defaults = Get<List<DeviceConfig>>("GetDefaultDeviceConfigurations.json").ResponseObject.Select(c => c.Name);
            NewDesignWithDevice(out var deviceId);
            // Assert.Equal compares the sequences element by element, so the names must also come
            // in the defaults' order.
            Assert.Equal(defaults, Design().GetDevice(deviceId).DeviceConfigList.Select(c => c.Name));

            // AddDeviceConfiguration answers with the whole device, and the new configuration is
            // last in its list.
            var added = Put<Device>("AddDeviceConfiguration/" + deviceId + ".json", new object()).ResponseObject.DeviceConfigList.Last();
            // Names follow the id plus one; for example, id 3 gives "Config 4".
            Assert.Equal("Config " + (added.Id + 1), added.Name);
            Assert.True(Put<Device>("SelectDeviceConfiguration/" + deviceId + "/" + added.Id + ".json", new object()).ResponseObject.GetDeviceConfig(added.Id).IsSelected);
            Assert.True(Put<Device>("SetDeviceCurrentConfiguration/" + deviceId + "/" + added.Id + ".json", new object()).ResponseObject.GetDeviceConfig(added.Id).IsCurrentlyApplied);
            // Deletes the configuration with id 0, which by now is neither selected nor applied.
            Assert.True(Delete<Device>("DeleteDeviceConfiguration/" + deviceId + "/0.json").IsSuccess);

            var configs = Design().GetDevice(deviceId).DeviceConfigList;
            Assert.Null(configs.FirstOrDefault(c => c.Id == 0));
            // Exactly one configuration, the added one, must be both selected and applied after
            // the switch.
            Assert.Equal(new[] { added.Id }, configs.Where(c => c.IsSelected && c.IsCurrentlyApplied).Select(c => c.Id));
        }

        [Fact]
        public void S5_MonitorAndOutputLayout()
        {
            var name = NewDesignWithDevice(out var deviceId);
            // The monitor of the first output of the first configuration; only its rotation
            // changes before the whole object is sent back.
            var monitor = Design().GetDevice(deviceId).DeviceConfigList[0].OutputConfigList[0].MonitorConfig;
            monitor.Rotation = 90;
            Assert.True(Put<bool>("SetMonitorConfig.json", monitor).ResponseObject);
            // The path segments are device id, configuration 0 and output 1, as the check on
            // outputs[1] after reopening shows.
            Assert.True(Put<bool>("SetMonitorPositionInMm/" + deviceId + "/0/1.json", new { LeftInMm = 600, TopInMm = 10 }).ResponseObject);
            Assert.True(Put<bool>("SetOutputRectangle/" + deviceId + "/0/2.json", new SimpleRectangle(1, 2, 300, 400)).ResponseObject);
            // The list form takes tuples of device id, configuration, output and rectangle; here
            // it sets output 3 only.
            var rectangles = new List<Tuple<string, int, int, SimpleRectangle>> { Tuple.Create(deviceId, 0, 3, new SimpleRectangle(5, 6, 700, 800)) };
            Assert.True(Put<bool>("SetListOfOutputRectangle.json", rectangles).ResponseObject);
            // The arrangement is set after the rectangles, and the checks after reopening expect
            // the rectangles of outputs 2 and 3 to survive it.
            Assert.True(Put<bool>("SetMonitorArrangement/" + deviceId + "/0/" + OutputLayout.LANDSCAPE_4X1 + ".json", new object()).ResponseObject);
            Assert.Equal(OutputLayout.LANDSCAPE_4X1, Design().GetDevice(deviceId).DeviceConfigList[0].OutputLayout);
            // Disables output 3; the boolean goes into the path as its JSON text.
            Assert.True(Put<bool>("SetSelectedOutputState/" + deviceId + "/0/3/" + false.ToJson() + ".json", new object()).ResponseObject);

            // The save counts as done once the file contains "Inactive".
            var outputs = SaveAndReopen(name, "Inactive").GetDevice(deviceId).DeviceConfigList[0].OutputConfigList;
            Assert.Equal(90, outputs[0].MonitorConfig.Rotation);
            Assert.Equal(new[] { 600.0, 10 }, new[] { outputs[1].MonitorConfig.LeftPositionOnWallInMm, outputs[1].MonitorConfig.TopPositionOnWallInMm });
            Assert.Equal(new[] { 1.0, 2, 300, 400 }, new[] { outputs[2].SourceRectangle.Left, outputs[2].SourceRectangle.Top, outputs[2].SourceRectangle.Width, outputs[2].SourceRectangle.Height });
            Assert.Equal(700, outputs[3].SourceRectangle.Width);
            Assert.False(outputs[3].Enabled);
        }

        [Fact]
        public void S6_DiscoveryFindsADeviceAndTellsTheClients()
        {
            var messages = new List<string>();
            // The callback may run on another thread than the test, so the list is only touched
            // under its lock, here and in changes.
            var events = new ServerEventsClient(ServiceHostFixture.BaseUrl, message => { lock (messages) { messages.Add(message); } });
            // Counts only DEVICES_CHANGED messages; other server events are ignored.
            Func<int> changes = () => { lock (messages) { return messages.Count(m => m == ServerEventMessages.DEVICES_CHANGED); } };
            var found = StartStandIn("127.0.0.31");
            var serial = found.Options.SerialNumber;
            // Device jobs answer Forbidden without an open design, as the Forbidden test shows, so
            // a design is opened first.
            NewDesign(TestSupport.UniqueName("Service"), DesignMode.SingleView);
            // The event client starts only after the design exists. Its Stop is queued last, so
            // Dispose runs it first.
            events.Start();
            cleanups.Add(events.Stop);

            Discover(serial);
            // Looks the device up by its address alone and expects the same serial number that
            // discovery found.
            Assert.Equal(serial, Get<DeviceInfo>("SearchNetworkDeviceByIpAddress/127.0.0.31.json").ResponseObject.SerialNumber);
            var info = Get<DeviceInfo>("GetDeviceInfo/" + serial + ".json").ResponseObject;
            Assert.Equal(found.Options.MacAddress, info.NetworkInformation.MacAddress);
            Assert.Equal(4, info.Outputs.Count);

            // Counted before the refresh, so only a DEVICES_CHANGED event that arrives after it
            // ends the wait.
            var before = changes();
            // The path flag is false written as JSON; afterwards the device must still be listed
            // at the same address.
            Assert.True(Get<string>("RefreshNetworkDevices/" + false.ToJson() + ".json").IsSuccess);
            Assert.Equal("127.0.0.31", NetworkDevice(serial).NetworkInformation.IPAddress);
            TestSupport.WaitFor(() => changes() > before);
        }

        [Fact]
        public void S7_UploadsTheDesignToTheDevice()
        {
            NewDesignWithDevice(out var deviceId);
            // Makes sure the fixture's device is in the device list, where the upload looks it up
            // by serial.
            var serial = KnownDevice();
            Http.Send(new HttpRequestMessage(HttpMethod.Put, device.BaseUrl + "Device/3/Presets") { Content = new StringContent("[]") }).EnsureSuccessStatusCode();

            // Associates the design device with the serial and sends only the device
            // configurations.
            Assert.Equal("Upload Successful", Upload(deviceId, serial, DeviceOptionsToUploadFlag.DEVICE_DEVICE_CONFIG).ResponseObject);

            // Each configuration must arrive as a preset of the same name, in the same order.
            Assert.Equal(Design().GetDevice(deviceId).DeviceConfigList.Select(c => c.Name), device.Read<List<string>>("PresetNames"));
            Assert.Equal(4, device.Read<Json.Preset>("Preset/" + ConfigName).OutputConfig.Count);
            // Output 1 of the uploaded preset must have its source rectangle start at x = 1920.
            Assert.Equal(1920, device.Read<Json.Preset>("Preset/" + ConfigName).OutputConfig[1].Source.Left);
            // The applied configuration, Config 1, must be the preset the device reports as
            // current.
            Assert.Equal(ConfigName, device.Read<Json.CurrentPresetName>("CurrentPreset").CurrentPreset);
        }

        [Fact]
        public void S8_DownloadsTheDeviceConfiguration()
        {
            NewDesignWithDevice(out var deviceId);
            var serial = KnownDevice();
            // The upload comes first, so the device holds presets that match the design.
            Assert.True(Upload(deviceId, serial, DeviceOptionsToUploadFlag.DEVICE_DEVICE_CONFIG).IsSuccess);

            var downloaded = Put<Device>("DownloadDevice/" + deviceId + "/" + serial + ".json", new object()).ResponseObject;
            Assert.Equal(Design().GetDevice(deviceId).DeviceConfigList.Select(c => c.Name), downloaded.DeviceConfigList.Select(c => c.Name));
            Assert.True(downloaded.DeviceConfigList[0].IsCurrentlyApplied);
            // The 1920 left edge uploaded for output 1 must come back unchanged.
            Assert.Equal(1920, downloaded.DeviceConfigList[0].OutputConfigList[1].SourceRectangle.Left);
            Assert.NotNull(downloaded.DeviceConfigList[0].DeviceConfigMediaInfo);
            // Reads the current configuration straight from the device by serial, with no design
            // device id.
            Assert.Equal(ConfigName, Get<DeviceConfig>("GetCurrentDeviceConfiguration/" + serial + ".json").ResponseObject.Name);
        }

        [Fact]
        public void S9_LiveBezelAndPhysicalDeviceConfiguration()
        {
            NewDesignWithDevice(out var deviceId);
            var serial = KnownDevice();
            Assert.True(Upload(deviceId, serial, DeviceOptionsToUploadFlag.DEVICE_DEVICE_CONFIG).IsSuccess);

            // Bezel sizes for output 2 of Config 1, with rotation 0.
            var bezel = new { Left = 1, Top = 2, Right = 3, Bottom = 4, DeviceConfigName = ConfigName, OutputIndex = 2, OutputRotation = 0 };
            Assert.True(Put<string>("LiveModeSetBezel/" + serial + ".json", bezel).IsSuccess);
            // Reads the bezel back from the device's preset, picking the output by its index.
            var set = device.Read<Json.Preset>("Preset/" + ConfigName).OutputConfig.Single(o => o.OutputIndex == 2).Bezel;
            Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { set.Left, set.Top, set.Right, set.Bottom });

            // Query values are escaped because ConfigName holds a space. The unlinked list is JSON
            // with one flag for each of the device's four outputs.
            var physical = Get<DeviceConfig>("GetPhysicalDeviceConfiguration/" + deviceId + "/" + serial + ".json?DeviceConfigurationName=" + Uri.EscapeDataString(ConfigName)
                                             + "&WasOutputUnlinkedList=" + Uri.EscapeDataString(new List<bool> { false, false, false, false }.ToJson())).ResponseObject;
            Assert.Equal(ConfigName, physical.Name);
            // 0x336699 is 3368601 in decimal; after the set, the device's preset must carry this
            // value.
            physical.BackgroundColor = 0x336699;
            // Maps the design device id to the serial. It is sent in ServiceStack's JSV text
            // format, while the other lists in queries go as JSON.
            var association = new Dictionary<string, string> { { deviceId, serial } };
            Assert.True(Put<bool>("SetPhysicalDeviceConfiguration/" + serial + ".json?DeviceConfigurationName=" + Uri.EscapeDataString(physical.Name)
                                  + "&DeviceAssociation=" + Uri.EscapeDataString(association.ToJsv()), physical).ResponseObject);
            Assert.Equal(0x336699, device.Read<Json.Preset>("Preset/" + ConfigName).BackgroundColor);
        }

        [Fact]
        public void S10_LocateAndButtonLockWithTheirStatus()
        {
            NewDesign(TestSupport.UniqueName("Service"), DesignMode.SingleView);
            var serial = KnownDevice();
            // Both jobs take only the serial. The device's own state and the service's status
            // routes must then agree.
            Assert.True(Put<string>("StartLocateDevice/" + serial + ".json", new object()).IsSuccess);
            Assert.True(Put<string>("LockDeviceButtons/" + serial + ".json", new object()).IsSuccess);
            Assert.True(device.Read<Json.DeviceLocatingStatus>("Locate").Locating);
            Assert.True(device.Read<Json.DeviceButtonsLockStatus>("ButtonLock").ButtonsLocked);
            // The status routes answer a nullable bool, which is compared with true and false
            // directly.
            Assert.True(Get<bool?>("GetDeviceLocateStatus/" + serial + ".json").ResponseObject);
            Assert.True(Get<bool?>("GetDeviceButtonsLockStatus/" + serial + ".json").ResponseObject);

            // Stopping and unlocking use DELETE on their own routes.
            Assert.True(Delete<string>("StopLocateDevice/" + serial + ".json").IsSuccess);
            Assert.True(Delete<string>("UnlockDeviceButtons/" + serial + ".json").IsSuccess);
            Assert.False(device.Read<Json.DeviceLocatingStatus>("Locate").Locating);
            Assert.False(device.Read<Json.DeviceButtonsLockStatus>("ButtonLock").ButtonsLocked);
            Assert.False(Get<bool?>("GetDeviceLocateStatus/" + serial + ".json").ResponseObject);
            Assert.False(Get<bool?>("GetDeviceButtonsLockStatus/" + serial + ".json").ResponseObject);
        }

        [Fact]
        public void S11_LiveInputSourceAndDisplayInfo()
        {
            NewDesign(TestSupport.UniqueName("Service"), DesignMode.SingleView);
            var serial = KnownDevice();
            // The device must then report the Id as its current selection, and the service's
            // device list must show the same Id.
            Assert.True(Put<string>("SetDeviceCurrentInputSource/" + serial + ".json", new InputSourceItem { Id = "2", Description = "HDMI 2" }).IsSuccess);
            Assert.Equal("2", device.Read<Json.InputSourcesInfo>("InputSources").CurrentSelection);
            Assert.Equal("2", NetworkDevice(serial).InputSourcesInfo.CurrentSource.Id);

            // Show and hide are separate PUT routes, and each is checked on the device right after
            // it runs.
            Assert.True(Put<string>("DeviceShowDisplayInfo/" + serial + ".json", new object()).IsSuccess);
            Assert.True(device.Read<Json.DeviceDisplayInfoShowingStatus>("DisplayInfo").DisplayInfo);
            Assert.True(Put<string>("DeviceHideDisplayInfo/" + serial + ".json", new object()).IsSuccess);
            Assert.False(device.Read<Json.DeviceDisplayInfoShowingStatus>("DisplayInfo").DisplayInfo);
        }

        [Fact]
        public void S12_DeviceNetworkSettingsGoToTheDesignAndTheDevice()
        {
            var name = NewDesignWithDevice(out var deviceId);
            var serial = KnownDevice();
            // Positional values: the device's own address, the mask, a DNS server as the sixth
            // argument and a gateway as the eighth, as the checks below expect. Both booleans are
            // false.
            var network = new NetworkConfig(string.Empty, false, device.Options.Address, "255.255.255.0", false, "127.0.0.53", string.Empty, "127.0.0.1");
            // Stores the settings on the design device. The file must then be rewritten with no
            // SaveWallDesign call, which WaitForSaved waits for.
            Assert.True(Put<bool>("SetDeviceNetworkConfig/" + deviceId + ".json", network).ResponseObject);
            Assert.Equal("255.255.255.0", Design().GetDevice(deviceId).Network.SubnetMask);
            WaitForSaved(name, "255.255.255.0");

            // Only the network flag is sent this time; the device's Config resource must then show
            // DHCP off and the values as sent.
            Assert.True(Upload(deviceId, serial, DeviceOptionsToUploadFlag.DEVICE_NETWORK_CONFIG).IsSuccess);
            var config = device.Read<Json.Config>("Config");
            Assert.False(config.DHCP);
            Assert.Equal(new[] { "255.255.255.0", "127.0.0.1", "127.0.0.53" }, new[] { config.SubnetMask, config.Gateway, config.DNS });
        }

        [Fact]
        public void S13_MonitorDatabaseAndWhereAMonitorIsUsed()
        {
            // A manufacturer unique to this run, so its monitors can be found by name in the
            // shared database.
            var manufacturer = TestSupport.UniqueName("Maker");
            var monitor = new MonitorInfo(manufacturer, "M1", 600, 340, 5, 5, 5, 5, 1920, 1080, 60, 610, 350, 92, 16, 9, 690);
            // Made the default again by the cleanup and again before the delete below.
            var defaultMonitor = new MonitorInfo { Manufacturer = "Generic", Model = "Default HD" };
            // Before any change, the default monitor carries DEFAULT_MONITOR_ID.
            Assert.Equal(Constants.DEFAULT_MONITOR_ID, Get<MonitorInfo>("GetDefaultMonitorInfo.json").ResponseObject.Id);
            Assert.True(Post<List<MonitorInfo>>("AddMonitorInfo.json", monitor).IsSuccess);
            Assert.Contains(Get<List<MonitorInfo>>("GetMonitorDB.json").ResponseObject, m => m.Id == monitor.Id);
            // Made the default before the design is created, so the new device's outputs use this
            // monitor.
            Assert.True(Put<bool>("SetDefaultMonitorInfo.json", monitor).ResponseObject);
            // Registered right after the change, so the shared default is restored even if a later
            // assertion fails.
            cleanups.Add(() => Put<bool>("SetDefaultMonitorInfo.json", defaultMonitor));
            Assert.Equal(monitor.Id, Get<MonitorInfo>("GetDefaultMonitorInfo.json").ResponseObject.Id);

            var name = NewDesignWithDevice(out var deviceId);
            // The device id is the marker; once the design is saved, it counts among the designs
            // using the monitor.
            SaveAndReopen(name, deviceId);
            var uses = Get<List<MonitorInDesignContext>>("GetMonitorInDesignContextList.json?MonitorId=" + Uri.EscapeDataString(monitor.Id)).ResponseObject;
            // One use per output of every configuration of the device. Uses from other designs are
            // filtered out by design name and device id.
            Assert.Equal(Design().GetDevice(deviceId).DeviceConfigList.Sum(c => c.OutputConfigList.Count), uses.Count(u => u.DesignName == name && u.DeviceId == deviceId));

            // Copies the stored monitor and changes its model and case width; the MonitorId query
            // names the entry to replace.
            var edited = new MonitorInfo(monitor) { Model = "M2", CaseWidthInMm = 620 };
            Assert.True(Put<List<MonitorInfo>>("EditMonitorInfo.json?MonitorId=" + Uri.EscapeDataString(monitor.Id), edited).IsSuccess);
            Assert.True(Put<bool>("RenameMonitorManufacturer.json", new { OldMonitorManufacturer = manufacturer, NewMonitorManufacturer = manufacturer + "X" }).ResponseObject);
            // Exactly one entry carries the renamed manufacturer, and it must hold both the edit
            // and the rename.
            var stored = Get<List<MonitorInfo>>("GetMonitorDB.json").ResponseObject.Single(m => m.Manufacturer == manufacturer + "X");
            Assert.Equal("M2 620", stored.Model + " " + stored.CaseWidthInMm);
            // The open design must follow the database: its first output refers to the stored
            // monitor's current id.
            Assert.Equal(stored.Id, Design().GetDevice(deviceId).DeviceConfigList[0].OutputConfigList[0].MonitorConfig.MonitorInfo.Id);

            // With no design open, the saved designs that use a monitor follow its edit
            Assert.True(Post<string>("CloseWallDesign.json", new object()).IsSuccess);
            // The edit is made with no design open. WaitForSaved then waits for the file's JSON to
            // show the new width.
            Assert.True(Put<List<MonitorInfo>>("EditMonitorInfo.json?MonitorId=" + Uri.EscapeDataString(stored.Id), new MonitorInfo(stored) { CaseWidthInMm = 630 }).IsSuccess);
            WaitForSaved(name, "\"CaseWidthInMm\":630");
            // Reopened, so the checks after the delete run against an open design.
            Assert.True(Post<WallDesign>("OpenWallDesign/" + name + ".json", new object()).IsSuccess);

            // A deleted monitor gives way to the default one in the designs
            Assert.True(Put<bool>("SetDefaultMonitorInfo.json", defaultMonitor).ResponseObject);
            // The id list goes into the query string as escaped JSON.
            Assert.True(Delete<List<MonitorInfo>>("DeleteMonitorInfoList.json?MonitorIdList=" + Uri.EscapeDataString(new List<string> { stored.Id }.ToJson())).IsSuccess);
            Assert.DoesNotContain(Get<List<MonitorInfo>>("GetMonitorDB.json").ResponseObject, m => m.Id == stored.Id);
            Assert.Equal(Constants.DEFAULT_MONITOR_ID, Design().GetDevice(deviceId).DeviceConfigList[0].OutputConfigList[0].MonitorConfig.MonitorInfo.Id);
        }

        [Fact]
        public void S14_InputSettingsAddRenameEditAndDelete()
        {
            var name = TestSupport.UniqueName("In");
            // PWStatus is checked instead of the bool result; the setting is 1920 x 1080 with no
            // EDID entries.
            Assert.Equal(PowerWallStatus.Success, Post<bool>("AddInputSetting.json", new InputSetting(name, 1920, 1080, 60000, true, false, new List<EdidInfo>())).PWStatus);
            Assert.Contains(Get<List<InputSetting>>("GetInputSettings.json").ResponseObject, s => s.FriendlyName == name);
            // Renamed to name + R, then edited under that name, and the edit itself renames it to
            // name + E.
            Assert.Equal(PowerWallStatus.Success, Put<bool>("RenameInputSetting.json", new { OldInputSettingName = name, NewInputSettingName = name + "R" }).PWStatus);

            var edited = new InputSetting(name + "E", 2560, 1440, 60000, false, false, new List<EdidInfo>());
            Assert.Equal(PowerWallStatus.Success, Put<bool>("EditInputSettingInfo.json?OriginalInputSettingName=" + Uri.EscapeDataString(name + "R"), edited).PWStatus);
            // Collects every setting starting with the name; Single below proves the rename and
            // edit replaced the entry instead of adding one.
            var stored = Get<List<InputSetting>>("GetInputSettings.json").ResponseObject.Where(s => s.FriendlyName.StartsWith(name)).ToList();
            Assert.Equal(name + "E 2560", stored.Single().FriendlyName + " " + stored[0].RefInputWidth);

            // Deletion takes the list of settings in the body of a POST.
            Assert.Equal(PowerWallStatus.Success, Post<bool>("DeleteInputSetting.json", stored).PWStatus);
            Assert.DoesNotContain(Get<List<InputSetting>>("GetInputSettings.json").ResponseObject, s => s.FriendlyName.StartsWith(name));
        }

        [Fact]
        public void S15_OutputSettingsAndTimingsAddRenameEditAndDelete()
        {
            var name = TestSupport.UniqueName("Out");
            // A built-in timing name that must be present before anything is added.
            Assert.Contains("1920x1080@60", Get<List<string>>("GetOutputDetailTimingsNames.json").ResponseObject);
            var setting = new OutputSetting(name, 1920, 1080, 60000, false, 1920, 1080, 148500, 88, 44, 148, 4, 5, 36, 1, 1);
            Assert.Equal(PowerWallStatus.Success, Post<bool>("AddOutputSetting.json", setting).PWStatus);
            // An added output setting appears among the timing names under its friendly name.
            Assert.Contains(name, Get<List<string>>("GetOutputDetailTimingsNames.json").ResponseObject);
            Assert.Equal(PowerWallStatus.Success, Put<bool>("RenameOutputSetting.json", new { OldOutputSettingName = name, NewOutputSettingName = name + "R" }).PWStatus);

            var edited = new OutputSetting(name + "E", 2560, 1440, 60000, false, 2560, 1440, 241500, 48, 32, 80, 3, 5, 33, 1, 0);
            Assert.Equal(PowerWallStatus.Success, Put<bool>("EditOutputSettingInfo.json?OriginalOutputSettingName=" + Uri.EscapeDataString(name + "R"), edited).PWStatus);
            var stored = Get<List<OutputSetting>>("GetOutputDetailTimings.json").ResponseObject.Where(s => s.FriendlyName.StartsWith(name)).ToList();
            // Single proves one entry is left, and the pixel clock shows the edited values were
            // stored.
            Assert.Equal(name + "E 241500", stored.Single().FriendlyName + " " + stored[0].PixelClock_kHz);

            Assert.Equal(PowerWallStatus.Success, Post<bool>("DeleteOutputSetting.json", stored).PWStatus);
            // Checked through the same name list the setting first appeared in.
            Assert.DoesNotContain(Get<List<string>>("GetOutputDetailTimingsNames.json").ResponseObject, n => n.StartsWith(name));
        }

        [Fact]
        public void S16_SourceMediaCatalogue()
        {
            // The pink.jpg entry that S2 uses as a source must be in the catalogue.
            Assert.Contains(Get<List<SourceMediaBase>>("GetSourcesMedia.json").ResponseObject, s => s.Name == "Pink" && s.Path == "pink.jpg");
        }

        [Fact]
        public void S17_ServiceCheck()
        {
            // This answer is not wrapped in MyResponse, so the client is called directly instead
            // of through Get<T>.
            Assert.Equal("Unit Testing", client.Get<string>("UnitTest.json"));
        }

        [Fact]
        public void WithoutAnOpenDesignTheServicesAnswerForbidden()
        {
            // Makes sure no design is open; the answer of this call is not checked.
            Post<string>("CloseWallDesign.json", new object());

            // Covers design, media, device, device list and device info routes, each answer turned
            // into its Outcome text.
            var answers = new[]
            {
                Outcome(Get<WallDesign>("GetActiveWallDesign.json")),
                Outcome(Post<string>("SaveWallDesign.json", new object())),
                Outcome(Post<bool>("AddBackgroundMedia/Media.json", new { Name = "Pink", Path = "pink.jpg", Width = 10, Height = 10 })),
                Outcome(Post<string>("AddDevice/Device.json", new object())),
                Outcome(Get<NetworkDevices>("GetNetworkDevices.json")),
                Outcome(Get<DeviceInfo>("GetDeviceInfo/" + device.Options.SerialNumber + ".json")),
            };

            // Only the success flag and status code are compared, not the error texts.
            Assert.All(answers, answer => Assert.StartsWith("False Forbidden", answer));
        }

        [Fact]
        public void AnUnknownDeviceIsNotFoundAndAFailedUploadNamesIt()
        {
            NewDesignWithDevice(out var deviceId);

            // An unknown serial gives Forbidden with Resource Not found, for both info and
            // download.
            Assert.Equal("False Forbidden Resource Not found", Outcome(Get<DeviceInfo>("GetDeviceInfo/UNKNOWN.json")));
            Assert.Equal("False Forbidden Resource Not found", Outcome(Put<Device>("DownloadDevice/" + deviceId + "/UNKNOWN.json", new object())));
            // The client takes the serial number of the device that failed from the end of the error text
            Assert.Equal("False Forbidden Unable to Apply configuration on device UNKNOWN", Outcome(Upload(deviceId, "UNKNOWN", DeviceOptionsToUploadFlag.DEVICE_DEVICE_CONFIG)));
        }

        [Fact]
        public void ADeviceThatStopsAnsweringFailsItsJobs()
        {
            NewDesignWithDevice(out var deviceId);
            // Stopped right after discovery, so the service still lists the device but gets no
            // answer from it.
            var silent = StartStandIn("127.0.0.37");
            var serial = silent.Options.SerialNumber;
            Discover(serial);
            silent.Stop();

            // Each job reports the failure in its own way: info as Forbidden, locate as
            // InternalServerError, and upload as Forbidden with the serial at the end.
            Assert.Equal("False Forbidden Unknown error", Outcome(Get<DeviceInfo>("GetDeviceInfo/" + serial + ".json")));
            Assert.Equal("False InternalServerError Unable to start locate device", Outcome(Put<string>("StartLocateDevice/" + serial + ".json", new object())));
            Assert.Equal("False Forbidden Unable to Apply configuration on device " + serial, Outcome(Upload(deviceId, serial, DeviceOptionsToUploadFlag.DEVICE_DEVICE_CONFIG)));
        }

        /// <summary>
        /// Flattens an answer into one comparable string, e.g. "False Forbidden Resource Not
        /// found". The bool prints as True or False and the status code as its enum name.
        /// </summary>
        private static string Outcome<T>(MyResponse<T> answer) => answer.IsSuccess + " " + answer.ErrorCode + " " + answer.ErrorText;

        /// <summary>
        /// The four wrappers send the relative route with the client's verb and read the answer as
        /// MyResponse&lt;T&gt;.
        /// </summary>
        private MyResponse<T> Get<T>(string url) => client.Get<MyResponse<T>>(url);

        private MyResponse<T> Post<T>(string url, object body) => client.Post<MyResponse<T>>(url, body);

        private MyResponse<T> Put<T>(string url, object body) => client.Put<MyResponse<T>>(url, body);

        private MyResponse<T> Delete<T>(string url) => client.Delete<MyResponse<T>>(url);

        // As the client's NewDesign sends it: name and mode in the path, the physical wall in the body; deleted when the test ends
        private string NewDesign(string name, DesignMode mode)
        {
            // Name and mode go into the path, the mode as its JSON text; the body is a 300 x 200
            // cm wall as JSON text.
            var created = Post<string>("NewWallDesign/" + name + "/" + mode.ToJson() + ".json", new PhysicalWall(300, 200, UnitMeasurement.Centimeter).ToJson());
            // If creation fails, ErrorText becomes the failure message.
            Assert.True(created.IsSuccess, created.ErrorText);
            // Waits for the file written on creation, which contains the design name.
            WaitForSaved(name, name);
            cleanups.Add(() =>
            {
                // Skipped when the file is already gone, as after S1 renames and then deletes its
                // design.
                if (File.Exists(TestSupport.DesignFile(name)))
                {
                    // Lets any pending write settle before the design is deleted.
                    WaitForSaved(name, name);
                    Assert.True(Delete<string>("DeleteWallDesign/" + name + ".json").IsSuccess);
                }
            });
            return name;
        }

        // A single-view design with one selected background media "Media" and one selected device with the default configurations
        private string NewDesignWithDevice(out string deviceId)
        {
            var name = NewDesign(TestSupport.UniqueName("Service"), DesignMode.SingleView);
            // Media covers 192 x 108 at the origin with the default source and becomes the
            // selected media, which S3 shows holding the added device.
            Assert.True(Post<bool>("AddBackgroundMedia/Media.json", new { Name = "Default_Source", Path = "default_input.jpg", Left = 0, Top = 0, Width = 192, Height = 108 }).ResponseObject);
            Assert.True(Put<bool>("SelectBackgroundMedia/Media.json", new object()).ResponseObject);
            // A null list of configuration names gives the device the default configurations, as
            // S4 checks.
            deviceId = Post<string>("AddDevice/Device.json", new { SelectedDeviceConfigsNames = (List<string>)null }).ResponseObject;
            Assert.True(Put<string>("SelectDevice/" + deviceId + ".json", new object()).IsSuccess);
            return name;
        }

        private WallDesign Design()
        {
            // Fails the test with the service's error text when no design is open.
            var design = Get<WallDesign>("GetActiveWallDesign.json");
            Assert.True(design.IsSuccess, design.ErrorText);
            return design.ResponseObject;
        }

        // Saves, closes and opens the design again: what the services stored in it must load back
        private WallDesign SaveAndReopen(string name, string marker)
        {
            Assert.True(Post<string>("SaveWallDesign.json", new object()).IsSuccess);
            // The marker must be something the latest changes put into the file, so the wait ends
            // only after they are written.
            WaitForSaved(name, marker);
            Assert.True(Post<string>("CloseWallDesign.json", new object()).IsSuccess);
            var opened = Post<WallDesign>("OpenWallDesign/" + name + ".json", new object());
            Assert.True(opened.IsSuccess, opened.ErrorText);
            return opened.ResponseObject;
        }

        // Saves return before the file is written, one after the other: wait until the file holds the marker and stays as it is
        private static void WaitForSaved(string name, string marker)
        {
            // The path of the design's saved file, taken from TestSupport.
            var file = TestSupport.DesignFile(name);
            // The text from the previous poll; a poll counts only when it reads that same text
            // again.
            string last = null;
            TestSupport.WaitFor(() =>
            {
                string text = null;
                try
                {
                    // IOException also covers FileNotFoundException and sharing conflicts while
                    // the service is writing.
                    text = File.ReadAllText(file);
                }
                catch (IOException)
                {
                    // Not there yet, or being written
                }
                // Needs two identical reads in a row, the marker, and a closing brace at the end.
                // For example, the first full read returns false and the next identical read
                // returns true.
                var saved = text != null && text == last && text.Contains(marker) && text.TrimEnd().EndsWith("}");
                // Kept for the next poll, including null when the read failed, so a failed read
                // never matches.
                last = text;
                return saved;
            });
        }

        private StandInDevice StartStandIn(string address)
        {
            var standIn = new StandInDevice(new StandInOptions { Address = address });
            standIn.Start();
            // Queued so the device stops when the test ends, whatever its outcome.
            cleanups.Add(standIn.Stop);
            return standIn;
        }

        /// <summary>
        /// Searches the current device list by serial; callers treat null as not listed.
        /// </summary>
        private DeviceInfo NetworkDevice(string serial) => Get<NetworkDevices>("GetNetworkDevices.json").ResponseObject.GetDeviceInfoBySerialNumber(serial);

        // Discovery finds the device; it is stopped again so that the device list stays put
        private void Discover(string serial)
        {
            // Discovery runs only until the serial appears, then stops.
            Assert.True(Get<string>("StartNetworkDevicesDiscovery.json").IsSuccess);
            TestSupport.WaitFor(() => NetworkDevice(serial) != null);
            Assert.True(Get<string>("StopNetworkDevicesDiscovery.json").IsSuccess);
        }

        // The fixture's device in the device list (the device operations need an open design)
        private string KnownDevice()
        {
            // The fixture device outlives single tests, so it is discovered only when it is
            // missing from the list.
            if (NetworkDevice(device.Options.SerialNumber) == null)
            {
                Discover(device.Options.SerialNumber);
            }
            return device.Options.SerialNumber;
        }

        private MyResponse<string> Upload(string deviceId, string serial, DeviceOptionsToUploadFlag options)
        {
            // One association from design device id to serial; OptionsToUpload picks which parts
            // go to the device.
            return Put<string>("UploadDevice.json", new { DeviceAssociation = new Dictionary<string, string> { { deviceId, serial } }, OptionsToUpload = options });
        }
    }
}
