using System.Collections.Generic;
using RaldaZa.ViewModel;

namespace RaldaZa.Messages.DeviceWall
{
  /// <summary>
  ///   message sent to VM to redraw monitors content
  /// </summary>
  public class RedrawMonitorsContentMessage
  {
    public List<string> MonitorConfigIdList;

    public RedrawMonitorsContentMessage(List<string> monitorConfigIdList)
    {
      // The list reference is kept, not copied, so later changes by the sender show through here.
      this.MonitorConfigIdList = monitorConfigIdList;
    }
  }
}
