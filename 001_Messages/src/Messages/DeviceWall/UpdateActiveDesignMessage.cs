namespace RaldaZa.Messages
{
  /// <summary>
  /// Message used to ask MainViewModel to update the active design
  /// </summary>
  public class UpdateActiveDesignMessage
  {
    /// <summary>
    /// Active Design Name
    /// </summary>
    public string DesignName;

    /// <summary>
    /// Design change flags
    /// </summary>
    public DesignChangeFlags DesignChangeFlags;

    /// <summary>
    ///  Initializes a new instance of the <see cref="UpdateActiveDesignMessage"/> class
    /// </summary>
    /// <param name="designName">Name of the active design</param>
    /// <param name="designChangeFlags">Flags indicating what changed in the design</param>
    public UpdateActiveDesignMessage(string designName = null, DesignChangeFlags designChangeFlags = DesignChangeFlags.UNDEFINED)
    {
      // With no arguments the message carries a null design name and UNDEFINED flags, so receivers
      // must be ready for both defaults.
      DesignName = designName;
      DesignChangeFlags = designChangeFlags;
    }
  }
}
