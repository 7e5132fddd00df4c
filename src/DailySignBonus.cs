using System;

/// <summary>
/// One check-in reward: an amount of gems, or an amount of one card.
/// </summary>
[Serializable]
public class DailySignBonus
{
    public enum BonusType
    {
        Gem,
        Card
    }

    public BonusType bonusType;
    public int amount;
    public CardsData.CardType cardType;
    public CardsData.Quality cardQuality;
}
