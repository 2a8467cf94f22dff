/*
 * Five mode constants; VIDE is zero, so it is the default value.
 */
namespace Gallanex
{
    public enum ModeSaisie
    {
        VIDE,
        LECTURE,
        CREATION,
        MODIFICATION,
        DUPLICATION
    }
}
