/*
 * Four constants; VALIDABLE is zero, so an unset value reads as VALIDABLE.
 */
namespace Gallanex
{
    public enum EtatValidation
    {
        VALIDABLE,
        VALIDATED_ES,
        VALIDATED_ARS,
        INDETERMINE
    }
}
