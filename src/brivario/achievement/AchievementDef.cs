using System.Collections.Generic;

namespace brivario.achievement
{
    /// <summary>
    /// One row of data/achievements. An empty argColor, argType or argQuality matches any value of
    /// the event; a row whose cond has no target (newworld) leaves target empty.
    /// </summary>
    public class AchievementDef
    {
        public int id;
        public string cond;
        public string target;
        public string argColor;
        public string argType;
        public string argQuality;
        public int visualOrder;
        public int maxPhase;
        public long progress;
        public long progressStepGrow;
        public float progressGrow;
        public int goldAward;
        public int gemAward;
        public int premiumInvisible;
        public string desc_fmt;

        static readonly HashSet<string> VALID_CONDS = new HashSet<string>()
        {
            "kill", "upgrade", "watch", "clear_stage", "click", "use_function",
            "collect", "sell", "buy", "merge", "unlock", "newworld",
        };

        /// <summary>
        /// Card type names used in the argType column. Gem cards are not collected as cards, so
        /// they have no name.
        /// </summary>
        public static Dictionary<string, CardsData.CardType> STRING_TO_CARDTYPE = new Dictionary<string, CardsData.CardType>()
        {
            {"cubedamage", CardsData.CardType.CubeDamage},
            {"cubecreaterupgradediscount", CardsData.CardType.CubeCreaterUpgradeDiscount},
            {"cubeupgradediscount", CardsData.CardType.CubeUpgradeDiscount},
            {"coindroprate", CardsData.CardType.CoinDropRate},
            {"monsterlifediscount", CardsData.CardType.MonsterLifeDiscount},
            {"elitelifediscount", CardsData.CardType.EliteLifeDiscount},
            {"bosslifediscount", CardsData.CardType.BossLifeDiscount},
            {"cubecritrate", CardsData.CardType.CubeCritRate},
            {"cubecritdamage", CardsData.CardType.CubeCritDamage},
            {"cubecreaterclickcount", CardsData.CardType.CubeCreaterClickCount},
            {"cubecreaterclickspeed", CardsData.CardType.CubeCreaterClickSpeed},
            {"offlinecoinaddition", CardsData.CardType.OfflineCoinAddition},
        };

        /// <summary>
        /// Card quality names used in the argQuality column.
        /// </summary>
        public static Dictionary<string, CardsData.Quality> STRING_TO_QUALITY = new Dictionary<string, CardsData.Quality>()
        {
            {"normal", CardsData.Quality.Normal},
            {"rare", CardsData.Quality.Rare},
            {"legendary", CardsData.Quality.Legendary},
        };

        public bool PremiumInvisible()
        {
            return 1 == premiumInvisible;
        }

        public static bool IsValidCond(string cond)
        {
            return null != cond && VALID_CONDS.Contains(cond);
        }

        /// <summary>
        /// Gives null for a type with no name.
        /// </summary>
        public static void CardTypeToString(CardsData.CardType type, out string str)
        {
            str = NameOf(STRING_TO_CARDTYPE, type);
        }

        /// <summary>
        /// Gives null for a quality with no name.
        /// </summary>
        public static void CardQualityToString(CardsData.Quality quality, out string str)
        {
            str = NameOf(STRING_TO_QUALITY, quality);
        }

        static string NameOf<T>(Dictionary<string, T> names, T value)
        {
            foreach (var pair in names)
            {
                if (EqualityComparer<T>.Default.Equals(pair.Value, value))
                {
                    return pair.Key;
                }
            }
            return null;
        }
    }
}
