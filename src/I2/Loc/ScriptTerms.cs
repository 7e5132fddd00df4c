/*
 * String constants whose values equal their own identifiers, so localization term keys can be
 * written as compile-checked names instead of quoted literals.
 */
namespace I2.Loc
{
	/// <summary>
	/// Every value here is the exact text of its identifier, so ScriptTerms.MissionCompleted yields
	/// "MissionCompleted". Because these are const fields, C# copies each value into the calling
	/// code when it is compiled. A change to a value only reaches other assemblies after they are
	/// rebuilt.
	/// </summary>
	public static class ScriptTerms
	{
		/// <summary>
		/// Lookups match by the string value, not by the field name. Renaming a field while keeping
		/// its value leaves lookups unchanged. Changing a value makes it point at a different term
		/// key.
		/// </summary>
		public const string MissionCompleted = "MissionCompleted";
		public const string MissionFailed = "MissionFailed";
		/// <summary>
		/// Names are kept exactly as they are spelled, such as HeighLevelCube here and
		/// Rate_game_dont_ask_anain below, because the value must match the stored key character
		/// for character.
		/// </summary>
		public const string SellCubeTip_HeighLevelCube = "SellCubeTip_HeighLevelCube";
		public const string SellCubeTip_NoMoreCube = "SellCubeTip_NoMoreCube";
		public const string CurrentBackCardsDescription = "CurrentBackCardsDescription";
		public const string ParallelWorldConfirmContent = "ParallelWorldConfirmContent";
		public const string ParallelWorldDescription_disable = "ParallelWorldDescription_disable";
		public const string ParallelWorldDescription = "ParallelWorldDescription";
		public const string AdsTimeOut = "AdsTimeOut";
		public const string AdForMoreTime = "AdForMoreTime";
		public const string NotEnoughGems = "NotEnoughGems";
		public const string BuyItemNotice = "BuyItemNotice";
		/// <summary>
		/// The GuideTip entries form one family of keys, each a tip text named by its suffix.
		/// </summary>
		public const string GuideTipAttackX2 = "GuideTipAttackX2";
		public const string GuideTipAutoMerge = "GuideTipAutoMerge";
		public const string GuideTipCardsView = "GuideTipCardsView";
		public const string GuideTipCubeSelling = "GuideTipCubeSelling";
		public const string GuideTipTimeMachine = "GuideTipTimeMachine";
		public const string GuideTipUpgrade = "GuideTipUpgrade";
		/// <summary>
		/// The Rate_game entries share one prefix, one key per piece of text in that dialog: title,
		/// content, buttons and the follow-up tips.
		/// </summary>
		public const string Rate_game_cancel = "Rate_game_cancel";
		public const string Rate_game_content = "Rate_game_content";
		public const string Rate_game_dont_ask_anain = "Rate_game_dont_ask_anain";
		public const string Rate_game_heighrate_tip = "Rate_game_heighrate_tip";
		public const string Rate_game_lowrate_tip = "Rate_game_lowrate_tip";
		public const string Rate_game_not_now = "Rate_game_not_now";
		public const string Rate_game_rate = "Rate_game_rate";
		public const string Rate_game_sendfeedback = "Rate_game_sendfeedback";
		public const string Rate_game_title = "Rate_game_title";
		public const string AppName = "AppName";
		public const string GuideTipCubeAndTurret = "GuideTipCubeAndTurret";
		public const string GuideTipMerge = "GuideTipMerge";
		public const string GuideTipMoveToTurret = "GuideTipMoveToTurret";
		public const string GuideTipMoveTurret = "GuideTipMoveTurret";
		/// <summary>
		/// The two BusinessTime keys differ only by the Free infix, so each is a separate term with
		/// separate text.
		/// </summary>
		public const string BusinessTimeDes = "BusinessTimeDes";
		public const string BusinessTimeFreeDes = "BusinessTimeFreeDes";
		public const string Finished = "Finished";
		public const string Collect = "Collect";
		public const string CollectBonus = "CollectBonus";
		public const string Step = "Step";
		public const string GuideTipCardShop = "GuideTipCardShop";
		public const string CheckInDay = "CheckInDay";
		public const string NotificationContent = "NotificationContent";
		public const string CheckInBonusDesc = "CheckInBonusDesc";
	}
}
