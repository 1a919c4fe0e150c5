// Stand-in for Unity's Transform and RectTransform: hierarchy, local and world position/rotation/scale. No UI layout is computed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;
        [NonSerialized] internal Transform m_parent;
        [NonSerialized] internal List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        public Vector3 position { get => TransformPoint(Vector3.zero); set => m_localPosition = m_parent is null ? value : m_parent.InverseTransformPoint(value); }
        public Quaternion rotation { get => m_parent is null ? m_localRotation : m_parent.rotation * m_localRotation; set => m_localRotation = m_parent is null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        public Vector3 lossyScale => m_parent is null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Matrix4x4 localToWorldMatrix => new Matrix4x4(TransformPoint(Vector3.right) - position, TransformPoint(Vector3.up) - position, TransformPoint(Vector3.forward) - position);

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
            return m_parent is null ? v : m_parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(m_localRotation) * ((m_parent is null ? p : m_parent.InverseTransformPoint(p)) - m_localPosition);
            return Vector3.Scale(v, Inverse(m_localScale));
        }

        static Vector3 Inverse(Vector3 s) => new Vector3(s.x == 0f ? 0f : 1f / s.x, s.y == 0f ? 0f : 1f / s.y, s.z == 0f ? 0f : 1f / s.z);

        // Local space, Euler degrees.
        public void Rotate(Vector3 eulers) => m_localRotation = m_localRotation * Quaternion.Euler(eulers);
        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));

        public Transform parent => m_parent;
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];
        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_parent)) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Attach(p);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                m_localScale = p is null ? scale : Vector3.Scale(scale, Inverse(p.lossyScale));
            }
            if (m_gameObject.activeInHierarchy) EngineLoop.Activate(m_gameObject);
            else EngineLoop.Deactivate(m_gameObject);
        }

        internal void Attach(Transform p)
        {
            Detach();
            m_parent = p;
            if (p is null) EngineLoop.s_roots.Add(m_gameObject);
            else p.m_children.Add(this);
        }

        internal void Detach()
        {
            if (m_parent is null) EngineLoop.s_roots.RemoveAll(g => ReferenceEquals(g, m_gameObject));
            else m_parent.m_children.Remove(this);
        }

        public void SetAsLastSibling()
        {
            Detach();
            Attach(m_parent);
        }
    }

    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal
        }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        /// <summary>
        /// The size comes from sizeDelta alone. That matches Unity only when anchorMin equals
        /// anchorMax, because with stretched anchors Unity adds part of the parent's size.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        // The local position's x and y, as with anchors at the parent's centre.
        public Vector2 anchoredPosition { get => m_localPosition; set => m_localPosition = new Vector3(value.x, value.y, m_localPosition.z); }

        /// <summary>
        /// This writes the width straight into sizeDelta and ignores the axis argument and the
        /// anchors. Unity subtracts the span the anchors take from the parent, so the two agree
        /// only when the anchors do not stretch.
        /// </summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size) => sizeDelta = new Vector2(size, sizeDelta.y);
    }
}
