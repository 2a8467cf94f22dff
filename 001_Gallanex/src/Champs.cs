/*
 * Four constants: MCO is zero, SMR one, HAD two, PSY three.
 */
namespace Gallanex
{
    public enum Champs
    {
        MCO,
        SMR,
        HAD,
        PSY
    }
}
