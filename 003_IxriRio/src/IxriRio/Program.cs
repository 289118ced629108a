/*
 * Starts AppHost, then parks the main thread on a ManualResetEventSlim until a shutdown signal
 * sets it, so appHost.Stop runs after the wait ends.
 */
using System;
using System.Threading;
using SelraVio;

namespace IxriRio
{
    public static class Program
    {
        /// <summary>
        /// Starts the Powerwall service on Constants.SERVICE_BASE_URL and runs until Ctrl+C or SIGTERM.
        /// </summary>
        public static void Main(string[] args)
        {
            var stopped = new ManualResetEventSlim();
            // Setting e.Cancel keeps Ctrl+C from ending the process outright, so Main can leave
            // the wait and stop the host.
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => stopped.Set();

            var appHost = new AppHost();
            appHost.Start(Constants.SERVICE_BASE_URL);
            Console.WriteLine("Powerwall service listening on " + Constants.SERVICE_BASE_URL);

            stopped.Wait();
            appHost.Stop();
        }
    }
}
