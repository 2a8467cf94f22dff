/*
 * Five constants, CARTCELLS_PATIENT zero through DMINTRAGHS four, in declaration order.
 */
namespace Gallanex
{
    public enum Datexp
    {
        CARTCELLS_PATIENT,
        CARTCELLS_SUIVI,
        MEDCANCER,
        IMMUNO,
        DMINTRAGHS
    }
}
