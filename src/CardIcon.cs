using System;
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A card on the UI: its back until it is turned, then its face with the quality, what it
/// improves, the bonus it brings and how many are held.
/// </summary>
public class CardIcon : MonoBehaviour
{
    public GameObject back;
    public GameObject front;
    public Image icon;
    public Text qualityText;
    public Text descriptionText;
    public Text additionText;
    public Text amountText;
    /// <summary>
    /// Marks a card opened since the Cards window was last closed.
    /// </summary>
    public GameObject newTip;

    /// <summary>
    /// How much the new-cards window bounces when a card of each quality turns.
    /// </summary>
    private static readonly float[] FLIP_PUNCH_SCALES = { 1.05f, 1.1f, 1.2f };

    private CardsData.Data data;

    /// <summary>
    /// Fills the card and shows its back.
    /// </summary>
    public void InitializeCard(CardsData.Data cardData)
    {
        data = cardData;
        icon.sprite = data.icon;
        qualityText.text = LocalizationManager.GetTranslation("CardQuality_" + data.quality);
        descriptionText.text = LocalizationManager.GetTranslation(data.descriptionTerm);
        additionText.text = GetAdditionText();
        amountText.text = "x" + data.Amount;
        newTip.SetActive(false);
        back.SetActive(true);
        front.SetActive(false);
    }

    public void ShowFront()
    {
        back.SetActive(false);
        front.SetActive(true);
    }

    /// <summary>
    /// Turns the card over on unscaled time. Halfway, with the face up, onFlip gets the bounce
    /// scale of the card's quality; onDone runs when the card lies flat again.
    /// </summary>
    public void ShowFrontAnimation(Action<float> onFlip, Action onDone)
    {
        transform.DOLocalRotate(new Vector3(0f, 90f, 0f), 0.15f).SetUpdate(true).OnComplete(() =>
        {
            ShowFront();
            onFlip(FLIP_PUNCH_SCALES[(int)data.quality]);
            transform.DOLocalRotate(Vector3.zero, 0.15f).SetUpdate(true).OnComplete(() =>
            {
                onDone();
            });
        });
    }

    public void SwitchAdditionTextVisible(bool visible)
    {
        additionText.gameObject.SetActive(visible);
    }

    /// <summary>
    /// Gem cards show the gems they gave; discounts and fewer cube maker taps show a minus; the
    /// percent bonuses a plus and a percent sign.
    /// </summary>
    private string GetAdditionText()
    {
        switch (data.type)
        {
            case CardsData.CardType.Gem:
                return "+" + data.GemAmount;
            case CardsData.CardType.CubeCreaterClickCount:
                return "-" + data.GetEffectValue;
            case CardsData.CardType.CubeCreaterUpgradeDiscount:
            case CardsData.CardType.CubeUpgradeDiscount:
            case CardsData.CardType.MonsterLifeDiscount:
            case CardsData.CardType.EliteLifeDiscount:
            case CardsData.CardType.BossLifeDiscount:
                return "-" + data.GetEffectValue + "%";
            default:
                return "+" + data.GetEffectValue + "%";
        }
    }
}
