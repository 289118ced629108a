using System;

namespace SelraVio
{
    /// <summary>
    /// SingleView is the zero value, so an uninitialised field starts in single view.
    /// </summary>
    public enum DesignMode
    {
        // Mode Single view
        SingleView,

        // Mode Multi Views
        MultiViews,

        // Mode View only (the design is shown, not edited)
        View
    }
}
