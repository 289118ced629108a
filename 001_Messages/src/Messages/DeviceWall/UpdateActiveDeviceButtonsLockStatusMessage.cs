namespace RaldaZa.Messages
{
  /// <summary>
  /// Message used to update the Active device button lock status
  /// </summary>
  public class UpdateActiveDeviceButtonsLockStatusMessage
  {
    /// <summary>
    /// Indicates if active device buttons are currently locked
    /// </summary>
    public bool? AreActiveDeviceButtonsLocked;

    /// <summary>
    ///  Initializes a new instance of the <see cref="UpdateActiveDeviceButtonsLockStatusMessage"/> class
    /// </summary>
    /// <param name="areButtonsLocked">Value indicating current buttons  lock status</param>
    public UpdateActiveDeviceButtonsLockStatusMessage(bool? areButtonsLocked)
    {
      // The value is nullable, so besides locked and unlocked a sender can pass null; receivers
      // must handle that third state.
      AreActiveDeviceButtonsLocked = areButtonsLocked;
    }
  }
}
