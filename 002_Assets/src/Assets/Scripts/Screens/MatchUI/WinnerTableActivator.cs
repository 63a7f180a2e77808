using UnityEngine;

namespace Assets.Scripts.Screens.MatchUI
{
    /// <summary>
    /// The table shown when a match ends: the blue one for the player's win, the red one for the
    /// opponent's. Only one of the two is shown.
    /// </summary>
    public class WinnerTableActivator : MonoBehaviour
    {
        public GameObject BlueTable;
        public GameObject RedTable;

        public void ActivateBlueTable()
        {
            SetTables(true);
        }

        public void ActivateRedTable()
        {
            SetTables(false);
        }

        private void SetTables(bool blue)
        {
            if (BlueTable)
            {
                BlueTable.SetActive(blue);
            }

            if (RedTable)
            {
                RedTable.SetActive(!blue);
            }
        }
    }
}
