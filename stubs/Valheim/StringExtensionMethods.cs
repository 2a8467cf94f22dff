// Stand-in for Valheim's string hashing: a stable hash of a name (the same in every process; FNV-1a over the characters), used for prefab and ZDO variable keys.
public static class StringExtensionMethods
{
    public static int GetStableHashCode(this string str)
    {
        unchecked
        {
            uint hash = 2166136261;
            foreach (char c in str)
            {
                hash = (hash ^ c) * 16777619;
            }
            return (int)hash;
        }
    }
}
