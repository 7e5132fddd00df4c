using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Number and time formatting, screen-shape flags and small geometry helpers.
/// </summary>
public static class DLUtils
{
    /// <summary>
    /// Gravity that FindInitialVelocity solves for, Unity's default Physics.gravity.
    /// </summary>
    private const float GRAVITY = 9.81f;

    private static readonly string[] NUMBER_SUFFIXES = { "", "K", "M", "B", "T", "P", "E" };

    /// <summary>
    /// Values below 1000 are written in full; larger ones are cut down to at most the given number
    /// of decimals with a K, M, B... suffix, never rounded up: 1234 gives "1.2K" with one decimal,
    /// 1500000 gives "1.5M", 2000 gives "2K".
    /// </summary>
    public static string ConvertIntToString(long value, int digits = 1)
    {
        if (value < 1000)
        {
            return value.ToString();
        }
        int suffix = 0;
        double shown = value;
        while (shown >= 1000 && suffix < NUMBER_SUFFIXES.Length - 1)
        {
            shown /= 1000;
            suffix++;
        }
        double scale = System.Math.Pow(10, digits);
        shown = System.Math.Floor(shown * scale) / scale;
        return shown.ToString("0." + new string('#', digits), System.Globalization.CultureInfo.InvariantCulture) + NUMBER_SUFFIXES[suffix];
    }

    /// <summary>
    /// Launch velocity of a body thrown from start that lands on target under gravity. The flight
    /// tops out maxHeightOffset above start (or at the target when that is higher); rangeOffset
    /// is added to the horizontal distance, so the shot lands a little beyond the target.
    /// </summary>
    public static Vector3 FindInitialVelocity(Vector3 start, Vector3 target, float maxHeightOffset, float rangeOffset)
    {
        Vector3 direction = new Vector3(target.x - start.x, 0f, target.z - start.z);
        float range = direction.magnitude + rangeOffset;
        float maxY = Mathf.Max(start.y + maxHeightOffset, target.y);

        float upSpeed = Mathf.Sqrt(2f * GRAVITY * (maxY - start.y));
        float flightTime = upSpeed / GRAVITY + Mathf.Sqrt(2f * (maxY - target.y) / GRAVITY);
        // Start, top and target at one height leave no time to fly; the shot then takes a second.
        if (flightTime <= 0f)
        {
            flightTime = 1f;
        }
        Vector3 velocity = direction.normalized * (range / flightTime);
        velocity.y = upSpeed;
        return velocity;
    }

    public static string FormatTime_HH_MM_SS(int seconds)
    {
        return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }

    /// <summary>
    /// count distinct values from min (inclusive) to max (exclusive), in random order.
    /// </summary>
    public static int[] GetRandomArray(int count, int min, int max)
    {
        List<int> pool = new List<int>();
        for (int i = min; i < max; i++)
        {
            pool.Add(i);
        }
        int[] result = new int[count];
        for (int i = 0; i < count; i++)
        {
            int pick = Random.Range(i, pool.Count);
            result[i] = pool[pick];
            pool[pick] = pool[i];
        }
        return result;
    }

    /// <summary>
    /// A screen more than twice as tall as wide (the notched phones).
    /// </summary>
    public static bool IsDonkeyFace
    {
        get
        {
            return (float)Screen.height / Screen.width > 2f;
        }
    }

    /// <summary>
    /// A 4:3 screen.
    /// </summary>
    public static bool IsIpad
    {
        get
        {
            return (float)Screen.height / Screen.width < 1.5f;
        }
    }

    public static Color RGBTOUnityColor(int r, int g, int b, int a)
    {
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    /// <summary>
    /// The world position on the canvas where the game camera shows t.
    /// </summary>
    public static Vector3 WorldToUIPoint(Canvas canvas, Transform t)
    {
        RectTransform canvasRect = canvas.transform as RectTransform;
        Vector3 screenPoint = GameManager.MainCamera.WorldToScreenPoint(t.position);
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasRect, screenPoint, UICamera.Instance.uiCamera, out localPoint);
        return canvasRect.TransformPoint(localPoint);
    }
}
