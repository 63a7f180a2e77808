/*
 * Tutorial task asset that, on part 1, sends the active piggy bank window a game event with its
 * screen update ID.
 */
using UnityEngine;

namespace Assets.Scripts.Windows.Tutorial
{
    [CreateAssetMenu(fileName = "DestroyPig", menuName = "DorlaVia/Tutorial/DestroyPig")]
    public class DestroyPig : TutorialTask
    {
        public static string UpdateScreenID = "ScreenIDpig";
        protected override void GetNextPart()
        {
            base.GetNextPart();
            switch(CurrentIndex)
            {
                case 1:
                    // With no active window the event is skipped; the explicit cast requires the
                    // window to be a PiggyBankWindowController, otherwise it throws.
                    if(ActiveWindowRef != null)
                    {
                        var pigWindow = ((PiggyBankWindowController)ActiveWindowRef);
                        pigWindow.SendGameEvent(UpdateScreenID, 1);
                    }
                    break;
            }
        }
    }
}
