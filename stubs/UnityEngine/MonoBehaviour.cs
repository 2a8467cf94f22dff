// Stand-in for UnityEngine.MonoBehaviour: a script component; Invoke schedules one of its methods by name, run when unscaled time reaches it (see RunInvokes).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        private static readonly List<(MonoBehaviour Owner, string Method, float At, float Repeat)> s_invokes = new List<(MonoBehaviour, string, float, float)>();

        public void Invoke(string methodName, float time) => s_invokes.Add((this, methodName, Time.time + time, -1f));

        public void InvokeRepeating(string methodName, float time, float repeatRate) => s_invokes.Add((this, methodName, Time.time + time, repeatRate));

        public bool IsInvoking(string methodName) => s_invokes.Any(i => ReferenceEquals(i.Owner, this) && i.Method == methodName);

        public void CancelInvoke(string methodName) => s_invokes.RemoveAll(i => ReferenceEquals(i.Owner, this) && i.Method == methodName);

        public void CancelInvoke() => s_invokes.RemoveAll(i => ReferenceEquals(i.Owner, this));

        /// <summary>Runs the routine to its end at once: a yielded IEnumerator runs in place, any other yield just goes on.</summary>
        public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
        {
            while (routine != null && routine.MoveNext())
            {
                if (routine.Current is System.Collections.IEnumerator inner) StartCoroutine(inner);
            }
            return new Coroutine();
        }

        /// <summary>Runs every scheduled method whose time has come (the engine does this each frame).</summary>
        public static void RunInvokes()
        {
            foreach (var i in s_invokes.ToArray())
            {
                if (i.At > Time.time) continue;
                s_invokes.Remove(i);
                if (i.Owner == null) continue;
                if (i.Repeat >= 0f) s_invokes.Add((i.Owner, i.Method, Time.time + i.Repeat, i.Repeat));
                GameObject.SendMessage(i.Owner, i.Method);
            }
        }
    }
}
