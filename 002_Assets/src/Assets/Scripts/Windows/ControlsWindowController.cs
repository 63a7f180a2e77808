/*
 * Lets the player choose a control scheme from a row of buttons. The button at index i stands for
 * the ID at ControlButtonsIds[i]. A click stores that ID in
 * GlobalData.ApplicationData.ControlType, saves it, and moves the Selection marker onto the button
 * whose ID matches. Listeners are added in OnEnable and removed in OnDisable using the stored
 * delegates.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Windows.Extensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
    public class ControlsWindowController : WindowControllerExtended
    {
        [Space(10)]
        public GameObject[] ControlsButtonGameObjects;

        public string[] ControlButtonsIds;
        public RectTransform Selection;

        /// <summary>
        /// Keeps each button's delegate so RemoveListener receives the same instance. A freshly
        /// created lambda would not match and would remove nothing.
        /// </summary>
        private UnityAction[] _buttonActions;

        #region Overrides

        private void OnEnable()
        {
            LinkButtons();
        }

        private void OnDisable()
        {
            UnlinkButtons();
        }

        public override void PrepareToOpenWindow(object context)
        {
            // The marker stays hidden during preparation. It is shown again and positioned only in
            // OnWindowOpened.
            if (Selection != null)
            {
                Selection.gameObject.SetActive(false);
            }
        }

        public override void OnWindowOpened()
        {
            if (Selection != null)
            {
                Selection.gameObject.SetActive(true);
            }
            UpdateSelection();
        }

        #endregion

        #region Others

        private void UpdateSelection()
        {
            if (ControlsButtonGameObjects != null && Selection != null)
            {
                // Stops at the first ID equal to the stored control type. If none matches,
                // Selection keeps its previous position.
                for (int i = 0; i < ControlsButtonGameObjects.Length; i++)
                {
                    string id = ControlButtonsIds[i];
                    if (id == GlobalData.ApplicationData.ControlType)
                    {
                        RectTransform temp = ControlsButtonGameObjects[i].GetComponent<RectTransform>();
                        Selection.position = temp.position;
                        return;
                    }
                }
            }
        }

        private void LinkButtons()
        {
            if (ControlsButtonGameObjects != null)
            {
                _buttonActions = new UnityAction[ControlsButtonGameObjects.Length];
                for (int i = 0; i < ControlsButtonGameObjects.Length; i++)
                {
                    Button but = ControlsButtonGameObjects[i].GetComponent<Button>();
                    if (but != null)
                    {
                        // Copies the loop variable because the lambda would otherwise capture the
                        // shared i and see its final value. With the copy, button 2's click calls
                        // OnControlsSet(2).
                        int tmp = i;
                        _buttonActions[i] = () => OnControlsSet(tmp);
                        but.onClick.AddListener(_buttonActions[i]);
                    }
                }
            }
        }

        private void UnlinkButtons()
        {
            if (ControlsButtonGameObjects != null && _buttonActions != null)
            {
                // Bounded by both arrays, since ControlsButtonGameObjects may have changed length
                // after LinkButtons sized _buttonActions.
                for (int i = 0; i < ControlsButtonGameObjects.Length && i < _buttonActions.Length; i++)
                {
                    Button but = ControlsButtonGameObjects[i].GetComponent<Button>();
                    if (but != null && _buttonActions[i] != null)
                    {
                        but.onClick.RemoveListener(_buttonActions[i]);
                    }
                }
            }
        }

        private void OnControlsSet(int index)
        {
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            // Persisted before UpdateSelection runs, so the marker moves to the button just
            // chosen.
            GlobalData.ApplicationData.ControlType = ControlButtonsIds[index];
            GlobalData.ApplicationDS.Save();
            UpdateSelection();
        }

        #endregion
    }
}
