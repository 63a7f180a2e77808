/*
 * Drives an ability button's visuals from an AbilityCharger's signals. While charging, the icon's
 * fill tracks the charger's progress and a spark image is moved to ride the fill edge. When the
 * charger reports ready, the button switches to its charged look and sets Charged. A click while
 * charged uses up the charge, resetting the fill and hiding the selector and coloured background.
 * Subscriptions are made in OnEnable and removed in OnDisable, and nothing is wired when no
 * charger is assigned.
 */
using System.Collections;
using Assets.Scripts.Core;
using Assets.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    public class AbilityButton : MonoBehaviour
    {
        public AbilityCharger AbilityCharger;

        public Image GreyIconImage;
        public Image ColoredBgImage;
        public Image IconImage;
        public Image SparkSlider;
        public Image BlinkingImage;
        public GameObject Selector;
        public GameObject ColoredBgObject;
        public Button OnClick;

        public float Cooldown = 5f;
        /// <summary>
        /// Vertical offset subtracted from the spark's fill-edge position in OnChargeChange.
        /// </summary>
        public float EdgeMargin = 50f;

        /// <summary>
        /// Set only by a ready charge update and cleared only by a click.
        /// </summary>
        public bool Charged { get; private set; }
        private void Start()
        {
            Charged = false;
        }

        private void OnEnable()
        {
            if (AbilityCharger != null)
            {
                AbilityCharger.OnChargeUpdateSignal.AddListener(OnChargeChange);
                AbilityCharger.OnAbilityChangeSignal.AddListener(OnAbilityChange);

                OnClick.onClick.AddListener(OnButtonClick);
                // Applies the current ability's sprite right away, so the icons match an ability
                // that was assigned before this component was enabled.
                if (AbilityCharger.Ability != null)
                {
                    OnAbilityChange(AbilityCharger);
                }
            }
        }

        private void OnDisable()
        {
            if (AbilityCharger != null)
            {
                AbilityCharger.OnChargeUpdateSignal.RemoveListener(OnChargeChange);
                AbilityCharger.OnAbilityChangeSignal.RemoveListener(OnAbilityChange);
                OnClick.onClick.RemoveListener(OnButtonClick);
            }
        }

        /// <summary>
        /// Dims the icon and spark to half alpha and blocks both click and pointer-down input;
        /// EnableButton reverses this at full alpha. Both methods need a PointerDownListener and a
        /// Button on the same object.
        /// </summary>
        public void DisableButton()
        {
            GetComponent<PointerDownListener>().enabled = false;
            GetComponent<Button>().interactable = false;
            IconImage.color = new Color(IconImage.color.r, IconImage.color.g, IconImage.color.b, 0.5f);
            SparkSlider.color = new Color(SparkSlider.color.r, SparkSlider.color.g, SparkSlider.color.b, 0.5f);
        }

        public void EnableButton()
        {
            GetComponent<PointerDownListener>().enabled = true;
            GetComponent<Button>().interactable = true;
            IconImage.color = new Color(IconImage.color.r, IconImage.color.g, IconImage.color.b, 1f);
            SparkSlider.color = new Color(SparkSlider.color.r, SparkSlider.color.g, SparkSlider.color.b, 1f);
        }

        public void OnButtonClick()
        {
            // Clicks made before a full charge change nothing here.
            if (Charged)
            {
                ColoredBgObject.SetActive(false);
                IconImage.fillAmount = 0;
                Charged = false;
                Selector.SetActive(false);
            }
        }

        void OnAbilityChange(AbilityCharger charger)
        {
            if (GreyIconImage)
            {
                GreyIconImage.sprite = charger.Ability.ButtonSprite;
            }
            if (IconImage)
            {
                IconImage.sprite = charger.Ability.ButtonSprite;
            }
        }

        void OnChargeChange(AbilityCharger charger)
        {
            // Reads the fill left by the previous update, because the new value is set further
            // down; the spark stays hidden while nothing has been filled yet.
            if (IconImage.fillAmount == 0)
            {
                SparkSlider.gameObject.SetActive(false);
            }
            else
            {
                SparkSlider.gameObject.SetActive(true);
            }

            // A ready charger overrides the visibility set above: the spark is hidden and the icon
            // is filled completely.
            if (charger.Ready)
            {
                Selector.gameObject.SetActive(true);
                SparkSlider.gameObject.SetActive(false);
                ColoredBgObject.SetActive(true);
                IconImage.fillAmount = 1;
                Charged = true;
            }
            else
            {
                RectTransform sparkSliderRectTransform = SparkSlider.GetComponent<RectTransform>();
                RectTransform imageRectTransform = IconImage.GetComponent<RectTransform>();
                var normalizedProgress = charger.Progress;
                // Lerp(0, 1, p) clamps p to the range 0 to 1, so within that range the fill equals
                // the progress.
                IconImage.fillAmount = Mathf.Lerp(0, 1, normalizedProgress);
                // The extra margin grows from -10 at zero progress to 10 at full progress; at
                // progress 0.5 it is 0.
                var normalizedMargin = Mathf.Lerp(-10, 10, normalizedProgress);
                // Spark y = fill × icon height − (EdgeMargin + margin). For example, progress 0.5,
                // height 200 and EdgeMargin 50 give 0.5 × 200 − (50 + 0) = 50. The x position is
                // kept.
                sparkSliderRectTransform.localPosition = new Vector2(sparkSliderRectTransform.localPosition.x, (IconImage.fillAmount * imageRectTransform.rect.height) - (EdgeMargin + normalizedMargin));
            }
        }

        private IEnumerator WaitAndHideSelector()
        {
            yield return new WaitForSeconds(1);
            Selector.SetActive(false);
        }
    }
}
