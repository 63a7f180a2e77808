using UnityEngine;

namespace Assets.Scripts.Graphic.LeveledCards
{
    /// <summary>
    /// A card number shown with one of several objects around it; the switch index picks the one
    /// object that is shown.
    /// </summary>
    public class CardDetailInfoDisplaySwitchObject : CardDetailInfoDisplay
    {
        public GameObject[] SwitchObjects;

        public void Set(int value, int switchIndex)
        {
            Set(value, false);
            for (int i = 0; i < SwitchObjects.Length; i++)
            {
                SwitchObjects[i].SetActive(i == switchIndex);
            }
        }
    }
}
