// Stand-in for Quatevia.Securite.Util.StringExt (the maker's library is not available): the window title prefix.
namespace Quatevia.Securite.Util
{
    public static class StringExt
    {
        public static string strTitre = "Anonymisation de fichiers PMSI - Gestion des envois nationaux ( ";
    }
}
