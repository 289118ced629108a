namespace RaldaZa.Messages
{
  /// <summary>
  ///  reload the activedesign from device
  /// </summary>
  public class ReloadActiveDesignMessagee
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ReloadActiveDesignMessagee"/> class
    /// </summary>
    public ReloadActiveDesignMessagee()
    {
    }
  }
}
