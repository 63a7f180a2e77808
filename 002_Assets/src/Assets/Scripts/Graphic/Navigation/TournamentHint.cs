/*
 * Shows a badge with the number of stored tournament histories. UpdateHint reads the count from
 * GlobalData.StatsData. It runs whenever a window closes, and once on the first screen change
 * after leaving the level screen, using the same _checked pattern as PlayerUpgradeHint. Listeners
 * are added in Start and removed in OnDestroy.
 */
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using DorlaVia.View.Window;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic.Navigation
{
    public class TournamentHint : MonoBehaviour
    {
        public GameObject Hint;
        public TextMeshProUGUI Number;

        private bool _checked;
        
        private void Start()
        {
            ScreenMgr.OnScreenChangedSignal.AddListener(OnScreenChanged);
            WindowMgr.OnWindowEventSignal.AddListener(OnWindowChanged);
        }

        private void OnDestroy()
        {
            if (ScreenMgr != null)
            {
                ScreenMgr.OnScreenChangedSignal.RemoveListener(OnScreenChanged);
            }
            if (WindowMgr)
            {
                WindowMgr.OnWindowEventSignal.RemoveListener(OnWindowChanged);
            }
        }

        private void OnWindowChanged(WindowEventType type, WindowDetail detail)
        {
            if (type == WindowEventType.Closed)
            {
                UpdateHint();
            }
        }
        
        private void OnScreenChanged(string screenID)
        {
            if (screenID != ScreenIDs.LEVEL_SCREEN)
            {
                if (!_checked)
                {
                    UpdateHint();
                    _checked = true;
                }
            }
            else
            {
                _checked = false;
            }
        }

        private void UpdateHint()
        {
            int count = 0;
            // A missing stats object, history container or array counts as zero, which hides the
            // badge while its text still reads 0.
            if (GlobalData.StatsData != null && GlobalData.StatsData.TournamentHistories != null && 
                GlobalData.StatsData.TournamentHistories.Histories != null)
                count = GlobalData.StatsData.TournamentHistories.Histories.Length;
            Hint.SetActive(count > 0);
            Number.text = count.ToString();
        }
    }
}
