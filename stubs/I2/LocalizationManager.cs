// Stand-in for I2 Localization's LocalizationManager and LanguageSourceData (I2.Loc): terms from the Resources text asset "I2Languages".
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public delegate void OnLocalizeCallback();

    /// <summary>
    /// The terms table: languages in column order, and for each term its text per language.
    /// </summary>
    public class LanguageSourceData
    {
        public List<string> mLanguages = new List<string>();
        public Dictionary<string, string[]> mTerms = new Dictionary<string, string[]>();

        /// <summary>
        /// CSV: a header "Key,English,Chinese (Simplified)", then a row per term; fields with commas,
        /// quotes or line breaks are quoted, a quote inside doubled.
        /// </summary>
        public static LanguageSourceData FromCsv(string csv)
        {
            var source = new LanguageSourceData();
            List<List<string>> rows = ParseCsv(csv);
            if (rows.Count == 0)
            {
                return source;
            }
            for (int i = 1; i < rows[0].Count; i++)
            {
                source.mLanguages.Add(rows[0][i].Trim());
            }
            for (int r = 1; r < rows.Count; r++)
            {
                List<string> row = rows[r];
                if (row.Count == 0 || row[0].Trim() == "")
                {
                    continue;
                }
                var texts = new string[source.mLanguages.Count];
                for (int i = 0; i < texts.Length; i++)
                {
                    texts[i] = i + 1 < row.Count ? row[i + 1] : "";
                }
                source.mTerms[row[0].Trim()] = texts;
            }
            return source;
        }

        private static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\n' || c == '\r')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                    {
                        i++;
                    }
                    row.Add(field.ToString());
                    field.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else if (c != '\uFEFF')
                {
                    field.Append(c);
                }
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }

    public static class LocalizationManager
    {
        private const string LanguagePrefsKey = "I2 Language";

        private static LanguageSourceData source;
        private static string currentLanguage;

        /// <summary>
        /// Raised when CurrentLanguage changes.
        /// </summary>
        public static event OnLocalizeCallback OnLocalizeEvent;

        private static LanguageSourceData Source
        {
            get
            {
                if (source == null)
                {
                    TextAsset asset = Resources.Load<TextAsset>("I2Languages");
                    source = LanguageSourceData.FromCsv(asset != null ? asset.text : "");
                    string saved = PlayerPrefs.GetString(LanguagePrefsKey, "");
                    currentLanguage = source.mLanguages.Contains(saved) ? saved
                        : (source.mLanguages.Count > 0 ? source.mLanguages[0] : "");
                }
                return source;
            }
        }

        /// <summary>
        /// The chosen language (kept in PlayerPrefs); at first start the first language of the table.
        /// Setting another known language switches to it and raises OnLocalizeEvent.
        /// </summary>
        public static string CurrentLanguage
        {
            get
            {
                return Source != null ? currentLanguage : null;
            }
            set
            {
                if (!Source.mLanguages.Contains(value) || value == currentLanguage)
                {
                    return;
                }
                currentLanguage = value;
                PlayerPrefs.SetString(LanguagePrefsKey, value);
                if (OnLocalizeEvent != null)
                {
                    OnLocalizeEvent();
                }
            }
        }

        public static List<string> GetAllLanguages(bool skipDisabled = true)
        {
            return new List<string>(Source.mLanguages);
        }

        /// <summary>
        /// The term's text in the current language; an empty cell falls back to the first language, an
        /// unknown term gives the term itself.
        /// </summary>
        public static string GetTranslation(string Term)
        {
            string[] texts;
            if (Term == null || !Source.mTerms.TryGetValue(Term, out texts))
            {
                return Term;
            }
            int index = source.mLanguages.IndexOf(currentLanguage);
            if (index >= 0 && texts[index] != "")
            {
                return texts[index];
            }
            return texts.Length > 0 ? texts[0] : Term;
        }
    }
}
