/*
 * Slides the UFO icon in from 300 units left of its layout position when the window's in-animation
 * starts, and back out there when the out-animation starts. SetUpdate(true) runs both tweens on
 * unscaled time.
 */
using DG.Tweening;
using DoozyUI;
using UnityEngine;
using UnityEngine.UI;

public class UIUFOWindow : MonoBehaviour {
    public RectTransform UFOIcon;

    private Vector3 UFOAnchorPos;

    private void Awake()
    {
        // The position is captured once, so each slide-in ends at the layout position rather than
        // where an earlier tween left the icon.
        UFOAnchorPos = UFOIcon.anchoredPosition3D;
    }

    void OnEnable()
    {
        this.GetComponent<UIElement>().OnInAnimationsStart.AddListener(OnInAnimationStart_listener);
        this.GetComponent<UIElement>().OnOutAnimationsStart.AddListener(OnOutAnimationsStart_listener);
    }

    void OnDisable()
    {
        this.GetComponent<UIElement>().OnInAnimationsStart.RemoveListener(OnInAnimationStart_listener);
        this.GetComponent<UIElement>().OnOutAnimationsStart.RemoveListener(OnOutAnimationsStart_listener);
    }

    void OnInAnimationStart_listener()
    {
        UFOIcon.anchoredPosition3D = new Vector3(UFOAnchorPos.x - 300, UFOAnchorPos.y, UFOAnchorPos.z);

        UFOIcon.DOAnchorPos3DX(UFOAnchorPos.x, 1.2f).SetUpdate(true).SetEase(Ease.OutExpo);
    }

    void OnOutAnimationsStart_listener()
    {
        UFOIcon.DOAnchorPos3DX(UFOAnchorPos.x - 300, 0.4f).SetUpdate(true).SetEase(Ease.OutBack);
    }
}
