/*
 * Window behaviour that fills up to two reward stones, a currency one and a chest one, and returns
 * how many it turned on (0, 1 or 2). Each stone is shown only when it has something to show. It is
 * then switched between an available and an unavailable sub-view: the currency stone by the
 * remaining daily income reported by PlayfabManager, the chest stone by the flag the caller
 * passes. Optional references are null-checked, so a missing one only skips that piece.
 */
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards;
using I2.Loc;
using DorlaVia.I2Utils;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window.Behaviour;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic
{
    public class StoneRewardsDisplay : AWindowBehaviour
    {
        public GameObject ChestStone;
        public GameObject CurrencyStone;

        public Image CurrencyImage;
        public CurrencyDisplay CurrencyDisplay;

        public GameObject CurrencyAvailable;
        public GameObject CurrencyUnavailable;

        public Localize ChestName;
        public Image ChestImageAvailable;
        public Image ChestImageUnavailable;
        public GameObject ChestAvailable;
        public GameObject ChestUnavailable;

        #region Behaviour
        public override void OnShowView(global::DorlaVia.View.Behaviour.BaseParentViewBehaviour viewBehaviour)
        {
            base.OnShowView(viewBehaviour);
        }

        public override void OnHideView(global::DorlaVia.View.Behaviour.BaseParentViewBehaviour viewBehaviour)
        {
            base.OnHideView(viewBehaviour);
        }

        #endregion

        /// <summary>
        /// Forwards the daily-limit flag to the given reward card; none of this window's own fields
        /// are involved.
        /// </summary>
        public void SetDailyLimit(CurrencyRewardCard rewardDisplayObj, bool dailyLimit = true)
        {
            rewardDisplayObj.SetupDailyLimit(dailyLimit);
        }

        /// <summary>
        /// countedRewards counts stones switched on, not reward amounts; a stone whose GameObject
        /// is unassigned is neither shown nor counted.
        /// </summary>
        public int SetRewards(List<CurrencyAmount> currencyRewards, List<CardAmount> cardRewards, Chest chest, bool iSChestAvailable)
        {
            int countedRewards = 0;
            //Currency
            if (CurrencyStone)
            {
                // Only the first currency entry is displayed; a list of two amounts still counts
                // as one stone and shows just the first.
                if(currencyRewards != null && currencyRewards.Count > 0)
                {
                    CurrencyStone.SetActive(true);
                    countedRewards++;
                    // Zero remaining counts as available; only a negative value selects the
                    // unavailable view, and in that branch the amount is not written to
                    // CurrencyDisplay.
                    if (Singleton<PlayfabManager>.Instance.GetRemainingDailyIncome() >= 0)
                    {
                        if (CurrencyDisplay)
                        {
                            CurrencyDisplay.SetCurrency(currencyRewards[0]);
                        }
                        if (CurrencyAvailable)
                        {
                            CurrencyAvailable.SetActive(true);
                        }
                        if (CurrencyUnavailable)
                        {
                            CurrencyUnavailable.SetActive(false);
                        }
                    }
                    else
                    {
                        if (CurrencyAvailable)
                        {
                            CurrencyAvailable.SetActive(false);
                        }
                        if (CurrencyUnavailable)
                        {
                            CurrencyUnavailable.SetActive(true);
                        }
                    }
                }
                else
                {
                    CurrencyStone.SetActive(false);
                }
            }


            //Chest
            if (ChestStone)
            {
                // A chest whose ChestID is None is handled like no chest and hides the stone.
                if (chest != null && chest.ChestID != ChestID.None)
                {
                    ChestStone.SetActive(true);
                    countedRewards++;
                    // The name term and icon are set on the available view; the unavailable view
                    // gets only the closed icon, so the name label keeps whatever it showed
                    // before.
                    if (iSChestAvailable)
                    {
                        if (ChestAvailable)
                        {
                            ChestAvailable.SetActive(true);
                        }
                        if (ChestName)
                        {
                            ChestName.SetTerm(chest.NameTerm.Term);
                        }

                        if (ChestUnavailable)
                        {
                            ChestUnavailable.SetActive(false);
                        }

                        if (ChestImageAvailable)
                        {
                            ChestImageAvailable.sprite = chest.ChestClosedIcon;
                        }
                    }
                    else
                    {
                        if (ChestAvailable)
                        {
                            ChestAvailable.SetActive(false);
                        }
                        if (ChestUnavailable)
                        {
                            ChestUnavailable.SetActive(true);
                        }

                        if (ChestImageUnavailable)
                        {
                            ChestImageUnavailable.sprite = chest.ChestClosedIcon;
                        }
                    }
                }
                else
                {
                    ChestStone.SetActive(false);
                }

            }
            return countedRewards;
        }
    }
}
