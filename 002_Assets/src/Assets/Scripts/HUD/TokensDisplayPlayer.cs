/*
 * Shows the player's stat value from the monthly tournament leaderboard's own entry. With
 * bAutoUpdate on, the component listens for that leaderboard's own-position refresh signal while
 * it is enabled.
 */
using Assets.Scripts.Playfab;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.HUD {
   public class TokensDisplayPlayer : MonoBehaviour {
      public TextMeshProUGUI TokensText;
      public bool bAutoUpdate = true;

      private void OnEnable() {
         if ( bAutoUpdate ) {
            Leaderboards.Instance.TournamentMonthly.SignalOnOwnPositionRefreshed.AddListener( UpdateValue );
         }

         UpdateValue();
      }

      private void OnDisable() {
         if ( bAutoUpdate ) {
            Leaderboards.Instance.TournamentMonthly.SignalOnOwnPositionRefreshed.RemoveListener( UpdateValue );
         }
      }

      private void UpdateValue() {
         var entry = Leaderboards.Instance.TournamentMonthly.OwnEntry;
         // When no own entry is known yet, this shows a placeholder and requests a server update.
         // The number appears on a later UpdateValue call.
         if ( entry == null ) {
            TokensText.text = "---";
            Leaderboards.Instance.TournamentMonthly.UpdateFromServer();
            return;
         }

         TokensText.text = entry.StatValue.ToString();
      }
   }
}
