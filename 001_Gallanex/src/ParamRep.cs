/*
 * Eight constants, TRAVAIL zero through NB_MAX_ERR_AGREG seven, in declaration order.
 */
namespace Gallanex
{
    public enum ParamRep
    {
        TRAVAIL,
        SAUVEGARDE,
        RAPPORT,
        TELECHARGE,
        CHECK_TELECHARGE,
        CHECK_REPEAT_PARAM,
        AFFICHE_PARAM,
        NB_MAX_ERR_AGREG
    }
}
