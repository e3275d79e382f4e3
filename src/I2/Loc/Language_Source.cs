/*
 * Settings enums for the localization library: spreadsheet update modes, language data flags,
 * plural categories and translation flags.
 */
namespace I2.Loc
{
	public enum eSpreadsheetUpdateMode
	{
		None = 0,
		Replace = 1,
		Merge = 2,
		AddNewTerms = 3
	};

	/// <summary>
	/// The values are the separate bits 1, 2 and 4, so they can be combined into one int.
	/// </summary>
	public enum eLanguageDataFlags
	{
		DISABLED = 0x0001,
		KEEP_LOADED = 0x0002,
		NOT_LOADED = 0x0004
    }

	public enum ePluralType
	{
		Zero,
		One,
		Two,
		Few,
		Many,
		Plural
	}

	public enum TranslationFlag : byte
	{
		Normal = 1, 
		AutoTranslated = 2 
	}
}
