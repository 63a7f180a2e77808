/*
 * Keeps four chest slots, numbered 1 to 4 and also reachable by ChestSlotID; a slot counts as free
 * while its ChestID is Undefined. Each Truhla holds its IDs twice: as enums used by the code and
 * as strings that Unity serialization stores. The setters and Set keep the two in step, and
 * Initialize rebuilds the enums from the strings. Every change raises the slot's OnChangedSignal,
 * and lookups scan the slots in order 1 to 4 and return the first match.
 */
using System;
using Assets.Scripts.Playfab.Data;
using Newtonsoft.Json;
using strange.extensions.signal.impl;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Objects.Chests
{
    [Serializable]
    public class TruhlaSO
    {
        public Truhla Truhla1;
        public Truhla Truhla2;
        public Truhla Truhla3;
        public Truhla Truhla4;

        public TruhlaSO()
        {
            // The object initializers go through the property setters, so the strings become the
            // Undefined text and each slot dispatches twice before anything can subscribe.
            Truhla1 = new Truhla()
            {
                ChestID = ChestID.Undefined,
                ChestSecondaryID = ChestSecondaryID.Undefined,
            };

            Truhla2 = new Truhla()
            {
                ChestID = ChestID.Undefined,
                ChestSecondaryID = ChestSecondaryID.Undefined,
            };

            Truhla3 = new Truhla()
            {
                ChestID = ChestID.Undefined,
                ChestSecondaryID = ChestSecondaryID.Undefined,
            };

            Truhla4 = new Truhla()
            {
                ChestID = ChestID.Undefined,
                ChestSecondaryID = ChestSecondaryID.Undefined,
            };
            
            // Initialize re-reads the strings written just above, which leaves both IDs Undefined.
            Truhla1.Initialize();
            Truhla2.Initialize();
            Truhla3.Initialize();
            Truhla4.Initialize();
        }

        /// <summary>
        /// Slot numbers are 1-based. With slots 1 and 2 filled this returns 3, and it returns -1
        /// when all four are filled.
        /// </summary>
        public int GetIndexOfFreeSlot()
        {
            if (Truhla1.ChestID == ChestID.Undefined)
            {
                return 1;
            }

            if (Truhla2.ChestID == ChestID.Undefined)
            {
                return 2;
            }

            if (Truhla3.ChestID == ChestID.Undefined)
            {
                return 3;
            }

            if (Truhla4.ChestID == ChestID.Undefined)
            {
                return 4;
            }

            return -1;
        }
        
        /// <summary>
        /// Returns -1 when every slot is empty.
        /// </summary>
        public int GetIndexOfFirstOccupiedSlot()
        {
            if (Truhla1.ChestID != ChestID.Undefined)
            {
                return 1;
            }

            if (Truhla2.ChestID != ChestID.Undefined)
            {
                return 2;
            }

            if (Truhla3.ChestID != ChestID.Undefined)
            {
                return 3;
            }

            if (Truhla4.ChestID != ChestID.Undefined)
            {
                return 4;
            }

            return -1;
        }

        public Truhla GetTruhla(int index)
        {
            switch (index)
            {
                case 1:
                    return Truhla1;

                case 2:
                    return Truhla2;

                case 3:
                    return Truhla3;

                case 4:
                    return Truhla4;

                // An index outside 1 to 4 logs an error and gives null, so callers must check the
                // result.
                default:
                    Debug.LogError("Truhla index of the range, do pice " + index);
                    return null;
            }
        }

        /// <summary>
        /// Empties a slot with one change dispatch; an index outside 1 to 4 does nothing.
        /// </summary>
        public void ClearTruhlu(int index)
        {
            switch (index)
            {
                case 1:
                    Truhla1.Set(ChestID.Undefined, ChestSecondaryID.Undefined);
                    break;

                case 2:
                    Truhla2.Set(ChestID.Undefined, ChestSecondaryID.Undefined);
                    break;

                case 3:
                    Truhla3.Set(ChestID.Undefined, ChestSecondaryID.Undefined);
                    break;

                case 4:
                    Truhla4.Set(ChestID.Undefined, ChestSecondaryID.Undefined);
                    break;
            }
        }

        /// <summary>
        /// The same scan as GetIndexOfFreeSlot, but it returns the slot itself, or null when all
        /// slots are full.
        /// </summary>
        public Truhla GetFreeSlot()
        {
            if (Truhla1.ChestID == ChestID.Undefined)
            {
                return Truhla1;
            }

            if (Truhla2.ChestID == ChestID.Undefined)
            {
                return Truhla2;
            }

            if (Truhla3.ChestID == ChestID.Undefined)
            {
                return Truhla3;
            }

            if (Truhla4.ChestID == ChestID.Undefined)
            {
                return Truhla4;
            }

            return null;
        }

        /// <summary>
        /// The enum form of the same scan; ChestSlotID.Undefined means no slot is free.
        /// </summary>
        public ChestSlotID GetFreeChestSlot()
        {
            if (Truhla1.ChestID == ChestID.Undefined)
            {
                return ChestSlotID.Slot1;
            }

            if (Truhla2.ChestID == ChestID.Undefined)
            {
                return ChestSlotID.Slot2;
            }

            if (Truhla3.ChestID == ChestID.Undefined)
            {
                return ChestSlotID.Slot3;
            }

            if (Truhla4.ChestID == ChestID.Undefined)
            {
                return ChestSlotID.Slot4;
            }

            return ChestSlotID.Undefined;
        }

        /// <summary>
        /// Undefined, or any value other than Slot1 to Slot4, gives null.
        /// </summary>
        public Truhla GetTruhlaBySlotID(ChestSlotID slotID)
        {
            if (slotID == ChestSlotID.Slot1)
            {
                return Truhla1;
            }
            else if (slotID == ChestSlotID.Slot2)
            {
                return Truhla2;
            }
            else if (slotID == ChestSlotID.Slot3)
            {
                return Truhla3;
            }
            else if (slotID == ChestSlotID.Slot4)
            {
                return Truhla4;
            }

            return null;
        }
    }


    [Serializable]
    public class Truhla
    {
        /// <summary>
        /// ID and ID2 are the only stored state. The enum fields below are NonSerialized and are
        /// rebuilt from these strings.
        /// </summary>
        [SerializeField]
        string ID;
        [SerializeField]
        string ID2;
        /// <summary>
        /// Not serialized, so it is false on every freshly loaded slot.
        /// </summary>
        [NonSerialized]
        public bool NewFlag;

        [NonSerialized]
        private ChestID _chestID;
        
        [NonSerialized]
        private ChestSecondaryID _chestSecondaryID;

        private Signal<Truhla> _onChangedSignal = new Signal<Truhla>();

        /// <summary>
        /// Each setter updates the enum and its string, then dispatches. Setting both properties
        /// therefore dispatches twice, while the two-argument Set dispatches once.
        /// </summary>
        public ChestID ChestID
        {
            get { return _chestID; }
            set
            {
                _chestID = value;
                ID = ChestIDUtils.ChestIDToString(value);
                _onChangedSignal.Dispatch(this);
            }
        }

        public ChestSecondaryID ChestSecondaryID
        {
            get { return _chestSecondaryID; }
            set
            {
                _chestSecondaryID = value;
                ID2 = ChestIDUtils.ChestSecondaryIDToString(value);
                _onChangedSignal.Dispatch(this);
            }
        }

        /// <summary>
        /// Changes only the primary ID; the secondary ID and ID2 keep their values.
        /// </summary>
        public void Set(ChestID chestID)
        {
            _chestID = chestID;
            ID = ChestIDUtils.ChestIDToString(chestID);
            _onChangedSignal.Dispatch(this);
        }
        
        public void Set(ChestID chestID, ChestSecondaryID chestSecondaryID)
        {
            _chestID = chestID;
            ID = ChestIDUtils.ChestIDToString(chestID);
            _chestSecondaryID = chestSecondaryID;
            ID2 = ChestIDUtils.ChestSecondaryIDToString(chestSecondaryID);
            _onChangedSignal.Dispatch(this);
        }

        /// <summary>
        /// Must run after the strings are loaded; otherwise ChestID and ChestSecondaryID keep the
        /// enums' default values instead of the stored ones. Unreadable strings become Undefined,
        /// and nothing is dispatched.
        /// </summary>
        public void Initialize()
        {
            _chestID = ChestIDUtils.ChestStringToID(ID);
            _chestSecondaryID = ChestIDUtils.ChestSecondaryStringToID(ID2);
        }

        public Signal<Truhla> OnChangedSignal => _onChangedSignal;
    }
}
