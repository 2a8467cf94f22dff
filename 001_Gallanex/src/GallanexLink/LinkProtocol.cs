/*
 * Fixes the link's RPC names, version range and marker byte, and picks the highest version two
 * sides' ranges share.
 */
namespace GallanexLink
{
    /// <summary>Protocol constants shared by both sides of the link.</summary>
    public static class LinkProtocol
    {
        public const ushort Version = 1;
        public const ushort MinVersion = 1;
        public const string RpcToClient = "GALLANEX_S2C";
        public const string RpcToServer = "GALLANEX_C2S";
        public const byte Magic = 0xA1;

        /// <summary>The highest version both ranges share, or 0 when they share none.</summary>
        public static int Negotiate(int aMin, int aMax, int bMin, int bMax)
        {
            // Ranges 1–3 and 2–5 overlap on 2–3, so 3 is chosen. Ranges 1–1 and 2–2 give low 2
            // above high 1, so the result is 0. Because 0 also means no match, a range ending at 0
            // or below never agrees.
            int low = System.Math.Max(aMin, bMin);
            int high = System.Math.Min(aMax, bMax);
            if (high < low || high <= 0)
            {
                return 0;
            }
            return high;
        }
    }
}
