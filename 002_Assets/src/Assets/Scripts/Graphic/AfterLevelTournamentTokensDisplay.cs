/*
 * Shows the point change from the last match result in three text fields: daily, weekly and
 * monthly. It fills them when enabled and again each time the manager signals new match results,
 * and it unsubscribes on disable. With no stored result, the fields keep their current text.
 */
using DorlaVia.Server.Playfab;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Graphic
{
    public class AfterLevelTournamentTokensDisplay : MonoBehaviour
    {
        public TextMeshProUGUI TokensDaily;
        public TextMeshProUGUI TokensWeekly;
        public TextMeshProUGUI TokensMonthly;

        public void UpdateValues()
        {
            if (PlayfabManager.Instance.LastMatchResults != null)
            {
                int tokenChange = PlayfabManager.Instance.LastMatchResults.PtsDiff;
                // Positive values get a leading plus sign, so 5 shows as "+5", while 0 shows as
                // "0" and -3 shows as "-3" through ToString.
                string tokenString = tokenChange > 0 ? ("+" + tokenChange) : tokenChange.ToString();
                TokensDaily.text = tokenString;
                TokensWeekly.text = tokenString;
                TokensMonthly.text = tokenString;
            }
        }

        private void OnEnable()
        {
            UpdateValues();
            PlayfabManager.Instance.SignalOnMatchResultsReceived.AddListener(UpdateValues);
        }

        private void OnDisable()
        {
            PlayfabManager.Instance.SignalOnMatchResultsReceived.RemoveListener(UpdateValues);
        }
    }
}
