using IxriRio.ServiceInterface;
using ServiceStack;
using ServiceStack.Text;

namespace IxriRio
{
    /// <summary>
    /// The Powerwall service host: WallDesignService, BackgroundMediaService, DeviceService, NetworkDevicesService and SettingsService
    /// (the Service classes of this assembly) on their [Route] DTOs, with server events on /event-stream.
    /// </summary>
    public class AppHost : AppSelfHostBase
    {
        public AppHost()
            : base("Powerwall Service", typeof(WallDesignService).Assembly)
        {
        }

        public override void Configure()
        {
            // Request DTOs that derive from model classes are stored in the design; without type info they save as their model class and load again.
            JsConfig.ExcludeTypeInfo = true;
        }
    }
}
