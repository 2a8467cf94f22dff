/*
 * Seven state constants; DATAFILES_UNAVAILABLE is zero and the default, INDETERMINE six.
 */
namespace Gallanex
{
    public enum EtatTraitement
    {
        DATAFILES_UNAVAILABLE,
        FREE,
        PROCESSING,
        FAILED,
        SUCCESS,
        VALIDATED,
        INDETERMINE
    }
}
