using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Cards window. currentCardsList holds the player's opened cards at every moment (one entry
/// per type and quality held, Amount = how many), because card bonuses are read from it
/// everywhere; DataManager fills it at boot and again on UI_UPDATE_CARD_LIST.
/// </summary>
public class UICards : MonoBehaviour
{
    public static List<CardsData.Data> currentCardsList = new List<CardsData.Data>();
    /// <summary>
    /// Cards opened since the window was last closed; they show as new.
    /// </summary>
    public static List<CardsData.Data> newCardsList = new List<CardsData.Data>();

    [SerializeField]
    private RectTransform content;

    public static void FlushCurrentCardsList()
    {
        currentCardsList.Clear();
        foreach (CardsData.Data data in DLSingleton<DataManager>.Instance.CardsData.m_Data)
        {
            int amount = SaveData.CARD.LOAD(data.type, data.quality, true);
            if (amount > 0)
            {
                CardsData.Data card = CardsData.GetCopy(data, amount);
                card.isOpened = true;
                currentCardsList.Add(card);
            }
        }
    }

    private void OnEnable()
    {
        Messenger.AddListener(DLEvents.UI_UPDATE_CARD_LIST, Rebuild);
        Rebuild();
        Messenger<UIMainButtons.NewTipType>.Broadcast(DLEvents.UI_NEW_TIP_HIDE, UIMainButtons.NewTipType.NewCards);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener(DLEvents.UI_UPDATE_CARD_LIST, Rebuild);
        newCardsList.Clear();
    }

    private void Rebuild()
    {
        FlushCurrentCardsList();
        // Destroy is deferred to the end of the frame, so the indices stay valid in the loop.
        for (int i = 0; i < content.childCount; i++)
        {
            Destroy(content.GetChild(i).gameObject);
        }
        foreach (CardsData.Data data in currentCardsList)
        {
            CardIcon cardIcon = Instantiate(Resources.Load<CardIcon>(GameSettings.RES_CARD_ICON), content);
            cardIcon.InitializeCard(data);
            cardIcon.ShowFront();
            cardIcon.newTip.SetActive(newCardsList.Exists(n => n.type == data.type && n.quality == data.quality));
        }
    }
}
