// Stand-in for one video-wall controller: its device HTTP API (version 3) with the state kept in memory.
// What the PUT and DELETE routes set is what the GET routes return; Info, OutputCount, OutputStatus, Input
// and InputSources describe the device made from its options and its current preset.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using JsonSerializer = ServiceStack.Text.JsonSerializer;
using SelraVio.JsonObjects;

namespace DeviceStandIn
{
    public class DeviceApi
    {
        public const int ApiVersionNumber = 3;
        public const string DeviceType = "urn:schemas-upnp-org:device:DisplayWall:1";

        private readonly StandInOptions options;
        private readonly object stateLock = new object();

        private bool locating;
        private bool buttonsLocked;
        private bool displayInfo;
        private string currentInputSource = "1";
        private Config config;
        private List<Preset> presets = new List<Preset>();
        private string currentPreset = "";

        public DeviceApi(StandInOptions options)
        {
            this.options = options;
            config = new Config
            {
                DHCP = false,
                IpAddress = options.Address,
                SubnetMask = "255.0.0.0",
                Gateway = "0.0.0.0",
                AutomaticDNS = false,
                DNS = "0.0.0.0",
                FriendlyName = options.SerialNumber,
                MacAddress = options.MacAddress
            };
        }

        /// <summary>
        /// Answers one request. path holds the URL-decoded segments (no trailing empty one); result is sent as JSON unless null.
        /// </summary>
        public HttpStatusCode Handle(string method, IList<string> path, string body, out object result)
        {
            result = null;
            if (path.Count < 2 || path[0] != "Device")
            {
                return HttpStatusCode.NotFound;
            }

            if (path[1] == "APIVersion" && method == "GET")
            {
                if (path.Count == 2)
                {
                    result = new ApiVersion { APIVersion = ApiVersionNumber, MinimumVersion = 1 };
                    return HttpStatusCode.OK;
                }
                return path.Count == 3 && path[2] == "IsAlive" ? HttpStatusCode.OK : HttpStatusCode.NotFound;
            }

            if (path[1] != ApiVersionNumber.ToString() || path.Count < 3)
            {
                return HttpStatusCode.NotFound;
            }

            var args = path.Skip(3).ToList();
            lock (stateLock)
            {
                switch (method + " " + path[2])
                {
                    case "GET Info" when args.Count == 0:
                        result = new Info
                        {
                            Version = ApiVersionNumber,
                            SerialNumber = options.SerialNumber,
                            Manufacturer = options.Manufacturer,
                            ModelName = options.ModelName,
                            FirmwareVersion = typeof(DeviceApi).Assembly.GetName().Version.ToString(),
                            InputConnectorType = options.InputConnectorType.ToString(),
                            OutputCount = options.OutputCount,
                            Temperature = 40.0
                        };
                        return HttpStatusCode.OK;

                    case "GET OutputCount" when args.Count == 0:
                        result = new OutputCountValue { OutputCount = options.OutputCount };
                        return HttpStatusCode.OK;

                    case "GET OutputStatus" when args.Count == 1:
                        if (!int.TryParse(args[0], out var outputIndex) || outputIndex < 0 || outputIndex >= options.OutputCount)
                        {
                            return HttpStatusCode.NotFound;
                        }
                        result = GetOutputStatus(outputIndex);
                        return HttpStatusCode.OK;

                    case "GET Input" when args.Count == 0:
                        // The source sends the reference mode of the current preset (3840x2160@60 before any preset)
                        var refInputMode = FindPreset(currentPreset)?.RefInputMode;
                        result = new Input
                        {
                            Active = true,
                            CopyProtectedSource = false,
                            VideoMode = new VideoMode
                            {
                                Width = refInputMode?.RefInputWidth ?? 3840,
                                Height = refInputMode?.RefInputHeight ?? 2160,
                                RefreshRate_mHz = refInputMode?.RefInputRefresh_mHz ?? 60000,
                                ColorFormat = "RGB"
                            }
                        };
                        return HttpStatusCode.OK;

                    case "GET Locate" when args.Count == 0:
                        result = new DeviceLocatingStatus { Locating = locating };
                        return HttpStatusCode.OK;
                    case "PUT Locate" when args.Count == 0:
                        locating = true;
                        return HttpStatusCode.OK;
                    case "DELETE Locate" when args.Count == 0:
                        locating = false;
                        return HttpStatusCode.OK;

                    case "GET ButtonLock" when args.Count == 0:
                        result = new DeviceButtonsLockStatus { ButtonsLocked = buttonsLocked };
                        return HttpStatusCode.OK;
                    case "PUT ButtonLock" when args.Count == 0:
                        buttonsLocked = true;
                        return HttpStatusCode.OK;
                    case "DELETE ButtonLock" when args.Count == 0:
                        buttonsLocked = false;
                        return HttpStatusCode.OK;

                    case "GET DisplayInfo" when args.Count == 0:
                        result = new DeviceDisplayInfoShowingStatus { DisplayInfo = displayInfo };
                        return HttpStatusCode.OK;
                    case "PUT DisplayInfo" when args.Count == 0:
                        displayInfo = true;
                        return HttpStatusCode.OK;
                    case "DELETE DisplayInfo" when args.Count == 0:
                        displayInfo = false;
                        return HttpStatusCode.OK;

                    case "GET InputSources" when args.Count == 0:
                        result = new InputSourcesInfo { CurrentSelection = currentInputSource, InputSourceList = GetInputSources() };
                        return HttpStatusCode.OK;
                    case "PUT CurrentInputSource" when args.Count == 1:
                        if (!GetInputSources().Exists(s => s.ID == args[0]))
                        {
                            return HttpStatusCode.NotFound;
                        }
                        currentInputSource = args[0];
                        return HttpStatusCode.OK;

                    case "GET Config" when args.Count == 0:
                        result = config;
                        return HttpStatusCode.OK;
                    case "PUT Config" when args.Count == 0:
                        var newConfig = Read<Config>(body);
                        if (newConfig == null)
                        {
                            return HttpStatusCode.BadRequest;
                        }
                        // The MAC address is read-only
                        newConfig.MacAddress = config.MacAddress;
                        config = newConfig;
                        return HttpStatusCode.OK;

                    case "GET Presets" when args.Count == 0:
                        result = presets;
                        return HttpStatusCode.OK;
                    case "PUT Presets" when args.Count == 0:
                        var newPresets = Read<List<Preset>>(body);
                        if (newPresets == null)
                        {
                            return HttpStatusCode.BadRequest;
                        }
                        presets = newPresets;
                        currentPreset = FindPreset(currentPreset)?.PresetName ?? "";
                        return HttpStatusCode.OK;

                    case "GET PresetNames" when args.Count == 0:
                        result = presets.Select(p => p.PresetName).ToList();
                        return HttpStatusCode.OK;
                    case "GET PresetCount" when args.Count == 0:
                        result = presets.Count;
                        return HttpStatusCode.OK;

                    case "GET Preset" when args.Count == 1:
                        result = FindPreset(args[0]);
                        return result == null ? HttpStatusCode.NotFound : HttpStatusCode.OK;
                    case "PUT Preset" when args.Count == 1:
                        var newPreset = Read<Preset>(body);
                        if (newPreset == null)
                        {
                            return HttpStatusCode.BadRequest;
                        }
                        int presetIndex = presets.FindIndex(p => NameEquals(p.PresetName, args[0]));
                        if (presetIndex < 0)
                        {
                            presets.Add(newPreset);
                        }
                        else
                        {
                            presets[presetIndex] = newPreset;
                        }
                        return HttpStatusCode.OK;

                    case "GET CurrentPreset" when args.Count == 0:
                        result = new CurrentPresetName { CurrentPreset = currentPreset };
                        return HttpStatusCode.OK;
                    case "PUT CurrentPreset" when args.Count == 1:
                        var preset = FindPreset(args[0]);
                        if (preset == null)
                        {
                            return HttpStatusCode.NotFound;
                        }
                        currentPreset = preset.PresetName;
                        return HttpStatusCode.OK;

                    case "PUT BezelConfig" when args.Count == 2:
                        var output = int.TryParse(args[1], out var bezelOutputIndex)
                            ? FindPreset(args[0])?.OutputConfig?.FirstOrDefault(o => o.OutputIndex == bezelOutputIndex)
                            : null;
                        if (output == null)
                        {
                            return HttpStatusCode.NotFound;
                        }
                        var bezel = Read<Bezel>(body);
                        if (bezel == null)
                        {
                            return HttpStatusCode.BadRequest;
                        }
                        output.Bezel = bezel;
                        return HttpStatusCode.OK;

                    default:
                        return HttpStatusCode.NotFound;
                }
            }
        }

        /// <summary>
        /// The UPnP description document: device type, manufacturer, model and UDN uuid:SERIAL.
        /// </summary>
        public string GetDescription()
        {
            XNamespace ns = "urn:schemas-upnp-org:device-1-0";
            string friendlyName;
            lock (stateLock)
            {
                friendlyName = config.FriendlyName;
            }
            return new XDocument(
                new XElement(ns + "root",
                    new XElement(ns + "specVersion", new XElement(ns + "major", 1), new XElement(ns + "minor", 0)),
                    new XElement(ns + "device",
                        new XElement(ns + "deviceType", DeviceType),
                        new XElement(ns + "friendlyName", friendlyName),
                        new XElement(ns + "manufacturer", options.Manufacturer),
                        new XElement(ns + "modelName", options.ModelName),
                        new XElement(ns + "serialNumber", options.SerialNumber),
                        new XElement(ns + "UDN", "uuid:" + options.SerialNumber)))).ToString();
        }

        // An output shows the screen mode of the current preset; before any preset it runs 1920x1080@60
        private OutputStatus GetOutputStatus(int outputIndex)
        {
            var output = FindPreset(currentPreset)?.OutputConfig?.FirstOrDefault(o => o.OutputIndex == outputIndex);
            var mode = output?.ScreenMode;
            return new OutputStatus
            {
                OutputIndex = outputIndex,
                Connected = true,
                Active = mode == null || (mode.Width > 0 && mode.Height > 0),
                Width = mode?.Width ?? 1920,
                Height = mode?.Height ?? 1080,
                RefreshRate_mHz = mode == null ? 60000 : (int)Math.Round(mode.Refresh_mHz),
                Edid = "",
                Audio = output?.Audio ?? false,
                AudioDelay = output?.AudioDelay ?? 0
            };
        }

        // One input source per input, named after the input connector
        private List<InputSourceInfo> GetInputSources()
        {
            return Enumerable.Range(1, options.InputSourceCount)
                             .Select(n => new InputSourceInfo { ID = n.ToString(), Description = options.InputConnectorType + " " + n })
                             .ToList();
        }

        private Preset FindPreset(string name)
        {
            return presets.FirstOrDefault(p => NameEquals(p.PresetName, name));
        }

        private static bool NameEquals(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        private static T Read<T>(string body) where T : class
        {
            try
            {
                return string.IsNullOrWhiteSpace(body) ? null : JsonSerializer.DeserializeFromString<T>(body);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
