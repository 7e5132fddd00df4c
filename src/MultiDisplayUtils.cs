using UnityEngine;

public class MultiDisplayUtils : MonoBehaviour
{
    /// <summary>
    /// True only when a display other than the main one has been activated.
    /// </summary>
    public static bool IsMultiDisplay()
    {
        if (Display.displays.Length == 1)
            return false;

        // Check if a display other then the main one is set to active.
        for (int i = 1; i < Display.displays.Length; i++)
        {
            if (Display.displays[i].active)
                return true;
        }

        return false;
    }
}
