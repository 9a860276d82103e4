// Stand-in for UnityEngine.Transform (Unity engine cannot be had here): the parent/child tree with
// local values; world position composes parents' positions and scales, rotation is not applied to it.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform p;
        [NonSerialized] internal List<Transform> kids = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => p;
            set => SetParent(value);
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool was = go.activeInHierarchy;
            Attach(Alive(parent) ? parent : null);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                localScale = p is null ? ws : Div(ws, p.lossyScale);
            }
            if (was != go.activeInHierarchy)
                EngineLoop.Refresh(go);
        }

        internal void Attach(Transform parent)
        {
            if (!(p is null))
                p.kids.Remove(this);
            p = parent;
            if (!(parent is null))
                parent.kids.Add(this);
        }

        /// <summary>Swaps this Transform for a RectTransform with the same place in the tree and local values.</summary>
        internal RectTransform Replace()
        {
            var rt = new RectTransform { go = go, p = p, kids = kids, localPosition = localPosition, localRotation = localRotation, localScale = localScale };
            foreach (Transform k in kids)
                k.p = rt;
            if (!(p is null))
                p.kids[p.kids.IndexOf(this)] = rt;
            go.comps[0] = rt;
            destroyed = true;
            return rt;
        }

        internal Vector3 lossyScale => p is null ? localScale : Vector3.Scale(p.lossyScale, localScale);

        public Vector3 position
        {
            get => p is null ? localPosition : p.position + Vector3.Scale(p.lossyScale, localPosition);
            set => localPosition = p is null ? value : Div(value - p.position, p.lossyScale);
        }

        public Quaternion rotation
        {
            get => p is null ? localRotation : p.rotation * localRotation;
            set => localRotation = p is null ? value : p.rotation.inverse * value;
        }

        /// <summary>
        /// Always (0, 0, 1), whatever the rotation; Unity gives the object's forward axis in world
        /// space, rotation * Vector3.forward.
        /// </summary>
        public Vector3 forward => new Vector3(0, 0, 1);

        static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

        /// <summary>
        /// Undoes only the position and scale of the parent chain; Unity's InverseTransformPoint
        /// also undoes the world rotation.
        /// </summary>
        public Vector3 InverseTransformPoint(Vector3 position) => Div(position - this.position, lossyScale);

        public int childCount => kids.Count;
        public Transform GetChild(int index) => kids[index];

        /// <summary>A child by name, or a path of names "a/b"; inactive children count too.</summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string s in n.Split('/'))
            {
                t = t.kids.Find(k => k.name == s);
                if (t is null)
                    return null;
            }
            return t;
        }

        public Transform FindChild(string n) => Find(n);

        public void SetAsLastSibling()
        {
            List<Transform> list = p?.kids;
            if (list != null)
            {
                list.Remove(this);
                list.Add(this);
            }
            else
            {
                EngineLoop.objects.Remove(go);
                EngineLoop.objects.Add(go);
            }
        }

        /// <summary>The index among the parent's children, or among the scene's root objects.</summary>
        public int GetSiblingIndex()
        {
            if (!(p is null))
                return p.kids.IndexOf(this);
            int i = 0;
            foreach (GameObject g in EngineLoop.objects)
            {
                if (ReferenceEquals(g.transform, this))
                    return i;
                if (g.transform.p is null)
                    i++;
            }
            return -1;
        }

        public IEnumerator GetEnumerator() => kids.ToArray().GetEnumerator();
    }
}
