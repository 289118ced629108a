namespace RaldaZa.Messages
{
  using System;

  /// <summary>
  /// This message enables to notify the update about monitor database  (List of available monitors and/or selection). It is removed when the VMA has been updated.
  /// </summary>
  public class UpdateMonitorDBListMessage
  {
    #region Public fields

    /// <summary>
    /// Model name
    /// </summary>
    public string SelectedModel;

    #endregion Public fields

    #region Public constructors

    /// <summary>
    /// The flags are required; manufacturer and model default to null, so a flags-only message
    /// carries no selection.
    /// </summary>
    public UpdateMonitorDBListMessage(MonitorDBChangeFlags monitorDBChangeFlags, string selectedManufacturer = null, string selectedModel = null)
    {
      // MonitorDBChangeFlags and SelectedManufacturer are declared below the constructor; field
      // order has no effect on these assignments.
      MonitorDBChangeFlags = monitorDBChangeFlags;
      SelectedManufacturer = selectedManufacturer;
      SelectedModel = selectedModel;
    }

    #endregion Public constructors
    #region Public properties

    /// <summary>
    /// Flags defining the kind ofchanges to propagate to the ui
    /// </summary>
    public MonitorDBChangeFlags MonitorDBChangeFlags;

    #endregion Public properties

    /// <summary>
    /// Manufacturer Name
    /// </summary>
    public string SelectedManufacturer;

  }
}
