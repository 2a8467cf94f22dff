/*
 * Nine constants numbered zero to eight; AUCUNE is last, so the default zero is SEJOURS.
 */
namespace Gallanex
{
    public enum Categories
    {
        SEJOURS,
        SEJOURS_LAMDA,
        RSFACE,
        RSFACE_LAMDA,
        FICHSUP,
        RSFOQN,
        FICHSUPOQN,
        RSFOQN_LAMDA,
        AUCUNE
    }
}
