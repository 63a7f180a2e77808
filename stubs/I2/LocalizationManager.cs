// Stand-in for I2 Localization's LocalizationManager (I2.Loc): the current language (kept in
// PlayerPrefs under I2's key), translations looked up in the sources in that language, parameters
// {[NAME]} filled from the parameters managers, and every Localize re-localized on a language change.
// It starts with the source that Resources give under I2Languages (what the host registered), if
// any; a caller (a test) may add one with AddSource.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// Holds the language sources and the current language, and translates terms.
    /// </summary>
    public static class LocalizationManager
    {
        private const string LanguagePrefsKey = "I2 Language";

        public static List<LanguageSourceData> Sources = new List<LanguageSourceData>();

        /// <summary>The global parameters managers, asked after the local ones.</summary>
        public static List<ILocalizationParamsManager> ParamManagers = new List<ILocalizationParamsManager>();

        public delegate void OnLocalizeCallback();

        /// <summary>Raised after every Localize has been localized into a new language.</summary>
        public static event OnLocalizeCallback OnLocalizeEvent;

        private static string _currentLanguage = string.Empty;
        private static string _currentLanguageCode = string.Empty;

        /// <summary>
        /// Setting a language that no source holds changes nothing; a new language is saved and
        /// every Localize is localized into it.
        /// </summary>
        public static string CurrentLanguage
        {
            get
            {
                InitializeIfNeeded();
                return _currentLanguage;
            }
            set
            {
                InitializeIfNeeded();
                var language = FindLanguage(value);
                if (language != null && _currentLanguage != language.Name)
                {
                    SetLanguage(language);
                }
            }
        }

        public static string CurrentLanguageCode
        {
            get
            {
                InitializeIfNeeded();
                return _currentLanguageCode;
            }
        }

        /// <summary>
        /// The first source picks the start language; a later one re-localizes what is on screen.
        /// </summary>
        public static void AddSource(LanguageSourceData source)
        {
            if (Sources.Contains(source))
            {
                return;
            }
            Sources.Add(source);
            if (string.IsNullOrEmpty(_currentLanguage))
            {
                InitializeIfNeeded();
            }
            else
            {
                LocalizeAll(true);
            }
        }

        public static bool HasLanguage(string language)
        {
            return FindLanguage(language) != null;
        }

        /// <summary>
        /// The translation in the current language from the first source that has it, or null.
        /// Right-to-left fixing is not done.
        /// </summary>
        public static string GetTranslation(string Term)
        {
            if (string.IsNullOrEmpty(Term))
            {
                return null;
            }
            InitializeIfNeeded();
            foreach (var source in Sources)
            {
                string translation;
                if (source.TryGetTranslation(Term, out translation))
                {
                    return translation;
                }
            }
            return null;
        }

        public static TermData GetTermData(string term)
        {
            InitializeIfNeeded();
            foreach (var source in Sources)
            {
                var termData = source.GetTermData(term);
                if (termData != null)
                {
                    return termData;
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces each {[NAME]} by the parameter's value: first from the enabled parameters
        /// managers on root (when given), then from the global ones. A value that is itself a term is
        /// translated. A parameter without a value stays as written.
        /// </summary>
        public static void ApplyLocalizationParams(ref string translation, GameObject root)
        {
            if (translation == null)
            {
                return;
            }
            int index = 0;
            while (index < translation.Length)
            {
                int start = translation.IndexOf("{[", index, StringComparison.Ordinal);
                if (start < 0)
                {
                    break;
                }
                int end = translation.IndexOf("]}", start, StringComparison.Ordinal);
                if (end < 0)
                {
                    break;
                }
                string name = translation.Substring(start + 2, end - start - 2);
                string value = GetLocalizationParam(name, root);
                if (value == null)
                {
                    index = end + 2;
                    continue;
                }
                value = GetTranslation(value) ?? value;
                translation = translation.Substring(0, start) + value + translation.Substring(end + 2);
                index = start + value.Length;
            }
        }

        private static string GetLocalizationParam(string ParamName, GameObject root)
        {
            string result;
            if (root != null)
            {
                foreach (var behaviour in root.GetComponents<MonoBehaviour>())
                {
                    var manager = behaviour as ILocalizationParamsManager;
                    if (manager != null && behaviour.enabled)
                    {
                        result = manager.GetParameterValue(ParamName);
                        if (result != null)
                        {
                            return result;
                        }
                    }
                }
            }
            foreach (var manager in ParamManagers)
            {
                result = manager.GetParameterValue(ParamName);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Localizes every active Localize into the current language, then raises OnLocalizeEvent.
        /// </summary>
        public static void LocalizeAll(bool Force = false)
        {
            foreach (var localize in UnityEngine.Object.FindObjectsOfType<Localize>())
            {
                localize.OnLocalize(Force);
            }
            if (OnLocalizeEvent != null)
            {
                OnLocalizeEvent();
            }
        }

        /// <summary>
        /// Stand-in only: forgets the sources, the global parameters managers, the listeners and the
        /// current language, as a new start of the game does; the saved language stays in PlayerPrefs.
        /// </summary>
        public static void StandInReset()
        {
            Sources.Clear();
            ParamManagers.Clear();
            OnLocalizeEvent = null;
            _currentLanguage = string.Empty;
            _currentLanguageCode = string.Empty;
        }

        /// <summary>
        /// Adds the global source from Resources, then picks the start language once a source exists:
        /// the saved one, else the device's, else the first language of the first source.
        /// </summary>
        private static void InitializeIfNeeded()
        {
            if (!string.IsNullOrEmpty(_currentLanguage))
            {
                return;
            }
            var asset = Resources.Load<LanguageSourceAsset>("I2Languages");
            if (asset != null && !Sources.Contains(asset.mSource))
            {
                Sources.Add(asset.mSource);
            }
            if (Sources.Count == 0)
            {
                return;
            }
            var language = FindLanguage(PlayerPrefs.GetString(LanguagePrefsKey, string.Empty));
            bool remember = language != null;
            if (language == null)
            {
                language = FindLanguage(Application.systemLanguage.ToString());
            }
            if (language == null)
            {
                foreach (var source in Sources)
                {
                    if (source.mLanguages.Count > 0)
                    {
                        language = source.mLanguages[0];
                        break;
                    }
                }
            }
            if (language != null)
            {
                SetLanguage(language, remember);
            }
        }

        private static void SetLanguage(LanguageData language, bool rememberLanguage = true)
        {
            if (rememberLanguage)
            {
                PlayerPrefs.SetString(LanguagePrefsKey, language.Name);
                PlayerPrefs.Save();
            }
            _currentLanguage = language.Name;
            _currentLanguageCode = language.Code;
            Debug.LogFormat("[LocalizationManager] Language: {0} ({1})", language.Name, language.Code);
            LocalizeAll();
        }

        /// <summary>The language as the first source that holds it has it, or null.</summary>
        private static LanguageData FindLanguage(string language)
        {
            foreach (var source in Sources)
            {
                int idx = source.GetLanguageIndex(language);
                if (idx >= 0)
                {
                    return source.mLanguages[idx];
                }
            }
            return null;
        }
    }
}
