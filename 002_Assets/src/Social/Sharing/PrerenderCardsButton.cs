/*
 * A click starts a coroutine on this component that instantiates the manager's
 * ShareScreenWindowPrefab, waits one frame and calls PrerenderAllCards on the new window. Nothing
 * happens if the prefab is not set. The listener is added in OnEnable and removed in OnDisable, so
 * re-enabling the component never registers it twice.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DorlaVia.Utils;

namespace Social.Sharing
{
    /// <summary>
    /// Pressing this button opens a share window and prerenders all cards with it.
    /// </summary>
    public class PrerenderCardsButton : MonoBehaviour
    {
        public Button Button;

        void OnEnable()
        {
            if (Button != null)
            {
                Button.onClick.AddListener(OnClicked);
            }
        }

        void OnDisable()
        {
            if (Button != null)
            {
                Button.onClick.RemoveListener(OnClicked);
            }
        }

        private void OnClicked()
        {
            StartCoroutine(DoPrerender());
        }

        private IEnumerator DoPrerender()
        {
            if (Singleton<ShadowDeckSharingManager>.Instance.ShareScreenWindowPrefab != null)
            {
                ShareScreenWindowController shareWindow = GameObject.Instantiate(Singleton<ShadowDeckSharingManager>.Instance.ShareScreenWindowPrefab);
                // Waiting one frame lets the new instance run its Start before prerendering
                // begins.
                yield return null;
                shareWindow.PrerenderAllCards();
            }
        }
    }
}
