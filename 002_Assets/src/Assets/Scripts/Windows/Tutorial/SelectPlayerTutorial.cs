/*
 * Tutorial task asset that sends its window a game event with the select-player ID and value 1
 * when it reaches part 1.
 */
using DorlaVia.View;
using UnityEngine;

namespace Assets.Scripts.Windows.Tutorial
{
    [CreateAssetMenu(fileName = "SelectPlayerTutorialTask", menuName = "DorlaVia/Tutorial/SelectPlayerTutorialTask")]
    public class SelectPlayerTutorial : TutorialTask
    {
        public static string SelectPlayerTutID = "SelectPlayerTut";

        protected override void GetNextPart()
        {
            base.GetNextPart();
            // The switch runs after the base step; parts other than 1 send nothing.
            switch (CurrentIndex)
            {
                case 1:
                    WindowRef.SendGameEvent(SelectPlayerTutID, 1);
                    break;
            }
        }
    }
}
