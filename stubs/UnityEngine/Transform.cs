// Stand-in for Unity's Transform (hierarchy, local and world position/rotation/scale, Find by path).
using System;
using System.Collections.Generic;
using StubEngine;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// World values compose parent-first: position = parent.position + parent.rotation * (parent.lossyScale * localPosition).
    /// </summary>
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        private Vector3 m_LocalPosition = new Vector3(0f, 0f, 0f);
        private Quaternion m_LocalRotation = Quaternion.identity;
        private Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set => m_LocalRotation = value;
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        public Vector3 position
        {
            get => parentT == null ? m_LocalPosition : parentT.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? m_LocalRotation : parentT.rotation * m_LocalRotation;
            set => m_LocalRotation = parentT == null ? value : Inverse(parentT.rotation) * value;
        }

        /// <summary>
        /// The parent's scales multiply axis by axis and rotation is ignored. Unity derives
        /// lossyScale from the world matrix, so a rotated child under a non-uniform scale reads
        /// differently there.
        /// </summary>
        public Vector3 lossyScale => parentT == null ? m_LocalScale : Mul(parentT.lossyScale, m_LocalScale);

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => m_LocalRotation.eulerAngles;
            set => m_LocalRotation = Quaternion.Euler(value);
        }

        public Vector3 forward => rotation * new Vector3(0f, 0f, 1f);

        public Transform parent
        {
            get => parentT;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentT != null)
                {
                    t = t.parentT;
                }
                return t;
            }
        }

        public int childCount => children.Count;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = m_LocalRotation * Mul(m_LocalScale, p) + m_LocalPosition;
            return parentT == null ? v : parentT.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentT != null)
            {
                p = parentT.InverseTransformPoint(p);
            }
            return Div(Inverse(m_LocalRotation) * (p - m_LocalPosition), m_LocalScale);
        }

        public Transform GetChild(int index)
        {
            // A bad index throws the list's ArgumentOutOfRangeException here, where Unity throws a
            // UnityException for a child out of bounds.
            return children[index];
        }

        /// <summary>
        /// Slash-separated names of children, inactive ones included; null when nothing matches.
        /// </summary>
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in t.children)
                {
                    if (child.go.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p != null && p.destroyed)
            {
                p = null;
            }
            if (ReferenceEquals(p, parentT))
            {
                return;
            }
            for (Transform t = p; t != null; t = t.parentT)
            {
                if (ReferenceEquals(t, this))
                {
                    Console.Error.WriteLine("[engine] SetParent would make a loop: " + go.name);
                    return;
                }
            }
            bool was = go.activeInHierarchy;
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            SceneData oldScene = root.go.rootScene;
            Link(p);
            if ((object)p == null && oldScene != null)
            {
                go.MoveToScene(oldScene);
            }
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                m_LocalScale = (object)p == null ? worldScale : Div(worldScale, p.lossyScale);
            }
            bool now = go.activeInHierarchy;
            if (was && !now)
            {
                Lifecycle.DeactivateTree(go);
            }
            else if (!was && now)
            {
                Lifecycle.ActivateTree(go);
            }
        }

        /// <summary>
        /// Moves this under p (null: no parent and no scene) with no lifecycle and no world correction.
        /// </summary>
        internal void Link(Transform p)
        {
            if (parentT != null)
            {
                parentT.children.Remove(this);
            }
            else if (go.rootScene != null)
            {
                go.MoveToScene(null);
            }
            parentT = p;
            if (p != null)
            {
                p.children.Add(this);
            }
        }

        /// <summary>
        /// Puts rt in this transform's place (same object, parent, children, sibling index and local values).
        /// </summary>
        internal void ReplaceWith(RectTransform rt)
        {
            rt.go = go;
            rt.m_LocalPosition = m_LocalPosition;
            rt.m_LocalRotation = m_LocalRotation;
            rt.m_LocalScale = m_LocalScale;
            rt.parentT = parentT;
            if (parentT != null)
            {
                parentT.children[parentT.children.IndexOf(this)] = rt;
            }
            foreach (Transform child in children)
            {
                child.parentT = rt;
                rt.children.Add(child);
            }
            children.Clear();
            parentT = null;
            go.components[0] = rt;
            destroyed = true;
        }

        internal void CopyLocalFrom(Transform t)
        {
            m_LocalPosition = t.m_LocalPosition;
            m_LocalRotation = t.m_LocalRotation;
            m_LocalScale = t.m_LocalScale;
        }

        internal static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n <= 0f)
            {
                return Quaternion.identity;
            }
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        private static Vector3 Mul(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        private static Vector3 Div(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
        }
    }
}
