// Stand-in for I2 Localization's LocalizationManager (I2.Loc): the current language (kept in
// PlayerPrefs under I2's key), translations looked up in the sources in that language, parameters
// {[NAME]} filled from the parameters managers, and every Localize re-localized on a language change.
// It starts with no source: a caller (the host, a test) adds one with AddSource.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// Holds the language sources and the current language, and translates terms.
    /// </summary>
    public static partial class LocalizationManager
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
                string language = GetSupportedLanguage(value);
                if (!string.IsNullOrEmpty(language) && _currentLanguage != language)
                {
                    SetLanguageAndCode(language, GetLanguageCode(language));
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
            set
            {
                InitializeIfNeeded();
                string language = GetLanguageFromCode(value);
                if (!string.IsNullOrEmpty(language) && _currentLanguageCode != value)
                {
                    SetLanguageAndCode(language, value);
                }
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
            return !string.IsNullOrEmpty(GetSupportedLanguage(language));
        }

        /// <summary>
        /// The translation in the current language, or null when no source has it.
        /// </summary>
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            string translation;
            TryGetTranslation(Term, out translation, FixForRTL, maxLineLengthForRTL, ignoreRTLnumbers, applyParameters, localParametersRoot, overrideLanguage);
            return translation;
        }

        /// <summary>
        /// The first source that has the term translated wins. Right-to-left fixing is not done.
        /// </summary>
        public static bool TryGetTranslation(string Term, out string Translation, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            Translation = null;
            if (string.IsNullOrEmpty(Term))
            {
                return false;
            }
            InitializeIfNeeded();
            foreach (var source in Sources)
            {
                if (source.TryGetTranslation(Term, out Translation, overrideLanguage))
                {
                    if (applyParameters)
                    {
                        ApplyLocalizationParams(ref Translation, localParametersRoot);
                    }
                    return true;
                }
            }
            return false;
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
        /// Fills the global parameters into the translation.
        /// </summary>
        public static void ApplyLocalizationParams(ref string translation, bool allowLocalizedParameters = true)
        {
            ApplyLocalizationParams(ref translation, null, allowLocalizedParameters);
        }

        /// <summary>
        /// Replaces each {[NAME]} by the parameter's value: first from the enabled parameters
        /// managers on root, then from the global ones. A value that is itself a term is translated
        /// when allowLocalizedParameters is set. A parameter without a value stays as written.
        /// </summary>
        public static void ApplyLocalizationParams(ref string translation, GameObject root, bool allowLocalizedParameters = true)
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
                if (allowLocalizedParameters)
                {
                    string translatedValue;
                    if (TryGetTranslation(value, out translatedValue))
                    {
                        value = translatedValue;
                    }
                }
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
        /// Picks the start language once a source exists: the saved one, else the device's, else the
        /// first language of the first source.
        /// </summary>
        private static void InitializeIfNeeded()
        {
            if (!string.IsNullOrEmpty(_currentLanguage) || Sources.Count == 0)
            {
                return;
            }
            string language = GetSupportedLanguage(PlayerPrefs.GetString(LanguagePrefsKey, string.Empty));
            bool remember = true;
            if (string.IsNullOrEmpty(language))
            {
                remember = false;
                language = GetSupportedLanguage(Application.systemLanguage.ToString());
            }
            if (string.IsNullOrEmpty(language))
            {
                foreach (var source in Sources)
                {
                    if (source.mLanguages.Count > 0)
                    {
                        language = source.mLanguages[0].Name;
                        break;
                    }
                }
            }
            if (!string.IsNullOrEmpty(language))
            {
                SetLanguageAndCode(language, GetLanguageCode(language), remember);
            }
        }

        private static void SetLanguageAndCode(string language, string code, bool rememberLanguage = true)
        {
            if (_currentLanguage == language && _currentLanguageCode == code)
            {
                return;
            }
            if (rememberLanguage)
            {
                PlayerPrefs.SetString(LanguagePrefsKey, language);
                PlayerPrefs.Save();
            }
            _currentLanguage = language;
            _currentLanguageCode = code;
            Debug.LogFormat("[LocalizationManager] Language: {0} ({1})", language, code);
            LocalizeAll();
        }

        /// <summary>The language's name as a source holds it, or null.</summary>
        private static string GetSupportedLanguage(string language)
        {
            if (string.IsNullOrEmpty(language))
            {
                return null;
            }
            foreach (var source in Sources)
            {
                int idx = source.GetLanguageIndex(language);
                if (idx >= 0)
                {
                    return source.mLanguages[idx].Name;
                }
            }
            return null;
        }

        private static string GetLanguageCode(string language)
        {
            foreach (var source in Sources)
            {
                int idx = source.GetLanguageIndex(language);
                if (idx >= 0)
                {
                    return source.mLanguages[idx].Code;
                }
            }
            return string.Empty;
        }

        private static string GetLanguageFromCode(string code)
        {
            foreach (var source in Sources)
            {
                int idx = source.GetLanguageIndexFromCode(code);
                if (idx >= 0)
                {
                    return source.mLanguages[idx].Name;
                }
            }
            return null;
        }
    }
}
