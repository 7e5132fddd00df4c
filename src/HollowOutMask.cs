using UnityEngine;

/// <summary>
/// Full-screen dim layer of the tutorial with a hole over the target it points at.
/// </summary>
public class HollowOutMask : MonoBehaviour
{
    [SerializeField]
    RectTransform hole;

    /// <summary>
    /// The hole takes the target's place and size, so only the target shows through.
    /// </summary>
    public void SetTarget(RectTransform target)
    {
        hole.position = target.position;
        hole.sizeDelta = new Vector2(target.rect.width, target.rect.height);
    }
}
