using System;
using I2.Loc;
using Services;

/// <summary>
/// The premium subscription through the app store. The store answers later; a paid answer
/// records the subscription, and setting IS_PREMIUM_USER last tells the game (UI_PREMIUM_USER).
/// </summary>
public class IAPManager : DLSingleton<IAPManager>
{
    public const string PRODUCT_PREMIUM = "premium_user";

    public void IAP_Premium()
    {
        AppStore.Purchase(PRODUCT_PREMIUM, OnPremiumPurchased);
    }

    public void IAP_Restore()
    {
        AppStore.Restore(OnRestored);
    }

    void OnPremiumPurchased(bool paid, string error)
    {
        if (paid)
        {
            ActivatePremium();
        }
        else
        {
            UICaller.SHOW_TIP(UICaller.TipType.onlyTip, LocalizationManager.GetTranslation("PurchaseFailed"));
        }
    }

    void OnRestored(string[] productIds)
    {
        if (Array.IndexOf(productIds, PRODUCT_PREMIUM) >= 0)
        {
            ActivatePremium();
        }
        else
        {
            UICaller.SHOW_TIP(UICaller.TipType.onlyTip, LocalizationManager.GetTranslation("RestoreFailed"));
        }
    }

    void ActivatePremium()
    {
        SaveData.PREMIUM_ACTIVED_BEFORE.VALUE = true;
        SaveData.PREMIUM_ACTIVE_TIME.VALUE = UnbiasedTime.Instance.Now().ToBinary();
        SaveData.IS_PREMIUM_USER.VALUE = true;
    }
}
