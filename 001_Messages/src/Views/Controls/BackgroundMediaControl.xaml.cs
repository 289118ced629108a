namespace RaldaZa.Views.Controls
{
    using System;
    using RaldaZa.Messages;
    using RaldaZa.ViewModel;
    using RaldaZa.ViewModel.Messages.BackgroundMediaList;
    using RaldaZa.Views.Components;
    using GalaSoft.MvvmLight.Messaging;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Interaction logic for BackgroundMediaControl.xaml
    /// </summary>
    public partial class BackgroundMediaControl : UserControl
    {
        /// <summary>
        /// True if the control is collapsed, false otherwise
        /// </summary>
        public static readonly DependencyProperty IsCollapsedProperty =
            DependencyProperty.Register(
                                       "IsCollapsed",
                                       typeof(bool),
                                       typeof(BackgroundMediaControl),
                                             new PropertyMetadata(true, OnIsCollapsedPropertyChanged));

        /// <summary>
        /// Shows the border of the new state, as the borders' loaded handlers do.
        /// </summary>
        /// <param name="d">The control</param>
        /// <param name="e">Args</param>
        private static void OnIsCollapsedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Both border handlers run so exactly one border shows for the new value. Neither
            // handler reads its arguments, so null is passed.
            BackgroundMediaControl backgroundMediaControl = (BackgroundMediaControl)d;
            backgroundMediaControl.UserControlCollapsedBorder_Loaded(backgroundMediaControl, null);
            backgroundMediaControl.UserControlExpandedBorder_Loaded(backgroundMediaControl, null);
        }

        /// <summary>
        /// Gets / Sets if the control is collapsed.
        /// </summary>
        public bool IsCollapsed
        {
            get
            {
                return (bool)this.GetValue(IsCollapsedProperty);
            }
            set
            {
                this.SetValue(IsCollapsedProperty, value);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public BackgroundMediaControl()
        {
            // Register for messages
            Messenger.Default.Register<UpdateActiveBackgroundMediaMessage>(this, UpdateActiveBackgroundMedia);

            // Registration comes before this call. A message that arrives before the named
            // elements exist does nothing, because UpdateBackgroundMediaExpandedImage returns
            // while BackgroundMediaExpandedImage is null.
            this.InitializeComponent();

            // The image is refreshed once loaded, when the DataContext item is normally set. It is
            // also refreshed when the image element itself loads.
            this.Loaded += this.BackgroundMediaControl_Loaded;
        }
        
        /// <summary>
        /// Called when the control loads.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Args</param>
        private void BackgroundMediaControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.UpdateBackgroundMediaExpandedImage();
        }

        /// <summary>
        /// Toggles the background media switching between the text block and text field of the
        /// background media component names
        /// </summary>
        /// <param name="show">True to show the text field, otherwise show the text block</param>
        public void ToggleNameTextField(bool show)
        {
            if (show)
            {
                // Hidden, not Collapsed, keeps both elements' layout space, so switching between
                // them does not move the surrounding layout.
                this.BackgroundMediaName.Visibility = Visibility.Hidden;
                this.BackgroundMediaNameText.Visibility = Visibility.Visible;
                // Focusing the field raises BackgroundMediaNameText_GotFocus, which copies the
                // current name in and selects it.
                Keyboard.Focus(BackgroundMediaNameText);
            }
            else
            {
                this.BackgroundMediaName.Visibility = Visibility.Visible;
                this.BackgroundMediaNameText.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Handles the lost focus event of the background media name text field.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Args</param>
        private void BackgroundMediaNameText_LostFocus(object sender, RoutedEventArgs e)
        {
            this.ToggleNameTextField(false);
            this.RenameBackgroundMedia();
        }

        /// <summary>
        /// Handles the mouse double click event on the background media name
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Args</param>
        private void BackgroundMediaName_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double click enters edit mode. Marking it handled keeps that click from
            // reaching parent elements.
            if (e.ClickCount == 2)
            {
                this.ToggleNameTextField(true);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles when a key is pressed in the text field
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Args</param>
        private void BackgroundMediaNameText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Return only hides the field. The rename itself happens in the LostFocus or
                // MouseLeave handlers.
                this.ToggleNameTextField(false);
            }
        }

        /// <summary>
        /// Handles when the rename context menu option is clicked
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Args</param>
        private void RenameBackgroundMediaContextMenu_Click(object sender, RoutedEventArgs e)
        {
            this.ToggleNameTextField(true);
        }

        /// <summary>
        /// Handles when the delete media context menu option is clicked.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Args</param>
        private void DeleteBackgroundMediaContextMenu_Click(object sender, RoutedEventArgs e)
        {
            // The DataContext must be a BackgroundMediaLookupItem here. Receivers identify the
            // item by its name only.
            BackgroundMediaLookupItem currentBackgroundMedia = this.DataContext as BackgroundMediaLookupItem;
            Messenger.Default.Send(new DeleteBackgroundMediaMessage(currentBackgroundMedia.Name));
        }
        
        /// <summary>
        /// Handles the got focus event of the background media name text field.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Args</param>
        private void BackgroundMediaNameText_GotFocus(object sender, RoutedEventArgs e)
        {
            // Other text boxes may share this handler. Only the name field gets the name copied
            // in, but every sender has its whole text selected.
            if (((TextBox)sender).Name.Equals(this.BackgroundMediaNameText.Name))
            {
                this.BackgroundMediaNameText.Text = this.BackgroundMediaName.Text;
            }

            ((TextBox)sender).SelectAll();
        }

        /// <summary>
        /// Handles the loaded event of the user control collapsed border.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Args</param>
        private void UserControlCollapsedBorder_Loaded(object sender, RoutedEventArgs e)
        {
            // Collapsed, not Hidden, so the inactive border takes no layout space.
            this.UserControlCollapsedBorder.Visibility = this.IsCollapsed ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Called when the active background media has changed.
        /// </summary>
        /// <param name="message">The update message.</param>
        private void UpdateActiveBackgroundMedia(UpdateActiveBackgroundMediaMessage message)
        {
            // Only path, add and delete changes can alter the image. Every other flag value leaves
            // it as it is.
            if (message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_PATH_CHANGED ||
                message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_ADDED ||
                message.ChangeFlags == BackgroundMediaChangeFlags.MEDIA_DELETED)
            {
                this.UpdateBackgroundMediaExpandedImage();
            }
        }

        /// <summary>
        /// Handles the loaded event of the user control expanded border.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Args</param>

        private void UserControlExpandedBorder_Loaded(object sender, RoutedEventArgs e)
        {
            this.UserControlExpandedBorder.Visibility = this.IsCollapsed ? Visibility.Collapsed : Visibility.Visible;
        }
        
        /// <summary>
        /// Handles the background media expanded when the expanded image is loaded.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Args</param>
        private void BackgroundMediaExpandedImage_loaded(object sender, RoutedEventArgs e)
        {
            this.UpdateBackgroundMediaExpandedImage();         
        }

        /// <summary>
        /// Sets the background image location (applied to the <see cref="BackgroundMediaExpandedImage"/> source property).
        /// </summary>
        private void UpdateBackgroundMediaExpandedImage()
        {
            // This can run from the messenger or from Loaded before the image element exists, so a
            // missing element is a no-op.
            if (null == this.BackgroundMediaExpandedImage)
            {
                return;
            }

            // Without an item or a non-empty path the method returns early and the previous image
            // source stays in place.
            BackgroundMediaLookupItem currentBackgroundMedia = this.DataContext as BackgroundMediaLookupItem;
            if (null == currentBackgroundMedia)
            {
                return;
            }
            
            string mediaPath = currentBackgroundMedia.MediaPath;
            if (string.IsNullOrEmpty(mediaPath))
            {
                return;
            }

            string absoluteImagePath = Utils.GetImageResourceAbsolutePath(mediaPath);
            // Any path that resolves to the same absolute path as the unknown-input image counts
            // as unknown media.
            if (absoluteImagePath == Utils.GetImageResourceAbsolutePath("unknown_input.png"))
            {
                if (currentBackgroundMedia.MediaPath != "Unknown" ||
                    currentBackgroundMedia.MediaPath != "unknown_input.png")
                {
                    currentBackgroundMedia.MediaPath = "Unknown";
                    currentBackgroundMedia.MediaPath = "unknown_input.png";
                }
            }
            
            // Any exception while building the URI or the bitmap falls back to the unknown-input
            // image. The fallback itself is not guarded.
            try
            {
                this.BackgroundMediaExpandedImage.Source = new BitmapImage(new Uri(absoluteImagePath));
            }
            catch (Exception)
            {
                Uri uri = new Uri(Utils.GetImageResourceAbsolutePath("unknown_input.png"));
                this.BackgroundMediaExpandedImage.Source = new BitmapImage(uri);
            }
        }
        
        /// <summary>
        /// Handles when the show media context menu option is clicked.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Args</param>
        private void ShowMedia_Click(object sender, RoutedEventArgs e)
        {
            // The media is addressed by the displayed name text, so it must match the name the
            // receivers know.
            Messenger.Default.Send(new UpdateBackgroundMediaVisibilityMessage(this.BackgroundMediaName.Text, true));
        }

        /// <summary>
        /// Handles when the hide media context menu option is clicked.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Args</param>
        private void HideMedia_Click(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new UpdateBackgroundMediaVisibilityMessage(this.BackgroundMediaName.Text, false));
        }

        /// <summary>
        /// Renames the background media controls by using the new text field value
        /// </summary>
        private void RenameBackgroundMedia()
        {
            // A value that fails validation is dropped without renaming, and the displayed name
            // stays as it was.
            if (!Validation.GetHasError(this.BackgroundMediaNameText))
            {
                string oldName = this.BackgroundMediaName.Text;
                string newName = this.BackgroundMediaNameText.Text;
                // An unchanged name returns at once. This makes a second call for the same edit
                // harmless, since LostFocus and MouseLeave can both reach here.
                if (oldName == newName)
                {
                    // no need to update
                    return;
                }

                // The rename goes through the list model on the nearest BackgroundMediaListPanel
                // ancestor. Outside such a panel, or with another DataContext, nothing is renamed.
                BackgroundMediaListPanel backgroundMediaListPanel = Utils.FindVisualParent<BackgroundMediaListPanel>(this);
                if (null == backgroundMediaListPanel)
                {
                    return;
                }

                BackgroundMediaListModel backgroundMediaListModel = backgroundMediaListPanel.DataContext as BackgroundMediaListModel;
                if (null == backgroundMediaListModel)
                {
                    return;
                }

                backgroundMediaListModel.RenameBackgroundMedia(oldName, newName);
            }
        }

        /// <summary>
        /// Applies a pending rename when the mouse leaves this control while the name is being edited.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">Args</param>
        private void MainControlGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            // The rename runs only while the edit field is visible. The field stays open
            // afterwards, so editing can continue.
            if (this.BackgroundMediaNameText.Visibility != System.Windows.Visibility.Visible)
            {
                return;
            }

            this.RenameBackgroundMedia();
        }

    }
}
