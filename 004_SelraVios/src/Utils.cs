/*
 * Collects static helpers: a TCP reachability check, stack-based caller names, Windows service
 * control through ServiceController, media rectangle size bounds, aspect-ratio fitting of a
 * SimpleRectangle, granting everyone full access on folders and files, and integer ratio
 * reduction. The size bounds are computed once from 250 mm and 20000 mm in every unit and read by
 * UnitMeasurementHelper when it converts rectangles. RebootService chains the service helpers in a
 * fixed order: existence check, stop if running, then start.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace SelraVio
{
    public static class Utils
    {
        /// <summary>
        /// Minimum media size of 250 mm held in each unit: 50 DPI units, 0.25 m, 25 cm and about
        /// 9.84 in.
        /// </summary>
        static double minInputSizeInDpi = UnitMeasurementHelper.ConvertToDpi(250.0, UnitMeasurement.Millimeter);
        static double minInputSizeInM = UnitMeasurementHelper.ConvertToMeter(250.0, UnitMeasurement.Millimeter);
        static double minInputSizeInCm = UnitMeasurementHelper.ConvertToCentimeter(250.0, UnitMeasurement.Millimeter);
        static double minInputSizeInMm = 250.0;
        static double minInputSizeInInch = UnitMeasurementHelper.ConvertToInch(250.0, UnitMeasurement.Millimeter);

        /// <summary>
        /// Maximum media size of 20000 mm in each unit: 4000 DPI units, 20 m, 2000 cm and about
        /// 787.4 in.
        /// </summary>
        static double maxInputSizeInDpi = UnitMeasurementHelper.ConvertToDpi(20000.0, UnitMeasurement.Millimeter);
        static double maxInputSizeInM = UnitMeasurementHelper.ConvertToUnitMeasurement(20000.0, UnitMeasurement.Millimeter, UnitMeasurement.Meter);
        static double maxInputSizeInCm = UnitMeasurementHelper.ConvertToUnitMeasurement(20000.0, UnitMeasurement.Millimeter, UnitMeasurement.Centimeter);
        static double maxInputSizeInMm = 20000.0;
        static double maxInputSizeInInch = UnitMeasurementHelper.ConvertToInch(20000.0, UnitMeasurement.Millimeter);

        /// <summary>
        /// Checks if an IpAddress is joinable from our host.
        /// Uses a TcpClient connection.
        /// </summary>
        /// <param name="ipAddress">The IP address to join</param>
        /// <returns>
        /// TRUE if ip address is joinable else FALSE
        /// </returns>
        public static bool IsIPAddressJoinable(string ipAddress)
        {
            // IPAddress.Parse throws on text that is not an address, and that exception is not
            // caught here.
            IPAddress nodeAddress = IPAddress.Parse(ipAddress);
            using (TcpClient tcpClient = new TcpClient())
            {
                try
                {
                    // Tries TCP port 9080 and waits at most 2000 ms; a timeout returns false, and
                    // a refused or failed connect surfaces from Wait as an AggregateException,
                    // also false. Leaving the using block disposes the client, including one still
                    // connecting.
                    if (!tcpClient.ConnectAsync(nodeAddress, 9080).Wait(2000))
                    {
                        return false;
                    }
                }
                catch (AggregateException)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// NoInlining keeps this method as its own stack frame, so frame 1 is its caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCurrentMethodName()
        {
            var st = new System.Diagnostics.StackTrace();
            var sf = st.GetFrame(1);
            return sf.GetMethod().Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCurrentMethodFullName()
        {
            var st = new System.Diagnostics.StackTrace();
            var sf = st.GetFrame(1);
            var currentMethodName = sf.GetMethod();
            // Joins the reflected type name and the method name with no separator, e.g. type Utils
            // and method Foo give UtilsFoo.
            return currentMethodName.ReflectedType.Name + currentMethodName.Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCurrentAssemblyAndClassName()
        {
            System.Diagnostics.StackFrame stackFrame = new System.Diagnostics.StackTrace().GetFrame(1);

            // Returns the caller's declaring type with its namespace, e.g. SelraVio.Utils; no
            // assembly name is included.
            return stackFrame.GetMethod().DeclaringType.FullName;
        }

        public static bool ServiceExists(string ServiceName)
        {
            List<ServiceController> services = new List<ServiceController>();
            services.AddRange(ServiceController.GetServices());
            // Compares names with string.Equals, so the match is exact and case-sensitive.
            return services.Exists(sc => sc.ServiceName.Equals(ServiceName));
        }

        public static void StartService(String ServiceName)
        {
            ServiceController service = new ServiceController();
            service.ServiceName = ServiceName;
            // Reading Status happens outside the try, so an exception from it reaches the caller.
            Console.WriteLine("The {0} service status is currently set to {1}",
                                ServiceName, service.Status.ToString());


            // Only the Stopped state triggers a start; any other state, including pending or
            // paused ones, prints the already-running message.
            if (service.Status == ServiceControllerStatus.Stopped)
            {
                Console.WriteLine("Starting the {0} service ...", ServiceName);
                try
                {
                    service.Start();
                    // WaitForStatus has no timeout here, so the call blocks until the service
                    // reports Running; only InvalidOperationException is caught.
                    service.WaitForStatus(ServiceControllerStatus.Running);
                    Console.WriteLine("The {0} service status is now set to {1}.",
                                        ServiceName, service.Status.ToString());
                }
                catch (InvalidOperationException ex)
                {
                    Console.WriteLine("Could not start the {0} service.", ServiceName);
                    Console.WriteLine(ex.Message);
                }

            }
            else
            {
                Console.WriteLine("Service {0} already running.", ServiceName);
            }
        }

        public static void StopService(String ServiceName)
        {
            ServiceController service = new ServiceController();
            service.ServiceName = ServiceName;
            Console.WriteLine("The {0} service status is currently set to {1}",
                                ServiceName, service.Status.ToString());


            // Only a Running service is stopped; every other state prints the inactive message.
            if (service.Status == ServiceControllerStatus.Running)
            {
                Console.WriteLine("Stopping the {0} service ...", ServiceName);
                try
                {
                    service.Stop();
                    // Blocks without timeout until Stopped, which gives a following StartService
                    // the Stopped state it needs.
                    service.WaitForStatus(ServiceControllerStatus.Stopped);
                    Console.WriteLine("The {0} service status is now set to {1}.",
                                        ServiceName, service.Status.ToString());
                }
                catch (InvalidOperationException ex)
                {
                    Console.WriteLine("Could not stop the {0} service.", ServiceName);
                    Console.WriteLine(ex.Message);
                }

            }
            else
            {
                Console.WriteLine("Cannot stop service {0} because it's already inactive.", ServiceName);
            }
        }

        public static bool ServiceIsRunning(String ServiceName)
        {
            ServiceController service = new ServiceController();

            service.ServiceName = ServiceName;

            if (service.Status == ServiceControllerStatus.Running)
                return true;

            return false;
        }

        public static void RebootService(String ServiceName)
        {
            // Checks existence first. A running service is stopped and waited on until Stopped,
            // which StartService needs before it starts anything; a service that was not running
            // is only started.
            if (ServiceExists(ServiceName))
            {
                if (ServiceIsRunning(ServiceName))
                    StopService(ServiceName);
                StartService(ServiceName);
            }
            else
            {
                Console.WriteLine("The given service {0} doesn't exists", ServiceName);
            }
        }

        #region Media rectangle

        #region Minimum
        /// <summary>
        /// Returns the precomputed 250 mm minimum in the asked unit; a unit outside the enum gives
        /// 0.0.
        /// </summary>
        public static double GetMinimumMediaRectangleSize(UnitMeasurement destUnitMeasurement)
        {
            double minimumMediaRectValueInGivenUnit = 0.0;

            switch (destUnitMeasurement)
            {
                case UnitMeasurement.Meter:
                    minimumMediaRectValueInGivenUnit = minInputSizeInM;
                    break;
                case UnitMeasurement.Centimeter:
                    minimumMediaRectValueInGivenUnit = minInputSizeInCm;
                    break;
                case UnitMeasurement.Millimeter:
                    minimumMediaRectValueInGivenUnit = minInputSizeInMm;
                    break;
                case UnitMeasurement.Inch:
                    minimumMediaRectValueInGivenUnit = minInputSizeInInch;
                    break;
            }

            return minimumMediaRectValueInGivenUnit;
        }

        /// <summary>
        /// Same lookup for the 20000 mm maximum.
        /// </summary>
        public static double GetMaximumMediaRectangleSize(UnitMeasurement destUnitMeasurement)
        {
            double maximumMediaRectValueInGivenUnit = 0.0;

            switch (destUnitMeasurement)
            {
                case UnitMeasurement.Meter:
                    maximumMediaRectValueInGivenUnit = maxInputSizeInM;
                    break;
                case UnitMeasurement.Centimeter:
                    maximumMediaRectValueInGivenUnit = maxInputSizeInCm;
                    break;
                case UnitMeasurement.Millimeter:
                    maximumMediaRectValueInGivenUnit = maxInputSizeInMm;
                    break;
                case UnitMeasurement.Inch:
                    maximumMediaRectValueInGivenUnit = maxInputSizeInInch;
                    break;
            }

            return maximumMediaRectValueInGivenUnit;
        }
        #endregion

        #region DPI
        /// <summary>
        /// DPI bounds are read through separate methods because UnitMeasurement has no DPI member;
        /// these return 50 and 4000.
        /// </summary>
        public static double GetMinimumMediaRectangleSizeInDpi()
        {
            return minInputSizeInDpi;
        }

        public static double GetMaximumMediaRectangleSizeInDpi()
        {
            return maxInputSizeInDpi;
        }
        #endregion DPI
        #endregion Media rectangle

        /// <summary>
        /// Keep aspect ratio following given standards
        /// </summary>
        /// <param name="aspectRatioInfo"></param>
        /// <param name="oldMediaRec"></param>
        /// <returns></returns>
        public static SimpleRectangle GetAutomaticUpdatedMediaRectangle(AspectRatioInfo aspectRatioInfo, SimpleRectangle oldMediaRec)
        {
            // Works on a copy, so the passed rectangle is not changed; without KeepAspectRatio the
            // copy is returned as is.
            SimpleRectangle newMediaRec = new SimpleRectangle(oldMediaRec);

            if (!aspectRatioInfo.KeepAspectRatio)
            {
                return newMediaRec;
            }

            double newWidth = oldMediaRec.Width;
            // First try keeps the width and derives the height from RatioY/RatioX; e.g. width 1600
            // at 16:9 gives height 900.
            double newHeight = oldMediaRec.Width * aspectRatioInfo.RatioY / aspectRatioInfo.RatioX;

            // If that height leaves [Min, Max], keep the height and derive the width instead.
            if(newHeight < oldMediaRec.Min || newHeight > oldMediaRec.Max)
            {
                newHeight = oldMediaRec.Height;
                newWidth = oldMediaRec.Height * aspectRatioInfo.RatioX / aspectRatioInfo.RatioY;
            }

            // If either side is still out of bounds, fall back to Min on the shorter side of the
            // ratio. With Min 250, Max 20000, 16:9 and a 100 by 100 rectangle: height 56.25 fails,
            // width 177.8 fails, so height becomes 250 and width about 444.4.
            if(newWidth < oldMediaRec.Min || newWidth > oldMediaRec.Max || newHeight < oldMediaRec.Min || newHeight > oldMediaRec.Max)
            {
                if (aspectRatioInfo.RatioX > aspectRatioInfo.RatioY)
                {
                    newHeight = oldMediaRec.Min.Value;
                    newWidth = newHeight * aspectRatioInfo.RatioX / aspectRatioInfo.RatioY;
                }
                else
                {
                    newWidth = oldMediaRec.Min.Value;
                    newHeight = newWidth * aspectRatioInfo.RatioY / aspectRatioInfo.RatioX;
                }
            }

            newMediaRec.Width = newWidth;
            newMediaRec.Height = newHeight;

            return newMediaRec;
        }

        public static bool SetEveryoneAccessOnFolder(string directoryName,  bool setEveryoneAccessOnSubDirs)
        {
            // Create a new DirectoryInfo object.
            DirectoryInfo dInfo = new DirectoryInfo(directoryName);
            // A missing directory returns false before any change.
            if (dInfo.Exists == false)
                return false;

            // Listed before the try, so an error while listing subfolders is not turned into
            // false.
            System.IO.DirectoryInfo[] dirInfos = dInfo.GetDirectories();
            try
            {
                // Applies the rule to the folder itself and then to each file directly in it; the
                // bool results are ignored, so a failed file does not change the return value.
                SetEveryoneAccessOnFile(dInfo.FullName);
                System.IO.FileInfo[] fileInfos = dInfo.GetFiles();
                foreach (System.IO.FileInfo nextFileInfo in fileInfos)
                {
                    SetEveryoneAccessOnFile(nextFileInfo.FullName);
                }
                if (setEveryoneAccessOnSubDirs == true)
                {
                    foreach (System.IO.DirectoryInfo subDirInfo in dirInfos)
                    {
                        // Recurses into every subfolder when asked; the recursive result is
                        // ignored, so true means the top level finished without an exception.
                        SetEveryoneAccessOnFolder(subDirInfo.FullName, setEveryoneAccessOnSubDirs
                            );
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool SetEveryoneAccessOnFile(string fileName)
        {
            try
            {
                SecurityIdentifier identity;
                DirectoryInfo dInfo = new DirectoryInfo(fileName);

                DirectorySecurity dSecurity = dInfo.GetAccessControl();

                identity = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                // Adds an Allow rule granting FullControl to the world SID, inherited by child
                // files and folders but only one level down because of NoPropagateInherit.
                dSecurity.AddAccessRule(new FileSystemAccessRule(identity, FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));

                // The rule takes effect only when the modified security is written back here; any
                // exception on the way returns false.
                dInfo.SetAccessControl(dSecurity);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public static int GetDecimalDigitsCount(double value)
        {
            int count = 0;
            // Invariant culture fixes the separator to '.', so 12.345 splits into "12" and "345"
            // and gives 3, while 5 gives 0.
            string[] strSplit = value.ToString(System.Globalization.CultureInfo.InvariantCulture).Split('.');

            if (strSplit.Length >= 2)
                count = strSplit[1].Length;

            return count;
        }

        public static void SimplifyIntegers(int[] numbers)
        {
            // Divides every element in place by their common GCD, e.g. {1920, 1080} has GCD 120
            // and becomes {16, 9}. An empty array makes Aggregate throw, and an all-zero array
            // gives GCD 0 and a division by zero.
            int GCD = GetGreatestCommonDivisor(numbers);

            for (int i = 0; i < numbers.Length; i++)
            {
                numbers[i] /= GCD;
            }
        }

        #region Prviates functions

        private static int GetGreatestCommonDivisor(int a, int b)
        {
            // Euclid's algorithm: for (1920, 1080) the pairs go (1080, 840), (840, 240), (240,
            // 120), (120, 0), returning 120. The loop runs only while b is positive, so a b of 0
            // or below returns a as given.
            while (b > 0)
            {
                int c = a % b;
                a = b;
                b = c;
            }

            return a;
        }

        private static int GetGreatestCommonDivisor(int[] args)
        {
            // Folds the pairwise GCD from left to right across the array; a one-element array
            // returns that element.
            return args.Aggregate((gcd, arg) => GetGreatestCommonDivisor(gcd, arg));
        }
        #endregion Privates functions
    }
}
