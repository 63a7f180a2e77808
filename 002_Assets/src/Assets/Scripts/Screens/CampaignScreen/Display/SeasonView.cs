/*
 * Exposes a season panel's background and its layout height. The height is the minHeight of a
 * LayoutElement on the same object, looked up on first use and cached; -1 means no LayoutElement
 * was found.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.CampaignScreen.Display
{
    public class SeasonView : MonoBehaviour
    {
        public Image Background;
        LayoutElement _layoutElement;

        public float GetLayoutHeight()
        {
            if(this._layoutElement == null)
            {
                this._layoutElement = this.GetComponent<LayoutElement>();
            }

            if (this._layoutElement != null)
            {
                return this._layoutElement.minHeight;
            }
            return -1;
        }
    }
}
