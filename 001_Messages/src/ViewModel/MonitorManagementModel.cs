namespace RaldaZa.ViewModel
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows.Data;

	using QH2GOLogger;
	using SelraVio;

	using RaldaZa.Messages;
	using RaldaZa.Messages.MonitorManagement;
	using RaldaZa.Model;

	using GalaSoft.MvvmLight;
	using GalaSoft.MvvmLight.Command;
	using GalaSoft.MvvmLight.Messaging;

	/// <summary>
	/// The class MonitorManagementModel contains all methods and commands to manage the monitor DB.
	/// </summary>
	/// <seealso cref="ViewModelBase"/>
	/// <seealso cref="IMonitorManagementModel"/>
	public class MonitorManagementModel : ViewModelBase, IMonitorManagementModel
	{
		/// <summary>
		/// Interface to the service data layer.
		/// </summary>
		public readonly IWallDesignService dataService;

		/// <summary>
		/// Interface to the service data layer for settings.
		/// </summary>
		private readonly ISettingsService settingsService;

		/// <summary>
		/// Local instance of the collection view containing all monitor info.
		/// </summary>
		private ICollectionView monitorDBView;

		/// <summary>
		/// The locally held default monitor info.
		/// </summary>
		private MonitorInfo defaultMonitorInfo;

		/// <summary>
		/// Local register of all known monitor manufacturers.
		/// </summary>
		private ObservableCollection<string> monitorManufacturerDB = new ObservableCollection<string>();

		/// <summary>
		/// Local register of all known monitor info.
		/// </summary>
		private ObservableCollection<MonitorInfo> monitorDB = new ObservableCollection<MonitorInfo>();

		/// <summary>
		/// Local instance of the MVVM messenger.
		/// </summary>
		private IMessenger localMessenger;

		/// <summary>
		/// Gets or sets the list of all know monitor manufacturers.
		/// </summary>
		/// <value>The monitor manufacturer database.</value>
		public ObservableCollection<string> MonitorManufacturerDB
		{
			get
			{
				return this.monitorManufacturerDB;
			}

			set
			{
				this.Set(ref this.monitorManufacturerDB, value);
			}
		}

		/// <summary>
		/// Gets or sets the list of all known monitor info.
		/// </summary>
		/// <value>The monitor database.</value>
		public ObservableCollection<MonitorInfo> MonitorDB
		{
			get
			{
				return this.monitorDB;
			}

			set
			{
				// Set raises PropertyChanged only when the reference differs.
				this.Set(ref this.monitorDB, value);
			}
		}

		/// <summary>
		/// Gets or sets the default monitor info.
		/// </summary>
		/// <value>The default monitor info.</value>
		public MonitorInfo DefaultMonitorInfo
		{
			get
			{
				return this.defaultMonitorInfo;
			}

			set
			{
				this.Set(ref this.defaultMonitorInfo, value);
			}
		}

		/// <summary>
		/// Gets the command that will add a monitor info.
		/// </summary>
		/// <value>The add monitor information command.</value>
		public RelayCommand<MonitorInfo> AddMonitorInfoCommand { private set; get; }

		/// <summary>
		/// Gets the command to delete from the database, the given monitor.
		/// </summary>
		/// <value>The delete monitor information list command.</value>
		public RelayCommand<List<string>> DeleteMonitorInfoListCommand { private set; get; }

		/// <summary>
		/// Gets the command to edit the monitor info.
		/// </summary>
		/// <value>The edit monitor information command.</value>
		public RelayCommand<KeyValuePair<string, MonitorInfo>> EditMonitorInfoCommand { private set; get; }

		/// <summary>
		/// Gets the command to rename the monitor manufacturer.
		/// </summary>
		/// <value>The rename monitor manufacturer command.</value>
		public RelayCommand<KeyValuePair<string, string>> RenameMonitorManufacturerCommand { private set; get; }

		/// <summary>
		/// Gets the command to set the default monitor info.
		/// </summary>
		/// <value>The set default monitor information command.</value>
		public RelayCommand<MonitorInfo> SetDefaultMonitorInfoCommand { private set; get; }

		/// <summary>
		/// Initializes a new instance of the <see cref="MonitorManagementModel"/> class.
		/// </summary>
		/// <param name="dataService">Wall design service.</param>
		/// <param name="settingsService">Settings service.</param>
		/// <param name="msgr">Messenger.</param>
		public MonitorManagementModel(IWallDesignService dataService, ISettingsService settingsService, IMessenger msgr)
		{
			this.Log().Debug($"{Utils.GetCurrentMethodName()} - Entered");

			this.dataService = dataService;
			this.settingsService = settingsService;

			// load monitor manufacturer DB
			this.DefaultMonitorInfo = this.settingsService.GetDefaultMonitorInfo();
			this.MonitorDB = new ObservableCollection<MonitorInfo>(settingsService.GetMonitorDB());
			// Manufacturers are derived from the monitor list with default string equality, so
			// case matters. Example: (A, X), (A, Y), (B, Z) gives [A, B], while "A" and "a" would
			// stay as two entries.
			this.MonitorManufacturerDB = new ObservableCollection<string>(this.MonitorDB.Select(x => x.Manufacturer).Distinct());

			// create the view for the list of monitor info
			this.monitorDBView = CollectionViewSource.GetDefaultView(this.MonitorDB);

			// create the grouping criteria for the monitor info list
			this.monitorDBView.GroupDescriptions.Add(new PropertyGroupDescription("Manufacturer"));

			// define all relay command for the user commands of the UI
			this.SetDefaultMonitorInfoCommand = new RelayCommand<MonitorInfo>(this.SetDefaultMonitorInfo);
			// None of these commands has a CanExecute predicate, so they are always enabled.
			this.AddMonitorInfoCommand = new RelayCommand<MonitorInfo>(this.AddMonitorInfo);
			this.DeleteMonitorInfoListCommand = new RelayCommand<List<string>>(this.DeleteMonitorInfoList);
			this.EditMonitorInfoCommand = new RelayCommand<KeyValuePair<string, MonitorInfo>>(this.EditMonitorInfo);
			this.RenameMonitorManufacturerCommand = new RelayCommand<KeyValuePair<string, string>>(this.RenameMonitorManufacturer);

			// register to message sent from the UI
			this.localMessenger = msgr;
			// Add, delete, edit and rename all send this same message type, and this instance
			// receives its own sends. The actual reload of the local lists therefore happens in
			// UpdateMonitorDBList.
			this.localMessenger.Register<UpdateMonitorDBListMessage>(this, this.UpdateMonitorDBList);
			// SetDefaultMonitorInfo sends this message, so DefaultMonitorInfo here is refreshed
			// through this handler rather than set directly.
			this.localMessenger.Register<UpdatePreferencesSetttingsMessage>(this, this.UpdatePreferencesSetttings);

			this.Log().Debug($"{Utils.GetCurrentMethodName()} - Exited");
		}

		/// <summary>
		/// Gets the list of monitor in design contexts that are using the given monitor object.
		/// </summary>
		/// <returns>The list of monitor in design contexts.</returns>
		/// <param name="monitorId">Monitor identifier.</param>
		public List<MonitorInDesignContext> GetListOfMonitorInDesignContext(string monitorId)
		{
			// A null or empty id returns an empty list without querying the settings service.
			if (string.IsNullOrEmpty(monitorId))
			{
				return new List<MonitorInDesignContext>();
			}

			return this.settingsService.GetMonitorInDesignContexts(monitorId);
		}

		/// <summary>
		/// Updates the monitor database when a modification is triggered from the UI.
		/// </summary>
		/// <param name="message">Update message of the monitor database.</param>
		private void UpdateMonitorDBList(UpdateMonitorDBListMessage message)
		{
			// This is the same reload sequence as the constructor. Keep both in step when changing
			// either one.
			this.DefaultMonitorInfo = this.settingsService.GetDefaultMonitorInfo();
			// The collections are always replaced here, never changed in place. Bindings follow
			// the new instance through the property change raised by Set.
			this.MonitorDB = new ObservableCollection<MonitorInfo>(this.settingsService.GetMonitorDB());
			// This must run after MonitorDB is reloaded, because it reads the fresh list.
			this.MonitorManufacturerDB = new ObservableCollection<string>(this.MonitorDB.Select(x => x.Manufacturer).Distinct());
			// A new collection instance gets its own default view, so grouping must be added again
			// after every reload. Without it the refreshed list shows ungrouped.
			this.monitorDBView = CollectionViewSource.GetDefaultView(this.MonitorDB);
			this.monitorDBView.GroupDescriptions.Add(new PropertyGroupDescription("Manufacturer"));

			// ask the other view model to update their monitor related contents
			this.localMessenger.Send<UpdateUIMonitorInfoListMessage>(new UpdateUIMonitorInfoListMessage(message.SelectedManufacturer, message.SelectedModel));
		}

		/// <summary>
		/// Updates the preferences settings message.
		/// </summary>
		/// <param name="message">Update message received when a change happened in settings.</param>
		private void UpdatePreferencesSetttings(UpdatePreferencesSetttingsMessage message)
		{
			// Only the default is re-read here; the monitor lists are left as they are.
			this.DefaultMonitorInfo = this.settingsService.GetDefaultMonitorInfo();
		}

		/// <summary>
		/// Sets the default monitor information.
		/// </summary>
		/// <param name="defaultMonitorInfo">Default monitor info.</param>
		private void SetDefaultMonitorInfo(MonitorInfo defaultMonitorInfo)
		{
			// The default is persisted before the message is sent, so handlers reading settings
			// see the new value.
			this.settingsService.SetDefaultMonitorInfo(defaultMonitorInfo);

			// ask the other view model to update their settings
			this.localMessenger.Send<UpdatePreferencesSetttingsMessage>(new UpdatePreferencesSetttingsMessage(false));
		}

		/// <summary>
		/// Adds a new monitor info to the DB.
		/// </summary>
		/// <param name="monitorInfo">Monitor info to be added.</param>
		private void AddMonitorInfo(MonitorInfo monitorInfo)
		{
			// check the given monitor info, if it's not already in DB
			if (this.MonitorDB.FirstOrDefault(m => (m.Manufacturer.Equals(monitorInfo.Manufacturer) && m.Model.Equals(monitorInfo.Model))) == null)
			{
				// add monitor info to the DB
				this.settingsService.AddMonitorInfo(monitorInfo);

				// ask the monitor DB to be updated
				this.localMessenger.Send<UpdateMonitorDBListMessage>(new UpdateMonitorDBListMessage(MonitorDBChangeFlags.MONITOR_ADDED, monitorInfo.Manufacturer, monitorInfo.Model));
			}
		}

		/// <summary>
		/// Deletes a list of monitor from the monitor DB.
		/// </summary>
		/// <param name="monitorIdList">List of monitor id to be removed.</param>
		private void DeleteMonitorInfoList(List<string> monitorIdList)
		{
			// Persist first, then reload the design, then notify. The notification is last so
			// every listener reads the already-updated DB. Null manufacturer and model mean no
			// selection is requested afterwards.
			this.settingsService.DeleteMonitorInfoList(monitorIdList);

			// since a modification of the monitor DB can refer to the loaded document then, the document is desactivated (reload)
			this.dataService.ReloadDesign();

			// ask the monitor DB to be updated
			this.localMessenger.Send<UpdateMonitorDBListMessage>(new UpdateMonitorDBListMessage(MonitorDBChangeFlags.MONITOR_DELETED, null, null));
		}

		/// <summary>
		/// Edits the monitor info.
		/// </summary>
		/// <param name="editionContext">Edition context including both the monitor id and the edited monitor info.</param>
		private void EditMonitorInfo(KeyValuePair<string, MonitorInfo> editionContext)
		{
			// Key is the id of the stored monitor to replace, and Value is the new data for it.
			string monitorIdToEdit = editionContext.Key;
			MonitorInfo editedMonitorInfo = editionContext.Value;

			// The message below carries the edited manufacturer and model, which
			// UpdateMonitorDBList forwards, so the view can reselect the edited entry.
			this.settingsService.EditMonitorInfo(monitorIdToEdit, editedMonitorInfo);

			// since a modification of the monitor DB can refer to the loaded document then, the document is desactivated (reload)
			this.dataService.ReloadDesign();

			// ask the monitor DB to be updated
			this.localMessenger.Send<UpdateMonitorDBListMessage>(new UpdateMonitorDBListMessage(MonitorDBChangeFlags.MONITOR_EDITTED, editedMonitorInfo.Manufacturer, editedMonitorInfo.Model));
		}

		/// <summary>
		/// Renames the monitor manufacturer.
		/// </summary>
		/// <param name="renameContext">Rename context including both the manufacturer to rename and the new name of the manufacturer.</param>
		private void RenameMonitorManufacturer(KeyValuePair<string, string> renameContext)
		{
			string manufacturerToRename = renameContext.Key;
			string newManufacturerName = renameContext.Value;

			// The notification carries the new name and a null model, so only the renamed
			// manufacturer is reselected.
			this.settingsService.RenameMonitorManufacturer(manufacturerToRename, newManufacturerName);

			// since a modification of the monitor DB can refer to the loaded document then, the document is desactivated (reload)
			this.dataService.ReloadDesign();

			// ask the monitor DB to be updated
			this.localMessenger.Send<UpdateMonitorDBListMessage>(new UpdateMonitorDBListMessage(MonitorDBChangeFlags.MONITOR_RENAMED, newManufacturerName, null));
		}
	}
}
