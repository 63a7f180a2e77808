/*
 * Shows a tutorial animation window. The object passed when opening is a prefab, which is
 * instantiated under ParentTransform. Its TutorialAnimSetup supplies the icon and the localized
 * name and hint. The OK button appears after a realtime delay and closes the window. OnEnable
 * hides the button and subscribes its click handler, and OnDisable unsubscribes it.
 */
using System.Collections;
using Assets.Scripts.Windows.Extensions;
using I2.Loc;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Tutorial
{
    public class TutorialAnimWindow : WindowControllerExtended
    {
        [Header("References")]
        public  RectTransform ParentTransform;

        public Image MainIcon;
        public Localize NameLocalize;
        public Localize HintLocalize;

        public Button OkButton;

        [Header("Setup")]
        public float TimeToButtonShow = 1;
        /// <summary>
        /// A null context skips instantiation, text setup and the coroutine, so the OK button
        /// hidden by OnEnable never appears.
        /// </summary>
        public override void PrepareToOpenWindow(object context)
        {
            if (context != null)
            {
                var instantiatedObject = Instantiate((GameObject) context, ParentTransform);
                // Being the first sibling makes the instantiated prefab render behind the window's
                // other children under ParentTransform.
                instantiatedObject.transform.SetAsFirstSibling();

                // Setup is read from the prefab passed in, not from the new instance. A prefab
                // without the component keeps the current icon and texts.
                var setup = ((GameObject) context).GetComponent<TutorialAnimSetup>();
                if (setup != null)
                {
                    MainIcon.sprite = setup.TutorialIcon;
                    NameLocalize.SetTerm(setup.TutorialNameTerm.Term);
                    HintLocalize.SetTerm(setup.TutorialHintTerm.Term);
                }

                StartCoroutine(ShowHintButtonCoroutine());
            }
        }

        private void OnEnable()
        {
            if (OkButton != null)
            {
                OkButton.onClick.AddListener(OnOkButtonClick);
                OkButton.gameObject.SetActive(false);
            }
        }

        private void OnDisable()
        {
            if (OkButton != null)
                OkButton.onClick.RemoveListener(OnOkButtonClick);
        }

        private void OnOkButtonClick()
        {
            CloseWindow();
        }

        private IEnumerator ShowHintButtonCoroutine()
        {
            // The realtime wait still finishes while Time.timeScale is zero. For example,
            // TimeToButtonShow 1 shows the button one unscaled second after opening.
            yield return new WaitForSecondsRealtime(TimeToButtonShow);
            OkButton.gameObject.SetActive(true);
        }
    }
}
