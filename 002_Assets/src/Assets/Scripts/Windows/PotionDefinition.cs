/*
 * Turns a loaded potion definition into the runtime Potion used by OfferPotionsWindowController,
 * checking its localization term, stat name and price name. A definition that fails any check is
 * removed from the global loaded potion array. A randomly chosen remaining definition is then
 * converted in its place, recursively, so each failure shrinks the pool by one.
 */
using System;
using I2.Loc;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Windows;

namespace Assets.Scripts.Windows
{
    /// <summary>
    /// Class that represents the potion definition
    /// </summary>
    public class PotionDefinition
    {
        /// <summary>
        /// Stats holds either the literal "Health" or a StatsType name, and Price holds a
        /// PriceNames name; ToPotion parses both names ignoring case.
        /// </summary>
        public string ID;
        public string Term;
        public string Stats;
        public float Multi;
        public int Value;
        public bool TargetPlayer;
        public string Price;

        /// <summary>
        /// Returns a Potion from a Defintion
        /// </summary>
        public OfferPotionsWindowController.Potion ToPotion()
        {
            OfferPotionsWindowController.Potion _p = new OfferPotionsWindowController.Potion();

            // The term is looked up under the "Offers/" prefix, so Term is stored without it.
            if (LocalizationManager.GetTermData("Offers/" + Term) == null)
            {
                UnityEngine.Debug.LogError("Unknow term " + Term);
                // Copies the array into a list, drops this definition and stores the shorter array
                // back, so later calls cannot pick the broken entry again.
                var newLoadedData = new System.Collections.Generic.List<PotionDefinition>(GlobalData.ApplicationDataLoaded.Potions);
                newLoadedData.Remove(this);
                GlobalData.ApplicationDataLoaded.Potions = newLoadedData.ToArray();

                // The integer overload of UnityEngine.Random.Range excludes its upper bound, so
                // the result lies within the shortened list's indexes.
                int rndIndx = UnityEngine.Random.Range(0, newLoadedData.Count);
                return newLoadedData[rndIndx].ToPotion();
            }

            _p.ID = ID;
            _p.Term = Term;
            _p.Multiplikator = Multi;
            _p.Value = Value;
            _p.TargetIsPlayer = TargetPlayer;

            // "Health" is matched exactly and case-sensitively, unlike the enum parses; any other
            // value has to name a StatsType.
            if (Stats=="Health")
            {
                _p.Health = true;
            }
            else
            {
                _p.Health = false;
                try
                {
                    _p.Stats = (StatsType)Enum.Parse(typeof(StatsType), Stats, true);
                }
                catch (ArgumentException)
                {
                    UnityEngine.Debug.LogError("Not found StatsType of " + Stats + "in Enum");
                    var newLoadedData = new System.Collections.Generic.List<PotionDefinition>(GlobalData.ApplicationDataLoaded.Potions);
                    newLoadedData.Remove(this);
                    GlobalData.ApplicationDataLoaded.Potions = newLoadedData.ToArray();

                    int rndIndx = UnityEngine.Random.Range(0, newLoadedData.Count);
                    return newLoadedData[rndIndx].ToPotion();
                }
            }
            
            try
            {
                // A price name missing from PriceNames is replaced the same way as an unknown term
                // or stat.
                _p.Price = (PriceNames)Enum.Parse(typeof(PriceNames), Price, true);
            }
            catch (ArgumentException)
            {
                UnityEngine.Debug.LogError("Not found PriceNames of " + Price + "in Enum");
                var newLoadedData = new System.Collections.Generic.List<PotionDefinition>(GlobalData.ApplicationDataLoaded.Potions);
                newLoadedData.Remove(this);
                GlobalData.ApplicationDataLoaded.Potions = newLoadedData.ToArray();

                int rndIndx = UnityEngine.Random.Range(0, newLoadedData.Count);
                return newLoadedData[rndIndx].ToPotion();
            }
            return _p;
        }
    }
}
