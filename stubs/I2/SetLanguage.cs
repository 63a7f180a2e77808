// Stand-in for I2 Localization's SetLanguage component (I2.Loc): a language button; its click
// (wired to ApplyLanguage) makes that language the current one.
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// Switches LocalizationManager to its language, when a source holds that language.
    /// </summary>
    public class SetLanguage : MonoBehaviour
    {
        public string _Language;

        public void ApplyLanguage()
        {
            if (LocalizationManager.HasLanguage(_Language))
            {
                LocalizationManager.CurrentLanguage = _Language;
            }
        }
    }
}
