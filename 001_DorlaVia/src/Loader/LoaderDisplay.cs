/*
 * Shows a loading value from 0 to 1 as a percentage label, an image fill and a spark moved along a
 * bar, each part optional.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DorlaVia.Utils;

namespace DorlaVia.Loader
{
    public class LoaderDisplay : MonoBehaviour
    {
        public TextMeshProUGUI LoadPercentageText;

        public Image ImageLoading;
        public RectTransform RectTransfromLoadingBar;
        public RectTransform RectTransformSpark;

        private void Start()
        {
            SetPercentage(0);
        }

        public virtual void SetPercentage(float percentage)
        {
            if (LoadPercentageText != null)
            {
                // Scaled by 100 and truncated by the int cast, so 0.456 from MathHelper.Saturate
                // shows 45%; the fill and spark below use the raw value.
                var progress = (int)(MathHelper.Saturate(percentage) * 100);
                LoadPercentageText.text = string.Format("{0}%", progress);
            }
            if (ImageLoading != null)
            {
                ImageLoading.fillAmount = percentage;
            }

            SetSparkPosition(percentage);
        }

        void SetSparkPosition(float t)
        {
            if ((RectTransfromLoadingBar == null) || (RectTransformSpark == null))
            {
                return;
            }

            var rect = RectTransfromLoadingBar.rect;
            // Mathf.Lerp clamps t, so the spark stays between the bar's left and right edges in
            // the bar's local space.
            float x = Mathf.Lerp(rect.xMin, rect.xMax, t);
            RectTransformSpark.localPosition = new Vector3(x, RectTransformSpark.localPosition.y, RectTransformSpark.localPosition.z);
        }
    }
}
