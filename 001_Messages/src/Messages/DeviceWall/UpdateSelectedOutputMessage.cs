namespace RaldaZa.Messages
{
  /// <summary>
  ///  Message used when a new output has been selected.
  /// </summary>
  public class UpdateSelectedOutputMessage
  {
    /// <summary>
    /// Variable holding selected output
    /// </summary>
    public int SelectedOutput;

    /// <summary>
    /// Output change flags
    /// </summary>
    public OutputChangeFlags OutputChangeFlags;

    /// <summary>
    /// Initializes a new instance of the <see cref="UpdateSelectedOutputMessage"/> class
    /// </summary>
    /// <param name="selectedOutput">Selected output</param>
    /// <param name="changeFlags">Output change flags</param>
    public UpdateSelectedOutputMessage(int selectedOutput, OutputChangeFlags changeFlags = OutputChangeFlags.UNDEFINED)
    {
      // The output is a plain int with no range check, so zero or negative values are stored as
      // given; flags default to UNDEFINED.
      SelectedOutput = selectedOutput;
      OutputChangeFlags = changeFlags;
    }
  }
}
