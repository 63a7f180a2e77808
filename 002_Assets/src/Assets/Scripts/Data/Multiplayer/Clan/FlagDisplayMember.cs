/*
 * Shows a country flag. SetFlag loads a sprite from Resources under "Flags/Flag_" plus the country
 * string and puts it on FlagImage. If no such sprite exists, it writes the country string into
 * FlagText instead, leaving the image unchanged.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Data.Multiplayer.Clan
{
    public class FlagDisplayMember : MonoBehaviour
    {
        public Image FlagImage;

        public TextMeshProUGUI FlagText;
        
            
        public void SetFlag(string country)
        {
            Sprite countrySprite = Resources.Load<Sprite>("Flags/Flag_" + country);

            if (countrySprite != null)
            {
                if (FlagImage)
                {
                    FlagImage.sprite = countrySprite;
                }
            }
            else
            {
                if (FlagText)
                {
                    FlagText.text = (country);
                }
            }
        }
    }
}
