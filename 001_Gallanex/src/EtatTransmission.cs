/*
 * Five constants from AUTORISEE, zero and the default, to INDISPONIBLE, four.
 */
namespace Gallanex
{
    public enum EtatTransmission
    {
        AUTORISEE,
        BLOQUEE,
        FERMEE,
        INDETERMINE,
        INDISPONIBLE
    }
}
