/*
 * Term keys for the localization library, kept as constants so scripts avoid string literals. Each
 * key is the name of its nested class, a slash and the name of the constant, for example
 * "Difficulty/Difficulty_hard". Because they are const, the strings are compiled into every call
 * site. Changing a key therefore requires recompiling the code that uses it and must match the
 * term name in the localization data.
 */
namespace I2.Loc
{
	public static class ScriptTerms
	{
		/// <summary>
		/// Holds keys under the "common" category.
		/// </summary>
		public static class common
		{
			public const string Change_difficulty_message = "common/Change_difficulty_message";
		}
		/// <summary>
		/// Holds labels and descriptions for the difficulty choices, including separate match-three
		/// variants.
		/// </summary>
		public static class Difficulty
		{
			public const string Difficulty_Easy = "Difficulty/Difficulty_Easy";
			public const string Difficulty_M3_Easy = "Difficulty/Difficulty_M3_Easy";
			public const string Difficulty_M3_easyl_description = "Difficulty/Difficulty_M3_easyl_description";
			public const string Difficulty_M3_normal = "Difficulty/Difficulty_M3_normal";
			public const string Difficulty_M3_normal_description = "Difficulty/Difficulty_M3_normal_description";
			public const string Difficulty_easyl_description = "Difficulty/Difficulty_easyl_description";
			public const string Difficulty_hard = "Difficulty/Difficulty_hard";
			public const string Difficulty_hardl_description = "Difficulty/Difficulty_hardl_description";
			public const string Difficulty_normal_description = "Difficulty/Difficulty_normal_description";
			public const string Difficulty_normal = "Difficulty/Difficulty_normal";
		}
	}
}
