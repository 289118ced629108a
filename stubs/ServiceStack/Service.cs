// Stand-in for ServiceStack's service side: the Service base class, [Route] on request DTOs, and IServerEvents.
using System;

namespace ServiceStack
{
    /// <summary>
    /// Base of the services. AppSelfHostBase calls their public Get/Post/Put/Delete/Any(RequestDto) methods.
    /// It has no members: the services use the name Session for their own Session class.
    /// </summary>
    public abstract class Service
    {
    }

    /// <summary>A route of a request DTO, e.g. [Route("/GetDevice/{DeviceId}", "GET")]; verbs are comma-separated, "ANY" or null for all.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RouteAttribute : Attribute
    {
        public RouteAttribute(string path, string verbs)
        {
            Path = path;
            Verbs = verbs;
        }

        public string Path { get; }

        public string Verbs { get; }
    }

    /// <summary>Sends a message to every client connected to the host's event stream.</summary>
    public interface IServerEvents
    {
        void NotifyAll(string selector, object message);
    }
}
