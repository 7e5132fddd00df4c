/*
 * Holds an asset-backed array of card definitions, where each card's effect value and gem price
 * scale with its Amount. GetCopy builds a separate Data from a template with its own amount, so
 * copies can differ from the template.
 */
using System;
using UnityEngine;

public class CardsData : ScriptableObject
{
    public const string CSVName = "CardsData.csv";

    public Data[] m_Data;

    /// <summary>
    /// Amount는 복사본꺼 따로 수정해야하므로 set, get 안먹힘
    /// </summary>
    public static Data GetCopy(Data c, int amount)
    {
        // Copies every field except isOpened and the cached gem amount, so each copy starts closed
        // and computes GemAmount afresh on first read.
        return new Data { type = c.type, quality = c.quality, icon = c.icon, descriptionTerm = c.descriptionTerm, Amount = amount, effectValue = c.effectValue, gemPrice = c.gemPrice, maxAmount = c.maxAmount};
    }

    public enum CardType
    {
        CubeDamage = 0, 
        CubeCreaterUpgradeDiscount = 1,
        CubeUpgradeDiscount = 2,
        CoinDropRate = 3,
        MonsterLifeDiscount = 4,
        EliteLifeDiscount = 5,
        BossLifeDiscount = 6,
        CubeCritRate = 7,
        CubeCritDamage = 8,
        Gem = 9,
        CubeCreaterClickCount = 10,
        CubeCreaterClickSpeed = 11,
        OfflineCoinAddition = 12
    }

    public enum Quality
    {
        Normal = 0, 
        Rare = 1,
        Legendary = 2
    }


    [Serializable]
    public class Data
    {
        public CardType type;
        public Quality quality;
        public Sprite icon;
        public string descriptionTerm;
        int amount = 1;
        public int Amount { get => amount; set  => amount = value; }


        private int gemAmount; //quality와 amount를 통해 결정되는 gem양
        /// <summary>
        /// =quality와 amount를 통해 결정되는 gem양
        /// </summary>
        public int GemAmount {
            get {
                // Zero or below means not yet computed; once the value is positive it is cached,
                // so later changes to Amount or quality do not change it.
                if(gemAmount <= 0){
                    gemAmount = GameSettings.GET_GEM_COUNT_FROM_GEM_CARD(quality, amount);
                }
                return gemAmount; 
            }
        }

        public int effectValue;

        /// <summary>
        /// Grows linearly with amount: an effectValue of 5 at Amount 3 gives 15.
        /// </summary>
        public int GetEffectValue { get => amount * effectValue; }

        public int gemPrice;
        /// <summary>
        /// amount * gemPrice
        /// </summary>
        public int GetGemPrice
        {
            get
            {
                return amount * gemPrice;
            }
        }

        /// <summary>
        /// gem카드의 경우 의미 없음
        /// </summary>
        public int maxAmount; //최대 레벨 means maximum amount of the card

        /// <summary>
        /// Not serialized, so this flag is never saved with the asset.
        /// </summary>
        [NonSerialized]
        public bool isOpened = false;
    }
}
