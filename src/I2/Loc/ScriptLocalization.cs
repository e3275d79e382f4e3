/*
 * Exposes localization terms as static string properties. Each getter calls
 * LocalizationManager.GetTranslation with a "category/term" key, so the text is looked up again on
 * every read instead of being cached. Nested classes group the properties by the category prefix
 * of their keys.
 */
namespace I2.Loc
{
	using UnityEngine;

    public static class ScriptLocalization
    {
		/// <summary>
		/// Holds terms under the "common/" key prefix.
		/// </summary>
		public static class common
		{
			public static string Change_difficulty_message			{ get{ return LocalizationManager.GetTranslation ("common/Change_difficulty_message"); } }
		}
		
		/// <summary>
		/// Holds terms under the "Difficulty/" key prefix. Each property name copies its term name
		/// exactly, including spelling, so renaming a term in the source means changing both the
		/// property and the key string.
		/// </summary>
		public static class Difficulty
		{
			/// <summary>
			/// The key string passed here must match a term name in the localization source
			/// character for character.
			/// </summary>
			public static string Difficulty_Easy														{ get{ return LocalizationManager.GetTranslation ("Difficulty/Difficulty_Easy"); } }
			public static string Difficulty_M3_Easy													{ get{ return LocalizationManager.GetTranslation ("Difficulty/Difficulty_M3_Easy"); } }
			public static string Difficulty_M3_easyl_description					{ get{ return LocalizationManager.GetTranslation ("Difficulty/Difficulty_M3_easyl_description"); } }
			public static string Difficulty_M3_normal												{ get{ return LocalizationManager.GetTranslation ("Difficulty/Difficulty_M3_normal"); } }
			public static string Difficulty_M3_normal_description						{ get{ return LocalizationManager.GetTranslation ("Difficulty/Difficulty_M3_normal_description"); } }
			public static string Difficulty_easyl_description								{ get{ return LocalizationManager.GetTranslation ("Difficulty/Difficulty_easyl_description"); } }
			public static string Difficulty_hard														{ get{ return LocalizationManager.GetTranslation ("Difficulty/Difficulty_hard"); } }
			public static string Difficulty_hardl_description								{ get{ return LocalizationManager.GetTranslation ("Difficulty/Difficulty_hardl_description"); } }
			public static string Difficulty_normal_description							{ get{ return LocalizationManager.GetTranslation ("Difficulty/Difficulty_normal_description"); } }
			public static string Difficulty_normal													{ get{ return LocalizationManager.GetTranslation ("Difficulty/Difficulty_normal"); } }
		}
	}
}
