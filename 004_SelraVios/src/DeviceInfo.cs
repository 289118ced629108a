using System.Collections.Generic;

namespace SelraVio
{
    /// <summary>
    /// Object that contains all informations about a <see cref="SelraVio.DeviceInfo"/>. 
    /// Furthermore, the DeviceInfo contains actual <see cref="Outputs"/> and <see cref="InputConnectorType"/>.
    /// </summary>
    public class DeviceInfo : NotifyBase
    {
        #region Attributes
        /// <summary>
        /// The three nullable flags start as null in both constructors and stay null until a value
        /// is assigned. Null therefore means that no value has been set, which is distinct from
        /// false.
        /// </summary>
        private bool? isLocateStarted;
        private bool? areButtonsLocked;
        private bool? isDeviceInfoShowing;
        private bool isSelected;
        private InputSourcesInfo inputSourcesInfo;
        /// <summary>
        /// Unlike the other flags this starts as true, so a new instance counts as reachable until
        /// it is set otherwise.
        /// </summary>
        private bool isReachable = true;
        #endregion

        #region Properties
        /// <summary>
        /// Serial Number of the <see cref="SelraVio.DeviceInfo"/>.
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// Temperature of the <see cref="SelraVio.DeviceInfo"/>.
        /// </summary>
        public double Temperature { get; set; }

        /// <summary>
        /// Indicates, whether the <see cref="SelraVio.DeviceInfo"/> is in LocateMode, meaning that it shows a countdown on
        /// a screen and the LED is blinking too.
        /// </summary>
        public bool? IsLocateStarted
        {
            get { return isLocateStarted; }
            set { SetField(ref isLocateStarted, value); }
        }

        /// <summary>
        /// Indicates, whether the buttons directly attached to the <see cref="SelraVio.DeviceInfo"/> are locked or not.
        /// </summary>
        public bool? AreButtonsLocked
        {
            get { return areButtonsLocked; }
            set { SetField(ref areButtonsLocked, value); }
        }
        /// <summary>
        /// Indicates, whether the <see cref="SelraVio.DeviceInfo"/> is showing information on screen or not.
        /// </summary>
        public bool? IsDisplayInfoShowing
        {
            get { return isDeviceInfoShowing; }
            set { SetField(ref isDeviceInfoShowing, value); }
        }

        /// <summary>
        /// Indicates, whether the <see cref="SelraVio.DeviceInfo"/> is reachable.
        /// </summary>
        public bool IsReachable
        {
            get { return isReachable; }
            set { SetField(ref isReachable, value); }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { SetField(ref isSelected, value); }
        }

        /// <summary>
        /// Unlike the flag properties, this setter writes the field directly and does not go
        /// through SetField.
        /// </summary>
        public InputSourcesInfo InputSourcesInfo
        {
            get => inputSourcesInfo;
            set => inputSourcesInfo = value;
        }

        /// <summary>
        /// Api version that the <see cref="SelraVio.DeviceInfo"/> uses.
        /// </summary>
        public double ApiVersion { get; set; }

        /// <summary>
        /// <para>Object that contains informations about the <see cref="SelraVio.DeviceInfo"/>(e.g. the <see cref="BoardInfo.Model"/>,
        /// <see cref="BoardInfo.Manufacturer"/>, <see cref="BoardInfo.Firmware"/>)</para>
        /// </summary>
        public BoardInfo BoardInformation { get; set; }

        /// <summary>
        /// List of <see cref="Output"/>s in use at the <see cref="SelraVio.DeviceInfo"/> device.
        /// </summary>
        public List<Output> Outputs { get; set; }

        /// <summary>
        /// The input (e.g. DisplayPort) that the <see cref="SelraVio.DeviceInfo"/> obtains from a graphics card for example.
        /// </summary>
        public Input InputInformation { get; set; }

        /// <summary>
        /// Object that contains informations like MAC-Address, IP etc. of the <see cref="SelraVio.DeviceInfo"/>.
        /// </summary>
        public NetworkInfo NetworkInformation { get; set; }

        /// <summary>
        /// Both constructors default this to DisplayPort.
        /// </summary>
        public InputConnectorType InputConnectorType { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serialNumber">SerialNumber of the <see cref="SelraVio.DeviceInfo"/>.</param>
        /// <param name="temperature">Temperature of the <see cref="SelraVio.DeviceInfo"/>.</param>
        /// <param name="apiVersion">Api version that the <see cref="SelraVio.DeviceInfo"/> uses.</param>
        /// <param name="boardInformation"><see cref="BoardInfo"/> of the <see cref="SelraVio.DeviceInfo"/>.</param>
        /// <param name="monitors">List of <see cref="Output"/>s in use at the <see cref="SelraVio.DeviceInfo"/> device.</param>
        /// <param name="inputInformation">The input (e.g. DisplayPort) that the <see cref="SelraVio.DeviceInfo"/> obtains
        /// from a graphics card for example.</param>
        /// <param name="networkInformation"><see cref="NetworkInformation"/> of the <see cref="SelraVio.DeviceInfo"/>.</param>
        public DeviceInfo(string serialNumber, double temperature, double apiVersion, BoardInfo boardInformation,
            List<Output> monitors, Input inputInformation, NetworkInfo networkInformation, InputSourcesInfo inputSourcesInfo, InputConnectorType inputConnectorType = InputConnectorType.DisplayPort)
        {
            this.SerialNumber = serialNumber;
            this.Temperature = temperature;
            this.ApiVersion = apiVersion;
            this.BoardInformation = boardInformation;
            // This stores the caller's list reference, not a copy, so later changes to that list
            // show up in Outputs.
            this.Outputs = monitors;
            this.InputInformation = inputInformation;
            this.NetworkInformation = networkInformation;
            this.InputConnectorType = inputConnectorType;
            // The nullable flags are set to null explicitly, whatever other arguments are passed.
            this.IsLocateStarted = null;
            this.AreButtonsLocked = null;
            this.IsDisplayInfoShowing = null;
            // This may be null, because nothing here checks the argument.
            this.InputSourcesInfo = inputSourcesInfo;
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public DeviceInfo()
        {
            this.SerialNumber = string.Empty;
            this.Temperature = 0;
            this.ApiVersion = 0;
            // Unlike the parameterised constructor, this fills every reference property with a new
            // default object. The exception is InputSourcesInfo, which stays null.
            this.BoardInformation = new BoardInfo();
            this.Outputs = new List<Output>();
            // This always creates exactly four default Output entries.
            for (int i = 0; i < 4; i++)
            {
                this.Outputs.Add(new Output());
            }
            this.InputInformation = new Input();
            this.NetworkInformation = new NetworkInfo();
            this.InputConnectorType = InputConnectorType.DisplayPort;
            this.IsLocateStarted = null;
            this.AreButtonsLocked = null;
            this.IsDisplayInfoShowing = null;
            this.InputSourcesInfo = null;
        }
        #endregion
    }
}
