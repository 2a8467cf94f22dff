/*
 * Three constants; PROD is zero and therefore the default value.
 */
namespace Gallanex
{
    public enum TypeEnv
    {
        PROD,
        VALID,
        DEVEL
    }
}
