/*
 * Two constants: DGF is zero and the default, OQN is one.
 */
namespace Gallanex
{
    public enum Statuts
    {
        DGF,
        OQN
    }
}
