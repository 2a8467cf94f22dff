// Stand-in for UnityEngine.Coroutine: the handle StartCoroutine returns.
namespace UnityEngine
{
    public sealed class Coroutine
    {
    }
}
