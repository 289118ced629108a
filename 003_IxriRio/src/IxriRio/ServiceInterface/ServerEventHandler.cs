/*
 * Broadcasts the DEVICES_CHANGED message to all ServiceStack server-event subscribers through the
 * injected IServerEvents, and does nothing when none was supplied.
 */
using MinoVan;
using SelraVio;
using ServiceStack;


namespace IxriRio.ServiceInterface
{
    public class ServerEventHandler
    {

        IServerEvents serverEvents;

        public ServerEventHandler(IServerEvents serverEvents)
        {
            this.serverEvents = serverEvents;
        }

        public void DevicesChangedEvent()
        {
            if (serverEvents != null)
            {
                serverEvents.NotifyAll(null, SelraVio.ServerEventMessages.DEVICES_CHANGED);
            }
        }

    }
}
