namespace RaldaZa.Messages
{
  /// <summary>
  /// Message used to update the Automatic IP and serial number association for virtual devices
  /// </summary>
  public class UpdateVirtualPhysicalDeviceAssociationMessage
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="UpdateVirtualPhysicalDeviceAssociationMessage"/> class.
    /// </summary>
    public UpdateVirtualPhysicalDeviceAssociationMessage()
    {
    }
  }
}
