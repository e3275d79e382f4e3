// Stand-in for I2 Localization's LocalizationManager (the parts of I2.Loc that src/I2 does not
// hold): looks a term up in the terms file Resources/I2Languages (one "term<TAB>text" a line); a
// term the file lacks comes back as the term itself.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static Dictionary<string, string> s_terms;
        private static string s_loadedFrom;

        public static string CurrentLanguage { get; set; } = "English";

        private static Dictionary<string, string> Terms
        {
            get
            {
                if (s_terms == null || s_loadedFrom != Application.dataPath)
                {
                    s_loadedFrom = Application.dataPath;
                    s_terms = new Dictionary<string, string>();
                    TextAsset asset = Resources.Load<TextAsset>("I2Languages");
                    if (asset != null)
                    {
                        foreach (string raw in asset.text.Split('\n'))
                        {
                            string line = raw.TrimEnd('\r');
                            int tab = line.IndexOf('\t');
                            if (line.Length == 0 || line.StartsWith("#") || tab < 0)
                                continue;
                            s_terms[line.Substring(0, tab)] = line.Substring(tab + 1).Replace("\\n", "\n");
                        }
                    }
                }
                return s_terms;
            }
        }

        /// <summary>
        /// Only Term is used here. The language, RTL fixing and parameter arguments are ignored,
        /// while I2 Localization's GetTranslation applies them.
        /// </summary>
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            if (Term == null)
                return null;
            return Terms.TryGetValue(Term, out string text) ? text : Term;
        }

        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            return GetTranslation(Term, FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers);
        }

        public static bool TryGetTranslation(string Term, out string Translation)
        {
            return Terms.TryGetValue(Term, out Translation);
        }
    }
}
