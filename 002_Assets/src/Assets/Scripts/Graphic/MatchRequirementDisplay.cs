/*
 * Shows a soccer match's star requirements as "current/required" text and keeps that text updated
 * by subscribing to the requirements' progress events. SetMatch stores the IDs, drops any previous
 * subscription, looks the match up through SoccerCampaignsManager, subscribes and refreshes the
 * text. OnEnable and OnDisable repeat the link and unlink, so no handler stays attached while the
 * object is disabled. The two bool options choose which requirements are watched and shown.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.SoccerMatchManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic
{
    public class MatchRequirementDisplay : MonoBehaviour
    {
        [Header("Options")]
        public bool UpdateCampaignReq;
        public TextMeshProUGUI SeasonStarsText;

        public bool UpdateTotalReq;
        public TextMeshProUGUI TotalStarsText;

        private string _seasonID;
        private string _matchID;
        private SoccerMatch _soccerMatch;

        private void OnEnable()
        {
            Link();
            UpdateView();
        }

        private void OnDisable()
        {
            Unlink();
        }

        public void SetMatch(string seasonID, string matchID)
        {
            _seasonID = seasonID;
            _matchID = matchID;

            // Unlinking before relinking stops a second subscription to the same match, which
            // would otherwise make each progress change refresh twice.
            Unlink();
            Link();
            UpdateView();
        }

        private void Link()
        {
            // If the component is enabled before SetMatch supplies both IDs, nothing is linked and
            // UpdateView leaves the texts as they were.
            if (string.IsNullOrEmpty(_seasonID) || string.IsNullOrEmpty(_matchID))
            {
                return;
            }

            _soccerMatch = SoccerCampaignsManager.Instance.GetSoccerSeasonMatch(_seasonID, _matchID);
            if (_soccerMatch == null)
            {
                return;
            }

            if (UpdateCampaignReq)
            {
                _soccerMatch.SeasonRequirement.OnProgressEvent += OnProgressChange;
            }
            if (UpdateTotalReq)
            {
                _soccerMatch.TotalStarRequirement.OnProgressEvent += OnProgressChange;
            }
        }

        private void Unlink()
        {
            if (_soccerMatch != null)
            {
                // Both handlers are removed whatever the options are, which also covers an option
                // changed after linking; removing a delegate that was never added does nothing.
                _soccerMatch.SeasonRequirement.OnProgressEvent -= OnProgressChange;
                _soccerMatch.TotalStarRequirement.OnProgressEvent -= OnProgressChange;
                _soccerMatch = null;
            }
        }

        private void OnProgressChange()
        {
            UpdateView();
        }

        private void UpdateView()
        {
            if (_soccerMatch != null)
            {
                if (UpdateCampaignReq && SeasonStarsText != null)
                {
                    // For example, 3 current stars with 5 needed to unlock shows "3/5".
                    SeasonStarsText.text = string.Format("{0}/{1}", _soccerMatch.SeasonRequirement.CurrentStarsCount.ToString(), _soccerMatch.SeasonRequirement.StarsToUnlock.ToString());
                }
                if (UpdateTotalReq && TotalStarsText != null)
                {
                    TotalStarsText.text = string.Format("{0}/{1}", _soccerMatch.TotalStarRequirement.CurrentStarsCount.ToString(), _soccerMatch.TotalStarRequirement.StarsToUnlock.ToString());
                }
            }
        }
    }
}
