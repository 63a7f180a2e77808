/*
 * Holds a tournament leaderboard type, rank and diamond reward on a GameObject.
 */
using UnityEngine;

namespace Assets.Scripts.Playfab
{
    public class TournamentHistory : MonoBehaviour
    {
        public LeaderboardType TournamentType;
        public int Rank;
        public int DiamondReward;
    }
}
