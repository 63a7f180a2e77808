// Stand-in for I2 Localization's Localize component (I2.Loc): shows its term's translation, with the
// parameters filled in, on the text of its GameObject (TextMesh Pro or UI Text). A term without a
// translation leaves the text as it is.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    /// <summary>
    /// Localizes the text beside it when enabled, when its term changes and when the language changes.
    /// </summary>
    public class Localize : MonoBehaviour
    {
        public string mTerm = string.Empty;

        private string _lastLocalizedLanguage;

        public string Term
        {
            get { return mTerm; }
            set { SetTerm(value); }
        }

        private void OnEnable()
        {
            OnLocalize();
        }

        /// <summary>
        /// An empty term keeps the current one; either way the text is localized again.
        /// </summary>
        public void SetTerm(string primary)
        {
            if (!string.IsNullOrEmpty(primary))
            {
                mTerm = primary;
            }
            OnLocalize(true);
        }

        /// <summary>
        /// Without Force it does nothing while disabled or inactive, or when the text is already in
        /// the current language.
        /// </summary>
        public void OnLocalize(bool Force = false)
        {
            if (!Force && (!enabled || !gameObject.activeInHierarchy))
            {
                return;
            }
            string language = LocalizationManager.CurrentLanguage;
            if (string.IsNullOrEmpty(language))
            {
                return;
            }
            if (!Force && _lastLocalizedLanguage == language)
            {
                return;
            }
            _lastLocalizedLanguage = language;
            if (string.IsNullOrEmpty(mTerm))
            {
                return;
            }

            string translation = LocalizationManager.GetTranslation(mTerm);
            if (translation == null)
            {
                return;
            }
            LocalizationManager.ApplyLocalizationParams(ref translation, gameObject);

            var tmpText = GetComponent<TMP_Text>();
            if (tmpText != null)
            {
                tmpText.text = translation;
                return;
            }
            var uiText = GetComponent<Text>();
            if (uiText != null)
            {
                uiText.text = translation;
            }
        }
    }
}
