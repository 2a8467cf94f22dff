// Stand-in for UnityEngine.Object: a named engine object that compares equal to null once destroyed, and the scene-wide lookups.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;

        public string name { get; set; }
        public HideFlags hideFlags { get; set; }

        /// <summary>
        /// Destroys at once and sends OnDestroy straight away, whereas Unity delays destruction
        /// until the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Component c in go.m_components.ToArray())
                {
                    GameObject.SendMessage(c, "OnDestroy");
                    c.m_destroyed = true;
                }
                foreach (Transform child in go.transform.m_children.ToArray()) Destroy(child.gameObject);
                GameObject.s_all.Remove(go);
            }
            else if (obj is Component c)
            {
                GameObject.SendMessage(c, "OnDestroy");
                c.gameObject.m_components.Remove(c);
            }
            obj.m_destroyed = true;
        }

        /// <summary>Every live component of type T in the scene.</summary>
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object
        {
            // Components on inactive objects are included here, whereas Unity leaves them out by
            // default.
            return GameObject.s_all.ToArray().SelectMany(g => g.m_components).OfType<T>().Where(c => c != null).ToArray();
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.m_destroyed;
            bool bNull = ReferenceEquals(b, null) || b.m_destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object exists) => exists != null;

        public override bool Equals(object other) => other is Object o ? this == o : (other == null && m_destroyed);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;
    }
}
