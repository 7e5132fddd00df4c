/*
 * Exposes translated strings as static properties, each a getter that asks
 * LocalizationManager.GetTranslation for the term of the same name on every read. Nothing is
 * cached here. A caller that stores a returned string keeps the old language after a switch, while
 * one that reads the property again gets the current one.
 */
namespace I2.Loc
{
	/// <summary>
	/// The translation of each term in the current language, looked up by the term's own name.
	/// </summary>
	public static class ScriptLocalization
	{
		/// <summary>
		/// Each key literal repeats its property name by hand, so renaming a property does not
		/// change what it looks up, and a term renamed in the localization data needs its literal
		/// here changed to match.
		/// </summary>
		public static string AdsTimeOut { get { return LocalizationManager.GetTranslation("AdsTimeOut"); } }
		public static string AppName { get { return LocalizationManager.GetTranslation("AppName"); } }
		public static string CheckInBonusDesc { get { return LocalizationManager.GetTranslation("CheckInBonusDesc"); } }
		public static string CheckInDay { get { return LocalizationManager.GetTranslation("CheckInDay"); } }
		public static string Collect { get { return LocalizationManager.GetTranslation("Collect"); } }
		public static string CollectBonus { get { return LocalizationManager.GetTranslation("CollectBonus"); } }
		public static string CurrentBackCardsDescription { get { return LocalizationManager.GetTranslation("CurrentBackCardsDescription"); } }
		public static string Finished { get { return LocalizationManager.GetTranslation("Finished"); } }
		/// <summary>
		/// Entries are kept in alphabetical order of name, for example GuideTipCardShop before
		/// GuideTipCardsView because 'h' sorts before 's'. A new term keeps that order by sorting
		/// its name the same way.
		/// </summary>
		public static string GuideTipAttackX2 { get { return LocalizationManager.GetTranslation("GuideTipAttackX2"); } }
		public static string GuideTipAutoMerge { get { return LocalizationManager.GetTranslation("GuideTipAutoMerge"); } }
		public static string GuideTipCardShop { get { return LocalizationManager.GetTranslation("GuideTipCardShop"); } }
		public static string GuideTipCardsView { get { return LocalizationManager.GetTranslation("GuideTipCardsView"); } }
		public static string GuideTipCubeAndTurret { get { return LocalizationManager.GetTranslation("GuideTipCubeAndTurret"); } }
		public static string GuideTipMerge { get { return LocalizationManager.GetTranslation("GuideTipMerge"); } }
		public static string GuideTipMoveToTurret { get { return LocalizationManager.GetTranslation("GuideTipMoveToTurret"); } }
		public static string GuideTipMoveTurret { get { return LocalizationManager.GetTranslation("GuideTipMoveTurret"); } }
		public static string GuideTipTimeMachine { get { return LocalizationManager.GetTranslation("GuideTipTimeMachine"); } }
		public static string GuideTipUpgrade { get { return LocalizationManager.GetTranslation("GuideTipUpgrade"); } }
		public static string NotificationContent { get { return LocalizationManager.GetTranslation("NotificationContent"); } }
		public static string ParallelWorldDescription { get { return LocalizationManager.GetTranslation("ParallelWorldDescription"); } }
		/// <summary>
		/// This term and ParallelWorldDescription are separate keys; the suffix is part of the key,
		/// not a variant chosen by the lookup.
		/// </summary>
		public static string ParallelWorldDescription_disable { get { return LocalizationManager.GetTranslation("ParallelWorldDescription_disable"); } }
		/// <summary>
		/// Each Rate_game_ property is its own lookup, so text built from several of them, such as
		/// a title with its buttons, calls GetTranslation once per string read.
		/// </summary>
		public static string Rate_game_cancel { get { return LocalizationManager.GetTranslation("Rate_game_cancel"); } }
		public static string Rate_game_content { get { return LocalizationManager.GetTranslation("Rate_game_content"); } }
		public static string Rate_game_dont_ask_anain { get { return LocalizationManager.GetTranslation("Rate_game_dont_ask_anain"); } }
		public static string Rate_game_heighrate_tip { get { return LocalizationManager.GetTranslation("Rate_game_heighrate_tip"); } }
		public static string Rate_game_lowrate_tip { get { return LocalizationManager.GetTranslation("Rate_game_lowrate_tip"); } }
		public static string Rate_game_not_now { get { return LocalizationManager.GetTranslation("Rate_game_not_now"); } }
		public static string Rate_game_rate { get { return LocalizationManager.GetTranslation("Rate_game_rate"); } }
		public static string Rate_game_sendfeedback { get { return LocalizationManager.GetTranslation("Rate_game_sendfeedback"); } }
		public static string Rate_game_title { get { return LocalizationManager.GetTranslation("Rate_game_title"); } }
		public static string Step { get { return LocalizationManager.GetTranslation("Step"); } }
	}
}
