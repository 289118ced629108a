/*
 * Code-behind that turns a combo box selection into a call on the bound view model, passing the
 * chosen device's serial number to its select command.
 */
using RaldaZa.ViewModel;
using SelraVio;

using System.Windows.Controls;


namespace RaldaZa.Views.Components.DeviceConfigComponents
{
    /// <summary>
    /// DeviceManagementPanel.xaml 的互動邏輯
    /// </summary>
    public partial class DeviceManagementPanel : UserControl
    {
        public DeviceManagementPanel()
        {
            InitializeComponent();
        }
        private void DevicesInfoComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Does nothing until the DataContext is a DeviceManagementModel.
            if (!(this.DataContext is DeviceManagementModel DataContextModel))
            {
                return;
            }
            // A null selection, such as after the list is cleared, sends no command.
            if (DevicesInfoComboBox.SelectedItem is DeviceInfo DeviceInfo)
            {
                DataContextModel.SelectDeviceInfoCommand.Execute(DeviceInfo.SerialNumber);
            }
        }
    }
}
