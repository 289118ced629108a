/*
 * Registers the messenger, four services and twelve view models in the default SimpleIoc
 * container, then exposes each view model through a property that asks the container for it.
 * IMessenger is registered with a factory returning Messenger.Default, so any component resolved
 * with an IMessenger parameter shares the messenger that other code reaches through
 * Messenger.Default. Each getter calls GetInstance without a key, which yields the same instance
 * of a type on every call. That instance is created on first request, with its constructor
 * dependencies resolved from the container.
 */
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using RaldaZa.Model;

namespace RaldaZa.ViewModel
{
    /// <summary>
    /// Hands out the application's view models (App.xaml's resource "Locator"). They and the services are registered once
    /// in SimpleIoc.Default, so every ViewModelLocator hands out the same instances.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// A static constructor runs once, before the first instance is created or a static member
        /// is used, so registration happens only once however many ViewModelLocator objects XAML
        /// creates.
        /// </summary>
        static ViewModelLocator()
        {
            // The lambda hands back the process-wide default messenger instead of letting the
            // container build a new one.
            SimpleIoc.Default.Register<IMessenger>(() => Messenger.Default);
            SimpleIoc.Default.Register<IWallDesignService, WallDesignService>();
            SimpleIoc.Default.Register<IInternalDialogService, DialogService>();
            SimpleIoc.Default.Register<ISettingsService, SettingsService>();
            SimpleIoc.Default.Register<INetworkDevicesService, NetworkDevicesService>();

            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<DeviceWallModel>();
            SimpleIoc.Default.Register<DeviceListModel>();
            SimpleIoc.Default.Register<BackgroundMediaListModel>();
            SimpleIoc.Default.Register<DeviceConfigModel>();
            SimpleIoc.Default.Register<DeviceMenuModel>();
            SimpleIoc.Default.Register<OutputSettingsModel>();
            SimpleIoc.Default.Register<InputManagementModel>();
            SimpleIoc.Default.Register<NetworkSettingsModel>();
            SimpleIoc.Default.Register<DeviceDataTransferModel>();
            SimpleIoc.Default.Register<DeviceManagementModel>();
            SimpleIoc.Default.Register<MonitorManagementModel>();
        }

        public MainViewModel Main
        {
            get { return SimpleIoc.Default.GetInstance<MainViewModel>(); }
        }

        public DeviceWallModel DeviceWallModel
        {
            get { return SimpleIoc.Default.GetInstance<DeviceWallModel>(); }
        }

        /// <summary>
        /// Second name for the same DeviceWallModel instance as DeviceWallModel, so XAML can bind
        /// either; DeviceListPanel and DeviceListModel likewise return one shared DeviceListModel.
        /// </summary>
        public DeviceWallModel DeviceWallPanel
        {
            get { return SimpleIoc.Default.GetInstance<DeviceWallModel>(); }
        }

        public DeviceListModel DeviceListModel
        {
            get { return SimpleIoc.Default.GetInstance<DeviceListModel>(); }
        }

        public DeviceListModel DeviceListPanel
        {
            get { return SimpleIoc.Default.GetInstance<DeviceListModel>(); }
        }

        public BackgroundMediaListModel BackgroundMediaListModel
        {
            get { return SimpleIoc.Default.GetInstance<BackgroundMediaListModel>(); }
        }

        public DeviceConfigModel DeviceConfigModel
        {
            get { return SimpleIoc.Default.GetInstance<DeviceConfigModel>(); }
        }

        public DeviceMenuModel DeviceMenuModel
        {
            get { return SimpleIoc.Default.GetInstance<DeviceMenuModel>(); }
        }

        public OutputSettingsModel OutputSettingsModel
        {
            get { return SimpleIoc.Default.GetInstance<OutputSettingsModel>(); }
        }

        /// <summary>
        /// The property names InputManagement and MonitorManagement drop the Model suffix of their
        /// types, and bindings must use these names as written.
        /// </summary>
        public InputManagementModel InputManagement
        {
            get { return SimpleIoc.Default.GetInstance<InputManagementModel>(); }
        }

        public NetworkSettingsModel NetworkSettingsModel
        {
            get { return SimpleIoc.Default.GetInstance<NetworkSettingsModel>(); }
        }

        public DeviceDataTransferModel DeviceDataTransferModel
        {
            get { return SimpleIoc.Default.GetInstance<DeviceDataTransferModel>(); }
        }

        public DeviceManagementModel DeviceManagementModel
        {
            get { return SimpleIoc.Default.GetInstance<DeviceManagementModel>(); }
        }

        public MonitorManagementModel MonitorManagement
        {
            get { return SimpleIoc.Default.GetInstance<MonitorManagementModel>(); }
        }
    }
}
