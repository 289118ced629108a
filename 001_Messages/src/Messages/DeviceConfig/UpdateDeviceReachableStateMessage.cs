namespace RaldaZa.ViewModel.Messages.DeviceDataTransfer
{
    /// <summary>
    /// A message that is sent from SSM to GO-UI if the device reachabilityStatus has changed.
    /// </summary>
    public class UpdateDeviceReachableStateMessage
    {
        /// <summary>
        /// Weather the device is reachable or not.
        /// </summary>
        public bool IsDeviceReachable;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateDeviceReachableStateMessage"/> class.
        /// Constructor.
        /// </summary>
        /// <param name="isDeviceReachable">Weather the device is reachable or not.</param>
        public UpdateDeviceReachableStateMessage(bool isDeviceReachable)
        {
            // Public field set once here. Receivers read it directly, and nothing raises a change
            // notification.
            this.IsDeviceReachable = isDeviceReachable;
        }
    }
}
