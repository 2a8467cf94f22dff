// Stand-in for UnityEngine.SceneManagement.SceneManager: nothing is called on it; it is here because the Chrono Ark plug-in imports its namespace.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
