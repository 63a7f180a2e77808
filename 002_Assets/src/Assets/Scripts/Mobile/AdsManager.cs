using DorlaVia.Adverts.Managers;

namespace Assets.Scripts.Mobile {
   public class AdsManager : SingleAdsManager {
      private bool _wasMuted; // The variable that prevents from multiple trigers of this bool when many ads calls Mute/Unmute at once

      /// <summary>
      /// The prior mute state is recorded so unmuting restores it instead of forcing sound back on.
      /// </summary>
      public override void MuteSoundsAndMusic() {
         _wasMuted = SoundManager.IsMuted();
         if ( !_wasMuted ) {
            SoundManager.Mute( true );
         }
      }

      public override void UnmuteSoundsAndMusic() {
         // Restores the state stored by the last mute call; a player who had muted stays muted.
         SoundManager.Mute( _wasMuted );
      }

      public override bool IsRewardedVideoTurnedOff {
         get { return Assets.Scripts.Data.GlobalData.ApplicationData.VideoAdsOff; }
      }
   }
}
