namespace brivario.sdk.adjust
{
	public static class ArgName 
	{
	    /// <summary>
	    /// Parameter keys sent with analytics events; the receiving side matches them as exact
	    /// strings, so changing one splits the data into old and new keys. Trailing comments give
	    /// the meaning and the event group a key belongs to.
	    /// </summary>
	    public const string ACTIVITY_NAME = "activity_name"; // Activity（ Event ）
	    public const string AD_POSITION = "ad_position"; // 广告位置, Event
	    public const string AMOUNT = "amount"; // 虚拟货币的数量, Event
	    public const string AWARD_ITEM = "award_item"; // Task
	    public const string AWARD_TYPE = "award_type"; // Task
	    public const string CHANNEL = "channel"; // 分享渠道, Event
	    public const string COIN_AMOUNT = "coin_amount";
	    public const string CURRENCY_TYPE = "currency_type"; // 虚拟货币的类型, Event
	    public const string DAYS = "days"; // 签到的天数, Event
	    public const string DURATION = "duration"; // 游戏持续时长, Session
	    public const string ENTER_FROM = "enter_from";
	    public const string GET_FROM = "get_from"; // 货币获得方式, Event
	    /// <summary>
	    /// These two keys are marked with a default of 1.
	    /// </summary>
	    public const string HERO_NAME = "hero_name"; // 英雄名称, Default: 1
	    public const string HERO_TYPE = "hero_type"; // 英雄类型, Default: 1
	    public const string IS_COMPLETED = "is_completed"; // Task
	    public const string IS_SUCCESS = "is_success"; // 是否成功, Event
	    public const string ITEM_AMOUNT = "item_amount"; // 道具数量, Event
	    public const string ITEM_NAME = "item_name"; // 道具名称, Event
	    public const string ITEM_TYPE = "item_type"; // 道具类型, Event
	    public const string KILL_NUM = "kill_num"; // 敌人数量, Event
	    public const string LEVEL = "level"; // 当期的等级, Event
	    public const string PASSED = "passed"; // Task
	    public const string QUEST_ID = "quest_id"; // Task
	    public const string QUEST_TYPE = "quest_type"; // Task
	    public const string RANKING_TYPE = "ranking_type"; // 排行榜类型, Event
	    public const string SCORE = "score"; // 得分, Event
	    public const string TYPE = "type";

	    // with name map
	    public const string N_LEV = "lev";
	    public const string N_AD_REASON = "ad_reason";
	    public const string N_AD_REASONID = "ad_reasonid";
	    public const string N_ADTYPE = "ad_type";
	    public const string N_GET_EXP = "get_exp";
	    public const string N_METHOD = "method";
	    public const string N_AFLEV = "aflev";

	    public const string N_GUIDE_ID = "guide_id";
	    public const string N_GUIDE_NAME = "guide_name";
	}
}
