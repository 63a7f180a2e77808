using System;
using I2.Loc;

namespace DorlaVia.I2Utils
{
    /// <summary>
    /// A localization term chosen in the inspector. Gives the term to a Localize, or its translation
    /// in the current language (null when the term has none).
    /// </summary>
    [Serializable]
    public class I2TermSelector
    {
        public string Term;

        public string GetTranslation()
        {
            return LocalizationManager.GetTranslation(Term);
        }
    }
}
