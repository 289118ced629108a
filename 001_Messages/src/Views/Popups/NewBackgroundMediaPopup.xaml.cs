/*
 * Code-behind for a WPF dialog that creates a new background media entry from a name, a source
 * media choice and a size. The constructor fills per-instance dependency properties (a 16:9 ratio
 * and a default size in the user's preferred unit) before the XAML binds to them. The width,
 * height and ratio boxes keep the size in proportion through UpdateMediaWidth and
 * UpdateMediaHeight while KeepAspectRatio is set. On OK the name is checked against a file-name
 * pattern and existing names, and the size is converted into the view model's unit. The result
 * then goes to the view model's add command.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RaldaZa.ViewModel;
using SelraVio;
using Gu.Wpf.NumericInput;
using RaldaZa.Views.Controls;
using RaldaZa.Views.UISettings;

namespace RaldaZa.Views.Popups
{
    /// <summary>
    /// Interaction logic for NewBackgroundMediaPopup.xaml
    /// </summary>
    public partial class NewBackgroundMediaPopup
    {
        /// <summary>
        /// Gets or sets the width and height of the image.
        /// </summary>
        /// <value>
        /// The width of the media rectangle.
        /// </value>
        public SimpleRectangle MediaRectangle
        {
            get { return (SimpleRectangle)GetValue(MediaRectangleProperty); }
            set { SetValue(MediaRectangleProperty, value); }
        }

        /// <summary>
        /// Gets the messages alert control.
        /// </summary>
        public Alert AlertControl
        {
            get { return (Alert)GetValue(AlertControlProperty); }
            set { SetValue(AlertControlProperty, value); }
        }

        /// <summary>
        /// Gets or sets the aspect ratio information.
        /// </summary>
        public AspectRatioInfo AspectRatioInfo
        {
            get { return (AspectRatioInfo)GetValue(AspectRatioInfoProperty); }
            set { SetValue(AspectRatioInfoProperty, value); }
        }

        /// <summary>
        /// Gets the design unit measurement.
        /// </summary>
        /// <value>
        /// The design unit measurement.
        /// </value>
        public UnitMeasurement DesignUnitMeasurement
        {
            get { return (UnitMeasurement)GetValue(DesignUnitMeasurementProperty); }
            set { SetValue(DesignUnitMeasurementProperty, value); }
        }

        /// <summary>
        /// Reference-type defaults registered here are shared by every instance, so the constructor
        /// replaces them with a fresh object for each popup.
        /// </summary>
        public static readonly DependencyProperty MediaRectangleProperty =
            DependencyProperty.Register(
                "MediaRectangle", typeof(SimpleRectangle), typeof(NewBackgroundMediaPopup),
                new PropertyMetadata(new SimpleRectangle(0, 0, 0, 0, null, null)));

        public static readonly DependencyProperty AlertControlProperty =
            DependencyProperty.Register(
                "AlertControl", typeof(Alert), typeof(NewBackgroundMediaPopup),
                new PropertyMetadata(null));

        public static readonly DependencyProperty AspectRatioInfoProperty =
            DependencyProperty.Register(
                "AspectRatioInfo", typeof(AspectRatioInfo),
                typeof(NewBackgroundMediaPopup), new PropertyMetadata(new AspectRatioInfo()));

        public static readonly DependencyProperty DesignUnitMeasurementProperty =
           DependencyProperty.Register(
               "DesignUnitMeasurement", typeof(UnitMeasurement),
               typeof(NewBackgroundMediaPopup), new PropertyMetadata(UnitMeasurement.Meter));

        /// <summary>
        /// Accepts 1 to 64 characters. Case-insensitively, it rejects a name that is exactly a
        /// reserved device name such as CON, NUL, COM1 or LPT1 (with or without an extension), a
        /// name starting with a dot, and any control character or listed punctuation mark.
        /// </summary>
        private Regex pattern = new Regex(@"(?i)^(?!^(PRN|AUX|NUL|CON|COM\d|LPT\d|\..*)(\..+)?$)[^\x00-\x1f\\?*:\"";|/<>!@#$%^&()+]{1,64}$");

        public NewBackgroundMediaPopup()
        {
            // These assignments run before InitializeComponent so that bindings created while
            // loading the XAML see fully built objects.
            AlertControl = new Alert();
            AspectRatioInfo = new AspectRatioInfo();
            MediaRectangle = new SimpleRectangle(0, 0, 0, 0, null, null);

            AspectRatioInfo.RatioX = 16;
            AspectRatioInfo.RatioY = 9;
            AspectRatioInfo.KeepAspectRatio = true;

            DesignUnitMeasurement = UserPreferencesHelper.GetInstance().GetPhysicalViewUnitMeasurement();

            // The default 192 by 108 keeps the same 16:9 proportion as the ratio set above,
            // expressed in DesignUnitMeasurement.
            MediaRectangle.Width = UnitMeasurementHelper.ConvertDpiToUnitMeasurement(
                192,
                DesignUnitMeasurement);

            MediaRectangle.Height = UnitMeasurementHelper.ConvertDpiToUnitMeasurement(
                108,
                DesignUnitMeasurement);

            MediaRectangle.Min = SelraVio.Utils.GetMinimumMediaRectangleSize(DesignUnitMeasurement);

            MediaRectangle.Max = SelraVio.Utils.GetMaximumMediaRectangleSize(DesignUnitMeasurement);

            // Subscribing before InitializeComponent means a DataContext assigned while loading
            // the XAML also resizes the window.
            this.DataContextChanged += NewBackgroundMediaPopup_DataContextChanged;
            this.InitializeComponent();
        }

        private void NewBackgroundMediaPopup_DataContextChanged(
            object sender,
            DependencyPropertyChangedEventArgs e)
        {
            // The cast below assumes any non-null DataContext is a BackgroundMediaListModel;
            // another type would make it null and throw on WallDesignMode.
            if (this.DataContext == null)
            {
                return;
            }

            if ((this.DataContext as BackgroundMediaListModel).WallDesignMode
                == DesignMode.SingleView)
            {
                this.Height = 438;
            }
            else
            {
                this.Height = 650;
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Reads the name straight from the text box, so validation sees exactly what the user
            // typed.
            var vm = this.DataContext as BackgroundMediaListModel;
            var backgroundMediaName = NewBackgroundMediaNameTextBox.Text;

            // The whitespace check covers names the pattern allows, such as three spaces, since
            // spaces are not excluded by it. Failing either check shows an alert and leaves the
            // dialog open.
            if (!this.pattern.IsMatch(backgroundMediaName) ||
                string.IsNullOrWhiteSpace(backgroundMediaName))
            {
                string error = (string)Application.Current.Resources["RsInvalidBackgroundMediaName"];
                AlertControl.ShowErrorAlert(error, 5);
                return;
            }

            // The duplicate check ignores case, so "Wall" is refused when "WALL" already exists.
            foreach (BackgroundMediaLookupItem bml in vm.ObservableBackgroundMediaLookupItems)
            {
                if (bml.Name.Equals(
                    backgroundMediaName,
                    StringComparison.InvariantCultureIgnoreCase))
                {
                    string error = (string)Application.Current.Resources["RsBackgroundMediaNameAlreadyExistsError"];
                    AlertControl.ShowErrorAlert(error, 5);
                    return;
                }
            }

            // The popup edits sizes in the user's preferred unit, while the view model may store a
            // different one, so the rectangle is converted before it is stored.
            SimpleRectangle rectangle = UnitMeasurementHelper.ConvertToUnitMeasurement(
                MediaRectangle,
                DesignUnitMeasurement,
                vm.GetDesignUnitMeasurement());

            var media = new BackgroundMedia(
                backgroundMediaName,
                rectangle,
                this.MediaSourcesComboBox.SelectedItem as SourceMediaBase,
                AspectRatioInfo);

            // Once validation passes, the dialog closes whether or not the command accepts the
            // media.
            if (vm.AddBackgroundMediaCommand.CanExecute(media))
            {
                vm.AddBackgroundMediaCommand.Execute(media);
            }

            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.NewBackgroundMediaNameTextBox.Focus();
        }

        private void MediaSourcesComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.UpdateSourceMediaImageBrush();
        }

        private void UpdateSourceMediaImageBrush()
        {
            // The brush is a named XAML element and may still be null when the selection changes
            // while the XAML is loading. The Loaded handler below calls this method again once the
            // element exists.
            if (this.SourceMediaImageBrush == null)
            {
                return;
            }

            var sourceMedia = this.MediaSourcesComboBox.SelectedItem as SourceMediaBase;
            if (sourceMedia == null)
            {
                return;
            }

            // The source's stored path is resolved to an absolute file path because BitmapImage
            // needs a full URI.
            string imageFile = Utils.GetImageResourceAbsolutePath(sourceMedia.Path);

            this.SourceMediaImageBrush.ImageSource = new BitmapImage(new Uri(imageFile));
        }

        private void SourceMediaImageRectangle_Loaded(object sender, RoutedEventArgs e)
        {
            this.UpdateSourceMediaImageBrush();
        }

        #region Event Handler

        private void AspectRatio_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex pattern;
            string text;

            // The helper may reject the input itself by setting Handled. Otherwise it returns a
            // pattern and the text to test, and a failed match blocks the keystroke.
            EventHandlerHelper.GenericNumericTextBox_PreviewTextInput(sender, e,
                        StringFormat.SixCharsPositiveIntegerString, out pattern, out text);

            if (e.Handled)
            {
                return;
            }

            bool match = pattern.IsMatch(text);
            e.Handled = !match;
        }

        private void AspectRatio_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            EventHandlerHelper.GenericNumericTextBox_PreviewKeyDown(sender, e, StringFormat.SixCharsIntegerString);
        }

        private void AspectRatio_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Only string data can be pasted; any other clipboard format cancels the paste.
            // Acceptance of the string is left to the helper.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                string text;
                bool valid;

                EventHandlerHelper.GenericNumericTextBox_Pasting(sender, e,
                    StringFormat.SixCharsIntegerString, out text, out valid);
            }
            else
            {
                e.CancelCommand();
            }
        }

        private void MediaSize_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex pattern;
            string text;

            EventHandlerHelper.GenericNumericTextBox_PreviewTextInput(sender, e,
                        StringFormat.NineCharsPositiveFloatString, out pattern, out text);
            if (e.Handled)
            {
                return;
            }

            bool match = pattern.IsMatch(text);
            e.Handled = !match;

            if (!e.Handled)
            {
                var tb = sender as TextBox;
                // Rebuilds the text the box would hold after this input: the selection is replaced
                // by the typed text at the caret. For example, "12.5" with "5" selected and "75"
                // typed becomes "12.75".
                text = tb.Text.Remove(tb.SelectionStart, tb.SelectionLength);
                text = text.Insert(tb.SelectionStart, e.Text);

                if (text.EndsWith("."))
                {
                    text.Remove(text.Length - 1);
                }

                double value;
                // The invariant culture makes the dot the only decimal separator, whatever the
                // user's locale.
                if (!Double.TryParse(
                                     text,
                                     NumberStyles.Number,
                                     CultureInfo.InvariantCulture,
                                     out value))
                {
                    e.Handled = true;
                    return;
                }

                // Allows at most two digits after the last dot. In "12.345" the dot is at index 2,
                // which is less than 6 - 3 = 3, so it is refused. In "12.34" the dot is at 2,
                // which is not less than 5 - 3 = 2, so it is accepted.
                if (text.Contains(".") && (text.LastIndexOf('.') < text.Length - 3))
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        private void MediaSize_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            EventHandlerHelper.GenericNumericTextBox_PreviewKeyDown(sender, e, StringFormat.NineCharsPositiveFloatString);
        }

        /// <summary>
        /// Same pasting rule as the ratio boxes, but checked against the nine-character positive
        /// decimal format.
        /// </summary>
        private void MediaSize_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                string text;
                bool valid;

                EventHandlerHelper.GenericNumericTextBox_Pasting(sender, e,
                    StringFormat.NineCharsPositiveFloatString, out text, out valid);
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Derives height from width and truncates to two decimals. For example, width 10 at 16:9
        /// gives 10 * 9 / 16 = 5.625, which is stored as 5.62. It does nothing when the ratio is
        /// not locked.
        /// </summary>
        private void UpdateMediaHeight()
        {
            if (!this.AspectRatioInfo.KeepAspectRatio)
            {
                return;
            }

            this.MediaRectangle.Height =
                Math.Truncate(MediaRectangle.Width * AspectRatioInfo.RatioY / AspectRatioInfo.RatioX * 100) / 100;
        }

        /// <summary>
        /// The mirror of UpdateMediaHeight. Height 108 at 16:9 gives 108 * 16 / 9 = 192.
        /// </summary>
        private void UpdateMediaWidth()
        {
            if (!this.AspectRatioInfo.KeepAspectRatio)
            {
                return;
            }

            MediaRectangle.Width =
                Math.Truncate(MediaRectangle.Height * AspectRatioInfo.RatioX / AspectRatioInfo.RatioY * 100) / 100;
        }

        /// <summary>
        /// A ratio box in error skips the recalculation, so an invalid ratio never rescales the
        /// size. Changing X recomputes the width from the current height. Changing Y recomputes the
        /// height from the current width.
        /// </summary>
        private void AspectRatioIntBox_ValueChanged(object sender, ValueChangedEventArgs<int?> e)
        {
            try
            {
                if (Validation.GetHasError(this.AspectRatioXIntBox)
                    || Validation.GetHasError(this.AspectRatioYIntBox))
                {
                    return;
                }

                if ((sender as IntBox).Name == this.AspectRatioXIntBox.Name)
                {
                    this.UpdateMediaWidth();
                }
                else
                {
                    this.UpdateMediaHeight();
                }
            }
            catch (Exception x)
            {
            }
        }

        private void MediaWidthDoubleBox_ValueChanged(object sender, ValueChangedEventArgs<double?> e)
        {
            try
            {
                if (Validation.GetHasError(this.AspectRatioXIntBox) ||
                    Validation.GetHasError(this.AspectRatioYIntBox) ||
                    Validation.GetHasError(this.MediaWidthDoubleBox))
                {
                    return;
                }

                // Acting only while this box has focus limits the recalculation to user edits.
                // Changes that arrive while it is unfocused, such as ones set from code, do not
                // rescale the other dimension.
                if (this.MediaWidthDoubleBox.IsFocused ||
                    this.MediaWidthDoubleBox.IsKeyboardFocused)
                {
                    this.UpdateMediaHeight();
                }
            }
            catch (Exception x)
            {
            }
        }

        private void MediaHeightDoubleBox_ValueChanged(object sender, ValueChangedEventArgs<double?> e)
        {
            try
            {
                if (Validation.GetHasError(this.AspectRatioXIntBox)
                    || Validation.GetHasError(this.AspectRatioYIntBox)
                    || Validation.GetHasError(this.MediaHeightDoubleBox))
                {
                    return;
                }

                // Same focus rule as the width handler. Only a height edit by the user recomputes
                // the width.
                if (this.MediaHeightDoubleBox.IsFocused ||
                    this.MediaHeightDoubleBox.IsKeyboardFocused)
                {

                    this.UpdateMediaWidth();
                }
            }
            catch (Exception x)
            {
            }
        }

        private void KeepAspectRatioCheckBox_ValueChange(object sender, RoutedEventArgs e)
        {
            try
            {
                // Recalculates only when the lock has just been turned on and all four boxes hold
                // valid values. Unchecking the box leaves the current size untouched.
                if (this.AspectRatioInfo.KeepAspectRatio
                    && !Validation.GetHasError(this.AspectRatioXIntBox)
                    && !Validation.GetHasError(this.AspectRatioYIntBox)
                    && !Validation.GetHasError(this.MediaWidthDoubleBox)
                    && !Validation.GetHasError(this.MediaHeightDoubleBox))
                {
                    // A new rectangle is assigned through the dependency property, not edited in
                    // place, so anything bound to MediaRectangle picks up the replacement.
                    this.MediaRectangle = SelraVio.Utils.GetAutomaticUpdatedMediaRectangle(
                        AspectRatioInfo,
                        MediaRectangle);
                }
            }
            catch (Exception x)
            {
            }
        }

        #endregion
    }
}
