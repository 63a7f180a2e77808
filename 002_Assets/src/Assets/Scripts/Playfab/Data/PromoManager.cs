using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data;
using UnityEngine;

namespace Assets.Scripts.Playfab.Data
{
    /*
     * Data from server manage cross promotion inside the game
     * 
     */
    [System.Serializable]
    public class CrossPromoManager
    {
        /// <summary>
        /// Games are checked in list order; the first one not yet shown this session and under the
        /// show limit is returned.
        /// </summary>
        public List<CrossPromoRecord> Games;
        //games showed this session, not necessarily for ever
        public List<string> ShowedGames;

        /// <summary>
        /// Search optional game to display
        /// </summary>
        /// <returns></returns>
        public CrossPromoRecord GetActualCrossPromo()
        {
            // A game missing from ShowedGames or from the stored counts is still eligible; returns
            // null when every game is excluded.
            var stats = Games.Where(game => !ShowedGames.Contains(game.Name) && !IsGameShowedEnough(game.Name)).ToList();
            if (stats.Count > 0)
            {
                return stats.First();
            }

            return null;
        }

        /// <summary>
        /// check the num of show of the game if reach to the maximum will not cause to applear again  
        /// </summary>
        /// <param name="gameName"></param>
        /// <returns></returns>
        private bool IsGameShowedEnough(string gameName)
        {
            // Only the first record with a matching name is used; a game with no record has never
            // reached the limit.
            for (int i = 0; i < GlobalData.StatsData.NumOfShowedPromo.Count; i++)
            {
                var info = GlobalData.StatsData.NumOfShowedPromo[i];
                if (info.Name == gameName)
                {
                    // With MAX_PROMO_SHOW of 3, a game stops appearing once its count reaches 3.
                    if (info.NumOfShows >= GlobalData.StatsData.MAX_PROMO_SHOW)
                        return true;
                    return false;
                }
            }
            return false;
        }

    }

    [System.Serializable]
    public class CrossPromoRecord
    {
        public string Name;
        public string ThumbUrl;
        public string PicUrl;
        public string GPlayUrl;
    }

    /// <summary>
    /// class to hold info about each promotion and how many shows it received
    /// </summary>
    [System.Serializable]
    public class CrossPromoInfo
    {
        public string Name;
        public int NumOfShows;

        public CrossPromoInfo(string name, int numOfShows)
        {
            Name = name;
            NumOfShows = numOfShows;
        }
    }
}
