/*
 * Localization enums: the language data and translation flags use distinct power-of-two values,
 * and plural categories count up from Zero.
 */
namespace I2.Loc
{
	public enum eLanguageDataFlags
	{
		DISABLED		= 1,
		KEEP_LOADED		= 2,
		NOT_LOADED		= 4,
	}

	public enum TranslationFlag : byte
	{
		Normal = 1,
		AutoTranslated = 2
	}

	public enum ePluralType
	{
		Zero = 0,
		One,
		Two,
		Few,
		Many,
		Plural
	}

	public enum eSpreadsheetUpdateMode
	{
		None,
		Replace,
		Merge,
		AddNewTerms,
	}
}
