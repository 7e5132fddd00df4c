/*
 * String constants naming analytics events. The first group holds readable snake_case names that
 * match their identifiers in lower case. The N_ group holds short opaque tokens that are used as
 * given.
 */
namespace brivario.sdk.adjust
{
	public static class EventName
	{
		/// <summary>
		/// Here the value is the identifier in lower case, so AD_SHOW gives "ad_show".
		/// </summary>
		public const string AD_SHOW = "ad_show";
		public const string AD_BUTTON_CLICK = "ad_button_click";
		public const string AD_VIEW = "ad_view";
		public const string GET_VIRTUAL_CURRENCY = "get_virtual_currency";
		public const string QUEST = "quest";
		public const string UPDATE_LEVEL = "update_level";
		public const string GET_VIRTUAL_ITEMS = "get_virtual_items";
		public const string CLICK_SIGN_IN = "click_sign_in";
		public const string CLICK_SHARE = "click_share";
		public const string SHARE_RESULT = "share_result";
		public const string CLICK_RANKING_LIST = "click_ranking_list";
		public const string SELECT_HERO = "select_hero";
		public const string CLICK_AWARD = "click_award";
		public const string START_GAME = "start_game";
		public const string RESTART_GAME = "restart_game";
		public const string CANCEL_AWARD = "cancel_award";
		public const string GET_ACTIVITY_AWARD = "get_activity_award";


	    // singular name
	    public const string N_LOGIN = "og6q8z";
	    /// <summary>
	    /// The ad tokens cover request, send, button click and show as four separate values. Events
	    /// are told apart only by these exact strings, so each one is copied character for
	    /// character.
	    /// </summary>
	    public const string N_GT_AD_REQUEST = "y5lmtc";
	    public const string N_GT_AD_SEND = "eryt8d";
	    public const string N_GT_AD_BUTTON_CLICK = "61n0uc";
	    public const string N_GT_AD_SHOW = "awlmhi";

	    /// <summary>
	    /// Level-up and guide each have one token, and those tokens can be paired with the N_LEV
	    /// and N_GUIDE_ID argument names.
	    /// </summary>
	    public const string N_GT_LEVELUP = "n3y33x";
	    public const string N_GT_GUIDE = "8a1vrk";

	    public const string N_GT_ACTIVITY = "";
	    public const string N_GT_START_PLAY = "";
	    public const string N_GT_END_PLAY = "";
	    public const string N_GT_REVIVE = "";
	    /// <summary>
	    /// Coins and items come in get and cost pairs, so income and spending are logged under
	    /// separate event names.
	    /// </summary>
	    public const string N_GT_GET_COINS = "b1gl1i";
	    public const string N_GT_COST_COINS = "ex28sw";
	    public const string N_GT_GET_ITEM = "g6kko6";
	    public const string N_GT_COST_ITEM = "cizsh2";
	    public const string N_GT_SHOPTRADE = "1um23a";

	    public const string N_GT_SHARE_CLICK = "";
	    public const string N_GT_SHARE_RESULT = "";

	    /// <summary>
	    /// A standalone token for module conversion, separate from the ad and currency groups.
	    /// </summary>
	    public const string N_GT_MODULE_CONVERSION = "e9avkh";

	    /// <summary>
	    /// The add-cash token stays separate from the coin tokens above, so the two are logged as
	    /// different events.
	    /// </summary>
	    public const string N_GT_ADDCASH = "3ffru4";
	}
}
