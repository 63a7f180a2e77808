/*
 * A serializable match record that adds a match ID to BasicMatchSO. The constructors set the ID
 * alone or also pass two team IDs to the base constructor.
 */
using Assets.Scripts.Data;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Scripts.Data
{
    [System.Serializable]
    public class MatchSO : BasicMatchSO
    { 
        public string MatchID;

        public MatchSO(){}
        public MatchSO(string matchID){
            MatchID = matchID;
        }
        public MatchSO(string matchID, string team1ID, string team2ID):base(team1ID,team2ID)
        {
            MatchID = matchID;
        }
    }
}
