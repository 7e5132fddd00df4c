// Stand-in for Unity's platform and project settings: RuntimePlatform, SystemInfo, Display, QualitySettings, LayerMask, SortingLayer.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Desktop";
    }

    /// <summary>
    /// One display, the main one, which is active.
    /// </summary>
    public sealed class Display
    {
        public static Display[] displays = { new Display() };

        public bool active => true;
    }

    public enum ShadowQuality
    {
        Disable,
        HardOnly,
        All
    }

    public static class QualitySettings
    {
        public static ShadowQuality shadows = ShadowQuality.All;
    }

    /// <summary>
    /// Unity's built-in layers plus the project's layers (GameSettings.LAYER_*).
    /// </summary>
    public struct LayerMask
    {
        private static readonly string[] names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "UFO", "Cube", "Enemy", "Floor", "Bullet", "Gold"
        };

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(names, layerName);
        }
    }

    /// <summary>
    /// The project has the one sorting layer "Default".
    /// </summary>
    public struct SortingLayer
    {
        public int id { get; private set; }

        public static SortingLayer[] layers => new[] { new SortingLayer { id = 0 } };
    }
}
