// Stand-in for DoozyUI's UICanvas: a named canvas; UIManager.GetMasterCanvas returns the one named "MasterCanvas".
using System.Collections.Generic;
using UnityEngine;

namespace DoozyUI
{
    public class UICanvas : MonoBehaviour
    {
        public const string MasterCanvasName = "MasterCanvas";

        private static readonly List<UICanvas> canvases = new List<UICanvas>();

        public string canvasName = MasterCanvasName;

        public Canvas Canvas
        {
            get { return GetComponent<Canvas>(); }
        }

        public RectTransform RectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }

        private void Awake()
        {
            Register(this);
        }

        /// <summary>
        /// For the host, like UIManager.Register: a canvas registers itself when it awakes.
        /// </summary>
        public static void Register(UICanvas canvas)
        {
            if (canvas != null && !canvases.Contains(canvas))
            {
                canvases.Add(canvas);
            }
        }

        internal static UICanvas Find(string name)
        {
            canvases.RemoveAll(c => c == null);
            return canvases.Find(c => c.canvasName == name);
        }
    }
}
