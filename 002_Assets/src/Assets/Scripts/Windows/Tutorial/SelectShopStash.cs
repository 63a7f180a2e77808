/*
 * Tutorial task asset that, on part 1, sends the active shop window a game event with the stash
 * selection ID.
 */
using UnityEngine;

namespace Assets.Scripts.Windows.Tutorial
{
    [CreateAssetMenu(fileName = "SelectShopStash", menuName = "DorlaVia/Tutorial/SelectShopStash")]
    public class SelectShopStash : TutorialTask
    {
        public static string SelectEventID = "selectStash";
        protected override void GetNextPart()
        {
            base.GetNextPart();
            switch(CurrentIndex)
            {
                case 1:
                    // With no active window the event is skipped; the explicit cast requires a
                    // NewShopWindowController, otherwise it throws.
                    if(ActiveWindowRef != null)
                    {
                        var shopWindow = ((NewShopWindowController)ActiveWindowRef);
                        shopWindow.SendGameEvent(SelectEventID, 1);
                    }
                    break;
            }
        }
    }
}
