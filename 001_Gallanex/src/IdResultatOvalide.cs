/*
 * Three constants: TABOVALIDE is zero, ARRETVERS one, SCORES two.
 */
namespace Gallanex
{
    public enum IdResultatOvalide
    {
        TABOVALIDE,
        ARRETVERS,
        SCORES
    }
}
