/*
 * Runs a side panel that lists background media and can be collapsed or expanded. The collapsed
 * state is a dependency property that starts as true. On load it is restored from user
 * preferences. After that it changes only through TogglePanelState, which is reached from a click
 * on the menu control, from CollapsePanel or ExpandPanel, or from a collapse message on the
 * default messenger. Each toggle sends a resizing message, changes the width, pushes the new state
 * into the item controls that have been generated, and then sends a resized message. A click on an
 * item, or a new selection, runs the view model's open command with the item's name.
 */
using GalaSoft.MvvmLight.Messaging;

using RaldaZa.Messages;
using RaldaZa.Messages.BackgroundMediaList;
using RaldaZa.ViewModel;
using RaldaZa.Views.Controls;
using RaldaZa.Views.UISettings;

using SelraVio.JsonObjects;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RaldaZa.Views.Components
{
	public partial class BackgroundMediaListPanel : UserControl
	{

		/// <summary>
		/// Width used when the panel is expanded. When collapsed, the width is set to NaN, which
		/// lets WPF size the panel from its content.
		/// </summary>
		private const int INPUT_PANEL_EXPANDED_WIDTH = 160;

		#region DependencyProertyIsVisble
		public bool IsPanelCollapsed
		{
			get
			{
				return (bool)this.GetValue(IsPanelCollapsedProperty);
			}
			set
			{
				this.SetValue(IsPanelCollapsedProperty, value);
			}
		}

		/// <summary>
		/// The default of true means the panel starts collapsed unless the loaded preferences say
		/// it should be expanded.
		/// </summary>
		public static readonly DependencyProperty IsPanelCollapsedProperty =
			DependencyProperty.Register("IsPanelCollapsed", typeof(bool), typeof(BackgroundMediaListPanel), new PropertyMetadata(true));
		#endregion

		public BackgroundMediaListPanel()
		{
			// The handler ignores the message contents and only collapses the panel; a panel that
			// is already collapsed stays as it is.
			Messenger.Default.Register<CollapseBackgroundMediaListPanelMessage>(this, (message) => { CollapseBackgroundMediaListPanel(message); });
			this.InitializeComponent();
			this.Loaded += BackgroundMediaListUserControl_Loaded;
		}

		#region Event handlers

		/// <summary>
		/// Restores the state only in the expand direction, because the property already defaults
		/// to collapsed. If the helper or the preferences are null, the panel stays collapsed. The
		/// width is set directly rather than through TogglePanelState, so no resize messages are
		/// sent from here; item controls take the state in BackgroundMediaControl_Loaded.
		/// </summary>
		private void BackgroundMediaListUserControl_Loaded(object sender, RoutedEventArgs e)
		{
			UserPreferencesHelper userPreferencesHelper = UserPreferencesHelper.GetInstance();
			UIPreferences userPreferences = (userPreferencesHelper == null) ? null : userPreferencesHelper.GetPreferences();
			if (userPreferences != null)
			{
				if (userPreferences.OnStartUp_BackgroundMediaListPanel_IsCollapsed == false)
				{
					this.Width = INPUT_PANEL_EXPANDED_WIDTH;
					IsPanelCollapsed = false;
				}
			}

			this.PanelVisibilityMenuControl.IsMenuCollapsed = IsPanelCollapsed;
		}

		private void PanelVisibilityMenuControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			TogglePanelState();
		}

		#endregion

		#region Methods

		public void UpdateBackgroundMediaControlItemsState()
		{
			if (this.BackgroundMediaListListBox == null)
			{
				return;
			}

			// Items with no ContentPresenter found are skipped. They receive the current state
			// from BackgroundMediaControl_Loaded when their control loads.
			foreach (object item in this.BackgroundMediaListListBox.Items)
			{
				ContentPresenter cp = Utils.FindVisualChild<ContentPresenter>(
					this.BackgroundMediaListListBox.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem);
				if (cp == null)
				{
					continue;
				}

				// Finds the element named in the item's data template. The direct cast throws if
				// an element with that name exists but has another type.
				BackgroundMediaControl bm = (BackgroundMediaControl)cp.ContentTemplate.FindName("BackgroundMediaControl", cp);
				if (bm != null)
				{
					bm.IsCollapsed = this.IsPanelCollapsed;
				}
			}
		}

		private void BackgroundMediaControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Background media are loaded asynchronously, if the user has changed the panel's state from
			// expanded to collapsed, newly added background media need to be updated.
			BackgroundMediaControl bm = sender as BackgroundMediaControl;
			if (bm == null)
			{
				return;
			}
			bm.IsCollapsed = this.IsPanelCollapsed;
		}

		private void AddBackgroundMediaButton_Click(object sender, RoutedEventArgs e)
		{
			Popups.NewBackgroundMediaPopup popup = new Popups.NewBackgroundMediaPopup()
			{
				ShowInTaskbar = false,
				Owner = Application.Current.MainWindow,
				WindowStartupLocation = WindowStartupLocation.CenterOwner,
			};
			// ShowDialog blocks until the popup is closed.
			popup.ShowDialog();
		}

		private void CollapseBackgroundMediaListPanel(CollapseBackgroundMediaListPanelMessage message)
		{
			if (IsPanelCollapsed == false)
			{
				TogglePanelState();
			}
		}

		/// <summary>
		/// The resizing message goes out before any change and the resized message after the width
		/// and items are updated. For example, going from collapsed to expanded sets the flag to
		/// false, the width to 160, and each item's IsCollapsed to false.
		/// </summary>
		private void TogglePanelState()
		{
			Messenger.Default.Send(new LeftPanelsAreResizingMessage());
			IsPanelCollapsed = !IsPanelCollapsed;
			PanelVisibilityMenuControl.IsMenuCollapsed = IsPanelCollapsed;
			this.Width = IsPanelCollapsed ? double.NaN : INPUT_PANEL_EXPANDED_WIDTH;
			UpdateBackgroundMediaControlItemsState();
			Messenger.Default.Send(new LeftPanelsResizedMessage());
		}

		public void CollapsePanel()
		{
			if (IsPanelCollapsed == false)
			{
				TogglePanelState();
			}
		}

		public void ExpandPanel()
		{
			if (IsPanelCollapsed == true)
			{
				TogglePanelState();
			}
		}

		private void BackgroundMediaControl_MouseLeftButtonDown(object sender, MouseButtonEventArgs args)
		{
			BackgroundMediaListModel model = this.DataContext as BackgroundMediaListModel;
			if (model == null)
			{
				return;
			}

			BackgroundMediaControl ctrl = sender as BackgroundMediaControl;
			if (ctrl == null)
			{
				return;
			}

			BackgroundMediaLookupItem item = ctrl.DataContext as BackgroundMediaLookupItem;
			if (item != null && model.OpenBackgroundMediaCommand.CanExecute(item.Name))
			{
				model.OpenBackgroundMediaCommand.Execute(item.Name);
			}
		}

		/// <summary>
		/// When several items are added, the name of the last one wins. When none are added, as on
		/// a deselection, an empty name is passed to CanExecute.
		/// </summary>
		private void BackgroundMediaListBox_SelectionChanged(object sender, SelectionChangedEventArgs args)
		{
			BackgroundMediaListModel model = this.DataContext as BackgroundMediaListModel;
			if (model == null)
			{
				return;
			}

			string name = string.Empty;
			foreach (BackgroundMediaLookupItem item in args.AddedItems)
			{
				name = item.Name;
			}

			if (model.OpenBackgroundMediaCommand.CanExecute(name))
			{
				model.OpenBackgroundMediaCommand.Execute(name);
			}
		}

		#endregion
	}
}
