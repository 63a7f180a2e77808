/*
 * Holds the chest slot rewards in a singleton and copies them into the chest slot data.
 * SetSlotRewards replaces the list, AddChestsToSlots writes each reward's chest into its slot, and
 * the lookup and removal methods match rewards by slot id.
 */
using System.Collections.Generic;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.Chests;
using DorlaVia.Timer;
using DorlaVia.Utils;

namespace Assets.Scripts.Playfab.Data
{
    public class ChestManager : Singleton<ChestManager> 
    {
        public static string InstantChestsTimerID = "instantChestsTimer";
        public TimerController InstantChestsTimer = null;


        public uint InstantChestsTimerVersion = 0;
        public uint ChestTimersVersion = 0;

        private List<ChestSlotReward> _slotRewards;


        /// <summary>
        /// The getter creates an empty list when the field is null, so callers read an empty list
        /// instead of null even after null was assigned.
        /// </summary>
        public List<ChestSlotReward> SlotRewards

        {
            get
            {
                if (_slotRewards == null)
                {
                    _slotRewards = new List<ChestSlotReward>();

                }

                return _slotRewards;
            }

            set { _slotRewards = value; }
        }

        public void SetSlotRewards(List<ChestSlotReward> rewards)
        {
           
            
            SlotRewards = rewards;
            
        }

        /// <summary>
        /// Only slots whose current chest differs from the reward are set and flagged, so slots
        /// already holding that chest keep their NewFlag. Rewards for slot ids with no slot data
        /// are skipped.
        /// </summary>
        public void AddChestsToSlots(bool isNewChest=true)
        {


            if (SlotRewards == null || SlotRewards.Count==0)
                return;

            for (int i = 0; i < SlotRewards.Count; i++)
            {

                var reward = SlotRewards[i];

                var truhla = GlobalData.TruhlyData.GetTruhlaBySlotID(reward.SlotId);

                if (truhla != null && truhla.ChestID!=reward.ChestId)
                {
                    truhla.Set(reward.ChestId);
                    
                    truhla.NewFlag = isNewChest;
                }

            }

        }

        /// <summary>
        /// Returns the first reward for the slot, or null when none matches.
        /// </summary>
        public ChestSlotReward GetSlotReward(ChestSlotID slotID)
        {
            if (SlotRewards != null)
                for (int i = 0; i < SlotRewards.Count; i++)
                {

                    var reward = SlotRewards[i];

                    if (reward.SlotId == slotID)
                    {

                        return reward;
                    }

                }

            return null;

        }

        /// <summary>
        /// Drops rewards whose slot id matches, removing by index while walking the list.
        /// </summary>
        public void RemoveSlotReward(ChestSlotID slotID)
        {
            if (SlotRewards != null)
                for (int i = 0; i < SlotRewards.Count; i++)
                {

                    var reward = SlotRewards[i];

                    if (reward.SlotId == slotID)
                    {
                        SlotRewards.RemoveAt(i);

                    }

                }

        }
    }
}
