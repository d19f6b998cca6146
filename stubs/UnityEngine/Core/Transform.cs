// Stands in for Unity's engine: Transform and RectTransform (hierarchy, sibling order, translation and scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [System.NonSerialized] internal readonly List<Transform> m_children = new List<Transform>();
        [System.NonSerialized] private Transform m_parent;

        public Vector3 localPosition = Vector3.zero;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get => m_parent;
            set => SetParent(value, true);
        }

        public Transform root => m_parent == null ? this : m_parent.root;

        public int childCount => m_children.Count;

        public Transform GetChild(int index) => m_children[index];

        public IEnumerator GetEnumerator() => new List<Transform>(m_children).GetEnumerator();

        public Vector3 lossyScale => m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale);

        public Vector3 position
        {
            get => m_parent == null ? localPosition : m_parent.TransformPoint(localPosition);
            set => localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            // Unlike Unity, this returns only this transform's own rotation and does not combine
            // it with its parents' rotations.
            get => localRotation;
            set => localRotation = value;
        }

        /// <summary>
        /// Applies only the position and scale; rotation is ignored, while Unity also rotates the
        /// point.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) => position + Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 d = p - position;
            Vector3 s = lossyScale;
            return new Vector3(s.x == 0f ? 0f : d.x / s.x, s.y == 0f ? 0f : d.y / s.y, s.z == 0f ? 0f : d.z / s.z);
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == m_parent)
            {
                return;
            }
            Vector3 world = position;
            Vector3 scale = lossyScale;
            bool was = gameObject.activeInHierarchy;
            m_parent?.m_children.Remove(this);
            m_parent = newParent;
            newParent?.m_children.Add(this);
            if (worldPositionStays)
            {
                position = world;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(ps.x == 0f ? 0f : scale.x / ps.x, ps.y == 0f ? 0f : scale.y / ps.y, ps.z == 0f ? 0f : scale.z / ps.z);
            }
            EngineHost.ActiveChanged(gameObject, was);
        }

        public int GetSiblingIndex() => m_parent == null ? 0 : m_parent.m_children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (m_parent == null)
            {
                return;
            }
            List<Transform> list = m_parent.m_children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.m_children.Find(c => c.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            // anchorMin and anchorMax are never read. anchoredPosition is just localPosition,
            // while Unity measures it from the anchors' reference point.
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        public Vector2 offsetMin
        {
            get => anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y);
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += new Vector2(d.x * (1f - pivot.x), d.y * (1f - pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + new Vector2(sizeDelta.x * (1f - pivot.x), sizeDelta.y * (1f - pivot.y));
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += new Vector2(d.x * pivot.x, d.y * pivot.y);
            }
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = TransformPoint(new Vector3(r.x, r.y, 0f));
            corners[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0f));
            corners[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0f));
            corners[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0f));
        }
    }
}
