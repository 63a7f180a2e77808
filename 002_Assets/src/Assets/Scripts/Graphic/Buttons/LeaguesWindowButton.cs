/*
 * Opens the leagues window on click with a click sound, listening only while enabled. A flag
 * blocks further opens until the window's close callback clears it.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Data;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    public class LeaguesWindowButton : MonoBehaviour
    {
        public Button Button;
        private bool _buttonClicked = false;

        public void OnEnable()
        {
            if (Button != null)
            {
                Button.onClick.AddListener(OnClicked);
            }
        }

        public void OnDisable()
        {
            if (Button != null)
            {
                Button.onClick.RemoveListener(OnClicked);
            }
        }

        private void OnClicked()
        {
            // Without the flag, repeated clicks could open duplicate windows. It resets only
            // through OnWindowClosedCallback, so the button stays inert until that callback runs.
            if (!_buttonClicked)
            {
                SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
                WindowManager.Instance.OpenWindow(WindowID.Leagues, WindowManager.GetParentWindowDetail(this.gameObject), null,
                    OnWindowClosedCallback);
                _buttonClicked = true;
            }
        }

        public void OnWindowClosedCallback(WindowReturnData windowReturnData)
        {
            _buttonClicked = false;
        }
    }
}
