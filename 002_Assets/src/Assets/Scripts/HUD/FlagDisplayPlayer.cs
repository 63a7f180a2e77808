/*
 * Shows the local player's country flag each time the object is enabled, loading the sprite named
 * after the country from Resources and, when no sprite exists, writing the country code into the
 * text field instead.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;

namespace Assets.Scripts.HUD
{
    public class FlagDisplayPlayer : MonoBehaviour
    {
        public TextMeshProUGUI FlagText;
        public Image FlagImage;
        
        void OnEnable()
        {
            Sprite flag = Resources.Load<Sprite>("Flags/Flag_"+ Singleton<PlayfabManager>.Instance.PlayerCountry);
            if (flag != null)
            {
                FlagImage.sprite = flag;
            }
            else
            {
                FlagText.text = Singleton<PlayfabManager>.Instance.PlayerCountry;
            }
        }
    }
}
