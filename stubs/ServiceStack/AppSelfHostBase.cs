// Stand-in for ServiceStack's self-hosted AppHost (AppSelfHostBase) on HttpListener; JSON by ServiceStack.Text.
// It serves the [Route] request DTOs of the Service classes in the given assemblies, and one event stream (GET /event-stream).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ServiceStack.Text;

namespace ServiceStack
{
    public abstract class AppSelfHostBase
    {
        /// <summary>
        /// Only public methods with these names and one parameter become operations; ServiceStack
        /// also maps Patch, Head and Options.
        /// </summary>
        private static readonly string[] MethodNames = { "Get", "Post", "Put", "Delete", "Any" };

        private readonly List<Tuple<string[], string, Type>> routes = new List<Tuple<string[], string, Type>>();
        private readonly Dictionary<Tuple<Type, string>, MethodInfo> operations = new Dictionary<Tuple<Type, string>, MethodInfo>();
        private readonly EventStream serverEvents = new EventStream();
        private HttpListener listener;

        protected AppSelfHostBase(string serviceName, params Assembly[] assemblies)
        {
            ServiceName = serviceName;
            foreach (var type in assemblies.SelectMany(a => a.GetTypes()))
            {
                foreach (RouteAttribute route in type.GetCustomAttributes(typeof(RouteAttribute), true))
                {
                    routes.Add(Tuple.Create(route.Path.Trim('/').Split('/'), (route.Verbs ?? "ANY").ToUpperInvariant(), type));
                }

                if (typeof(Service).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    foreach (var method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
                    {
                        if (MethodNames.Contains(method.Name) && method.GetParameters().Length == 1)
                        {
                            operations[Tuple.Create(method.GetParameters()[0].ParameterType, method.Name)] = method;
                        }
                    }
                }
            }
        }

        public string ServiceName { get; }

        /// <summary>Called by Start before the host listens (e.g. to set JsConfig).</summary>
        public virtual void Configure()
        {
        }

        /// <summary>Listens on urlBase, e.g. "http://localhost:8090/"; each request is handled on the thread pool.</summary>
        public void Start(string urlBase)
        {
            // Configure runs here from Start, whereas ServiceStack calls it from Init and passes
            // the Funq Container.
            Configure();
            listener = new HttpListener();
            listener.Prefixes.Add(urlBase.TrimEnd('/') + "/");
            listener.Start();
            var running = listener;
            new Thread(() =>
            {
                while (running.IsListening)
                {
                    try
                    {
                        var context = running.GetContext();
                        Task.Run(() => Handle(context));
                    }
                    catch (Exception)
                    {
                        // Stop() ends GetContext.
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            serverEvents.CloseAll();
            listener?.Close();
            listener = null;
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var path = context.Request.RawUrl.Split('?')[0];
                if (path.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
                {
                    path = path.Substring(0, path.Length - ".json".Length);
                }

                var segments = path.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
                var verb = context.Request.HttpMethod.ToUpperInvariant();
                // The event stream is always served in this stub, whereas ServiceStack serves it
                // only when ServerEventsFeature is registered.
                if (verb == "GET" && segments.Length == 1 && segments[0] == "event-stream")
                {
                    serverEvents.Add(response);
                    return;
                }

                // The first matching route in reflection order wins. ServiceStack instead ranks
                // matching routes and prefers literal segments over variables.
                foreach (var route in routes)
                {
                    MethodInfo method;
                    if (Matches(route.Item1, segments)
                        && (route.Item2 == "ANY" || route.Item2.Split(',').Select(v => v.Trim()).Contains(verb))
                        && (operations.TryGetValue(Tuple.Create(route.Item3, verb.Substring(0, 1) + verb.Substring(1).ToLowerInvariant()), out method)
                            || operations.TryGetValue(Tuple.Create(route.Item3, "Any"), out method)))
                    {
                        var result = Call(method, route.Item3, route.Item1, segments, context.Request);
                        Write(response, 200, result as string ?? (result == null ? "" : JsonSerializer.SerializeToString(result, result.GetType())));
                        return;
                    }
                }

                Write(response, 404, Error("NotFound", "No route for " + verb + " " + path));
            }
            catch (Exception ex)
            {
                var error = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                try
                {
                    // Every exception gives 500 in this stub, whereas ServiceStack maps some
                    // exception types to other codes, such as ArgumentException to 400.
                    Write(response, 500, Error(error.GetType().Name, error.Message));
                }
                catch (Exception)
                {
                    response.Abort();
                }
            }
        }

        private static bool Matches(string[] routeSegments, string[] segments)
        {
            // Segment counts must be equal, so wildcard routes such as {Path*}, which ServiceStack
            // supports, never match here.
            if (routeSegments.Length != segments.Length)
            {
                return false;
            }

            for (var i = 0; i < segments.Length; i++)
            {
                if (!routeSegments[i].StartsWith("{") && !string.Equals(routeSegments[i], segments[i], StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>Fills the DTO from the JSON body, then the path variables, then the query string, and calls the operation on a new service.</summary>
        private object Call(MethodInfo method, Type dtoType, string[] routeSegments, string[] segments, HttpListenerRequest request)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            var dto = (string.IsNullOrWhiteSpace(body) ? null : JsonSerializer.DeserializeFromString(body, dtoType)) ?? Activator.CreateInstance(dtoType);
            for (var i = 0; i < segments.Length; i++)
            {
                if (routeSegments[i].StartsWith("{"))
                {
                    SetProperty(dto, routeSegments[i].Trim('{', '}'), segments[i]);
                }
            }

            foreach (string name in request.QueryString.AllKeys.Where(k => k != null))
            {
                SetProperty(dto, name, request.QueryString[name]);
            }

            var service = Activator.CreateInstance(method.DeclaringType);
            foreach (var property in method.DeclaringType.GetProperties().Where(p => p.PropertyType == typeof(IServerEvents) && p.CanWrite))
            {
                property.SetValue(service, serverEvents);
            }

            return method.Invoke(service, new[] { dto });
        }

        /// <summary>Values are read as JSV, so "text", "\"quoted\"", 3, true, EnumName and [a,b] / ["a","b"] all parse.</summary>
        private static void SetProperty(object dto, string name, string value)
        {
            var property = dto.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property != null && property.CanWrite)
            {
                property.SetValue(dto, TypeSerializer.DeserializeFromString(value, property.PropertyType));
            }
        }

        private static string Error(string errorCode, string message)
        {
            return JsonSerializer.SerializeToString(new { ResponseStatus = new { ErrorCode = errorCode, Message = message } });
        }

        private static void Write(HttpListenerResponse response, int statusCode, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = statusCode;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        /// <summary>The open event-stream answers; NotifyAll writes "data: &lt;message as JSON&gt;" to each (the selector is not sent).</summary>
        private class EventStream : IServerEvents
        {
            private readonly List<HttpListenerResponse> clients = new List<HttpListenerResponse>();

            public void Add(HttpListenerResponse response)
            {
                response.ContentType = "text/event-stream";
                response.SendChunked = true;
                lock (clients)
                {
                    if (Send(response, ": connected\n\n"))
                    {
                        clients.Add(response);
                    }
                }
            }

            public void NotifyAll(string selector, object message)
            {
                lock (clients)
                {
                    foreach (var client in clients.ToList())
                    {
                        if (!Send(client, "data: " + JsonSerializer.SerializeToString(message, message?.GetType() ?? typeof(object)) + "\n\n"))
                        {
                            clients.Remove(client);
                        }
                    }
                }
            }

            public void CloseAll()
            {
                lock (clients)
                {
                    clients.ForEach(c => c.Abort());
                    clients.Clear();
                }
            }

            private static bool Send(HttpListenerResponse response, string text)
            {
                try
                {
                    var bytes = Encoding.UTF8.GetBytes(text);
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                    response.OutputStream.Flush();
                    return true;
                }
                catch (Exception)
                {
                    response.Abort();
                    return false;
                }
            }
        }
    }
}
