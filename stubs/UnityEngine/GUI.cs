// Stand-in for Unity's immediate-mode GUI: GUI.Label records the labels drawn in the latest frame.
using System.Collections.Generic;
using StubEngine;

namespace UnityEngine
{
    public sealed class Texture2D : Object
    {
    }

    public sealed class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    public sealed class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
    }

    public static class GUI
    {
        /// <summary>
        /// The texts of the labels drawn in the latest frame that drew any, for the host to print.
        /// </summary>
        public static readonly List<string> Labels = new List<string>();

        private static int labelsFrame = -1;

        public static void Label(Rect position, string text, GUIStyle style)
        {
            if (labelsFrame != Engine.FrameCount)
            {
                labelsFrame = Engine.FrameCount;
                Labels.Clear();
            }
            Labels.Add(text);
        }
    }
}
