/*
 * Shows a table of player levels and how many active player slots each level unlocks, plus the
 * slot count for the player's current level. FillDisplay builds, once, a list of distinct unlock
 * levels with the number of unlocks at each, taken from
 * CardUpgradeConstants.ActiveCardLevelUnlock. It then feeds that list to the Display entries as
 * running totals and hides any entries beyond the list. Enabling the component refills the table
 * and subscribes to level changes, so the current-level text follows the player's level.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.EditorUtils.EditorAttributes;
using DorlaVia.I2Utils;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.AlbumScreen
{
    public class AlbumActivePlayerDisplay : MonoBehaviour
    {

        /// <summary>
        /// Built on the first FillDisplay call and reused for the rest of the component's lifetime.
        /// </summary>
        private List<LevelAndActive> _list = null;
        private LevelAndActive _actualActvie;

        public AlbumActivePlayerEntryDisplay[] Display;
        public TextMeshProUGUI ActualActive;

        

        private void OnEnable()
        {
            FillDisplay();

            PlayfabManager.Instance.Player.SignalOnLevelChanged.AddListener(RefreschActualActive);
        }

        private void RefreschActualActive(int level)
        {
            // Does nothing when no text field is assigned.
            if (ActualActive == null)
            {
                return;
            }
            
            ActualActive.text = CardUpgradeConstants.ActivePlayersSlots(level).ToString() ;
        }

        /// <summary>
        /// Füllt die Liste mit AlbumActivePlayerEntryDisplays
        /// </summary>
        public void FillDisplay()
        {
            if (_list == null)
            {
                _list = GetListLevelAndActive();
            }

            for (int i = 0; i < Display.Length; i++)
            {
                if (i < _list.Count)
                {
                    Display[i].gameObject.SetActive(true);
                    if (i > 0)
                    {
                        // Entries show running totals: this level's count is added to the total
                        // already stored on the previous entry, so [(1,1),(5,2)] displays 1 and
                        // then 3. This relies on the entries being filled in index order.
                        Display[i].SetLevelAndActive(_list[i].Level, _list[i].Active + Display[i - 1].ActivePlayer);
                    }
                    else
                    {
                        Display[i].SetLevelAndActive(_list[i].Level, _list[i].Active);
                    }
                }
                else
                {
                    Display[i].gameObject.SetActive(false);
                }
            }

            // Also updates the current-level text right away instead of waiting for a level
            // change.
            RefreschActualActive(PlayfabManager.Instance.Player.Level);
        }

        /// <summary>
        /// Gibt alle verschiedenen Level mit Anzahl der Karten, die freigeschaltet werden, als Liste zurück 
        /// </summary>
        private List<LevelAndActive> GetListLevelAndActive()
        {
            List<LevelAndActive> tempList = new List<LevelAndActive>();

            for (int i = 0; i < CardUpgradeConstants.ActiveCardLevelUnlock.Length; i++)
            {
                int level = CardUpgradeConstants.ActiveCardLevelUnlock[i];

                //0 auf 1 reparieren, da erste Karte bereits beim Start freigischalten ist
                if (level < 1)
                {
                    // This merges unlocks at level 0 into the same entry as level 1.
                    level = 1;
                }
                

                if (tempList.Count < 1)
                {
                    LevelAndActive temp = new LevelAndActive();
                    temp.Level = level;
                    temp.Active = 1;
                    tempList.Add(temp);
                }
                else
                {
                    // A level already in the list gets its count raised rather than a second
                    // entry.
                    int t = tempList.FindIndex(x => x.Level == level);
                    if (t != -1)
                    {
                        //Erhöhe den Wert um 1
                        LevelAndActive temp = tempList[t];
                        temp.Active = temp.Active + 1;
                        // LevelAndActive is a struct, so the modified copy must be written back or
                        // the increment is lost.
                        tempList[t] = temp;
                    }
                    else
                    {
                        LevelAndActive temp = new LevelAndActive();
                        temp.Level = level;
                        temp.Active = 1;
                        
                        // A new level higher than the last entry is appended; otherwise it goes
                        // just before the last entry, so levels [1,5] plus 3 give [1,3,5].
                        if (tempList[tempList.Count - 1].Level < level)
                        {
                            tempList.Add(temp);
                        }
                        else
                        {
                            tempList.Insert(tempList.Count - 1, temp);
                        }
                    }

                }
            }

            return tempList;
        }






        /// <summary>
        /// A value type pairing an unlock level with the number of slots opened at that level.
        /// </summary>
        private struct LevelAndActive
        {
            public LevelAndActive(int level, int active)
            {
                Level = level;
                Active = active;
            }

            public int Level;
            public int Active;
        }
    }
}
