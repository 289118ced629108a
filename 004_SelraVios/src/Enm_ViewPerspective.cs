/*
 * Three view perspectives: physical only, hybrid or source only.
 */
namespace SelraVio
{
    public enum ViewPerspective
    {
        PhysicalViewOnly,
        Hybrid,
        SourceViewOnly
    }
}
