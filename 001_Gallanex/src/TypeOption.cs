/*
 * Eight constants; NONE is zero, HOSPFACT seven, in declaration order.
 */
namespace Gallanex
{
    public enum TypeOption
    {
        NONE,
        ONGLET,
        MED_MEDAPAC,
        HOSPPMSI,
        DIALYSE,
        DIALYSE_MULTI_FINESS,
        MODE_UTILISATION,
        HOSPFACT
    }
}
