using DoozyUI;
using UnityEngine;

/// <summary>
/// Sits on a DoozyUI window: pauses the game while the window is open and tells the game, by
/// the panel events, when the window opens and closes.
/// </summary>
public class PauseGameWhenOpenWindow : MonoBehaviour
{
    /// <summary>
    /// Name sent with the panel events; empty means the window's element name.
    /// </summary>
    [SerializeField]
    string panelName;

    UIElement element;
    bool pausing;

    /// <summary>
    /// Listens from Awake to OnDestroy, so an event raised while the window is being hidden is
    /// still heard.
    /// </summary>
    void Awake()
    {
        element = GetComponent<UIElement>();
        if (string.IsNullOrEmpty(panelName))
        {
            panelName = element.elementName;
        }
        element.OnInAnimationsStart.AddListener(OnInAnimationsStart_listener);
        element.OnInAnimationsFinish.AddListener(OnInAnimationsFinish_listener);
        element.OnOutAnimationsStart.AddListener(OnOutAnimationsStart_listener);
        element.OnOutAnimationsFinish.AddListener(OnOutAnimationsFinish_listener);
    }

    void OnDestroy()
    {
        element.OnInAnimationsStart.RemoveListener(OnInAnimationsStart_listener);
        element.OnInAnimationsFinish.RemoveListener(OnInAnimationsFinish_listener);
        element.OnOutAnimationsStart.RemoveListener(OnOutAnimationsStart_listener);
        element.OnOutAnimationsFinish.RemoveListener(OnOutAnimationsFinish_listener);
    }

    void OnInAnimationsStart_listener()
    {
        SetPausing(true);
        SwitchBuyCubeButton(false);
        Messenger<string, GameObject>.Broadcast("panel-will-open", panelName, gameObject);
    }

    void OnInAnimationsFinish_listener()
    {
        Messenger<string, GameObject>.Broadcast("panel-opened", panelName, gameObject);
    }

    void OnOutAnimationsStart_listener()
    {
        Messenger<string, GameObject>.Broadcast("panel-will-close", panelName, gameObject);
    }

    void OnOutAnimationsFinish_listener()
    {
        SetPausing(false);
        SwitchBuyCubeButton(true);
        Messenger<string, GameObject>.Broadcast("panel-closed", panelName, gameObject);
    }

    /// <summary>
    /// A main window swaps the buy button for the close button; the buy button comes back only
    /// when no other main window stays open.
    /// </summary>
    void SwitchBuyCubeButton(bool showBuyButton)
    {
        if (element.elementCategory == "MainWindow" && (!showBuyButton
            || !UIManager.GetVisibleUIElements().Exists(e => e != element && e.elementCategory == "MainWindow")))
        {
            Messenger<bool>.Broadcast(DLEvents.UI_SWITCH_BUY_CUBE_BUTTON, showBuyButton);
        }
    }

    /// <summary>
    /// GAME_PAUSED_UI counts nested pauses, so each window adds exactly one and takes it back once.
    /// </summary>
    void SetPausing(bool pause)
    {
        if (pausing != pause)
        {
            pausing = pause;
            GameSettings.GAME_PAUSED_UI = pause;
        }
    }
}
