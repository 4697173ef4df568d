// Stand-in for UnityEngine (Unity engine): Transform and RectTransform, the object tree.
// Positions are plain offsets (no rotation or scale math). Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        internal Transform() { }

        public Transform parent { get => parentT; set => SetParent(value); }

        public void SetParent(Transform p) => SetParent(p, true);

        // Local values are kept whatever worldPositionStays says.
        public void SetParent(Transform p, bool worldPositionStays) => Engine.Reparent(this, p);

        public Transform root
        {
            get
            {
                var t = this;
                while (!(t.parentT is null)) t = t.parentT;
                return t;
            }
        }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }

        // Direct children by name along '/' segments; inactive ones too.
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t.children)
                    if (c.name == part) { next = c; break; }
                if (next is null) return null;
                t = next;
            }
            return t;
        }

        /// <summary>
        /// A root always gives 0 and ignores SetSiblingIndex here. Unity orders root objects among
        /// the scene's roots.
        /// </summary>
        public int GetSiblingIndex() => parentT is null ? 0 : parentT.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (parentT is null) return;
            var list = parentT.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public Vector3 localPosition { get; set; }

        public Vector3 position
        {
            get { return parentT is null ? localPosition : parentT.position + localPosition; }
            set { localPosition = parentT is null ? value : value - parentT.position; }
        }

        public Vector3 localScale { get; set; } = Vector3.one;

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    // anchoredPosition3D is the local position (anchors taken to meet at the pivot).
    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// Stored apart from the position here. In Unity, changing the offsets moves
        /// anchoredPosition and sizeDelta, and the reverse.
        /// </summary>
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }

        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}
