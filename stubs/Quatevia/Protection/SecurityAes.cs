// Stand-in for the string-protection runtime whose table is not in the repository. Nothing is decoded:
// each id gives the placeholder "s" + id (lower case), and the stand-in service builds the same texts.
public static class SecurityAes
{
    public static string nEYuiU46dk(int id)
    {
        return "s" + id;
    }
}

namespace jbmlmrrIfPY2xVYU5v
{
    public static class LrRNF72aJfq7SgNy0q
    {
        public static string nEYuiU46dk(int id)
        {
            return SecurityAes.nEYuiU46dk(id);
        }
    }
}
