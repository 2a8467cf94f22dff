// Stand-in for UnityEngine.WaitForFixedUpdate: a coroutine's wait for the next physics step (a runner just goes on).
namespace UnityEngine
{
    public sealed class WaitForFixedUpdate
    {
    }
}
