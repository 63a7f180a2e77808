/*
 * Shows a chest on a reward card in one of two layouts. Setup activates either the available or
 * the not-available panel and hides the other. It then fills that panel's icon, background and
 * ribbon colors from the given Chest.
 */
using I2.Loc;
using DorlaVia.I2Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Objects.Chests
{
    public class ChestRewardCard : MonoBehaviour
    {
        [Header("Available")]
        public GameObject AvailableGO;
        public Image AChestImage;
        public Image AChestBkgImage;
        public Image AChestRibbonImage;
        public Localize AvailableLocalize;
        
        [Header("NotAvailable")]
        public GameObject NotAvailableGO;
        public Image NAChestImage;
        public Image NAChestBkgImage;
        public Image NAChestRibbonImage;

        public void Setup(bool available, Chest chest)
        {
            if (available)
            {
                // The panel objects and chest images are used without null checks, so they must be
                // assigned; the colored images and the label are optional.
                AvailableGO.SetActive(true);
                NotAvailableGO.SetActive(false);

                AChestImage.sprite = chest.ChestClosedIcon;

                if (AChestBkgImage != null)
                {
                    AChestBkgImage.color = chest.BackgroundColor;
                }
                if (AChestRibbonImage != null)
                {
                    AChestRibbonImage.color = chest.RibbonColor;
                }

                if (AvailableLocalize != null)
                {
                    // Only the available layout shows the chest name. The term is set here, and
                    // the text color comes from the same NameTerm.
                    AvailableLocalize.Term = chest.NameTerm.Term;
                    chest.NameTerm.UpdateColor(AvailableLocalize.GetComponent<TextMeshProUGUI>());
                }
                
            }
            else
            {
                AvailableGO.SetActive(false);
                NotAvailableGO.SetActive(true);
                
                NAChestImage.sprite = chest.ChestClosedIcon;

                if (NAChestBkgImage != null)
                {
                    NAChestBkgImage.color = chest.BackgroundColor;
                }
                if (NAChestRibbonImage != null)
                {
                    NAChestRibbonImage.color = chest.RibbonColor;
                }
            }
            
        }
    }
}
