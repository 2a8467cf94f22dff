/*
 * Fifteen constants valued zero to fourteen; Mco members come first, then Psy, then Smr, so
 * inserting one shifts every later value.
 */
namespace Gallanex
{
    public enum ProcessType
    {
        McoSejours,
        McoFichSup,
        McoRsface,
        McoRsfOqn,
        McoSejoursLamda,
        McoRsfaceLamda,
        McoFichSupOqn,
        PsySejours,
        PsyRsfOqn,
        SmrSejours,
        SmrRsface,
        SmrSejoursLamda,
        SmrRsfaceLamda,
        SmrRsfOqn,
        SmrRsfOqnLamda
    }
}
