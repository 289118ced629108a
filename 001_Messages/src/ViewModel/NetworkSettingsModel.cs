namespace RaldaZa.ViewModel
{
	using QH2GOLogger;
	using SelraVio;

	using RaldaZa.Messages;
	using RaldaZa.ViewModel.Messages.NetworkSettings;
	using RaldaZa.Model;

	using GalaSoft.MvvmLight;
	using GalaSoft.MvvmLight.Command;
	using GalaSoft.MvvmLight.Messaging;

	/// <summary>
	/// The class NetworkSettingsModel contains all properties and method to manage network settings.
	/// </summary>
	public class NetworkSettingsModel : ViewModelBase, INetworkSettingsModel
	{
		/// <summary>
		/// Reference to the UI logger.
		/// </summary>
		private static ILogger log = LogManager.GetLoggerByName("PowerwallUILog.log");

		/// <summary>
		/// Interface to the service data layer.
		/// </summary>
		private readonly IWallDesignService dataService;

		/// <summary>
		/// Local instance onto the MVVM messenger.
		/// </summary>
		private IMessenger localMessenger;

		/// <summary>
		/// The active network config.
		/// </summary>
		private NetworkConfig activeNetworkConfig = new NetworkConfig();

		/// <summary>
		/// The can set network config.
		/// </summary>
		private bool canSetNetworkConfig = true;

		/// <summary>
		/// Initializes a new instance of the <see cref="NetworkSettingsModel"/> class.
		/// </summary>
		/// <param name="dataService">Data service.</param>
		/// <param name="msgr">Messenger.</param>
		public NetworkSettingsModel(IWallDesignService dataService, IMessenger msgr)
		{
			this.Log().Info($"{Utils.GetCurrentMethodName()} - Entered");

			this.dataService = dataService;
			this.localMessenger = msgr;

			// The constructor loads through the same path as the message handlers, so the initial
			// state matches a later reload.
			this.LoadContext();

			// relay commands definition
			this.SendHelpMessageCommand = new RelayCommand(this.SendHelpMessage);
			// Executability depends only on canSetNetworkConfig, never on the argument.
			this.SetNetworkConfigCommand = new RelayCommand<NetworkConfig>(this.SetNetworkConfig, this.CanSetNetworkConfig);

			// register to message sent from other views
			this.localMessenger.Register<UpdateActiveDesignMessage>(this, this.UpdateActiveDesign);
			this.localMessenger.Register<UpdateActiveBackgroundMediaMessage>(this, this.UpdateActiveBackgroundMessage);
			this.localMessenger.Register<UpdateActiveDeviceMessage>(this, this.UpdateActiveDevice);

			this.Log().Info($"{Utils.GetCurrentMethodName()} - Exited");
		}

		/// <summary>
		/// Gets or sets the active network config.
		/// </summary>
		/// <value>The active network config.</value>
		public NetworkConfig ActiveNetworkConfig
		{
			get
			{
				return this.activeNetworkConfig;
			}

			set
			{
				// prevent a loop when setting the active network config to the data layer
				this.canSetNetworkConfig = false;
				// Set raises PropertyChanged synchronously. While it runs, CanSetNetworkConfig
				// returns false, so a view reacting to the new value cannot push it straight back
				// through SetNetworkConfigCommand.
				this.Set(ref this.activeNetworkConfig, value);
				// This re-enables the command once the notification has finished.
				this.canSetNetworkConfig = true;
			}
		}

		/// <summary>
		/// Gets the command to send help message.
		/// </summary>
		/// <value>The send help message command.</value>
		public RelayCommand SendHelpMessageCommand { private set; get; }

		/// <summary>
		/// Gets the command to set the network config.
		/// </summary>
		/// <value>The set network configuration command.</value>
		public RelayCommand<NetworkConfig> SetNetworkConfigCommand { private set; get; }

		/// <summary>
		/// Determines whether this instance can set network config the specified network config.
		/// </summary>
		/// <returns><c>true</c> if this instance can set network config the specified network config; otherwise, <c>false</c>.</returns>
		/// <param name="networkConfig">Network config.</param>
		private bool CanSetNetworkConfig(NetworkConfig networkConfig)
		{
			// The argument is ignored; only the reentrancy flag decides.
			return this.canSetNetworkConfig;
		}

		/// <summary>
		/// Sets the network config.
		/// </summary>
		/// <param name="newNetworkConfig">New network config.</param>
		public void SetNetworkConfig(NetworkConfig newNetworkConfig)
		{
			this.Log().Info($"{Utils.GetCurrentMethodName()} - Entered");

			Device device = this.dataService.GetActiveDevice();

			// With no active device nothing is written, and the exit log below is skipped.
			if (device == null)
			{
				return;
			}

			// An unchanged config returns before the write and the message. This also stops the
			// round trip started by LoadContext, whose display message could otherwise lead back
			// here.
			if (device.Network.IsEqual(newNetworkConfig))
			{
				return;
			}

			this.dataService.SetDeviceNetworkConfig(device.Id, newNetworkConfig);
			// This instance also handles DEVICE_NETWORK_CONFIG_CHANGED, so it reloads the stored
			// config through LoadContext after the write.
			this.localMessenger.Send<UpdateActiveDeviceMessage>(new UpdateActiveDeviceMessage(device.Id, DeviceChangeFlags.DEVICE_NETWORK_CONFIG_CHANGED));

			this.Log().Info($"{Utils.GetCurrentMethodName()} - Exited");
		}

		/// <summary>
		/// Sends a new help message.
		/// </summary>
		private void SendHelpMessage()
		{
			// ask about updating the help page to display
			this.localMessenger.Send<ShowHelpMessage>(new ShowHelpMessage("NetworkTab"));
		}

		/// <summary>
		/// Updates the active design information.
		/// </summary>
		/// <param name="message">Update message received from the other view models when the active design has changed.</param>
		private void UpdateActiveDesign(UpdateActiveDesignMessage message)
		{
			// Other design flags are ignored and leave the displayed network config untouched.
			if (message.DesignChangeFlags == DesignChangeFlags.NONE ||
				message.DesignChangeFlags == DesignChangeFlags.DESIGN_DELETED ||
				message.DesignChangeFlags == DesignChangeFlags.DESIGN_SELECTION_CHANGED ||
				message.DesignChangeFlags == DesignChangeFlags.NEW_DESIGN_ADDED)
			{
				this.LoadContext();
			}
		}

		/// <summary>
		/// Updates the active background message.
		/// </summary>
		/// <param name="message">Update message received from the other view models when active background media has changed.</param>
		private void UpdateActiveBackgroundMessage(UpdateActiveBackgroundMediaMessage message)
		{
			if (message.ChangeFlags == BackgroundMediaChangeFlags.NONE ||
				message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_SELECTION_CHANGED ||
				message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_DELETED ||
				message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_ADDED)
			{
				this.LoadContext();
			}
		}

		/// <summary>
		/// Updates the active device information.
		/// </summary>
		/// <param name="message">Update message received from the other view models when the active device has changed.</param>
		private void UpdateActiveDevice(UpdateActiveDeviceMessage message)
		{
			// DEVICE_NETWORK_CONFIG_CHANGED is included so the confirmation sent by
			// SetNetworkConfig reloads the stored value.
			if (message.DeviceChangeFlags == DeviceChangeFlags.NONE ||
				message.DeviceChangeFlags == DeviceChangeFlags.DEVICE_ADDED ||
				message.DeviceChangeFlags == DeviceChangeFlags.DEVICE_DELETED ||
				message.DeviceChangeFlags == DeviceChangeFlags.DEVICE_DOWNLOADED ||
				message.DeviceChangeFlags == DeviceChangeFlags.DEVICE_SELECTION_CHANGED ||
				message.DeviceChangeFlags == DeviceChangeFlags.OUTPUT_SELECTION_CHANGED ||
				message.DeviceChangeFlags == DeviceChangeFlags.DEVICE_NETWORK_CONFIG_CHANGED)
			{
				this.LoadContext();
			}
		}

		/// <summary>
		/// Loads the context.
		/// </summary>
		private void LoadContext()
		{
			Device device = this.dataService.GetActiveDevice();

			// With no active device, the previously shown config stays and no display message is
			// sent.
			if (device == null)
			{
				return;
			}

			// The view gets Clone() rather than device.Network itself. SetNetworkConfig compares
			// incoming values against device.Network to detect a real change.
			this.ActiveNetworkConfig = device.Network.Clone();

			// ask the view to display the network config of the active device
			this.localMessenger.Send<SetDeviceNetworkConfigMessage>(new SetDeviceNetworkConfigMessage());
		}
	}
}
