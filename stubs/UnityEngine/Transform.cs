// Stand-in for UnityEngine.Transform: position and the parent/child tree of GameObjects.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> m_children = new List<Transform>();
        private Transform _parent;

        public Vector3 position { get; set; }

        public Transform parent => _parent;

        public int childCount => m_children.Count;

        public void SetParent(Transform p)
        {
            _parent?.m_children.Remove(this);
            _parent = p;
            p?.m_children.Add(this);
        }

        public Transform GetChild(int index) => m_children[index];

        /// <summary>
        /// Matches direct children by exact name only, whereas Unity also follows slash-separated
        /// paths.
        /// </summary>
        public Transform Find(string n)
        {
            foreach (Transform child in m_children)
            {
                if (child.gameObject.name == n) return child;
            }
            return null;
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t._parent)
            {
                if (t == p) return true;
            }
            return false;
        }
    }
}
