using DorlaVia.Adverts.Managers;

namespace Assets.Scripts.Mobile {
   public class AdsManager : SingleAdsManager {
      private bool _wasMuted; // The variable that prevents from multiple trigers of this bool when many ads calls Mute/Unmute at once
      private bool _muteActive;

      /// <summary>
      /// The prior mute state is recorded so unmuting restores it instead of forcing sound back on.
      /// </summary>
      public override void MuteSoundsAndMusic() {
         if ( !_muteActive ) {
            _wasMuted = SoundManager.IsMuted();
            _muteActive = true;
         }
         if ( !_wasMuted ) {
            SoundManager.Mute( true );
         }
      }

      public override void UnmuteSoundsAndMusic() {
         // Restores the state stored by the first pending mute call; a player who had muted stays muted.
         SoundManager.Mute( _wasMuted );
         _muteActive = false;
      }

      public override bool IsRewardedVideoTurnedOff {
         get { return Assets.Scripts.Data.GlobalData.ApplicationData.VideoAdsOff; }
      }
   }
}
