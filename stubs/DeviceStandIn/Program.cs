// Stand-in for one video-wall controller: the console program. It starts one device from its options,
// prints one line when it is ready, and runs until Ctrl+C or SIGTERM.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace DeviceStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            StandInOptions options;
            try
            {
                options = StandInOptions.Parse(args);
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(StandInOptions.Usage);
                return 2;
            }

            var device = new StandInDevice(options);
            try
            {
                device.Start();
            }
            catch (Exception e) when (e is System.Net.HttpListenerException || e is System.Net.Sockets.SocketException)
            {
                Console.Error.WriteLine($"DeviceStandIn could not start on {device.BaseUrl}: {e.Message}");
                device.Stop();
                return 1;
            }

            using (var stop = new ManualResetEventSlim())
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.Set(); }))
            {
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                Console.WriteLine($"DeviceStandIn ready: {device.BaseUrl} serial {options.SerialNumber}, {options.Manufacturer}, " +
                                  $"{options.ModelName}, {options.OutputCount} outputs, {options.InputConnectorType} input");
                stop.Wait();
            }

            device.Stop();
            return 0;
        }
    }
}
