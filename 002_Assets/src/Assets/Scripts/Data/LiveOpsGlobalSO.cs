/*
 * Persists live-ops progress for the player: the index of the last completed mission and a card
 * team per mission key. Teams live in a dictionary keyed by the mission number as a string, built
 * lazily from a serialized JSON string and written back to that string before each save made by
 * SetPlayerTeam. Reading a mission that has no team of its own copies the nearest lower mission's
 * team under the new key, so later edits touch only that mission's array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Saving;
using PlayFab.Json;
using UnityEngine;

namespace Assets.Scripts.Data
{
    public class LiveOpsGlobalSO : ASaveObject
    {
        [SerializeField]
        private int LastCompleteLiveOps;

        [SerializeField]
        private string _playersTeamSave = "";

        /// <summary>
        /// Built on first read: an empty save string gives an empty dictionary, otherwise the JSON
        /// is deserialized once and cached in _playerTeamTemp until ResetDeck clears it.
        /// </summary>
        private Dictionary<string, CardID[]> PlayerTeam 
        {
            get
            {
                if (_playerTeamTemp == null)
                {
                    if (_playersTeamSave == "")
                    {
                        _playerTeamTemp = new Dictionary<string, CardID[]>();
                    }
                    else
                    {
                        _playerTeamTemp = PlayFab.Json.JsonWrapper.DeserializeObject<Dictionary<string, CardID[]>>(_playersTeamSave);
                    }
                }
                return _playerTeamTemp;
            }
            set
            {
                _playerTeamTemp = value;
            }
        }

        /// <summary>
        /// In-memory copy that all team edits go through; only _playersTeamSave carries
        /// SerializeField.
        /// </summary>
        Dictionary<string, CardID[]> _playerTeamTemp;

        public override void WriteDefaults()
        {
            LastCompleteLiveOps = -1;

            _playersTeamSave = "";
        }
        /// <summary>
        /// Returns the team stored for keyMission; if none, walks down from keyMission to 0 and
        /// takes the first team found. Example: keyMission 3 with teams under 0 and 1 returns a
        /// copy of team 1, which is also stored under 3 and saved. With no lower team, or a
        /// negative key, an empty array is returned and nothing is stored.
        /// </summary>
        public CardID[] GetPlayerTeam(int keyMission, int num = -1)
        {
            var dictionaryTeam = PlayerTeam;
            CardID[] team = null;
            var useFound = false;
            var key = keyMission.ToString();

            if (dictionaryTeam.ContainsKey(key))
            {
                // This is the stored array itself, so a caller that changes its elements changes
                // the saved team.
                team = dictionaryTeam[key];
            }
            else
            {
                var index = keyMission;

                for (; index >= 0; index--)
                {
                    string searchKey = index.ToString();
                    if (dictionaryTeam.ContainsKey(searchKey))
                    {
                        team = dictionaryTeam[searchKey];
                        useFound = true;
                        break;
                    }
                }
                if (index < 0)
                {   // the player don't have any team for this race
                    team = new CardID[] { };
                }
            }
            if (useFound)
            {   // if it was using the cards from a deck with lower index 
                // Cloning keeps the lower mission's array separate from the new entry for
                // keyMission.
                team = (CardID[])team.Clone();
                SetPlayerTeam(team, keyMission);
            }

            return team;
        }

        public List<Card> GetPlayerTeamCards(int keyMission, int num = -1)
        {
            return GetPlayerTeam(keyMission, num).Select(Card.GetCachedCard).ToList();
        }

        /// <summary>
        /// Appends at the end by building a new array, which then replaces the stored one.
        /// </summary>
        public void AddCardToPlayerTeam(CardID card, int keyMission)
        {
            var team = GetPlayerTeam(keyMission).ToList();
            team.Add(card);

            SetPlayerTeam(team.ToArray(), keyMission);
        }

        public void SetPlayerTeam(CardID[] team, int keyMission)
        {
            var key = keyMission.ToString();

            if (PlayerTeam.ContainsKey(key))
            {
                PlayerTeam[key] = team;
            }
            else
            {
                PlayerTeam.Add(key, team);
            }

            // The string must be refreshed before Save because the dictionary itself is not a
            // serialized field.
            SaveTeamToString();
            Save();
        }

        void SaveTeamToString()
        {
            _playersTeamSave = PlayFab.Json.JsonWrapper.SerializeObject(PlayerTeam);
        }

        /// <summary>
        /// Returns -1 when the card is not in the team; the lookup may also store a fallback team,
        /// as GetPlayerTeam does.
        /// </summary>
        public int GetIndexByCardID(CardID card, int keyMission)
        {
            return Array.FindIndex(GetPlayerTeam(keyMission), x => x == card);
        }

        /// <summary>
        /// An index outside the team leaves it unchanged and nothing is saved.
        /// </summary>
        public void SetPlayerTeamCard(CardID card, int index, int keyMission)
        {
            var team = GetPlayerTeam(keyMission);
            if (index >= 0 && index < team.Length)
            {
                team[index] = card;
                SetPlayerTeam(team, keyMission);
            }
        }

        public int GetLastCompleteMission()
        {
            return LastCompleteLiveOps;
        }

        public void SetLastCompleteMission(int index)
        {
            LastCompleteLiveOps = index;
            Save();
        }

        /// <summary>
        /// Clearing both the string and the cache makes the next PlayerTeam read start from an
        /// empty dictionary.
        /// </summary>
        internal void ResetDeck()
        {
            _playersTeamSave = "";
            _playerTeamTemp = null;
            Save();
        }
    }
}
