/*
 * Unit tests for the wall-design model: adding, selecting and deleting devices and background
 * media on a WallDesign, JSON round-tripping, output-layout detection, unit conversion and
 * aspect-ratio fitting of a media rectangle. Most tests build a design with one selected
 * background media through a shared helper, then call design methods and assert on what comes
 * back. Each fact builds its own objects, so no state is shared between tests.
 */
using System.Collections.Generic;
using SelraVio;
using ServiceStack;
using Xunit;

namespace Powerwall.Tests
{
    public class WallDesignTests
    {
        /// <summary>
        /// Builds a 300 x 200 cm wall with "Media 1" at (10, 20), sized 192 x 108, and selects it,
        /// so device tests have a selected media to place monitors against.
        /// </summary>
        private static WallDesign NewDesignWithMedia(DesignMode mode = DesignMode.MultiViews)
        {
            var design = new WallDesign("Test", mode, new PhysicalWall(300, 200, UnitMeasurement.Centimeter));
            design.AddBackgroundMedia("Media 1", new SimpleRectangle(10, 20, 192, 108), new SourceMediaBase());
            design.SelectBackgroundMedia("Media 1");
            return design;
        }

        /// <summary>
        /// One device config with a default MonitorInfo, the smallest input AddDevice accepts in
        /// these tests.
        /// </summary>
        private static List<DeviceConfig> OneConfig()
        {
            return new List<DeviceConfig> { new DeviceConfig(0, new MonitorInfo()) };
        }

        [Fact]
        public void AddDevicePlacesItsMonitorsAtTheMediaCorner()
        {
            var design = NewDesignWithMedia();

            var id = design.AddDevice("Device 1", OneConfig());

            var device = design.GetDevice(id);
            Assert.Equal("Device 1", device.Name);
            var monitor = device.DeviceConfigList[0].OutputConfigList[0].MonitorConfig;
            // The media corner (10, 20) is in the wall's centimetres, so 100 mm and 200 mm are
            // where the first monitor is expected.
            Assert.Equal(100, monitor.LeftPositionOnWallInMm, 3);
            Assert.Equal(200, monitor.TopPositionOnWallInMm, 3);
            // A default monitor config is expected to be laid out as landscape 2x2.
            Assert.Equal(OutputLayout.LANDSCAPE_2X2, LayoutHelper.GetOutputLayoutType(new List<OutputConfig>(device.DeviceConfigList[0].OutputConfigList)));
        }

        [Fact]
        public void DeletingTheSelectedDeviceSelectsTheNextOne()
        {
            var design = NewDesignWithMedia();
            var first = design.AddDevice("A", OneConfig());
            var second = design.AddDevice("B", OneConfig());
            var third = design.AddDevice("C", OneConfig());
            // The middle device is selected first so that deleting it exercises the selection
            // hand-off.
            Assert.True(design.SelectDevice(second));

            Assert.True(design.DeleteDevice(second));

            Assert.Null(design.GetDevice(second));
            // Deleting selected B moves the selection to C, the next one; deleting C, which is
            // then last, falls back to A.
            Assert.Equal(third, design.GetSelectedDevice().Id);
            Assert.True(design.DeleteDevice(third));
            Assert.Equal(first, design.GetSelectedDevice().Id);
            // An unknown id gives false rather than an exception.
            Assert.False(design.DeleteDevice("unknown"));
        }

        [Fact]
        public void BackgroundMediaNamesAreUniqueAndRenameAndDeleteFollowThem()
        {
            var design = NewDesignWithMedia();

            // Name uniqueness ignores case, so "media 1" collides with "Media 1".
            Assert.False(design.AddBackgroundMedia("media 1", new SimpleRectangle(0, 0, 50, 50), new SourceMediaBase()));
            Assert.True(design.AddBackgroundMedia("Media 2", new SimpleRectangle(0, 0, 50, 50), new SourceMediaBase()));
            Assert.True(design.RenameBackgroundMedia("Media 2", "Media 3"));
            Assert.True(design.SelectBackgroundMedia("Media 3"));
            Assert.Equal("Media 3", design.GetSelectedBackgroundMedia().Name);

            design.DeleteBackgroundMedia("Media 3");

            // Delete follows the renamed media, and the original media is left in place.
            Assert.Null(design.GetBackgroundMedia("Media 3"));
            Assert.NotNull(design.GetBackgroundMedia("Media 1"));
        }

        [Fact]
        public void DesignSurvivesAJsonRoundTripWithoutValidationState()
        {
            var design = NewDesignWithMedia(DesignMode.SingleView);
            var id = design.AddDevice("Device 1", OneConfig());
            // A zero RatioX puts an AspectRatioInfo into error, showing that HasErrors is a live
            // property; the design JSON below must still not carry that name.
            var aspect = new AspectRatioInfo { RatioX = 0 };
            Assert.True(aspect.HasErrors);

            var json = design.ToJson();
            var loaded = json.FromJson<WallDesign>();

            Assert.DoesNotContain("HasErrors", json);
            Assert.Equal(DesignMode.SingleView, loaded.DesignMode);
            // The device's media rectangle in millimetres must come back after the round trip, not
            // just the device itself.
            Assert.NotNull(loaded.GetDevice(id).DeviceConfigList[0].DeviceConfigMediaInfo.MediaRectInMm);
        }
    }

    public class LayoutHelperTests
    {
        [Fact]
        public void ArrangementFollowsTheMonitorsAndMixedMonitorsAreCustom()
        {
            var config = new DeviceConfig(0, new MonitorInfo()) { OutputLayout = OutputLayout.PORTRAIT_4X1 };
            // Arranging the monitors from (0, 0) under PORTRAIT_4X1 must detect as that same
            // layout.
            config.UpdateMonitorArrangement(0, 0);
            Assert.Equal(OutputLayout.PORTRAIT_4X1, LayoutHelper.GetOutputLayoutType(new List<OutputConfig>(config.OutputConfigList)));

            // Giving the third monitor a different model makes the monitors mixed, which detects
            // as CUSTOM.
            config.OutputConfigList[2].MonitorConfig.MonitorInfo = new MonitorInfo { Model = "Other" };
            Assert.Equal(OutputLayout.CUSTOM, LayoutHelper.GetOutputLayoutType(new List<OutputConfig>(config.OutputConfigList)));
        }
    }

    public class UnitMeasurementTests
    {
        [Fact]
        public void ConvertsBetweenUnits()
        {
            // One inch is 25.4 mm; 1.5 m is 150 cm.
            Assert.Equal(25.4, 1.0.ConvertToMillimeter(UnitMeasurement.Inch), 6);
            Assert.Equal(150, UnitMeasurementHelper.ConvertToUnitMeasurement(1.5, UnitMeasurement.Meter, UnitMeasurement.Centimeter), 6);
            var rectInMm = new SimpleRectangle(1, 2, 3, 4).ConvertToMillimeter(UnitMeasurement.Centimeter);
            // Each centimetre field is multiplied by 10.
            Assert.Equal(new[] { 10.0, 20, 30, 40 }, new[] { rectInMm.Left, rectInMm.Top, rectInMm.Width, rectInMm.Height });
        }
    }

    public class MediaRectangleTests
    {
        [Fact]
        public void KeptAspectRatioFitsByHeightWhereTheWidthWouldMakeItTooHigh()
        {
            var media = new SimpleRectangle(0, 0, 100, 100, 1, 200);

            // Fitting a 1:3 ratio to the width of 100 would need a height of 300, so the height is
            // held at 100 and the width becomes 100 / 3, about 33.333.
            var fitted = Utils.GetAutomaticUpdatedMediaRectangle(new AspectRatioInfo { RatioX = 1, RatioY = 3, KeepAspectRatio = true }, media);

            Assert.Equal(100, fitted.Height);
            Assert.Equal(33.333, fitted.Width, 3);
        }
    }
}
