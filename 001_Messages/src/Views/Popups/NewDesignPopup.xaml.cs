/*
 * Runs a modal window that collects a name and a layout mode for a new design, validates the name,
 * and passes the result to MainViewModel.AddNewDesign. The unit and default wall size come from
 * user preferences in the constructor. The wall size boxes are read only in multi-view mode;
 * single-view designs take the preference defaults instead. When the window is opened for the
 * first time it is placed relative to its owner and loses its system menu. Key handlers on the
 * wall size boxes track modifier keys in static flags, filter keys, and map Enter and Escape to OK
 * and Cancel.
 */
using GalaSoft.MvvmLight.Messaging;

using Gu.Wpf.NumericInput;

using QH2GOLogger;

using RaldaZa.ViewModel;
using RaldaZa.Views.Controls;
using RaldaZa.Views.UISettings;

using SelraVio;
using SelraVio.JsonObjects;

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Globalization;

namespace RaldaZa.Views.Popups
{
	public partial class NewDesignPopup : Window
	{

		/// <summary>
		/// Static, so these flags are shared by every instance of the popup. They are set on key
		/// down and cleared on key up.
		/// </summary>
		private static bool isCtrlKeyDown = false;
		private static bool isShiftKeyDown = false;
		private static bool isAltKeyDown = false;

		/// <summary>
		/// Win32 window style index and system menu bit. Clearing the bit removes the title bar's
		/// system menu, including its close button.
		/// </summary>
		private const int GWL_STYLE = -16;
		private const int WS_SYSMENU = 0x80000;

		/// <summary>
		/// Optional. After a design is created, one MediaElement found inside this grid is removed.
		/// </summary>
		private Grid deviceWallPanelGridContrainer;

		[DllImport("user32.dll", SetLastError = true)]
		private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll")]
		private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		#region The IsOpenedForTheFirstTime DependencyProperty

		public bool IsOpenedForTheFirstTime
		{
			get { return (bool)GetValue(IsOpenedForTheFirstTimeProperty); }
			set { SetValue(IsOpenedForTheFirstTimeProperty, value); }
		}

		/// <summary>
		/// The default of true is always overwritten in the constructor by its parameter, which
		/// itself defaults to false.
		/// </summary>
		public static readonly DependencyProperty IsOpenedForTheFirstTimeProperty =
			DependencyProperty.Register("IsOpenedForTheFirstTime", typeof(bool),
			typeof(NewDesignPopup), new PropertyMetadata(true));

		#endregion

		#region The AlertControl DependencyProperty

		public Alert AlertControl
		{
			get { return (Alert)GetValue(AlertControlProperty); }
			set { SetValue(AlertControlProperty, value); }
		}

		public static readonly DependencyProperty AlertControlProperty =
			DependencyProperty.Register("AlertControl", typeof(Alert),
			typeof(NewDesignPopup), new PropertyMetadata(null));

		#endregion

		#region The PhysicalViewUnitMeasurement DependencyProperty

		public UnitMeasurement PhysicalViewUnitMeasurement
		{
			get { return (UnitMeasurement)GetValue(PhysicalViewUnitMeasurementProperty); }
			set { SetValue(PhysicalViewUnitMeasurementProperty, value); }
		}

		public static readonly DependencyProperty PhysicalViewUnitMeasurementProperty =
			DependencyProperty.Register("PhysicalViewUnitMeasurement", typeof(UnitMeasurement),
			typeof(NewDesignPopup), new PropertyMetadata(UnitMeasurement.Meter));

		#endregion

		#region The DefaultPhysicalWallWidth DependencyProperty

		public double DefaultPhysicalWallWidth
		{
			get { return (double)GetValue(DefaultPhysicalWallWidthProperty); }
			set { SetValue(DefaultPhysicalWallWidthProperty, value); }
		}

		public static readonly DependencyProperty DefaultPhysicalWallWidthProperty =
			  DependencyProperty.Register("DefaultPhysicalWallWidth", typeof(Double),
			  typeof(NewDesignPopup), new PropertyMetadata(Convert.ToDouble(300)));

		#endregion

		#region The DefaultPhysicalWallHeight DependencyProperty

		public double DefaultPhysicalWallHeight
		{
			get { return (double)GetValue(DefaultPhysicalWallHeightProperty); }
			set { SetValue(DefaultPhysicalWallHeightProperty, value); }
		}

		public static readonly DependencyProperty DefaultPhysicalWallHeightProperty =
			  DependencyProperty.Register("DefaultPhysicalWallHeight", typeof(Double),
			  typeof(NewDesignPopup), new PropertyMetadata(Convert.ToDouble(200)));

		#endregion

		#region Design name verification

		// https://msdn.microsoft.com/en-us/library/aa365247.aspx#naming_conventions
		private Regex pattern = new Regex(@"(?i)^(?!^(PRN|AUX|NUL|CON|COM\d|LPT\d|\..*)(\..+)?$)[^\x00-\x1f\\?*:\"";|/<>!@#$%^&()+]{1,64}$");

		#endregion

		/// <summary>
		/// The DataContext must be a MainViewModel once InitializeComponent has run, or reading
		/// DefaultDesignName throws. Selecting the whole default name means the first keystroke
		/// replaces it.
		/// </summary>
		public NewDesignPopup(bool isOpenedForTheFirstTime = false, Grid deviceWallPanelGridContainer = null)
		{
			this.AlertControl = new Alert();
            UserPreferencesHelper userPreferencesHelper = UserPreferencesHelper.GetInstance();
            PhysicalViewUnitMeasurement = userPreferencesHelper.GetPhysicalViewUnitMeasurement();
            DefaultPhysicalWallWidth = userPreferencesHelper.GetDefaultPhysicalViewWidth();
            DefaultPhysicalWallHeight = userPreferencesHelper.GetDefaultPhysicalViewHeight();
            IsOpenedForTheFirstTime = isOpenedForTheFirstTime;

            this.deviceWallPanelGridContrainer = deviceWallPanelGridContainer;

            this.InitializeComponent();
			this.DesignNameTextBox.Text = (this.DataContext as MainViewModel).DefaultDesignName;
			this.DesignNameTextBox.SelectionStart = 0;
			this.DesignNameTextBox.SelectionLength = this.DesignNameTextBox.Text.Length;
		}

		private void ButtonCancel_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Checks run in a fixed order: the trimmed name is written back to the box, then tested
		/// against the pattern, then against the length limits in Constants, then against existing
		/// names. Each failure shows an error alert and leaves the dialog open. For example, "
		/// Lobby " becomes "Lobby", which is rejected if "lobby" already exists.
		/// </summary>
		private void ButtonDialogOk_Click(object sender, RoutedEventArgs e)
		{
			DesignNameTextBox.Text = DesignNameTextBox.Text.Trim();

			MainViewModel dataContext = (MainViewModel)DataContext;
			string designName = DesignNameTextBox.Text;

			// The pattern is case-insensitive and allows 1 to 64 characters. It rejects control
			// characters and the listed punctuation, and it rejects whole names equal to PRN, AUX,
			// NUL, CON, COM or LPT followed by a digit, or names starting with a dot, with or
			// without an extension. "CON.txt" fails; "Wall A" passes.
			if (!pattern.IsMatch(designName) || designName.Trim() == string.Empty)
			{
				string message = (string)Application.Current.Resources["RsInvalidDesignNameError"];
				this.AlertControl.ShowErrorAlert(message, 5);
				return;
			}

			int length = designName.Length;
			if (length < Constants.MIN_DESIGN_NAME_LENGTH || length > Constants.MAX_DESIGN_NAME_LENGTH)
			{
				string message = (string)Application.Current.Resources["RsInvalidDesignNameLengthError"];
				this.AlertControl.ShowErrorAlert(message, 5);
				return;
			}

			foreach (string name in dataContext.DesignNames)
			{
				// The duplicate check ignores case, so "Hall" and "HALL" count as the same name.
				if (name.Equals(designName, StringComparison.InvariantCultureIgnoreCase))
				{
					string message = (string)Application.Current.Resources["RsDesignNameAlreadyExistsError"];
					this.AlertControl.ShowErrorAlert(message, 5);
					return;
				}
			}

			DesignMode mode = this.ModeSingleViewRadioButton.IsChecked.Value ? DesignMode.SingleView : DesignMode.MultiViews;
			PhysicalWall physicalWall = new PhysicalWall(0, 0, this.PhysicalViewUnitMeasurement);
			if (mode == DesignMode.MultiViews)
			{
				// Parsed with the invariant culture, so '.' is the decimal separator: "3.5" gives
				// 3.5. Text that is not a number, including an empty box, makes double.Parse
				// throw.
				physicalWall.Width = double.Parse(this.PhysicalWallWidthDoubleBox.Text, NumberStyles.Number, CultureInfo.InvariantCulture);
				physicalWall.Height = double.Parse(this.PhysicalWallHeightDoubleBox.Text, NumberStyles.Number, CultureInfo.InvariantCulture);
			}
			else
			{
				UserPreferencesHelper userPreferences = UserPreferencesHelper.GetInstance();
				physicalWall.Width = userPreferences.GetDefaultPhysicalViewWidth();
                physicalWall.Height = userPreferences.GetDefaultPhysicalViewHeight();
            }

			// The design is added and the window closed before the grid's media element is
			// removed.
			dataContext.AddNewDesign(designName, mode, physicalWall);
			this.Close();

			// Need to remove old design video at the end of the animation
			if (this.deviceWallPanelGridContrainer != null)
			{
				this.deviceWallPanelGridContrainer.Children.Remove(
					Utils.FindVisualChild<MediaElement>(this.deviceWallPanelGridContrainer));
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			if (this.IsOpenedForTheFirstTime)
			{
				// Offsets the window 130 and 110 units from the owner's top-left corner. An Owner
				// must be set whenever IsOpenedForTheFirstTime is true.
				this.Top = this.Owner.Top + 130;
				this.Left = this.Owner.Left + 110;

				// Prevent the user to close the popup
				var hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
				// The window handle exists by Loaded, so the style can be changed here.
				SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
			}

			this.DesignNameTextBox.Focus();
		}

		private void PhysicalWallSizeDoubleBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			EventHandlerHelper.GenericDoubleBox_PreviewTextInput(sender, e);
		}

		/// <summary>
		/// Ctrl and Shift presses pass through and Alt presses are swallowed. While Ctrl is held,
		/// only A, C, V and X return early. While Shift or Alt is held, only Shift with Left,
		/// Right, Home or End passes. Everything else goes to the shared helper, after which Enter
		/// on a box with no validation error acts as OK and Escape acts as Cancel. For example,
		/// Shift+Home passes but Shift+5 is blocked.
		/// </summary>
		private void PhysicalWallSizeDoubleBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (!(sender is DoubleBox))
			{
				return;
			}

			DoubleBox dbox = sender as DoubleBox;

			// Ctrl and Shift are refreshed from Keyboard.Modifiers on every press. The Alt flag is
			// not refreshed here and is cleared only by the key up handler.
			isCtrlKeyDown = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
			isShiftKeyDown = (Keyboard.Modifiers & ModifierKeys.Shift) != 0;

			if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
			{
				isCtrlKeyDown = true;
				e.Handled = false;
				return;
			}
			if (e.Key == Key.LeftAlt || e.Key == Key.RightAlt)
			{
				isAltKeyDown = true;
				e.Handled = true;
				return;
			}
			if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
			{
				isShiftKeyDown = true;
				e.Handled = false;
				return;
			}

			//if either CTRL + A key (Select ALL) or CTRL + C (Copy) or CTRL + V (Paste) or CTRL + X (Cut) is pressed
			if (isCtrlKeyDown)
			{
				if (e.Key == Key.A || e.Key == Key.C || e.Key == Key.V || e.Key == Key.X)
				{
					e.Handled = false;
					return;
				}
			}
			//if ALt or SHIFT is there in clipboard operations
			if (isAltKeyDown || isShiftKeyDown)
			{
				if (isShiftKeyDown)
				{
					if (e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Home || e.Key == Key.End)
					{
						e.Handled = false;
						return;
					}
				}

				e.Handled = true;
				return;
			}

			if (sender is DoubleBox)
			{
				EventHandlerHelper.GenericDoubleBox_PreviewKeyDown(sender, e);
			}

			if (e.Key == Key.Return && !Validation.GetHasError(dbox))
			{
				// The click handlers do not read their event arguments, so passing null is enough.
				this.ButtonDialogOk_Click(sender, null);
			}
			else if (e.Key == Key.Escape)
			{
				this.ButtonCancel_Click(sender, null);
			}
		}

		private void PhysicalWallSizeDoubleBox_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl || e.Key == Key.RightAlt)
			{
				isCtrlKeyDown = false;
			}
			if (e.Key == Key.LeftAlt || e.Key == Key.RightAlt)
			{
				isAltKeyDown = false;
			}
			if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
			{
				isShiftKeyDown = false;
			}
		}

		/// <summary>
		/// Only text data is passed on, checked against the nine-character positive float format. A
		/// paste in any other format is cancelled.
		/// </summary>
		private void PhysicalWallSizeDoubleBox_Pasting(object sender, DataObjectPastingEventArgs e)
		{
			if (e.DataObject.GetDataPresent(typeof(String)))
			{
				EventHandlerHelper.GenericNumberBox_Pasting(sender, e, StringFormat.NineCharsPositiveFloatString);
			}
			else
			{
				e.CancelCommand();
			}
		}
	}
}
