// Stand-in for Energy Bar Toolkit's EnergyBarFollowObject, ObjectFinder, MadTransform and RepeatedRendererUGUI (EnergyBarToolkit).
using UnityEngine;

namespace EnergyBarToolkit
{
    /// <summary>
    /// Keeps its object over followObject: each frame the followed object's screen point through the
    /// camera (plus offset) becomes this object's position. Subclasses may replace Update with their own.
    /// </summary>
    public class EnergyBarFollowObject : MonoBehaviour
    {
        public GameObject followObject;
        public Vector3 offset;
        public bool updateLookupReference;
        public ObjectFinder worldCamera = new ObjectFinder();

        private void Update()
        {
            if (followObject == null)
            {
                return;
            }
            Camera cam = worldCamera.Lookup<Camera>(this);
            if (cam != null)
            {
                MadTransform.SetPosition(transform, cam.WorldToScreenPoint(followObject.transform.position) + offset);
            }
        }
    }

    /// <summary>
    /// Finds the camera a bar is drawn for: the main camera.
    /// </summary>
    public class ObjectFinder
    {
        public T Lookup<T>(Component reference) where T : Component
        {
            return Camera.main as T;
        }
    }

    public static class MadTransform
    {
        public static void SetLocalPosition(Transform transform, Vector3 localPosition)
        {
            transform.localPosition = localPosition;
        }

        public static void SetPosition(Transform transform, Vector3 position)
        {
            transform.position = position;
        }
    }

    /// <summary>
    /// Draws its sprite repeatCount times (state only).
    /// </summary>
    public class RepeatedRendererUGUI : MonoBehaviour
    {
        public int repeatCount = 1;
    }
}
