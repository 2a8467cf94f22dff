/*
 * Two constants: TRANSM_REGLEMENTAIRE is zero, CONTROLE_QUALITE is one.
 */
namespace Gallanex
{
    public enum OptionModeUtil
    {
        TRANSM_REGLEMENTAIRE,
        CONTROLE_QUALITE
    }
}
