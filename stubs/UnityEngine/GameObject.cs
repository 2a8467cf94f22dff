// Stand-in for UnityEngine.GameObject: a named object holding components and a transform; AddComponent calls the component's Awake as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> s_all = new List<GameObject>();
        internal readonly List<Component> m_components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            s_all.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; private set; } = true;

        /// <summary>An inactive object's components are not woken; activating it calls Awake on those not yet woken, as Unity does.</summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (!value) return;
            foreach (Component c in m_components.ToArray())
            {
                Wake(c);
            }
        }

        private static void Wake(Component c)
        {
            if (c.m_awake) return;
            c.m_awake = true;
            SendMessage(c, "Awake");
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            c.name = name;
            m_components.Add(c);
            if (activeSelf) Wake(c);
            return c;
        }

        /// <summary>Calls a Unity message (Awake, Update, OnGUI, OnDestroy...) on one component, if it has it.</summary>
        public static void SendMessage(Component c, string message)
        {
            for (Type t = c.GetType(); t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    m.Invoke(c, null);
                    return;
                }
            }
        }

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }
    }
}
