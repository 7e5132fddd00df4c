/*
 * Purchase panel: the buy button starts the premium in-app purchase, and the panel hides itself
 * whenever a UI_PREMIUM_USER message arrives, whatever its value. Both handlers are attached only
 * while the panel is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPremium : MonoBehaviour
{
    public Button buyButton;

    private void OnEnable()
    {
        Messenger<bool>.AddListener(DLEvents.UI_PREMIUM_USER, PremiumUser_Listener);
        buyButton.onClick.AddListener(OnClickedBuyButton);
    }

    private void OnDisable()
    {
        Messenger<bool>.RemoveListener(DLEvents.UI_PREMIUM_USER, PremiumUser_Listener);
        buyButton.onClick.RemoveListener(OnClickedBuyButton);
    }

    private void PremiumUser_Listener(bool isPremiumUser)
    {
        UICaller.HIDE_UI_PREMIUM();
    }

    private void OnClickedBuyButton()
    {
        IAPManager.Instance.IAP_Premium();

        DoozyUI.UIManager.PlaySound("Click");
    }
}
