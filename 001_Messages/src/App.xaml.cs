using System.Threading;
using System.Windows;
using RaldaZa.Views;
using SelraVio;

namespace RaldaZa
{
    /// <summary>
    /// The client application: its resources (App.xaml) and its start window, MainWindow. One instance runs at a time:
    /// starting another one brings the running MainWindow to the foreground.
    /// </summary>
    public partial class App : Application
    {
        private Mutex singleInstanceMutex;
        private EventWaitHandle alreadyRunningEvent;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            singleInstanceMutex = new Mutex(true, Constants.APPLICATION_RUNNING_MUTEX_NAME, out bool isFirstInstance);
            alreadyRunningEvent = new EventWaitHandle(false, EventResetMode.AutoReset, Constants.APPLICATION_RUNNING_EVENT_NAME);
            if (!isFirstInstance)
            {
                alreadyRunningEvent.Set();
                Shutdown();
                return;
            }

            var mainWindow = new MainWindow();
            MainWindow = mainWindow;
            mainWindow.Show();

            ThreadPool.RegisterWaitForSingleObject(alreadyRunningEvent,
                (state, timedOut) => Dispatcher.Invoke(mainWindow.BringWindowToForeground), null, Timeout.Infinite, false);
        }
    }
}
