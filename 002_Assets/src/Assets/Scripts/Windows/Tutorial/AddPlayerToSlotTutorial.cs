/*
 * Tutorial task asset that, as it moves through its parts, sends its window a game event carrying
 * a shared ID and the part number.
 */
using DorlaVia.View;
using UnityEngine;

namespace Assets.Scripts.Windows.Tutorial
{
    [CreateAssetMenu(fileName = "AddPlayerToSlotTutorialTask", menuName = "DorlaVia/Tutorial/AddPlayerToSlotTutorialTask")]
    public class AddPlayerToSlotTutorial : TutorialTask
    {
        public static string AddPlayerSlotTutID = "PlayerSlotTut";

        protected override void GetNextPart()
        {
            base.GetNextPart();
            // The switch reads the index after the base step has run; only parts 1 and 2 raise an
            // event, and any other index sends nothing.
            switch (CurrentIndex)
            {
                case 1:
                    WindowRef.SendGameEvent(AddPlayerSlotTutID, 1);
                    break;
                case 2:
                    WindowRef.SendGameEvent(AddPlayerSlotTutID, 2);
                    break;
            }
        }
    }
}
