using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One day cell of the check-in window, or one of the three bonus options for tomorrow. The
/// reward shows as the gem icon or the card's icon with an amount; a day still to come shows its
/// rule icon instead.
/// </summary>
public class DailyCheckInItem : MonoBehaviour
{
    public Text titleNormal;
    public Transform tomorrowHolder;
    public Transform checkMark;
    public Transform checkMarkNormal;
    public Transform checkMarkMissed;
    public Text cardDesc;

    public Transform bonusContent;
    public Transform gemIcon;
    public Image cardIcon;
    public Text amountLabel;
    public Image dayIcon;

    /// <summary>
    /// Shows the reward; a null bonus shows none. A card also shows its description.
    /// </summary>
    public void SetBonus(DailySignBonus bonus)
    {
        if (null == bonus)
        {
            bonusContent.gameObject.SetActive(false);
            cardDesc.gameObject.SetActive(false);
            return;
        }
        bonusContent.gameObject.SetActive(true);
        amountLabel.text = string.Format("x{0}", bonus.amount);
        bool isCard = DailySignBonus.BonusType.Card == bonus.bonusType;
        gemIcon.gameObject.SetActive(!isCard);
        cardIcon.gameObject.SetActive(isCard);
        cardDesc.gameObject.SetActive(isCard);
        if (isCard)
        {
            var card = DLSingleton<DailySignController>.Instance.GetCardData(bonus.cardType, bonus.cardQuality);
            cardIcon.sprite = card.icon;
            cardDesc.text = LocalizationManager.GetTranslation(card.descriptionTerm);
        }
    }

    public void SetDayIcon(Sprite icon)
    {
        dayIcon.sprite = icon;
        dayIcon.gameObject.SetActive(true);
    }

    public void UnsetDayIcon()
    {
        dayIcon.gameObject.SetActive(false);
    }

    public void HideBonusContent()
    {
        bonusContent.gameObject.SetActive(false);
    }
}
