/*
 * Four constants; NONE is zero, so an unset value reads as NONE.
 */
namespace Gallanex
{
    public enum TypeDeconnexion
    {
        NONE,
        CHANGING_FINESS,
        CHANGED_FINESS,
        DECONNEXION
    }
}
