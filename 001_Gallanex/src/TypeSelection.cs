/*
 * Two constants: FICHIER is zero and the default, DOSSIER is one.
 */
namespace Gallanex
{
    public enum TypeSelection
    {
        FICHIER,
        DOSSIER
    }
}
