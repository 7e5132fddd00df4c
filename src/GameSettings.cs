/*
 * Holds the game's shared tuning values and formulas as static members: layer, tag and resource
 * names, unlock tables, and methods that turn saved progress into numbers. The formulas read
 * SaveData (mission level, number of leaps through time, upgrade levels) and CARDS_ADDITION, which
 * sums the effects of the cards in UICards.currentCardsList, so their results move as progress and
 * cards change. Prices, coin and card drops, enemy life and offline rewards are all worked out
 * this way. GAME_PAUSED_UI keeps a nesting counter over Time.timeScale, so each pause request
 * needs a matching resume. CHECK_LOWER_MISSION_LEVEL writes back to SaveData, raising mission
 * level, gold, container counts and unlocked cube colours to the minimum for the current leap
 * count.
 */
using System;
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class GameSettings
{
    //==============================
    public static float OLD_TIME_SCALE = 1f;
    /// <summary>
    /// Setting true increments a counter and sets Time.timeScale to 0; setting false decrements it
    /// and restores the saved scale only when the counter reaches zero. Example: two panels pause
    /// (counter 2); closing one leaves counter 1 and time stopped; closing the second restores the
    /// old scale. Extra false writes clamp the counter at 0 rather than letting it go negative.
    /// </summary>
    public static bool GAME_PAUSED_UI //多重或解除暫停
    {
        set
        {
            if (value)
            {
                if (game_paused_ui != value)
                {
                    // The scale is saved only on the first pause; saving again while paused would
                    // store 0, and the final resume would leave the game frozen.
                    OLD_TIME_SCALE = Time.timeScale;
                    game_paused_ui = value;
                }
                pause_counter++;
                Time.timeScale = 0f;
            }
            else
            {
                pause_counter--;
                if (pause_counter <= 0)
                {
                    pause_counter = 0;
                    if (game_paused_ui)
                    {
                        game_paused_ui = false;
                        Time.timeScale = OLD_TIME_SCALE;
                    }
                }
            }
        }

        get
        {
            return game_paused_ui;
        }
    }
    /// <summary>
    /// Nesting depth of pause requests, kept at 0 or above by the setter.
    /// </summary>
    private static int pause_counter = 0;
    private static bool game_paused_ui = false;

    public static bool LOW_QUALITY_MODE = false;
    public static bool CAN_OVERAGE_CUBE_BY_CLICK = false; //一鍵點擊的超過時後開很多格
    public static readonly uint NEW_USER_GOLD_VALUE = 20;
    public static readonly int NEW_USER_MERGE_COUNT = 4;
    public static readonly int NEW_USER_TURRET_COUNT = 1;
	public const int UPGRADE_TIP_STAGE = 6;
    public const int ADS_TUTOR_MAX_STAGE = 15;

    public static readonly float DOUBLE_GAME_SPEED = 1.6f;
    public static readonly float CONTAINER_RANGE = 5f;
    
    public static readonly float CUBE_CREATER_AUTO_CLICK_INTERVAL = 5f;

    public const int MAX_MERGE_CONTAINER_VALUE = 16;
    public const int MAX_TURRET_CONTAINER_VALUE = 12;

    public static readonly int UFO_SHOW_LEVEL = 11;
    public static readonly Color LIGHT_COLOR_NORMAL = DLUtils.RGBTOUnityColor(255, 255, 255, 255);
    public static readonly Color LIGHT_COLOR_BOSS = DLUtils.RGBTOUnityColor(255, 155, 155, 255);
    public const int TASK_TUTORIAL_START_LEVEL = 18;
    public const int AUTOMERGE_GUIDE_START_LEVEL = 8;
    public const int AUTOMERGE_GUIDE_START_LEVEL_BEG = 9;
    public static readonly Vector3 DRAG_OFFSET = new Vector3(0, 0, 1);
    public static readonly float GOLD_SIZE_VALUE_SMALL = 0.5f;
    public static readonly float GOLD_SIZE_VALUE_MEDIUM = 0.8f;
    public static readonly float GOLD_SIZE_VALUE_BIG = 1.1f;

    public static readonly int ENEMY_COUNT_PER_MISSION = 10;
    public static readonly float ENEMY_UNIT_INTERVAL = 1f;
    public static readonly float MISSION_INTERVAL = 3f;
    public static readonly float GOLD_AUTO_PICK_WAIT_TIME = 3f;
    public static readonly float CARD_AUTO_PICK_WAIT_TIME = 3.3f;

    public static readonly int BOSS_MISSION_COUNT = 10;
    public static readonly float ENEMY_BASE_SPEED = 3f;

    public static readonly string LAYER_UFO = "UFO";
    public static readonly string LAYER_CUBE = "Cube";
    public static readonly string LAYER_ENEMY = "Enemy";
    public static readonly string LAYER_FLOOR = "Floor";
    public static readonly string LAYER_BULLET = "Bullet";
    public static readonly string LAYER_UI = "UI";
    public static readonly string LAYER_GOLD = "Gold";


    public static readonly string TAG_ENEMY_START_POINT = "EnemyStartPoint";
    public static readonly string TAG_ENEMY_END_POINT = "EnemyEndPoint";
    public static readonly string TAG_ENEMY_CONTAINER = "EnemysContainer";
    public static readonly string TAG_MERGE_PLANE_CENTER_POINT = "MeggePlaneCenterPoint";
    public static readonly string TAG_CONTAINER_ON_MERGE = "ContainerOnMerge";
    public static readonly string TAG_CONTAINER_ON_TURRET = "ContainerOnTurret";
    public static readonly string TAG_CONTAINER_ON_ASHCAN = "ContainerOnAshcan";

    public static readonly string RES_MISSION_INFO_LABEL = "MissionInfoLabel";
    public static readonly string RES_DROP_POINT_EFFECT = "DropPointEffect";
    public static readonly string RES_NO_GRID_TIP_EFFECT = "NoGridTipEffect";
    public static readonly string RES_TURRET_LOCK = "TurretLock";
    public static readonly string RES_MERGE_LOCK = "MergeLock";
    public static readonly string RES_ENEMY_LIFE_BAR = "EnemyLifeBar";
    public static readonly string RES_GOLD_3D = "Icon_gold_3d";

    public static readonly string RES_TIP_DAMAGE = "Tip_Damage";
    public static readonly string RES_TIP_START_MISSION = "Tip_StartMission";
    public static readonly string RES_TIP_START_MISSION_BOSS = "Tip_StartMission_Boss";
    public static readonly string RES_TIP_END_MISSION = "Tip_EndMission";
    public static readonly string RES_TIP_EMPTY_TURRET = "Tip_NewTurrtContainer";

    public static readonly string RES_CARD_ICON = "CardIcon";
    public static readonly string RES_CARD_ICON3D = "CardIcon3D";
    public static readonly string RES_GEM_ICON = "GemIcon";

    public static readonly string RES_ENEMY_EXPLOSION = "EnemyExplosion";
    public static readonly string RES_SELL_CUBE_TIP = "SellCubeTip";
    public static readonly string RES_ASHCAN_TIP = "AshcanTip";

    public static readonly string RES_UFO = "UFO";

    #region 方塊建立位置可以選擇
    /// <summary>
    /// Needed clicks are (level - 1) * step + 3 - card bonus, clamped to 1..999. The step equals
    /// the creator level for levels 1–4 and is 5 for any other level. Example: level 3 with a card
    /// bonus of 2 gives (3-1)*3 + 3 - 2 = 7; level 6 with no cards gives 5*5 + 3 = 28.
    /// </summary>
    public static int CUBE_CREATER_NEED_CLICK_AMOUNT //需要幾次
	{
		get
		{
			int value = 3;
			int creater_level = SaveData.GET_UPGRADES_LEVEL(UpgradeData.UpgradeDataType.CubeCrater);
			int per_creater = 5;
			if (creater_level == 1)
			{
				per_creater = 1;
			}
			else if (creater_level == 2)
			{
				per_creater = 2;
			}
			else if (creater_level == 3)
			{
				per_creater = 3;
			}
			else if (creater_level == 4)
			{
				per_creater = 4;
			}
			int card_value = CARDS_ADDITION(CardsData.CardType.CubeCreaterClickCount);
			value = (creater_level - 1) * per_creater + value - card_value;
			value = Mathf.Clamp(value, 1, 999);
			return value;
		}
	}
    public const int LEAPT_THROUGH_TIME_NEED_LEVEL = 30;

    #endregion

    #region 方塊的購買與升級
    /// <summary>
    /// 依照目前世界掉落的金額
    /// </summary>
    public static uint DROP_GOLD_VALUE(bool isElite, bool isBoss)
	{
        // Base coin value is mission level / 5 rounded up, at least 1; level 23 gives ceil(4.6) =
        // 5. Elite doubles it, boss multiplies by 8, and elite wins when both flags are true.
        uint value = System.Convert.ToUInt32(System.Math.Ceiling((double)(SaveData.MISSION_LEVEL.VALUE / 5f)));
		if (value < 1)
		{
			value = 1;
		}
		if (isElite)
		{
			value *= 2;
		}
		else if (isBoss)
		{
			value *= 8;
		}
		// Above 10 a random bonus of 0..value/5 is added; the int Random.Range excludes its max,
		// hence the +1. Example: 16 gets 0 to 3 extra.
		if (value > 10)
		{
			value += System.Convert.ToUInt32(UnityEngine.Random.Range(0, value / 5 + 1));
		}
		// CoinDropRate is a percentage, rounded up onto the value; 20 with 25% adds ceil(5) = 5.
		double coinDropRate = CARDS_ADDITION(CardsData.CardType.CoinDropRate) / 100.0;
		value += System.Convert.ToUInt32(System.Math.Ceiling(value * coinDropRate));
		return value;
	}

    /// <summary>
    /// 依照關卡,掉落卡片,是否為商品,以及幾張
    /// </summary>
    public static List<CardsData.Data> DROP_CARD(bool productModel = false, bool adsProduct = false, int editorAssignAmount = 0)
	{
		int missionLevel = SaveData.MISSION_LEVEL.VALUE;
		int missionPerDropCard = 50;
		// Card count is 1 for products, editorAssignAmount when positive, otherwise mission level
		// / 49 rounded up. Level 100 gives ceil(2.04) = 3.
		int dropCardCount = productModel ? 1 : ((editorAssignAmount > 0) ? editorAssignAmount : ((int)System.Math.Ceiling(missionLevel / (missionPerDropCard - 1f))));
		// Product and ads drops pass a level raised by 1000 or 200 to GET_CARD_QUALITY_RATE, which
		// raises their odds of Rare and Legendary.
		int addMissionLevelValue = 0;
		if (productModel)
		{
			addMissionLevelValue = 1000;
		}
		else if (adsProduct)
		{
			addMissionLevelValue = 200;
		}
		Tuple<int, int, int> rate_value = GET_CARD_QUALITY_RATE(missionLevel + addMissionLevelValue);
		List<CardsData.Data> dropCardsList = new List<CardsData.Data>();
		int cardsAmountCount = 0;
		// Counts owned cards of each type under both flag values, stopping once the total passes
		// 1. The later checks only need to tell 0, 1 and more apart.
		foreach (CardsData.CardType item in System.Enum.GetValues(typeof(CardsData.CardType)))
		{
			cardsAmountCount += SaveData.CARD.LOAD(item, CardsData.Quality.Normal, true);
			cardsAmountCount += SaveData.CARD.LOAD(item, CardsData.Quality.Rare, true);
			cardsAmountCount += SaveData.CARD.LOAD(item, CardsData.Quality.Legendary, true);
			cardsAmountCount += SaveData.CARD.LOAD(item, CardsData.Quality.Normal, false);
			cardsAmountCount += SaveData.CARD.LOAD(item, CardsData.Quality.Rare, false);
			cardsAmountCount += SaveData.CARD.LOAD(item, CardsData.Quality.Legendary, false);
			if (cardsAmountCount > 1)
			{
				break;
			}
		}
		if (editorAssignAmount == 0)
		{
			// The 1..20 clamp applies only when no editor amount was given.
			dropCardCount = UnityEngine.Mathf.Clamp(dropCardCount, 1, 20);
		}
		// Runs until the list holds dropCardCount cards. Capped cards add nothing and cause
		// another roll.
		do
		{
			CardsData.Data cardData;
            // Before the first leap, a player with no cards first gets a Legendary CubeDamage;
            // with exactly one card, a Rare CubeUpgradeDiscount. The continue goes straight to the
            // while condition.
            if (!productModel && SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE == 0)
            {
                if (cardsAmountCount == 0 || cardsAmountCount == 1)
                {
					if (dropCardsList.Count == 0)
					{
						if (cardsAmountCount == 0)
						{
							cardData = new CardsData.Data();
							cardData.type = CardsData.CardType.CubeDamage;
							cardData.quality = CardsData.Quality.Legendary;
							cardData.Amount = 1;
							dropCardsList.Add(cardData);
						}
						else if (cardsAmountCount == 1)
						{
							cardData = new CardsData.Data();
							cardData.type = CardsData.CardType.CubeUpgradeDiscount;
							cardData.quality = CardsData.Quality.Rare;
							cardData.Amount = 1;
							dropCardsList.Add(cardData);
						}
						continue;
					}
                }
            }
			// After the first or second leap, the first card of a drop is a Legendary CubeCritRate
			// or CubeCritDamage respectively, if the player holds none of it under either flag.
			if (!productModel && SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE == 1 && SaveData.CARD.LOAD(CardsData.CardType.CubeCritRate, CardsData.Quality.Legendary, false) < 1 && SaveData.CARD.LOAD(CardsData.CardType.CubeCritRate, CardsData.Quality.Legendary, true) < 1 && dropCardsList.Count == 0)
			{
				cardData = new CardsData.Data();
				cardData.type = CardsData.CardType.CubeCritRate;
				cardData.quality = CardsData.Quality.Legendary;
				cardData.Amount = 1;
				dropCardsList.Add(cardData);
			}
			else if (!productModel && SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE == 2 && SaveData.CARD.LOAD(CardsData.CardType.CubeCritDamage, CardsData.Quality.Legendary, false) < 1 && SaveData.CARD.LOAD(CardsData.CardType.CubeCritDamage, CardsData.Quality.Legendary, true) < 1 && dropCardsList.Count == 0)
			{
				cardData = new CardsData.Data();
				cardData.type = CardsData.CardType.CubeCritDamage;
				cardData.quality = CardsData.Quality.Legendary;
				cardData.Amount = 1;
				dropCardsList.Add(cardData);
			}
			else
			{
				// Picks a random table entry, then shifts its index by the rolled quality's value
				// minus the picked entry's quality value. The entry reached has the rolled quality
				// only if each type's entries sit next to each other in quality-value order.
				cardData = DLSingleton<DataManager>.Instance.CardsData.m_Data[UnityEngine.Random.Range(0, DLSingleton<DataManager>.Instance.CardsData.m_Data.Length)];
				int rolledQuality = (int)GET_RANDOM_CARD_QUALITY(rate_value.Item1, rate_value.Item2, rate_value.Item3);
				int pickedQuality = (int)cardData.quality;
				int n = System.Array.IndexOf(DLSingleton<DataManager>.Instance.CardsData.m_Data, cardData) + rolledQuality - pickedQuality;
				cardData = DLSingleton<DataManager>.Instance.CardsData.m_Data[n];
				// Ads drops step back one entry from a Legendary result to its neighbour in the
				// table.
				if (adsProduct && cardData.quality == CardsData.Quality.Legendary)
				{
					cardData = DLSingleton<DataManager>.Instance.CardsData.m_Data[n - 1];
				}
				cardData.Amount = 1;
				// Product drops also leave out Gem cards, so they too are rolled again.
				if (!CARD_IS_MAX_AMOUNT(cardData, dropCardsList))
				{
					if (productModel)
					{
						if (cardData.type != CardsData.CardType.Gem)
						{
							dropCardsList.Add(cardData);
						}
					}
					else
					{
						dropCardsList.Add(cardData);
					}
				}
			}
		}
		while (dropCardsList.Count < dropCardCount);
		return dropCardsList;
	}

    /// <summary>
    /// 依照關卡提供稀有度
    /// </summary>
    private static Tuple<int, int, int> GET_CARD_QUALITY_RATE(int missionLevel)
	{
		// Out of 1000, the legendary threshold is level / 10 clamped to 1..100. The rare threshold
		// is three times that unclamped value, clamped between 3 * legendary and 200. Level 250
		// gives 25 and 75: rolls 0–24 are Legendary and 25–74 Rare. Level 5 gives 1 and 3. Level
		// 1250 gives 100 and 200.
		int maxValueKeyPoint = 1000;
		int legendaryValue = missionLevel / 10;
		int rareValue = legendaryValue * 3;
		legendaryValue = Mathf.Clamp(legendaryValue, 1, maxValueKeyPoint / 10);
		rareValue = Mathf.Clamp(rareValue, legendaryValue * 3, maxValueKeyPoint / 5);
		return Tuple.Create(legendaryValue, rareValue, maxValueKeyPoint);
	}

    /// <summary>
    /// 掉落的卡片稀有度
    /// </summary>
    private static CardsData.Quality GET_RANDOM_CARD_QUALITY(int legendaryRate, int rareRate, int maxRate)
	{
		CardsData.Quality rtn;
		// rareRate is a cumulative bound, so the Rare band is rareRate - legendaryRate wide.
		int value = UnityEngine.Random.Range(0, maxRate);
		if (value < legendaryRate)
		{
			rtn = CardsData.Quality.Legendary;
		}
		else if (value < rareRate)
		{
			rtn = CardsData.Quality.Rare;
		}
		else
		{
			rtn = CardsData.Quality.Normal;
		}
		return rtn;
	}
    /// <summary>
    /// 判斷該獎勵是否已經到達最高數量
    /// </summary>
    private static bool CARD_IS_MAX_AMOUNT(CardsData.Data card, List<CardsData.Data> currentList)
	{
		// A negative maxAmount means no cap.
		if (card.maxAmount < 0)
		{
		    return false;
		}
		int hasCardAmount = 0;
		// Adds owned copies under both flag values to copies of the same type and quality already
		// in this drop, so a single batch can't pass the cap either.
		hasCardAmount = SaveData.CARD.LOAD(card.type, card.quality, true);
		hasCardAmount += SaveData.CARD.LOAD(card.type, card.quality, false);
		foreach (CardsData.Data item in currentList)
		{
			if (item.type == card.type && item.quality == card.quality)
			{
				hasCardAmount++;
			}
		}
        UnityEngine.Debug.Log("DLAC +++++ CardMaxAmount: " + card.maxAmount + " | HasAmount: " + hasCardAmount);
		return hasCardAmount >= card.maxAmount;
	}

    /// <summary>
    /// 提供卡片加成的資料
    /// </summary>
    public static int CARDS_ADDITION(CardsData.CardType type)
	{
		// Sums GetEffectValue over every current card of the given type and returns 0 when none
		// match. Most callers read the sum as a percentage.
		int rtn = 0;
		foreach (CardsData.Data item in UICards.currentCardsList)
		{
			if (type == item.type)
			{
				rtn += item.GetEffectValue;
			}
		}
		return rtn;
	}

    /// <summary>
    /// 提供寶石卡圖片上面顯示的寶石數量
    /// </summary>
    public static int GET_GEM_COUNT_FROM_GEM_CARD(CardsData.Quality quality, int cardAmount)
	{
		// Each card adds 2 for Normal, 2 or 3 for Rare and 4 or 5 for Legendary, because the int
		// Random.Range(-1, 1) returns only -1 or 0. Three Rare cards give 6 to 9. Any other
		// quality adds nothing.
		int value = 0;
		for (int i = 0; i < cardAmount; i++)
		{
			if (quality == CardsData.Quality.Normal)
			{
				value += 2;
			}
			else if (quality == CardsData.Quality.Rare)
			{
				value += 3 + UnityEngine.Random.Range(-1, 1);
			}
			else if (quality == CardsData.Quality.Legendary)
			{
				value += 5 + UnityEngine.Random.Range(-1, 1);
			}
		}
		return value;
	}
    #endregion

    #region 敵人的HP
    /// <summary>
    /// Enemy life here is 1.1 times the summed AttackPower of every cube in the cube manager's
    /// list, so it is 0 with no cubes.
    /// </summary>
    public static double GET_ENEMY_LIFE_DYNAMIC(bool isElite, bool isBoss){
        double damageAmount = 0;
        //get current cubes attack power
        foreach (Cube cube in DLSingleton <GameManager>.Instance.CubeManager.cubeList){
            damageAmount += cube.BaseProperty.AttackPower;
        }
        return damageAmount * 1.1;
    }

    /// <summary>
    /// Life is level ^ (enemy_life_pow + added) * enemy_life_correction + 18, with the tuning
    /// values read from AdsManager. Past the next leap level, the per-level exponent step switches
    /// to the force value, and each leap adds its own step. A card discount percentage is then
    /// taken off. Elites return 2.5x the value and bosses 4x, and the elite check runs first.
    /// </summary>
    public static double GET_ENEMY_LIFE(bool isElite, bool isBoss)
    {
        double added = 0;
        int missionLevel = SaveData.MISSION_LEVEL.VALUE;
        int nextLeaptLevel = GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE);
        if (missionLevel > nextLeaptLevel)
        {
            added = (double)missionLevel * (double)DLSingleton<AdsManager>.Instance.enemy_life_pow_add_per_level_force;
        }
        else
        {
            added = (double)missionLevel * (double)DLSingleton<AdsManager>.Instance.enemy_life_pow_add_per_level;
        }
        added += (double)SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE * (double)DLSingleton<AdsManager>.Instance.enemy_life_pow_add_per_world;
        double basic = 18;
        double lifepow = System.Convert.ToDouble(DLSingleton<AdsManager>.Instance.enemy_life_pow) + added;
        double value = System.Math.Pow((double)missionLevel, lifepow) * System.Convert.ToDouble(DLSingleton<AdsManager>.Instance.enemy_life_correction) + basic;
        double discount = 0;
        if (isElite)
        {
            discount = CARDS_ADDITION(CardsData.CardType.EliteLifeDiscount) / 100.0;
            value -= value * discount;
            return value * 2.5;
        }
        if (isBoss)
        {
            discount = CARDS_ADDITION(CardsData.CardType.BossLifeDiscount) / 100.0;
            value -= value * discount;
            int numberOfLeaptThroughTime = SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE;
            // This test uses >= while the exponent test uses >. At exactly the leap level, a boss
            // gets this bonus while the normal per-level step still applies.
            if (SaveData.MISSION_LEVEL.VALUE >= GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(numberOfLeaptThroughTime))
            {
                double maxLeapBonus = 0.5;
                // Each leap adds 10% boss life, capped at 50%: three leaps give +30%, six give
                // +50%.
                double leapBonus = SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE * 0.1;
                if (leapBonus > maxLeapBonus)
                {
                    leapBonus = maxLeapBonus;
                }
                value += value * leapBonus;
            }
            return value * 4;
        }
        discount = CARDS_ADDITION(CardsData.CardType.MonsterLifeDiscount) / 100.0;
        value -= value * discount;
        return value;
    }
    #endregion

    #region 掉落獎勵
    /// <summary>
    ///  玩家想要購買的方塊價格
    /// </summary>
    public static uint BUY_CUBE_PRICE(int cubeLevel)
	{
		// Price is level² * 4, so level 5 costs 100 and level 0 costs 0.
		float exponent = 2.0f;
		uint original = 4;
		return System.Convert.ToUInt32(Mathf.Pow(cubeLevel, exponent) * original);
	}

    /// <summary>
    /// 玩家想要出售的方塊價格
    /// </summary>
    public static uint SELL_CUBE_PRICE(int cubeLevel)
	{
		// Integer division: level 5 sells for 100 / 3 + 1 = 34, and level 0 still sells for 1.
		return BUY_CUBE_PRICE(cubeLevel) / 3 + 1;
	}
    #endregion

    #region 方塊升級功能
    /// <summary>
    /// 升級需要的金額
    /// </summary>
    public static uint UPGRADE_PRICE(UpgradeData.UpgradeDataType type)
	{
		// Price is level ^ exponent * base. The exponent is 3 for the cube creator, which uses
		// table entry 0, and 2 for crystals, which use entries 1–4 plus 25. Any other type keeps
		// base 0 and costs 0.
		float exponent = 2f;
		int level = SaveData.GET_UPGRADES_LEVEL(type);
		uint original = 0;
		uint basicCrystalPrice = 25;
		double percent = 0;
		switch (type)
		{
		case UpgradeData.UpgradeDataType.CubeCrater:
			exponent = 3f;
			original = DLSingleton<DataManager>.Instance.UpgradeData.m_Data[0].basePrice;
			percent = (double)CARDS_ADDITION(CardsData.CardType.CubeCreaterUpgradeDiscount) / 100.0;
			break;
		case UpgradeData.UpgradeDataType.YellowCrystal:
			original = DLSingleton<DataManager>.Instance.UpgradeData.m_Data[1].basePrice + basicCrystalPrice;
			percent = (double)CARDS_ADDITION(CardsData.CardType.CubeUpgradeDiscount) / 100.0;
			break;
		case UpgradeData.UpgradeDataType.RedCrystal:
			original = DLSingleton<DataManager>.Instance.UpgradeData.m_Data[2].basePrice + basicCrystalPrice;
			percent = (double)CARDS_ADDITION(CardsData.CardType.CubeUpgradeDiscount) / 100.0;
			break;
		case UpgradeData.UpgradeDataType.GreenCrystal:
			original = DLSingleton<DataManager>.Instance.UpgradeData.m_Data[3].basePrice + basicCrystalPrice;
			percent = (double)CARDS_ADDITION(CardsData.CardType.CubeUpgradeDiscount) / 100.0;
			break;
		case UpgradeData.UpgradeDataType.BlueCrystal:
			original = DLSingleton<DataManager>.Instance.UpgradeData.m_Data[4].basePrice + basicCrystalPrice;
			percent = (double)CARDS_ADDITION(CardsData.CardType.CubeUpgradeDiscount) / 100.0;
			break;
		}
		// Example: a crystal at level 4 with table price 5 costs (5 + 25) * 16 = 480. A 20% card
		// discount then removes 96, giving 384.
		uint real_original_value = System.Convert.ToUInt32(Mathf.Pow(level, exponent) * original);
		return real_original_value - (uint)((real_original_value) * percent);
	}

    /// <summary>
    /// 升級之後方塊可以獲得的能力
    /// </summary>
    public static uint UPGRADE_ADDITION(UpgradeData.UpgradeDataType type)
	{
		// The cube creator adds its level. Each crystal adds baseDamage * level * the key-point
		// multiplier. Other types use table entry 5.
		int level = SaveData.GET_UPGRADES_LEVEL(type);
		switch (type)
		{
		case UpgradeData.UpgradeDataType.CubeCrater:
			return (uint)(1 * level);
		case UpgradeData.UpgradeDataType.YellowCrystal:
			return (uint)((DLSingleton<DataManager>.Instance.UpgradeData.m_Data[1].baseDamage) * level * UPGRADE_ADDITION_MULTIPLE(type, level));
		case UpgradeData.UpgradeDataType.RedCrystal:
			return (uint)((DLSingleton<DataManager>.Instance.UpgradeData.m_Data[2].baseDamage) * level * UPGRADE_ADDITION_MULTIPLE(type, level));
		case UpgradeData.UpgradeDataType.GreenCrystal:
			return (uint)((DLSingleton<DataManager>.Instance.UpgradeData.m_Data[3].baseDamage) * level * UPGRADE_ADDITION_MULTIPLE(type, level));
		case UpgradeData.UpgradeDataType.BlueCrystal:
			return (uint)((DLSingleton<DataManager>.Instance.UpgradeData.m_Data[4].baseDamage) * level * UPGRADE_ADDITION_MULTIPLE(type, level));
		default:
			return (uint)((DLSingleton<DataManager>.Instance.UpgradeData.m_Data[6 - 1].baseDamage) * level * UPGRADE_ADDITION_MULTIPLE(type, level));
		}
	}

    /// <summary>
    /// 回傳指定加成水晶目前的等級在數值關鍵點的哪一段
    /// </summary>
    public static int UPGRADE_ADDITION_INDEX(UpgradeData.UpgradeDataType type, int level)
	{
		// Table entries are indexed by (int)type - 1. The result is the last index whose key point
		// is at or below the level, assuming ascending key points. For key points {10, 20, 30}:
		// level 25 gives 1, level 5 gives -1 and level 40 gives 2.
		int[] keyPoints = DLSingleton<DataManager>.Instance.UpgradeData.m_Data[(int)type - 1].levelKeyPoints;
		int rtn = keyPoints.Length - 1;
		for (int i = 0; i < keyPoints.Length; i++)
		{
			if (level < keyPoints[i])
			{
				rtn = i - 1;
				break;
			}
		}
		return rtn;
	}
    /// <summary>
    /// 提供數值加成計算
    /// </summary>
    public static uint UPGRADE_ADDITION_MULTIPLE(UpgradeData.UpgradeDataType type, int level)
	{
		// Starts at 1 and adds the bonuses up to the key-point index. It then subtracts maxLevel
		// and repeats while the level stays positive, so each wrap past maxLevel adds bonuses
		// again. Example: bonus {1, 2}, key points {10, 20}, maxLevel 30, level 45. The first pass
		// gives 1 + 1 + 2 = 4; at level 15 it adds 1 more for 5; at -15 it stops.
		uint rtn = 1;
		UpgradeData.Data upgradeData = null;
		int maxLevel;
		do
		{
			int keyPointsIndex = UPGRADE_ADDITION_INDEX(type, level);
			if (keyPointsIndex >= 0)
			{
				int[] bonus = DLSingleton<DataManager>.Instance.UpgradeData.m_Data[(int)type - 1].levelKeyPointBonus;
				for (int n = 0; n < bonus.Length; n++)
				{
					if (keyPointsIndex >= n)
					{
						rtn += (uint)bonus[n];
					}
				}
			}
			upgradeData = DLSingleton<DataManager>.Instance.UpgradeData.m_Data[(int)type - 1];
			maxLevel = upgradeData.maxLevel;
			level -= maxLevel;
		}
		while (level > 0);
		return rtn;
	}

	#endregion

	#region 關卡
    /// <summary>
    /// 是否進入Boss關卡
    /// </summary>
    public static bool IS_BOSS_MISSION(int missionLevel)
	{
		// Every tenth mission is a boss; level 0 counts too.
		return missionLevel % BOSS_MISSION_COUNT == 0;
	}
	public static int GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(int numberOfLeaptThroughTime)
	{
		// The first leap comes at level 30. Later leaps add 60, 90, 100 and 120, then 150 each: 0
		// leaps give 30, 1 gives 90, 2 gives 180 and 5 give 550.
		int value = LEAPT_THROUGH_TIME_NEED_LEVEL;
		for (; numberOfLeaptThroughTime > 0; numberOfLeaptThroughTime--)
		{
			if (numberOfLeaptThroughTime == 1)
			{
				value += 60;
			}
			else if (numberOfLeaptThroughTime == 2)
			{
				value += 90;
			}
			else if (numberOfLeaptThroughTime == 3)
			{
				value += 100;
			}
			else if (numberOfLeaptThroughTime == 4)
			{
				value += 120;
			}
			else
			{
				value += 150;
			}
		}
		return value;
	}
    #endregion

    #region 離線獎勵
    /// <summary>
    /// Offline time beyond four hours earns nothing more.
    /// </summary>
    private static uint maxOfflineMinutes = 240;

    public enum OfflineEarningType
    {
        Offline,
        Ads
    }

    /// <summary>
    /// 離線獎勵
    /// </summary>
    public static uint GET_OFFLINE_EARNING_COIN(uint minutes, OfflineEarningType type)
    {
        if (minutes > maxOfflineMinutes)
        {
            minutes = maxOfflineMinutes;
        }
        uint offlineReturnDivision = 1;
        if (type == OfflineEarningType.Offline)
        {
            offlineReturnDivision = 12;
        }
        else if (type == OfflineEarningType.Ads)
        {
            offlineReturnDivision = 5;
        }
        // Coins are mission level * minutes divided by 12 for offline or 5 for ads. Level 60 over
        // 120 offline minutes gives 7200 / 12 = 600 before card bonuses.
        uint rtn = (uint)(SaveData.MISSION_LEVEL.VALUE * minutes) / offlineReturnDivision;
        // The CoinDropRate card percentage is scaled by AdsManager's offline_earning_addition.
        // Offline claims also add the OfflineCoinAddition percentage.
        double point = ((double)CARDS_ADDITION(CardsData.CardType.CoinDropRate)) / 100.0;
        point *= DLSingleton<AdsManager>.Instance.offline_earning_addition;
        rtn = (uint)(rtn + (rtn * point));
        if (type == OfflineEarningType.Offline)
        {
            rtn += System.Convert.ToUInt32(rtn * CARDS_ADDITION(CardsData.CardType.OfflineCoinAddition) / 100f);
        }
        return rtn;
    }

    public static uint GET_OFFLINE_EARNING_CUBE(uint minutes)
    {
        if (minutes > maxOfflineMinutes)
        {
            minutes = maxOfflineMinutes;
        }
        uint cubeAmount = 1;
        // One cube per five minutes, rounded up, with at least 1. Under the 240-minute cap the
        // most reached is 48, so the 99 bound never applies here.
        cubeAmount = System.Convert.ToUInt32(System.Math.Ceiling(minutes / 5f));
        if (cubeAmount < 1)
        {
            cubeAmount = 1;
        }
        else if (cubeAmount > 99)
        {
            cubeAmount = 99;
        }
        return cubeAmount;
    }
    #endregion

    #region 背景音樂
    public static Tuple<int, int> GET_SCENE_AND_WAY_CODE()
	{
		// Map index is leaps + 1, wrapping through TOTAL_MAP_AMOUNT maps, and the scene code
		// advances 1..3 on each wrap. Six leaps give map 2, scene 2; fifteen leaps give map 1,
		// scene 1.
		int next = SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE + 1;
		int sceneCode = 1;
		while (next > TOTAL_MAP_AMOUNT)
		{
			next -= TOTAL_MAP_AMOUNT;
			sceneCode++;
			if (sceneCode > 3)
			{
				sceneCode = 1;
			}
		}
		next = UnityEngine.Mathf.Clamp(next, 1, TOTAL_MAP_AMOUNT);
		sceneCode = UnityEngine.Mathf.Clamp(sceneCode, 1, 3);
		return new Tuple<int, int>(next, sceneCode);
	}

    public static string MUSIC_STRING
	{
		get
		{
			string value = "BGMusic";
			// Music follows the map index, with one track per map 1..5.
			int index = GET_SCENE_AND_WAY_CODE().Item1;
			switch (index)
			{
			case 1:
				value = "BGMusic";
				break;
			case 2:
				value = "BGMusic2";
				break;
			case 3:
				value = "BGMusic3";
				break;
			case 4:
				value = "BGMusic4";
				break;
			case 5:
				value = "BGMusic5";
				break;
			default:
				break;
			}
			return value;
		}
	}
    #endregion

    #region 作弊-大於關卡等級
    /// <summary>
    /// Entry i is the mission level at which container or colour number i beyond the starting count
    /// unlocks.
    /// </summary>
    public static readonly int[] UNLOCK_NEW_CONTAINER_TURRET_MISSION = new int[] { 1, 4, 7, 15, 23, 38, 50, 65, 80, 95, 115 };
    public static readonly int[] UNLOCK_NEW_CONTAINER_MERGE_MISSION = new int[] { 5, 12, 14, 17, 32, 35, 45, 55, 70, 85, 105, 125 };
    public static readonly int[] UNLOCK_NEW_CUBE_COLOR_MISSION = new int[] { 0, 10, 40, 100 };

    public static void CHECK_LOWER_MISSION_LEVEL() //作弊
    {
        // Runs only after at least one leap. The mission level is raised to one past the previous
        // leap level, and gold is topped up to 5000 per leap. Two leaps give at least level 91 and
        // 10000 gold.
        if (SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE > 0)
        {
            if (SaveData.MISSION_LEVEL.VALUE < (GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE - 1)) + 1)
            {
                SaveData.MISSION_LEVEL.VALUE = (GET_NEXT_LEAPT_THROUGH_TIME_LEVEL(SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE - 1)) + 1;
                if (SaveData.GOLD.GetGold() < SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE * 5000)
                {
                    SaveData.GOLD.AddGold((uint)(SaveData.NUMBER_OF_LEAPT_THROUGH_TIME.VALUE * 5000) - SaveData.GOLD.GetGold(), false, true);
                }
            }

            int currentMissionLevel = SaveData.MISSION_LEVEL.VALUE;
            // Each reached unlock level adds one merge column when fewer than index + 1 extras
            // exist. The count is re-read every pass, so additions accumulate. At level 91 with 6
            // columns, indices 2..9 each add one, ending at 14. Each addition also updates the
            // live cube manager when one exists.
            foreach (var unlockLevel in UNLOCK_NEW_CONTAINER_MERGE_MISSION)
            {
                int containerAmount = SaveData.CONTAINER_ON_MERGE_LEVEL_MAP_X.VALUE - NEW_USER_MERGE_COUNT;
                if (currentMissionLevel >= unlockLevel)
                {
                    int idx = System.Array.IndexOf(UNLOCK_NEW_CONTAINER_MERGE_MISSION, unlockLevel);
                    if (containerAmount <= idx)
                    {
                        SaveData.CONTAINER_ON_MERGE_LEVEL_MAP_X.VALUE++;
                        if (null != DLSingleton<GameManager>.Instance
                            && DLSingleton<GameManager>.Instance.CubeManager != null)
                        {
                            DLSingleton<GameManager>.Instance.CubeManager.FlushNewMergeContainer();
                        }
                    }
                }
            }
            // The same catch-up for turret columns, counted beyond NEW_USER_TURRET_COUNT.
            foreach (var unlockLevel in UNLOCK_NEW_CONTAINER_TURRET_MISSION)
            {
                int containerAmount = SaveData.CONTAINER_ON_TURRET_LEVEL_MAP_X.VALUE - NEW_USER_TURRET_COUNT;
                if (currentMissionLevel >= unlockLevel)
                {
                    int idx = System.Array.IndexOf(UNLOCK_NEW_CONTAINER_TURRET_MISSION, unlockLevel);
                    if (containerAmount <= idx)
                    {
                        SaveData.CONTAINER_ON_TURRET_LEVEL_MAP_X.VALUE++;
                        if (null != DLSingleton<GameManager>.Instance
                            && DLSingleton<GameManager>.Instance.CubeManager != null)
                        {
                            DLSingleton<GameManager>.Instance.CubeManager.FlushNewTurretContainer();
                        }
                    }
                }
            }
            // Raises UNLOCKED_CUBE one step per reached entry it hasn't yet covered, ending at the
            // number of reached entries. Entry 0 counts for any non-negative level.
            foreach (var unlockLevel in UNLOCK_NEW_CUBE_COLOR_MISSION)
            {
                int colorAmount = SaveData.UNLOCKED_CUBE.VALUE;
                if (currentMissionLevel >= unlockLevel)
                {
                    int idx = System.Array.IndexOf(UNLOCK_NEW_CUBE_COLOR_MISSION, unlockLevel);
                    if (colorAmount <= idx)
                    {
                        SaveData.UNLOCKED_CUBE.VALUE = colorAmount + 1;
                    }
                }
            }
        }
    }
    #endregion

    #region 遠端作弊
    public const string REMOTE_KEY_PASSWORD = "CheatPassWord";
    #endregion

    #region 遠端連結相關
    public const string MANAGEMENT_PREMIUM_URL = "https://buy.itunes.apple.com/WebObjects/MZFinance.woa/wa/manageSubscriptions";
    #endregion

    #region 神中指
    public const int GOD_FINGER_START_STAGE = 11;
    #endregion

    #region 靜態方法
    public const string APP_ID_APPLE = "0000000000";
    #endregion

    #region 金幣與關卡掛鉤制度
    public static float baseTimeScale = 1f;
    #endregion

    #region 各種顏色的顏色字串
    public const string STRING_COLOR_YELLOW = "yellow";
    public const string STRING_COLOR_RED= "red";
    public const string STRING_COLOR_GREEN = "green";
    public const string STRING_COLOR_BLUE= "blue";
    public const string STRING_COLOR_ORANGE= "orange";
    public const string STRING_COLOR_PURPLE = "purple";
    #endregion
    /// <summary>
    /// Number of maps that the scene and music selection cycle through.
    /// </summary>
    private const int TOTAL_MAP_AMOUNT = 5;
}
