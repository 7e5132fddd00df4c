// Stand-in for Unity's Input: one finger fed by the host (Engine.Touch), mirrored as mouse button 0.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3
    }

    public struct Touch
    {
        public Vector2 position { get; set; }

        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// One host event is applied at the start of each frame: a down shows as Began that frame, a move
    /// (or a second down) as Moved, an up as Ended; Began and Moved turn Stationary next frame, and the
    /// touch is gone the frame after Ended. A move or up with no finger down is dropped.
    /// </summary>
    public static class Input
    {
        private static readonly Queue<KeyValuePair<int, Vector2>> events = new Queue<KeyValuePair<int, Vector2>>();
        private static bool down;
        private static Touch finger;

        public static bool multiTouchEnabled { get; set; } = true;

        public static int touchCount => down ? 1 : 0;

        public static Touch[] touches => down ? new[] { finger } : new Touch[0];

        public static Vector3 mousePosition => finger.position;

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && down && finger.phase == TouchPhase.Began;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && down && finger.phase == TouchPhase.Ended;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && down && finger.phase != TouchPhase.Ended;
        }

        internal static void Enqueue(int phase, Vector2 position)
        {
            events.Enqueue(new KeyValuePair<int, Vector2>(phase, position));
        }

        internal static void BeginFrame()
        {
            if (events.Count == 0)
            {
                return;
            }
            KeyValuePair<int, Vector2> e = events.Dequeue();
            if (!down)
            {
                if (e.Key == 0)
                {
                    down = true;
                    finger = new Touch { position = e.Value, phase = TouchPhase.Began };
                }
                return;
            }
            finger.position = e.Value;
            finger.phase = e.Key == 2 ? TouchPhase.Ended : TouchPhase.Moved;
        }

        internal static void EndFrame()
        {
            if (!down)
            {
                return;
            }
            if (finger.phase == TouchPhase.Ended)
            {
                down = false;
                return;
            }
            finger.phase = TouchPhase.Stationary;
        }
    }
}
