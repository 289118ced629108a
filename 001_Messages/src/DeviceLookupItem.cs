namespace RaldaZa
{
    using SelraVio;

    /// <summary>
    /// Device structure
    /// </summary>
    public class DeviceLookupItem : NotifyBase
    {
        private string id;
        private string name;
        private bool isSelected;

        /// <summary>
        /// Gets or sets Id property
        /// </summary>
        public string Id
        {
            get { return this.id; }
            // The string passed to SetField names the changed property. It must stay equal to the
            // property name.
            set { SetField(ref this.id, value, "Id"); }
        }

        /// <summary>
        /// Gets or sets Name property
        /// </summary>
        public string Name
        {
            get { return this.name; }
            set { SetField(ref this.name, value, "Name"); }
        }

        /// <summary>
        /// Gets or sets IsSelected property
        /// </summary>
        public bool IsSelected
        {
            get { return this.isSelected; }
            set { SetField(ref this.isSelected, value, "IsSelected"); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceLookupItem"/> class.
        /// </summary>
        public DeviceLookupItem()
        {
            // Strings start empty rather than null, and a new item is unselected.
            this.Id = string.Empty;
            this.Name = string.Empty;
            this.IsSelected = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceLookupItem"/> class.
        /// </summary>
        /// <param name="device">Device</param>
        public DeviceLookupItem(Device device)
        {
            // device must not be null. Its values are read once and not kept in sync.
            this.Id = device.Id;
            this.Name = device.Name;
            this.IsSelected = device.IsSelected;
        }
    }
}
