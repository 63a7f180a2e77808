/*
 * Shows the player's own rank on one leaderboard and redraws it whenever the leaderboard signals a
 * refreshed own position. On enable it draws the current value and subscribes. It asks the server
 * for data only when the board is neither recent nor already loading.
 */
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using UnityEngine;

namespace Assets.Scripts.Graphic {
    public class LeaderboardPositionDisplay : MonoBehaviour {

        public LeaderboardType LeaderboardType;
        public TMPro.TextMeshProUGUI PositionDisplay;

        private Leaderboard _leaderboard;
        /// <summary>
        /// Looked up once and cached, so changing LeaderboardType after first use has no effect.
        /// </summary>
        private Leaderboard Leaderboard 
        {
            get
            {
                if (this._leaderboard == null)
                {
                    this._leaderboard = Leaderboards.Instance.GetLeaderboard(LeaderboardType);
                }
                return this._leaderboard;
            }
        }

        void OnEnable() {
            RefreshPosition();
            Leaderboard.SignalOnOwnPositionRefreshed.AddListener(RefreshPosition);

            if (!Leaderboard.IsLoadedAndRecent
                && !Leaderboard.IsLoading
                && !Leaderboard.IsLoadingOwnPosition) {
                Leaderboard.UpdateFromServer();
            }
        }

        void OnDisable() {
            Leaderboard.SignalOnOwnPositionRefreshed.RemoveListener(RefreshPosition);
        }

        private void RefreshPosition() 
        {
            if (Leaderboard.OwnEntry != null && Leaderboard.OwnEntry.Position >= 0)
            {
                // Position is zero-based, so a stored 0 shows as "#1".
                PositionDisplay.text = "#" + (Leaderboard.OwnEntry.Position + 1);
            }
            else
            {
                // A missing entry or a negative position shows as dashes.
                PositionDisplay.text = "---";
            }
        }
    }
}
