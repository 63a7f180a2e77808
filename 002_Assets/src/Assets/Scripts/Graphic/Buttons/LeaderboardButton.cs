/*
 * Shows the player's leaderboard position on a button, with up or down indicators for how it moved
 * since the last recorded position, and opens the leaderboard window on click. The display is
 * refreshed on enable and whenever the player leaderboard signals that it has loaded. A flag
 * ignores further clicks until the opened window reports that it has closed.
 */
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using Assets.Scripts.Data;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.UI;
using Assets.Scripts.Playfab;

namespace Assets.Scripts.Graphic.Buttons
{
    public class LeaderboardButton : MonoBehaviour
    {
        public Button Button;
        public ValueDisplay Position;
        public ValueDisplay PositionUpdateUp;
        public ValueDisplay PositionUpdateDown;
        private bool _buttonClicked;

        public void OnEnable()
        {
            if (Button != null)
            {
                Button.onClick.AddListener(OnClicked);
            }

            UpdateVisual();

            // The guard checks the manager, while the subscription goes to the Leaderboards player
            // entry.
            if (PlayfabManager.Instance)
            {
                Leaderboards.Instance.Player.SignalOnLoaded.AddListener(UpdateVisual);
            }
        }

        public void OnDisable()
        {
            if (Button != null)
            {
                Button.onClick.RemoveListener(OnClicked);
            }

            if (PlayfabManager.Instance)
            {
                Leaderboards.Instance.Player.SignalOnLoaded.RemoveListener(UpdateVisual);
            }
        }

        private void UpdateVisual()
        {
            if (Position)
            {
                Position.UpdateAmountText(PlayfabManager.Instance.PlayerPosition);
            }
            if (PositionUpdateUp && PositionUpdateDown)
            {
                // A negative difference means the number dropped. For example, 10 to 7 gives -3
                // and shows the up indicator, while 7 to 10 gives 3 and shows the down indicator.
                int posDiff = PlayfabManager.Instance.PlayerPosition - PlayfabManager.Instance.LastPlayerPosition;
                int deltaPos = Mathf.Abs(posDiff);

                // A last position of -1 is treated as having no earlier position, and an unchanged
                // position also hides both indicators.
                if (PlayfabManager.Instance.LastPlayerPosition == -1 || deltaPos == 0)
                {
                    PositionUpdateUp.gameObject.SetActive(false);
                    PositionUpdateDown.gameObject.SetActive(false);
                }
                else
                {
                    if (posDiff < 0)
                    {
                        PositionUpdateDown.gameObject.SetActive(false);
                        PositionUpdateUp.gameObject.SetActive(true);
                    }
                    else
                    {
                        PositionUpdateUp.gameObject.SetActive(false);
                        PositionUpdateDown.gameObject.SetActive(true);
                    }
                }
            }
        }

        private void OnClicked()
        {
            if (!_buttonClicked)
            {
                SoundManager.PlaySFX(SoundModel.Instance.ButtonClick, false);
                // No controller is passed to this window; the close callback releases the click
                // lock.
                Singleton<WindowManager>.Instance.OpenWindow(WindowID.Leaderboard, WindowManager.GetParentWindowDetail(this.gameObject), null, OnWindowClosedCallback);
                _buttonClicked = true;
            }
        }

        public void OnWindowClosedCallback(WindowReturnData windowReturnData)
        {
            _buttonClicked = false;
        }
    }
}
