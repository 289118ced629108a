// Stand-in for one video-wall controller: the options that make the device
// (its loopback address, serial number, manufacturer, model, outputs, input connector and input sources).
using System;
using System.Linq;
using System.Net;
using SelraVio;

namespace DeviceStandIn
{
    public class StandInOptions
    {
        public const string Usage =
            "usage: DeviceStandIn [--address 127.0.0.x] [--serial SERIAL] [--manufacturer NAME] [--model NAME] " +
            "[--outputs N] [--connector DisplayPort|HDMI|DVI] [--inputs N]";

        /// <summary>Loopback address the device answers on (127.0.0.x), so that several run at once.</summary>
        public string Address { get; set; } = "127.0.0.11";

        /// <summary>Serial number: Info.SerialNumber and the UPnP UDN uuid:SERIAL; by default made from the address.</summary>
        public string SerialNumber { get; set; }

        public string Manufacturer { get; set; } = Constants.MANUFACTURER_NAME_DEFAULT;

        public string ModelName { get; set; } = "Video Wall Controller";

        public int OutputCount { get; set; } = 4;

        public InputConnectorType InputConnectorType { get; set; } = InputConnectorType.HDMI;

        /// <summary>Number of input sources the device can switch between.</summary>
        public int InputSourceCount { get; set; } = 2;

        /// <summary>A locally administered MAC address made from the address (02:00 then its four bytes).</summary>
        public string MacAddress
        {
            get { return "02:00:" + string.Join(":", IPAddress.Parse(Address).GetAddressBytes().Select(b => b.ToString("X2"))); }
        }

        public static StandInOptions Parse(string[] args)
        {
            var options = new StandInOptions();
            for (int i = 0; i < args.Length; i += 2)
            {
                if (i + 1 >= args.Length)
                {
                    throw new ArgumentException("missing value for " + args[i]);
                }
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--address": options.Address = value; break;
                    case "--serial": options.SerialNumber = value; break;
                    case "--manufacturer": options.Manufacturer = value; break;
                    case "--model": options.ModelName = value; break;
                    case "--outputs": options.OutputCount = ParseCount(args[i], value); break;
                    case "--connector": options.InputConnectorType = (InputConnectorType)Enum.Parse(typeof(InputConnectorType), value, true); break;
                    case "--inputs": options.InputSourceCount = ParseCount(args[i], value); break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }
            options.Validate();
            return options;
        }

        /// <summary>Checks the address (loopback only: nothing leaves this machine) and fills the default serial number.</summary>
        public void Validate()
        {
            if (!IPAddress.TryParse(Address, out var address) || !IPAddress.IsLoopback(address) || address.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
            {
                throw new ArgumentException("--address must be a 127.0.0.x loopback address: " + Address);
            }
            if (string.IsNullOrEmpty(SerialNumber))
            {
                SerialNumber = "SN" + string.Concat(address.GetAddressBytes().Select(b => b.ToString("X2")));
            }
        }

        private static int ParseCount(string option, string value)
        {
            if (!int.TryParse(value, out var count) || count < 1)
            {
                throw new ArgumentException(option + " must be a whole number of at least 1: " + value);
            }
            return count;
        }
    }
}
