/*
 * Opens the store's subscription-management page when the assigned button is clicked. The click
 * handler is attached only while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIManagementPremium : MonoBehaviour
{
    public Button managementPremiumButton;

    private void OnEnable()
    {
        managementPremiumButton.onClick.AddListener(OnClickedManagementButton);
    }

    private void OnDisable()
    {
        managementPremiumButton.onClick.RemoveListener(OnClickedManagementButton);
    }

    private void OnClickedManagementButton()
    {
        Application.OpenURL("https://buy.itunes.apple.com/WebObjects/MZFinance.woa/wa/manageSubscriptions");
    }
}
