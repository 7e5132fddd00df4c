/*
 * Shared enums and small interfaces for the localization code, covering language loading flags,
 * spreadsheet update modes, plural categories and translation flags.
 */
namespace I2.Loc
{
    /// <summary>
    /// Each value is a distinct bit, so values can be combined by OR; for example, DISABLED |
    /// KEEP_LOADED gives 3.
    /// </summary>
    public enum eLanguageDataFlags { DISABLED = 1, KEEP_LOADED = 2, NOT_LOADED = 4 }

	public interface ILanguageSource { LanguageSourceData SourceData { get; set; } }
	public interface ILocalizationParamsManager {  string GetParameterValue( string Param ); }
	public interface IResourceManager_Bundles {  UnityEngine.Object LoadFromBundle(string path, System.Type assetType ); }
	
	public enum eSpreadsheetUpdateMode { None, Replace, Merge, AddNewTerms }

    public enum ePluralType { Zero, One, Two, Few, Many, Plural }

    public enum TranslationFlag : byte { Normal=1, AutoTranslated=2 }
}
