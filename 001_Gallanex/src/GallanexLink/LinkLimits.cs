/*
 * Caps on strings, packets, lists and parameter blobs; MaxParamBlob is half of MaxPacket.
 */
namespace GallanexLink
{
    /// <summary>Size limits for the link protocol.</summary>
    public static class LinkLimits
    {
        public const int MaxString = 512;
        public const int MaxPacket = 65536;
        public const int MaxList   = 512;
        public const int MaxParamBlob = 32768;
    }
}
