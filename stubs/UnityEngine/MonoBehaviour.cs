// Stand-in for UnityEngine.MonoBehaviour: a script component (no stand-in schedules a timed Invoke, so none is ever pending).
namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public bool IsInvoking(string methodName) => false;

        /// <summary>Runs the routine to its end at once: a yielded IEnumerator runs in place, any other yield just goes on.</summary>
        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            while (routine != null && routine.MoveNext())
            {
                if (routine.Current is System.Collections.IEnumerator inner) StartCoroutine(inner);
            }
            return new Coroutine();
        }
    }
}
