/*
 * Contract exposing a settable champPMSI code; NON_DEF is that enum's zero default.
 */
namespace Gallanex.IDOMAINE
{
    public interface IChampPMSI
    {
        champPMSI Code { get; set; }
    }

    public enum champPMSI
    {
        NON_DEF,
        SSR
    }


}
