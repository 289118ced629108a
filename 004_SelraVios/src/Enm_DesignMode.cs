using System;

namespace SelraVio
{
    public enum DesignMode
    {
        // Mode Single view
        SingleView,

        // Mode Multi Views
        MultiViews
    }
}
