/*
 * Wraps GET, POST, PUT and DELETE calls made through a JsonServiceClient so that each reports
 * success as a bool and hands back the raw HttpWebResponse through an out parameter. Each public
 * method logs entry, packs the client call in a delegate, and passes it to AttemptRequest, which
 * owns the retry policy. On failure the out response is null and the error is logged with the
 * route, so callers only need to test the return value. All methods share one logger obtained by
 * name.
 */
using System;
using System.Net;
using System.Threading;
using QH2GOLogger;
using ServiceStack;
using ServiceStack.Text;
using LogManager = QH2GOLogger.LogManager;

namespace MinoVan
{
    public static class RequestHandler
    {
        private static readonly ILogger log = LogManager.GetLoggerByName("PowerwallRuntimeLogger");

        /// <summary>
        /// The response is captured in a local from inside the lambda and copied to outResponse
        /// only on success, because C# does not allow an out parameter to be assigned inside a
        /// lambda.
        /// </summary>
        public static bool ExecuteGetRequest(JsonServiceClient deviceClient, string route, out HttpWebResponse outResponse)
        {
            HttpWebResponse response;
            var methodName = $"{SelraVio.Utils.GetCurrentAssemblyAndClassName()} - {SelraVio.Utils.GetCurrentMethodName()}";
            log.Debug($"+++++ {methodName} - {route} - Entered");
            try
            {
                response = null;
                Action attemptRequest = () =>
                                        {
                                            response = deviceClient.Get<HttpWebResponse>(route);
                                        };
                Exception ex;
                if (AttemptRequest(attemptRequest, out ex))
                {
                    outResponse = response;
                    log.Debug($"{methodName} - {route} - Exited");
                    return true;
                }
                else
                {
                    outResponse = null;
                    // When the exception wraps another, the inner message is logged instead of the
                    // outer one.
                    var message = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
                    log.Error($"{methodName} - {route} - Server error - {message}");
                    return false;
                }
            }
            catch (Exception)
            {
                outResponse = null;
                log.Fatal($"{methodName} - {route} - Unknown error");
                return false;
            }
        }

        public static bool ExecutePostRequest(JsonServiceClient deviceClient, string route, object request, out HttpWebResponse outResponse)
        {
            var methodName = $"{SelraVio.Utils.GetCurrentAssemblyAndClassName()} - {SelraVio.Utils.GetCurrentMethodName()}";
            log.Debug($"+++++ {methodName} - {route} - Entered - {request.ToJson()}");


            HttpWebResponse response = null;
            // The request is serialized to a JSON string inside a JsConfig scope with camel casing
            // turned off, so property names are sent with their declared casing. The setting lasts
            // only until the using block ends.
            Action attemptRequest = () =>
                                    {
                                        using (JsConfig.With(emitCamelCaseNames: false))
                                        {
                                            response = deviceClient.Post<HttpWebResponse>(route,
                                                                                          request.ToJson());
                                        }
                                    };
            Exception ex;
            if (AttemptRequest(attemptRequest, out ex))
            {
                outResponse = response;
                log.Debug($"{methodName} - {route} - Exited");
                return true;
            }
            else
            {
                outResponse = null;
                var message = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
                log.Error($"{methodName} - {route} - Server error - {message}");
                return false;
            }
        }

        /// <summary>
        /// Same shape as ExecutePostRequest, but it sends a PUT and logs only the outer exception
        /// message.
        /// </summary>
        public static bool ExecutePutRequest(JsonServiceClient deviceClient, string route, object request, out HttpWebResponse outResponse)
        {
            var methodName = $"{SelraVio.Utils.GetCurrentAssemblyAndClassName()} - {SelraVio.Utils.GetCurrentMethodName()}";
            log.Debug($"+++++ {methodName} - {route} - Entered - {request.ToJson()}");


            HttpWebResponse response = null;
            Action attemptRequest = () =>
                                    {
                                        using (JsConfig.With(emitCamelCaseNames: false))
                                        {
                                            response = deviceClient.Put<HttpWebResponse>(route,
                                                                                          request.ToJson());
                                        }
                                    };
            Exception ex;
            if (AttemptRequest(attemptRequest, out ex))
            {
                outResponse = response;
                log.Debug($"{methodName} - {route} - Exited");
                return true;
            }
            else
            {
                outResponse = null;
                log.Error($"{methodName} - {route} - Server error - {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Same shape as ExecuteGetRequest, including the outer catch that turns unexpected
        /// exceptions into false.
        /// </summary>
        public static bool ExecuteDeleteRequest(JsonServiceClient deviceClient, string route, out HttpWebResponse outResponse)
        {
            HttpWebResponse response;
            var methodName = $"{SelraVio.Utils.GetCurrentAssemblyAndClassName()} - {SelraVio.Utils.GetCurrentMethodName()}";
            log.Debug($"+++++ {methodName} - {route} - Entered");
            try
            {
                response = null;
                Action attemptRequest = () =>
                                        {
                                            response = deviceClient.Delete<HttpWebResponse>(route);
                                        };
                Exception ex;
                if (AttemptRequest(attemptRequest, out ex))
                {
                    outResponse = response;
                    log.Debug($"{methodName} - {route} - Exited");
                    return true;
                }
                else
                {
                    outResponse = null;
                    var message = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
                    log.Error($"{methodName} - {route} - Server error - {message}");
                    return false;
                }
            }
            catch (Exception)
            {
                outResponse = null;
                log.Fatal($"{methodName} - {route} - Unknown error");
                return false;
            }
        }

        /// <summary>
        /// Runs the delegate up to three times. A WebException stops the loop at once and returns
        /// false without retrying. Any other exception is stored and followed by a 100 ms pause and
        /// another try. For example, two such failures followed by a success return true after
        /// about 200 ms of waiting, while three failures return false with the last exception.
        /// Whenever false is returned, exception is non-null, and callers rely on this when reading
        /// its message.
        /// </summary>
        private static bool AttemptRequest(Action attemptRequest, out Exception exception)
        {
            exception = null;

            var numberOfAttempts = 3;
            while (numberOfAttempts > 0)
            {
                try
                {
                    attemptRequest();
                    return true;
                }
                catch (WebException ex)
                {
                    // Errors reported as WebException are returned to the caller after a single
                    // attempt.
                    exception = ex;
                    return false;
                }
                catch (Exception ex)
                {
                    exception = ex;
                    Thread.Sleep(100);
                    numberOfAttempts--;
                }
            }

            return false;
        }
    }
}
