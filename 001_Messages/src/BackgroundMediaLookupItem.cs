namespace RaldaZa
{
    using SelraVio;

    /// <summary>
    /// BackgroundMedia Structure
    /// </summary>
    public class BackgroundMediaLookupItem : NotifyBase
    {
        private string name;
        private bool isSelected;
        private bool isVisible;
        private string mediaPath;

        /// <summary>
        /// Gets or sets the value for the Name property
        /// </summary>
        public string Name
        {
            get { return this.name; }
            // The string passed to SetField names the property being changed. Keep it equal to the
            // property name when renaming.
            set { SetField(ref this.name, value, "Name"); }
        }

        /// <summary>
        /// Gets or sets the value for the IsSelected property
        /// </summary>
        public bool IsSelected
        {
            get { return this.isSelected; }
            set { SetField(ref this.isSelected, value, "IsSelected"); }
        }

        /// <summary>
        /// Gets or sets the value for the IsVisible property
        /// </summary>
        public bool IsVisible
        {
            get { return this.isVisible; }
            set { SetField(ref this.isVisible, value, "IsVisible"); }
        }

        /// <summary>
        /// Gets or sets the value for the MediaPath property
        /// </summary>
        public string MediaPath
        {
            get { return this.mediaPath; }
            set { SetField(ref this.mediaPath, value, "MediaPath"); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BackgroundMediaLookupItem"/> class.
        /// </summary>
        public BackgroundMediaLookupItem()
        {
            // Strings start empty rather than null. A new item is visible but not selected.
            this.Name = string.Empty;
            this.MediaPath = string.Empty;
            this.IsSelected = false;
            this.IsVisible = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BackgroundMediaLookupItem"/> class.
        /// </summary>
        /// <param name="media">BackgroundMedia</param>
        public BackgroundMediaLookupItem(BackgroundMedia media)
        {
            // media and media.SourceMedia must not be null. The values are read once, so later
            // changes to media are not copied here.
            this.Name = media.Name;
            this.MediaPath = media.SourceMedia.Path;
            this.IsSelected = media.IsSelected;
            this.IsVisible = media.IsVisible;
        }
    }
}
