// Stand-in for I2 Localization's term store (I2.Loc.LanguageSourceData, LanguageData, TermData,
// LanguageSourceAsset): a source holds the languages and terms that a caller adds, each term one
// translation per language; an asset holds a source as Resources give it.
using System;
using System.Collections.Generic;

namespace I2.Loc
{
    /// <summary>
    /// A language of a source: its name (e.g. "English") and its code (e.g. "en").
    /// </summary>
    [Serializable]
    public class LanguageData
    {
        public string Name;
        public string Code;
    }

    /// <summary>
    /// A term and its translations, one per language of its source (same order).
    /// </summary>
    [Serializable]
    public class TermData
    {
        public string Term;
        public string[] Languages = new string[0];

        public string GetTranslation(int idx)
        {
            return idx >= 0 && idx < Languages.Length ? Languages[idx] : null;
        }

        public void SetTranslation(int idx, string translation)
        {
            if (idx >= Languages.Length)
            {
                Array.Resize(ref Languages, idx + 1);
            }
            Languages[idx] = translation;
        }
    }

    /// <summary>
    /// The asset that holds a source, as the game's resources hold I2Languages.
    /// </summary>
    public class LanguageSourceAsset : UnityEngine.ScriptableObject
    {
        public LanguageSourceData mSource = new LanguageSourceData();
    }

    /// <summary>
    /// Languages and terms; LocalizationManager looks a term up in the sources it was given.
    /// </summary>
    [Serializable]
    public class LanguageSourceData
    {
        public List<LanguageData> mLanguages = new List<LanguageData>();
        public List<TermData> mTerms = new List<TermData>();

        /// <summary>
        /// Adds the language (once, by name); every term gets an empty slot for it.
        /// </summary>
        public void AddLanguage(string LanguageName, string LanguageCode)
        {
            if (GetLanguageIndex(LanguageName) >= 0)
            {
                return;
            }
            mLanguages.Add(new LanguageData { Name = LanguageName, Code = LanguageCode });
            foreach (var term in mTerms)
            {
                Array.Resize(ref term.Languages, mLanguages.Count);
            }
        }

        public int GetLanguageIndex(string language)
        {
            for (int i = 0; i < mLanguages.Count; i++)
            {
                if (string.Equals(mLanguages[i].Name, language, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        public TermData GetTermData(string term)
        {
            if (string.IsNullOrEmpty(term))
            {
                return null;
            }
            foreach (var termData in mTerms)
            {
                if (termData.Term == term)
                {
                    return termData;
                }
            }
            return null;
        }

        /// <summary>
        /// Gives the term's data, adding the term (with empty translations) when it is new.
        /// </summary>
        public TermData AddTerm(string term)
        {
            var termData = GetTermData(term);
            if (termData == null)
            {
                termData = new TermData { Term = term, Languages = new string[mLanguages.Count] };
                mTerms.Add(termData);
            }
            return termData;
        }

        /// <summary>
        /// False when the term or the language is not in this source, or the term has no
        /// translation in that language; the translation is then null.
        /// </summary>
        public bool TryGetTranslation(string term, out string Translation)
        {
            Translation = null;
            var termData = GetTermData(term);
            if (termData == null)
            {
                return false;
            }
            int idx = GetLanguageIndex(LocalizationManager.CurrentLanguage);
            Translation = termData.GetTranslation(idx);
            return Translation != null;
        }
    }
}
