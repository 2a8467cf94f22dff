// Stand-in for UnityEngine.WaitForSecondsRealtime: a coroutine's wait of some real seconds (a runner just goes on).
namespace UnityEngine
{
    public class WaitForSecondsRealtime
    {
        public WaitForSecondsRealtime(float time)
        {
        }
    }
}
