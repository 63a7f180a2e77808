/*
 * Window for choosing the language. Clicking any language button plays a click sound and moves the
 * Selection marker onto the button whose SetLanguage matches LocalizationManager.CurrentLanguage.
 * Button listeners are linked on enable and unlinked on disable. The marker is hidden while the
 * window prepares to open, then shown and placed once it is open.
 */
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data;
using Assets.Scripts.Windows.Extensions;
using I2.Loc;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class LanguageWindowController : WindowControllerExtended
    {
        [Space(10)]
        public GameObject[] LanguageButtonGameObjects;

        public RectTransform Selection;
        
        private void OnEnable()
        {
            // Adds this window's own handler to each language button, alongside whatever else that
            // button's onClick already runs.
            LinkButtons();
        }

        private void OnDisable()
        {
            UnlinkButtons();
        }

        public override void PrepareToOpenWindow(object context)
        {
            // Keeps the marker hidden while the window opens, until OnWindowOpened places it.
            if (Selection != null)
                Selection.gameObject.SetActive(false);
        }

        public override void OnWindowOpened()
        {
            if(Selection!=null)
                Selection.gameObject.SetActive(true);
            UpdateSelection();
        }

        #region Private Methods
        /// <summary>
        /// Uses the first button whose language equals the current one and copies its world
        /// position to the marker. If no button matches, the marker stays where it was.
        /// </summary>
        private void UpdateSelection()
        {
            if (LanguageButtonGameObjects != null)
            {
                if (Selection != null)
                {
                    for (int i = 0; i < LanguageButtonGameObjects.Length; i++)
                    {
                        SetLanguage setLanguage = LanguageButtonGameObjects[i].GetComponent<SetLanguage>();
                        // Buttons without a SetLanguage component are skipped and can never be
                        // selected.
                        if (setLanguage != null)
                        {
                            if (setLanguage._Language == LocalizationManager.CurrentLanguage)
                            {
                                RectTransform rectTransform = LanguageButtonGameObjects[i].GetComponent<RectTransform>();
                                Selection.position = rectTransform.position;
                                return;
                            }
                        }
                    }
                }
            }
        }

        private void LinkButtons()
        {
            if (LanguageButtonGameObjects != null)
            {
                for (int i = 0; i < LanguageButtonGameObjects.Length; i++)
                {
                    Button button = LanguageButtonGameObjects[i].GetComponent<Button>();
                    // Entries without a Button component are skipped both here and when unlinking.
                    if (button != null)
                    {
                        button.onClick.AddListener(OnLanguageSet);
                    }
                }
            }
        }

        private void UnlinkButtons()
        {
            if (LanguageButtonGameObjects != null)
            {
                for (int i = 0; i < LanguageButtonGameObjects.Length; i++)
                {
                    Button button = LanguageButtonGameObjects[i].GetComponent<Button>();
                    if (button != null)
                    {
                        button.onClick.RemoveListener(OnLanguageSet);
                    }
                }
            }
        }

        private void OnLanguageSet()
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // CurrentLanguage is read at click time, so the marker follows whatever language is
            // current when this handler runs.
            UpdateSelection();
        }
        #endregion
    }
}
