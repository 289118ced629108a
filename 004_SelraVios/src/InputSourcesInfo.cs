using System.Collections.ObjectModel;

namespace SelraVio
{
    /// <summary>
    /// This class represents all input sources on the QH2GO device
    /// </summary>
    public class InputSourcesInfo : NotifyBase
    {
        private ObservableCollection<InputSourceItem> sources;
        private InputSourceItem currentSource;

        /// <summary>
        /// Gets or sets info about input sources on the QH2GO device
        /// </summary>
        public ObservableCollection<InputSourceItem> Sources
        {
            get { return sources; }
            set { SetField(ref sources, value); }
        }

        /// <summary>
        /// Gets or sets the current input source on the QH2GO device
        /// </summary>
        public InputSourceItem CurrentSource
        {
            get { return currentSource; }
            set { SetField(ref currentSource, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InputSourcesInfo"/> class
        /// </summary>
        public InputSourcesInfo()
        {
            this.Sources = new ObservableCollection<InputSourceItem>();
            this.CurrentSource = new InputSourceItem();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InputSourcesInfo"/> class
        /// </summary>
        /// <param name="other">Target object</param>
        public InputSourcesInfo(InputSourcesInfo other)
        {
            this.Sources = new ObservableCollection<InputSourceItem>();
            this.CurrentSource = new InputSourceItem();

            // Builds a new collection, but the entries are the same InputSourceItem instances as
            // in other. Edits to an item show up in both copies, while adding or removing items
            // affects only this one.
            foreach (InputSourceItem source in other.Sources)
            {
                this.Sources.Add(source);
            }

            // Takes the same instance as other rather than a copy, and replaces the placeholder
            // set above. Throws NullReferenceException if other is null, and the loop above does
            // the same if other.Sources is null.
            this.CurrentSource = other.CurrentSource;
        }
    }
}
