namespace RaldaZa.Messages.DeviceWall
{
    /// <summary>
    ///   message sent to mainvm
    /// </summary>
    public class DesignSwitchedMessage
    {
        /// <summary>
        /// Carries no data; it does not say which design is now active.
        /// </summary>
        public DesignSwitchedMessage()
        {
        }
    }
}
