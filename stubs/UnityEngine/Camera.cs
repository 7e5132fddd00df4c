// Stand-in for Unity's Camera: a perspective projection onto the 1080x1920 screen; Camera.main is the enabled camera tagged MainCamera.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only a perspective projection exists in this stub; Unity's Camera also offers an
    /// orthographic mode and a per-camera viewport rect.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        private static readonly List<Camera> all = new List<Camera>();

        public Camera()
        {
            all.Add(this);
        }

        /// <summary>
        /// Vertical field of view in degrees.
        /// </summary>
        public float fieldOfView { get; set; } = 60f;

        public float nearClipPlane { get; set; } = 0.3f;

        /// <summary>
        /// Always the whole screen's width over its height, and read-only, whereas Unity's aspect
        /// can be assigned.
        /// </summary>
        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                all.RemoveAll(c => c.destroyed);
                foreach (Camera c in all)
                {
                    if (c.enabledFlag && c.go != null && c.go.activeInHierarchy && c.go.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        private float HalfHeightAt1 => (float)Math.Tan(fieldOfView * Math.PI / 360.0);

        /// <summary>
        /// Screen pixels from the bottom left; z is the distance in front of the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Transform.Inverse(transform.rotation) * (position - transform.position);
            float halfH = HalfHeightAt1 * local.z;
            float halfW = halfH * aspect;
            return new Vector3(Screen.width * 0.5f * (1f + local.x / halfW), Screen.height * 0.5f * (1f + local.y / halfH), local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfH = HalfHeightAt1 * position.z;
            float halfW = halfH * aspect;
            Vector3 local = new Vector3((position.x / (Screen.width * 0.5f) - 1f) * halfW, (position.y / (Screen.height * 0.5f) - 1f) * halfH, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 near = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
            return new Ray(near, far - near);
        }
    }

    public struct Ray
    {
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get; set; }

        public Vector3 direction
        {
            get => m_Direction;
            set => m_Direction = value.normalized;
        }
    }
}
