using UnityEngine;

namespace Assets.Scripts.Managers
{
    /// <summary>
    /// Shows the match background of the season being played: league backgrounds for multiplayer
    /// matches, campaign backgrounds for campaign matches. The background at the season index is
    /// switched on and every other one off; an index past the list shows the last one.
    /// </summary>
    public class BackgroundManager : MonoBehaviour
    {
        public GameObject[] LeagueBackgrounds;
        public GameObject[] CampaignBackgrounds;

        public void InitBG(int index, bool campaign = false)
        {
            GameObject[] shown = campaign ? CampaignBackgrounds : LeagueBackgrounds;
            GameObject[] hidden = campaign ? LeagueBackgrounds : CampaignBackgrounds;

            if (hidden != null)
            {
                for (int i = 0; i < hidden.Length; i++)
                {
                    if (hidden[i])
                    {
                        hidden[i].SetActive(false);
                    }
                }
            }

            if (shown == null || shown.Length == 0)
            {
                Debug.LogWarning("[BackgroundManager] No backgrounds for " + (campaign ? "campaign" : "league"));
                return;
            }

            int shownIndex = Mathf.Clamp(index, 0, shown.Length - 1);
            for (int i = 0; i < shown.Length; i++)
            {
                if (shown[i])
                {
                    shown[i].SetActive(i == shownIndex);
                }
            }
        }
    }
}
