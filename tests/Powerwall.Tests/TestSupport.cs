using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using DeviceStandIn;
using SelraVio;
using Xunit;
using JsonSerializer = ServiceStack.Text.JsonSerializer;

// The runtime keeps one Session and one settings folder per process: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Powerwall.Tests
{
    public static class TestSupport
    {
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        public static string UniqueName(string prefix)
        {
            // Format "N" gives 32 hex digits with no dashes, and 8 of them make names like "Design
            // 1a2b3c4d" that won't clash in the shared settings folder.
            return prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        public static string DesignFile(string designName)
        {
            return Path.Combine(Constants.HOME_FOLDER_PATH, Constants.DESIGNS_FOLDER, designName + Constants.WALL_DESIGN_EXTENSION);
        }

        /// <summary>Waits until the condition holds (SaveDesign returns before the file is written; devices come and go).</summary>
        public static void WaitFor(Func<bool> condition, int seconds = 10)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < seconds)
            {
                Thread.Sleep(50);
            }
            // The condition is checked once more here, so a timeout fails the test instead of
            // falling through.
            Assert.True(condition());
        }

        /// <summary>A stand-in device's state, read over its own HTTP API.</summary>
        public static string Text(this StandInDevice device, string route)
        {
            return Http.GetStringAsync(device.BaseUrl + "Device/3/" + route).Result;
        }

        public static T Read<T>(this StandInDevice device, string route)
        {
            return JsonSerializer.DeserializeFromString<T>(device.Text(route));
        }
    }
}
