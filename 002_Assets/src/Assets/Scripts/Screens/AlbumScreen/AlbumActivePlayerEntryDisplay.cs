/*
 * Shows one level and its active-player count in two text fields, and stores both values so the
 * next entry can build its running total on them.
 */
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Screens.AlbumScreen
{
    public class AlbumActivePlayerEntryDisplay : MonoBehaviour
    {
        public TextMeshProUGUI LevelText;
        public TextMeshProUGUI ActivePlayersText;

        public int Level; 
        public int ActivePlayer; 


        public void SetLevelAndActive(int level, int activePlayer)
        {
            // Without both text fields the entry hides itself and leaves Level and ActivePlayer
            // unchanged.
            if (!LevelText || !ActivePlayersText)
            {
                gameObject.SetActive(false);
                return;
            }

            Level = level;
            ActivePlayer = activePlayer;

            LevelText.text = level.ToString();
            ActivePlayersText.text = activePlayer.ToString();
        }
    }
}
