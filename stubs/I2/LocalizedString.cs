// Stand-in for I2 Localization's LocalizedString (I2.Loc): a term held in a field, read as its
// translation in the current language with the global parameters filled in (null when missing).
using System;

namespace I2.Loc
{
    /// <summary>
    /// A serialized term that converts to string.
    /// </summary>
    [Serializable]
    public struct LocalizedString
    {
        public string mTerm;

        public static implicit operator string(LocalizedString s)
        {
            return s.ToString();
        }

        public override string ToString()
        {
            string translation = LocalizationManager.GetTranslation(mTerm);
            LocalizationManager.ApplyLocalizationParams(ref translation, null);
            return translation;
        }
    }
}
