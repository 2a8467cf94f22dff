/*
 * Three constants valued zero to two; NOAPAC is the default.
 */
namespace Gallanex
{
    public enum OptionMed
    {
        NOAPAC,
        FICHIERUNIQUE,
        DOUBLEFICHIERS
    }
}
