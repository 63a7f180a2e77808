/*
 * Offers three potions in a window, takes each purchase from the local currency, and later applies
 * a bought potion's effect to one team's cards. PrepareToOpenWindow takes a PotionsInfo context.
 * UpdateViews rolls three distinct random potions if none were supplied, then fills the three view
 * slots. Buy buttons are wired while the window is shown and call Buy, which either opens the shop
 * or spends currency and records the potion. Closing logs each purchase, raises a Playfab event,
 * asks Playfab to pay all price tables at once, and returns the PotionsInfo. The static UsePotion
 * works on its own, given a potion and a match manager.
 */
using Assets.Scripts.Core.Dough;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Data;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Extensions;
using I2.Loc;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Screens.LevelScreen;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.SoccerMatchManager;

namespace Assets.Scripts.Windows
{
    public class OfferPotionsWindowController : WindowControllerExtended
    {
        [Serializable]
        public struct IconPotion
        {
            public string Term;
            public Sprite Icon;
        }

        [Serializable]
        public struct Potion
        {
            public string ID;
            public string Term;
            public StatsType Stats;
            public Sprite Icon;
            public bool Health;
            public float Multiplikator;
            public int Value;
            public bool TargetIsPlayer;
            public PriceNames Price;
        }

        [Serializable]
        public struct PotionView
        {
            public Image Icon;
            public CurrencyDisplay Price;
            public Localize Label;
            public LocalizationParamsManager ParamLabel;
            public Button Buy;
        }

        public Button CloseBtn;
        public Button Buy1;
        public Button Buy2;
        public Button Buy3;
        public IconPotion[] Icons;
        public Sprite DefaultIcon;
        public PotionView[] PotionsView;

        /// <summary>
        /// Bought is indexed in step with SelectedPotions. BoughtPotions gets one entry per
        /// successful Buy, in purchase order.
        /// </summary>
        public struct PotionsInfo
        {
            public Potion[] SelectedPotions;
            public bool[] Bought;
            public List<Potion> BoughtPotions;
        }

        private PotionsInfo _info;
        private List<IconPotion> _helpList;
        private CurrencyAmount _actualPrice;
        private bool[] _boughtNow = new bool[3];

        public override void PrepareToOpenWindow(object context)
        {
            // If the context is not a PotionsInfo, _info keeps whatever it held from an earlier
            // opening, so those earlier selections are shown again.
            if (context != null && context is PotionsInfo)
            {
                _info = (PotionsInfo)context;
            }
            UpdateViews();
        }

        protected override void ShowWindow()
        {
            base.ShowWindow();
            // Named methods are used instead of lambdas so that RemoveListener in HideWindow
            // matches the same delegates added here.
            if (CloseBtn) CloseBtn.onClick.AddListener(CloseWindowPressed);
            if (PotionsView.Length > 0 && PotionsView[0].Buy != null) PotionsView[0].Buy.onClick.AddListener(Buy0Call);
            if (PotionsView.Length > 1 && PotionsView[1].Buy != null) PotionsView[1].Buy.onClick.AddListener(Buy1Call);
            if (PotionsView.Length > 2 && PotionsView[2].Buy != null) PotionsView[2].Buy.onClick.AddListener(Buy2Call);
        }

        protected override void HideWindow()
        {
            base.HideWindow();
            if (CloseBtn) CloseBtn.onClick.RemoveListener(CloseWindowPressed);
            if (PotionsView.Length > 0 && PotionsView[0].Buy != null) PotionsView[0].Buy.onClick.RemoveListener(Buy0Call);
            if (PotionsView.Length > 1 && PotionsView[1].Buy != null) PotionsView[1].Buy.onClick.RemoveListener(Buy1Call);
            if (PotionsView.Length > 2 && PotionsView[2].Buy != null) PotionsView[2].Buy.onClick.RemoveListener(Buy2Call);
        }

        private void UpdateViews()
        {
            // A new roll happens only when there is no selection or it has fewer than three
            // entries. Bought is reset with it, so purchase flags never refer to older potions.
            if (_info.SelectedPotions == null || _info.SelectedPotions.Length < 3)
            {
                _info.SelectedPotions = new Potion[3];
                List<PotionDefinition> definitions = new List<PotionDefinition>(GlobalData.ApplicationDataLoaded.Potions);
                // Sampling is without replacement because each pick is removed from the copy. If
                // fewer than three definitions exist, the remaining slots keep a default Potion.
                for (int i = 0; i < _info.SelectedPotions.Length && definitions.Count > 0; i++)
                {
                    int index = UnityEngine.Random.Range(0, definitions.Count);
                    _info.SelectedPotions[i] = definitions[index].ToPotion();
                    definitions.RemoveAt(index);
                }
                _info.Bought = new bool[3];
            }

            // Exactly three slots are filled, so PotionsView needs at least three entries.
            for (int i = 0; i < 3; i++)
            {
                Potion pot = _info.SelectedPotions[i];
                PotionsView[i].Icon.sprite = GetIcon(pot.Term);
                PotionsView[i].Price.SetCurrency(Currency.GetPrice(pot.Price));
                PotionsView[i].Label.Term = "Offers/" + pot.Term;
                PotionsView[i].Buy.gameObject.SetActive(!_info.Bought[i]);
                // A multiplier shows as a percentage of change: 1.25 gives round(0.25*100) =
                // "25%", and 0.8 gives "20%". A Multiplikator of 0 means the flat Value is shown
                // instead.
                PotionsView[i].ParamLabel.SetParameterValue("VALUE", pot.Multiplikator != 0 ? Mathf.RoundToInt(Mathf.Abs(pot.Multiplikator - 1) * 100).ToString() + "%" : pot.Value.ToString(), true);
            }

        }

        /// <summary>
        /// Icons is copied into _helpList on the first call only. The first entry with a matching
        /// term wins. DefaultIcon is used when no entry matches or the matching entry has no
        /// sprite.
        /// </summary>
        private Sprite GetIcon(string term)
        {
            if(_helpList == null)
            {
                _helpList = new List<IconPotion>(Icons);
            }
            var index = _helpList.FindIndex(x => x.Term == term);
            if (index != -1)
            {
                if (_helpList[index].Icon != null) { return _helpList[index].Icon; }
            }
            return DefaultIcon;
        }

        private void Buy0Call()
        {
            Buy(0);
        }
        private void Buy1Call()
        {
            Buy(1);
        }
        private void Buy2Call()
        {
            Buy(2);
        }

        private void Buy(int i)
        {
            Potion pot = _info.SelectedPotions[i];
            CurrencyAmount price = Currency.GetPrice(pot.Price);
            // When currency is short, the shop opens on the tab for that price's currency and
            // nothing is recorded or spent.
            if (!Currency.Instance.HasEnoughCurrency(price))
            {
                switch (price.ID)
                {
                    case CurrencyID.Diamonds:
                        WindowExt.ShowShop(NewShopWindowController.Tab.Diamonds);
                        break;
                    case CurrencyID.Coins:
                        WindowExt.ShowShop(NewShopWindowController.Tab.Coins);
                        break;
                    default:
                        WindowExt.ShowShop();
                        break;
                }
                return;
            }

            if (_info.BoughtPotions == null)
            {
                _info.BoughtPotions = new List<Potion>();
            }
            _info.BoughtPotions.Add(pot);
            // Spending here is local only. The server-side payment for all purchases is made once,
            // in CloseWindowPressed.
            Currency.Instance.SpendCurrencyLocal(Currency.GetPrice(pot.Price));
            // Setting the flag and redrawing hides this slot's buy button. No re-roll happens,
            // because SelectedPotions already has three entries.
            _info.Bought[i] = true;
            UpdateViews();
        }

        private void CloseWindowPressed()
        {
            // Nothing is logged or paid when nothing was bought. For each purchase, the ID is
            // prefixed with "Potion_" for both the Firebase log and the Playfab event. The price
            // names are collected so Playfab is asked to pay only once, after the loop.
            if (_info.BoughtPotions != null && _info.BoughtPotions.Count > 0)
            {
                PriceNames[] priceTables = new PriceNames[_info.BoughtPotions.Count];
                for (int i = 0; i < priceTables.Length; i++)
                {
                    priceTables[i] = _info.BoughtPotions[i].Price;
                    var prizeTable = Currency.GetPrice(priceTables[i]);
                    FirebaseManager.LogVirtualCurrencySpend(FirebaseManager.CurrencySpendContext.PotionOffer, "Potion_" + _info.BoughtPotions[i].ID, prizeTable.ID, prizeTable.Value);
                    
                    Singleton<PlayfabManager>.Instance.OnPotionBought.Dispatch("Potion_" + _info.BoughtPotions[i].ID, prizeTable.ID, prizeTable.Value);
                }

                Singleton<PlayfabManager>.Instance.PayFromPriceTable(priceTables);
            }
            // The updated _info, including BoughtPotions, is passed back through CloseWindow.
            CloseWindow(_info);
        }

        /// <summary>
        /// TargetIsPlayer picks player1, otherwise player2. The effect goes to every card in both
        /// the active and stack slots that has an attached card with a nonzero LinkedCardID.
        /// </summary>
        public static void UsePotion(Potion potion, SoccerMatchManager.MatchManager manager)
        {
            LevelTeamController targetTeam;
            if (potion.TargetIsPlayer)
            {
                targetTeam = manager.player1;
            }
            else
            {
                targetTeam = manager.player2;
            }
            for (int i = 0; i < targetTeam.ActiveCardsSlots.Length; i++)
            {
                var cardController = (MatchCardController)targetTeam.ActiveCardsSlots[i].AttachedCard;

                if (cardController != null && cardController.LinkedCardID != 0)
                {
                    ApplyPotionEffect(cardController, potion);
                }
            }
            for (int i = 0; i < targetTeam.StackCardsSlots.Length; i++)
            {
                var cardController = (MatchCardController)targetTeam.StackCardsSlots[i].AttachedCard;

                if (cardController != null && cardController.LinkedCardID != 0)
                {
                    ApplyPotionEffect(cardController, potion);
                }
            }
        }

        private static void ApplyPotionEffect(MatchCardController card, Potion potion)
        {
            if (potion.Health)
            {
                int heal = 0;
                if (potion.Multiplikator != 0)
                {
                    // With Health 50 and Multiplikator 1.2, heal = ceil(60) - 50 = 10. MaxHealth
                    // is raised by the same amount before TakeHeal is called.
                    heal = Mathf.CeilToInt(card.MatchCard.Health * potion.Multiplikator) - card.MatchCard.Health;
                }
                else
                {
                    // With no multiplier, the flat Value is both the maximum-health increase and
                    // the heal.
                    heal = potion.Value;
                }
                card.MatchCard.MaxHealth += heal;
                card.TakeHeal(heal);
            }
            else
            {
                int value = 0;
                if (potion.Multiplikator != 0)
                {
                    // If the card has no value for this stat, value stays 0 and AddStats is still
                    // called with 0.
                    int? oldValue = card.GetStatValue(potion.Stats);
                    if (oldValue != null)
                    {
                        // The change is rounded away from zero. A stat of 7 with multiplier 1.5
                        // gives +3.5, which becomes +4. With multiplier 0.5 it gives -3.5, which
                        // becomes -4.
                        float result = oldValue.Value * potion.Multiplikator - oldValue.Value;
                        value = Mathf.CeilToInt(Mathf.Abs(result)) * Math.Sign(result);
                    }

                }
                else
                {
                    value = potion.Value;
                }
                card.AddStats(potion.Stats, value, true);
            }
        }
    }
}
