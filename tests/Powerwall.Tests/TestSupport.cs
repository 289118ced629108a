using System;
using System.IO;
using System.Threading;
using SelraVio;
using Xunit;

// The runtime keeps one Session and one settings folder per process: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Powerwall.Tests
{
    public static class TestSupport
    {
        public static string UniqueName(string prefix)
        {
            return prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        public static string DesignFile(string designName)
        {
            return Path.Combine(Constants.HOME_FOLDER_PATH, Constants.DESIGNS_FOLDER, designName + Constants.WALL_DESIGN_EXTENSION);
        }

        /// <summary>SaveDesign returns before the file is written.</summary>
        public static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }
    }
}
