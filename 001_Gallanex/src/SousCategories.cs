/*
 * Thirteen constants valued zero to twelve; the first five share names with Categories, but RSFOQN
 * is four here and five there.
 */
namespace Gallanex
{
    public enum SousCategories
    {
        SEJOURS,
        SEJOURS_LAMDA,
        RSFACE,
        RSFACE_LAMDA,
        RSFOQN,
        LACTARIUM,
        PPCO,
        SMUR,
        USMP,
        RIHN,
        PCR,
        VACCIN,
        MONKEYPOX
    }
}
