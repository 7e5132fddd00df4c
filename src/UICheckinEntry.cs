using DoozyUI;
using UnityEngine;

/// <summary>
/// Holder of the check-in entry button: shows the button on "ui-checkin-switch" "on" and hides it
/// on "off". It listens from Awake, so GameManager's broadcast in Start always reaches it.
/// </summary>
public class UICheckinEntry : MonoBehaviour
{
    public UIButton checkinButton;

    void Awake()
    {
        checkinButton.gameObject.SetActive(false);
        Messenger<string>.AddListener("ui-checkin-switch", OnCheckinSwitch);
    }

    void OnDestroy()
    {
        Messenger<string>.RemoveListener("ui-checkin-switch", OnCheckinSwitch);
    }

    void OnCheckinSwitch(string state)
    {
        checkinButton.gameObject.SetActive("on" == state);
    }
}
