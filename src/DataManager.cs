using System.IO;
using UnityEngine;

/// <summary>
/// Holds the card and upgrade tables, read from the CSV text assets named by their CSVName, and
/// keeps UICards.currentCardsList in step with the saved opened cards.
/// </summary>
public class DataManager : DLSingleton<DataManager>
{
    private CardsData cardsData;
    private UpgradeData upgradeData;

    /// <summary>
    /// Each type's qualities stand next to each other in Quality order, as GameSettings.DROP_CARD
    /// needs.
    /// </summary>
    public CardsData CardsData
    {
        get
        {
            if (cardsData == null)
            {
                LoadTables();
            }
            return cardsData;
        }
    }

    /// <summary>
    /// Rows in UpgradeDataType order, so type t is m_Data[(int)t - 1].
    /// </summary>
    public UpgradeData UpgradeData
    {
        get
        {
            if (upgradeData == null)
            {
                LoadTables();
            }
            return upgradeData;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        LoadTables();
        UICards.FlushCurrentCardsList();
        Messenger.AddListener(DLEvents.UI_UPDATE_CARD_LIST, UICards.FlushCurrentCardsList);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Messenger.RemoveListener(DLEvents.UI_UPDATE_CARD_LIST, UICards.FlushCurrentCardsList);
    }

    private void LoadTables()
    {
        cardsData = new CardsData();
        cardsData.m_Data = CSVSerializer.Deserialize<CardsData.Data>(LoadText(CardsData.CSVName));
        upgradeData = new UpgradeData();
        upgradeData.m_Data = CSVSerializer.Deserialize<UpgradeData.Data>(LoadText(UpgradeData.CSVName));
    }

    private static string LoadText(string csvName)
    {
        return Resources.Load<TextAsset>(Path.GetFileNameWithoutExtension(csvName)).text;
    }
}
