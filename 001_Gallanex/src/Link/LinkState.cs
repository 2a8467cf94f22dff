namespace Gallanex.Link
{
    using GallanexLink;

    /// <summary>Phases of the link.</summary>
    internal enum LinkState { Dormant, Advertised, Welcomed, Incompatible }
}
