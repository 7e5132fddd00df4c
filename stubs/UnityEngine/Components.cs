// Stand-in for Unity's state-only components: Canvas, CanvasGroup, Light, Renderer, Rigidbody, AudioSource.
using System;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    /// <summary>
    /// Covers the whole screen at scale 1 unless set otherwise.
    /// </summary>
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
        public float scaleFactor = 1f;
        public bool overrideSorting;
        public int sortingLayerID;

        public Rect pixelRect => new Rect(0f, 0f, Screen.width, Screen.height);

        public static void ForceUpdateCanvases()
        {
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }

    public sealed class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// Holds its velocities; nothing moves the body.
    /// </summary>
    public sealed class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
    }

    public sealed class AudioClip : Object
    {
    }

    /// <summary>
    /// Playing a clip prints "[sound] " and the clip's name; without a clip nothing plays.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;

        /// <summary>
        /// Set by Play and Pause; read by tests.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
            if (clip != null)
            {
                Console.WriteLine("[sound] " + clip.name);
            }
        }

        public void Pause()
        {
            isPlaying = false;
        }
    }
}
