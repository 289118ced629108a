// Stand-in for the Windows service manager (System.ServiceProcess.ServiceController):
// each service's state is kept in this process; Start and Stop take effect at once.
using System.Collections.Generic;
using System.Linq;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4
    }

    public class TimeoutException : SystemException
    {
        public TimeoutException(string message) : base(message)
        {
        }
    }

    public class ServiceController : IDisposable
    {
        private static readonly Dictionary<string, ServiceControllerStatus> states = new Dictionary<string, ServiceControllerStatus>();

        public ServiceController()
        {
        }

        public ServiceController(string name)
        {
            ServiceName = name;
        }

        public string ServiceName { get; set; }

        public ServiceControllerStatus Status
        {
            get
            {
                lock (states)
                {
                    // An unknown name reads as Stopped in this stub, whereas the Windows
                    // ServiceController throws InvalidOperationException.
                    return states.TryGetValue(ServiceName, out var status) ? status : ServiceControllerStatus.Stopped;
                }
            }
        }

        public static ServiceController[] GetServices()
        {
            lock (states)
            {
                return states.Keys.Select(name => new ServiceController(name)).ToArray();
            }
        }

        public void Start()
        {
            SetStatus(ServiceControllerStatus.Running);
        }

        public void Stop()
        {
            SetStatus(ServiceControllerStatus.Stopped);
        }

        public void Refresh()
        {
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            // Without a timeout, this stub throws at once when the status differs, whereas the
            // Windows ServiceController waits without limit.
            WaitForStatus(desiredStatus, TimeSpan.Zero);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            if (Status != desiredStatus)
            {
                throw new TimeoutException("Service " + ServiceName + " did not reach " + desiredStatus);
            }
        }

        public void Dispose()
        {
        }

        private void SetStatus(ServiceControllerStatus status)
        {
            lock (states)
            {
                states[ServiceName] = status;
            }
        }
    }
}
