using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DeviceStandIn;
using MinoVan;
using SelraVio;
using SelraVio.JsonObjects;
using Xunit;

namespace Powerwall.Tests
{
    /// <summary>A running stand-in device and the state it keeps, read over its own HTTP API.</summary>
    public sealed class RunningStandIn : IDisposable
    {
        /// <summary>
        /// Owned by this wrapper: Dispose stops it, so a test that disposes the wrapper takes the
        /// device off its address.
        /// </summary>
        private readonly StandInDevice device;

        public RunningStandIn(string address)
        {
            device = new StandInDevice(new StandInOptions { Address = address });
            // Started before the constructor returns, so a test can search the address straight
            // away.
            device.Start();
        }

        public string Address { get { return device.Options.Address; } }

        public string SerialNumber { get { return device.Options.SerialNumber; } }

        /// <summary>
        /// Gives the raw answer of a route, for comparing a whole answer before and after a job
        /// (the Presets check); Read below gives typed fields.
        /// </summary>
        public string Text(string route)
        {
            return device.Text(route);
        }

        public T Read<T>(string route)
        {
            return device.Read<T>(route);
        }

        /// <summary>
        /// The discovery test calls this twice: once to make the device go, and again in its
        /// finally block.
        /// </summary>
        public void Dispose()
        {
            device.Stop();
        }
    }

    /// <summary>
    /// One stand-in for the jobs that talk to a known device. Searching an address restarts discovery, which then reports the
    /// device again (it leaves the device list and comes back): wait for that, then stop discovery so that the list stays put.
    /// </summary>
    public sealed class KnownDeviceFixture : IDisposable
    {
        /// <summary>
        /// The order matters. The search by address comes first, then the wait until discovery
        /// lists the address and the serial number resolves (limit 10), and only then is discovery
        /// stopped, so the list is frozen with the device in it.
        /// </summary>
        public KnownDeviceFixture()
        {
            Device = new RunningStandIn("127.0.0.21");
            var session = Session.SessionInstance;
            try
            {
                Info = session.GetDeviceInfoByIpAddress(Device.Address);
                Assert.NotNull(Info);
                TestSupport.WaitFor(() => session.UpnpDevices.ToList().Exists(n => n.IPAddress == Device.Address)
                                               && session.GetDeviceInfoBySerialNumber(Device.SerialNumber) != null, 10);
                // The job tests look the device up by serial number later, so it must not drop out
                // of the list while they run.
                session.StopDevicesDiscovery();
            }
            catch (Exception)
            {
                Device.Dispose();
                throw;
            }
        }

        public RunningStandIn Device { get; }

        public DeviceInfo Info { get; }

        public void Dispose()
        {
            Device.Dispose();
        }
    }

    public class DeviceSearchTests
    {
        private readonly Session session = Session.SessionInstance;

        [Fact]
        public void FindsADeviceByItsIpAddress()
        {
            using (var device = new RunningStandIn("127.0.0.22"))
            {
                var info = session.GetDeviceInfoByIpAddress(device.Address);

                Assert.Equal(device.SerialNumber, info.SerialNumber);
                Assert.Equal(Constants.MANUFACTURER_NAME_DEFAULT, info.BoardInformation.Manufacturer);
                Assert.Equal(4, info.Outputs.Count);
                Assert.Equal(2, info.InputSourcesInfo.Sources.Count);
                Assert.Equal(device.Read<Config>("Config").MacAddress, info.NetworkInformation.MacAddress);
                // Assert.Same checks that a found device is cached: the lookups by serial number
                // and by address give back the very object the first search returned.
                Assert.Same(info, session.GetDeviceInfoBySerialNumber(device.SerialNumber));
                Assert.Same(info, session.GetDeviceInfoByIpAddress(device.Address));
            }
        }

        [Fact]
        public async Task DiscoveryFindsADeviceAndSeesItGo()
        {
            // The discovery callback bumps this with Interlocked, so each increment is atomic
            // while the test reads the count.
            int calls = 0;
            var device = new RunningStandIn("127.0.0.23");
            try
            {
                // Stopped first so that the start below begins a fresh discovery, whatever state
                // the fixture or an earlier test left it in.
                session.StopDevicesDiscovery();
                await session.StartDeviceDiscoveryAsync(() => Interlocked.Increment(ref calls));

                TestSupport.WaitFor(() => session.GetNetworkDevices().GetDeviceInfoByIpAddress(device.Address) != null);
                Assert.Equal(device.SerialNumber, session.GetNetworkDevices().GetDeviceInfoByIpAddress(device.Address).SerialNumber);
                Assert.True(calls > 0);

                device.Dispose();
                int callsBefore = calls;
                TestSupport.WaitFor(() => session.GetNetworkDevices().GetDeviceInfoBySerialNumber(device.SerialNumber) == null, 15);
                Assert.True(calls > callsBefore);
            }
            finally
            {
                // Covers a failure before the earlier Dispose. Discovery is stopped as well, so it
                // does not keep running after this test.
                device.Dispose();
                session.StopDevicesDiscovery();
            }
        }

        [Fact]
        public void ADeviceThatDoesNotAnswerIsNotFoundAndItsJobsFail()
        {
            var silent = new DeviceInfo { SerialNumber = "SILENT", NetworkInformation = new NetworkInfo("127.0.0.29", "") };

            Assert.Null(session.GetDeviceInfoByIpAddress("127.0.0.29"));
            Assert.Null(session.GetNetworkDevices().GetDeviceInfoByIpAddress("127.0.0.29"));
            // Both jobs fail without an answer: locate gives false, and its status gives null
            // rather than false.
            Assert.False(session.StartLocateDevice(silent));
            Assert.Null(session.GetDeviceLocateStatus(silent));
        }
    }

    /// <summary>
    /// All tests here act on one shared device. A test that turns a device state on, such as locate
    /// or the button lock, turns it off again before it ends.
    /// </summary>
    public class DeviceJobTests : IClassFixture<KnownDeviceFixture>
    {
        private const string ConfigName = "Config 1";
        private readonly Session session = Session.SessionInstance;
        private readonly RunningStandIn device;
        private readonly DeviceInfo info;

        public DeviceJobTests(KnownDeviceFixture fixture)
        {
            device = fixture.Device;
            info = fixture.Info;
        }

        [Fact]
        public void UploadsTheDesignAndDownloadsItBackIntoTheDesign()
        {
            var name = NewDesignWithDevice(out var designDevice);
            try
            {
                Assert.True(Upload(designDevice, DeviceOptionsToUploadFlag.DEVICE_DEVICE_CONFIG));

                // The values expected below come from the default configurations after upload: 4
                // outputs, a 3840-wide reference input, and output 1 taking its source from x =
                // 1920.
                var preset = device.Read<Preset>("Preset/" + ConfigName);
                Assert.Equal(4, preset.OutputConfig.Count);
                Assert.Equal(3840, preset.RefInputMode.RefInputWidth);
                Assert.Equal(1920, preset.OutputConfig[1].Source.Left);
                Assert.Equal(ConfigName, device.Read<CurrentPresetName>("CurrentPreset").CurrentPreset);

                // A download replaces the design's device with a new object, named after the
                // serial number, that keeps the same Id. The download is checked against the
                // values just uploaded.
                Assert.True(session.DownloadAndSaveDeviceConfiguration(designDevice, info));
                var downloaded = session.Design.GetDevice(designDevice.Id);
                Assert.NotSame(designDevice, downloaded);
                Assert.Equal(device.SerialNumber, downloaded.Name);
                Assert.Equal(designDevice.DeviceConfigList.Count, downloaded.DeviceConfigList.Count);
                Assert.Equal(ConfigName, downloaded.DeviceConfigList[0].Name);
                Assert.True(downloaded.DeviceConfigList[0].IsCurrentlyApplied);
                Assert.Equal(1920, downloaded.DeviceConfigList[0].OutputConfigList[1].SourceRectangle.Left);
                Assert.NotNull(downloaded.DeviceConfigList[0].DeviceConfigMediaInfo);
            }
            finally
            {
                DeleteDesign(name);
            }
        }

        [Fact]
        public void CurrentAndPhysicalDeviceConfigurationGetAndSet()
        {
            var name = NewDesignWithDevice(out var designDevice);
            try
            {
                Assert.True(Upload(designDevice, DeviceOptionsToUploadFlag.DEVICE_DEVICE_CONFIG));
                Assert.Equal(ConfigName, session.GetCurrentDeviceConfiguration(info).Name);

                // One false per output of the first configuration, so the list is as long as that
                // configuration's output list.
                var physical = session.GetPhysicalDeviceConfiguration(info, ConfigName, designDevice, designDevice.DeviceConfigList[0].OutputConfigList.Select(o => false).ToList());
                Assert.Equal(ConfigName, physical.Name);
                Assert.True(physical.IsCurrentlyApplied);
                Assert.Equal(4, physical.OutputConfigList.Count);

                physical.BackgroundColor = 0x336699;
                Assert.True(session.SetPhysicalDeviceConfiguration(session.Design.GetSelectedBackgroundMedia(), false, info, PixelDensity(), 0, ConfigName, physical));
                Assert.Equal(0x336699, device.Read<Preset>("Preset/" + ConfigName).BackgroundColor);
                Assert.False(session.SetPhysicalDeviceConfiguration(session.Design.GetSelectedBackgroundMedia(), false, info, PixelDensity(), 0, "Missing", physical));
            }
            finally
            {
                DeleteDesign(name);
            }
        }

        [Fact]
        public void LiveBezelTurnsWithTheOutput()
        {
            var name = NewDesignWithDevice(out var designDevice);
            try
            {
                Assert.True(Upload(designDevice, DeviceOptionsToUploadFlag.DEVICE_DEVICE_CONFIG));

                // Output index 2 is turned by 90. The four values 1, 2, 3, 4 come back as left 2,
                // top 3, right 4, bottom 1: each value is shifted by one side.
                Assert.True(session.LiveSetDeviceOutputBezel(1, 2, 3, 4, ConfigName, 2, 90, info));

                var bezel = device.Read<Preset>("Preset/" + ConfigName).OutputConfig.Single(o => o.OutputIndex == 2).Bezel;
                Assert.Equal(new[] { 2, 3, 4, 1 }, new[] { bezel.Left, bezel.Top, bezel.Right, bezel.Bottom });
            }
            finally
            {
                DeleteDesign(name);
            }
        }

        [Fact]
        public void LocateAndButtonLockOnAndOffWithTheirStatus()
        {
            Assert.True(session.StartLocateDevice(info));
            Assert.True(session.GetDeviceLocateStatus(info));
            Assert.True(device.Read<DeviceLocatingStatus>("Locate").Locating);
            Assert.True(session.LockDeviceButtons(info));
            Assert.True(session.GetDeviceButtonsLockStatus(info));
            Assert.True(device.Read<DeviceButtonsLockStatus>("ButtonLock").ButtonsLocked);
            Assert.True(session.GetDeviceInfoBySerialNumber(device.SerialNumber).AreButtonsLocked);

            // Both states are switched off again so that the shared device is left as it was
            // found.
            Assert.True(session.StopLocateDevice(info));
            Assert.False(session.GetDeviceLocateStatus(info));
            Assert.True(session.UnlockDeviceButtons(info));
            Assert.False(session.GetDeviceButtonsLockStatus(info));
            Assert.False(device.Read<DeviceButtonsLockStatus>("ButtonLock").ButtonsLocked);
            Assert.False(session.GetDeviceInfoBySerialNumber(device.SerialNumber).IsLocateStarted);
        }

        [Fact]
        public void LiveInputSourceIsSwitched()
        {
            var source = session.GetDeviceInfoBySerialNumber(device.SerialNumber).InputSourcesInfo.Sources.Single(s => s.Id == "2");

            Assert.True(session.SetLiveDeviceCurrentInputSource(device.SerialNumber, source, out var error), error);

            Assert.Equal("2", device.Read<SelraVio.JsonObjects.InputSourcesInfo>("InputSources").CurrentSelection);
            Assert.Equal("2", session.GetDeviceInfoBySerialNumber(device.SerialNumber).InputSourcesInfo.CurrentSource.Id);
            // An unknown serial number fails, and the error text comes back as "Resource Not
            // found".
            Assert.False(session.SetLiveDeviceCurrentInputSource("UNKNOWN", source, out error));
            Assert.Equal("Resource Not found", error);
        }

        [Fact]
        public void DisplayInfoShowAndHide()
        {
            Assert.True(session.LiveDeviceShowDisplayInfo(device.SerialNumber, out var error), error);
            Assert.True(device.Read<DeviceDisplayInfoShowingStatus>("DisplayInfo").DisplayInfo);
            Assert.True(session.GetDeviceInfoBySerialNumber(device.SerialNumber).IsDisplayInfoShowing);

            Assert.True(session.LiveDeviceHideDisplayInfo(device.SerialNumber, out error), error);
            Assert.False(device.Read<DeviceDisplayInfoShowingStatus>("DisplayInfo").DisplayInfo);
            Assert.False(session.GetDeviceInfoBySerialNumber(device.SerialNumber).IsDisplayInfoShowing);
        }

        [Fact]
        public void DeviceNetworkConfigIsUploadedWithoutThePresets()
        {
            var name = NewDesignWithDevice(out var designDevice);
            try
            {
                // The raw preset list is kept so the final assert can prove that a network-only
                // upload leaves every preset byte-for-byte unchanged.
                var presetsBefore = device.Text("Presets");
                var network = new SelraVio.NetworkConfig(string.Empty, false, device.Address, "255.255.255.0", false, "127.0.0.53", string.Empty, "127.0.0.1");
                Assert.True(session.SetDeviceNetworkConfig(designDevice.Id, network));
                // Waits until the saved design file holds the new mask before uploading.
                TestSupport.WaitFor(() => File.ReadAllText(TestSupport.DesignFile(name)).Contains("255.255.255.0"));

                Assert.True(Upload(designDevice, DeviceOptionsToUploadFlag.DEVICE_NETWORK_CONFIG));

                var config = device.Read<Config>("Config");
                Assert.False(config.DHCP);
                Assert.Equal(new[] { device.Address, "255.255.255.0", "127.0.0.1", "127.0.0.53" }, new[] { config.IpAddress, config.SubnetMask, config.Gateway, config.DNS });
                Assert.Equal(presetsBefore, device.Text("Presets"));
            }
            finally
            {
                DeleteDesign(name);
            }
        }

        // A single-view design with one background media and one device with the default configurations
        private string NewDesignWithDevice(out SelraVio.Device designDevice)
        {
            // The wall is 300 by 200 cm and the background media is 192 by 108. PixelDensity
            // divides the reference input by these, so a 3840-wide reference input gives 3840 /
            // 192 = 20 across.
            var name = TestSupport.UniqueName("Devices");
            Assert.True(session.NewDesign(name, DesignMode.SingleView, new PhysicalWall(300, 200, UnitMeasurement.Centimeter)));
            session.Design.AddBackgroundMedia("Media", new SimpleRectangle(0, 0, 192, 108), new SourceMediaBase());
            session.Design.SelectBackgroundMedia("Media");
            designDevice = session.Design.GetDevice(session.Design.AddDevice("Device", MiscSettingsHelper.GetDefaultDeviceConfigs()));
            return name;
        }

        // SaveDesign returns before the file is written: delete the design once its last save is done
        private void DeleteDesign(string name)
        {
            var file = TestSupport.DesignFile(name);
            // A file that exists and ends in "}" counts as fully written. Deleting earlier could
            // race the pending save, which could write the file back.
            TestSupport.WaitFor(() => File.Exists(file) && File.ReadAllText(file).TrimEnd().EndsWith("}"));
            Assert.True(session.DeleteDesign(name));
            Assert.False(File.Exists(file));
        }

        // The arguments as the service's UploadDevice computes them for the only device of the design
        private bool Upload(SelraVio.Device designDevice, DeviceOptionsToUploadFlag options)
        {
            // The multi-view flag is false here, because NewDesignWithDevice always makes a
            // single-view design.
            return session.UploadDeviceConfiguration(session.Design.GetSelectedBackgroundMedia(), session.Design.DesignMode == DesignMode.MultiViews,
                                                     designDevice, info, PixelDensity(), 0, options);
        }

        private Tuple<double, double> PixelDensity()
        {
            var media = session.Design.GetSelectedBackgroundMedia();
            var input = media.Devices[0].DeviceConfigList[0].InputSetting;
            // The tuple is height first, then width. Both come from the first configuration of the
            // media's first device.
            return new Tuple<double, double>(input.RefInputHeight / media.MediaRect.Height, input.RefInputWidth / media.MediaRect.Width);
        }
    }
}
