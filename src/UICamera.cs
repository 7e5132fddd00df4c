using UnityEngine;

/// <summary>
/// Gives the camera that renders the DoozyUI master canvas, for screen to canvas conversions.
/// </summary>
public class UICamera : DLSingleton<UICamera>
{
    public Camera uiCamera;
}
