/*
 * Keeps a row of currency display items in sync with the currencies a window asks for, plus any
 * currency that is flying in. On a currency gain that the currency definition marks as animated,
 * it spawns a fly-in object near the gain position. The fly-in gets a start delay based on the
 * fly-ins still travelling and is aimed at the matching overlay item. Losses and non-animated
 * changes are applied to the display value at once. Once every fly-in has finished, all display
 * values are refreshed.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using UnityEngine;
using UnityEngine.UI;
using DorlaVia.View.Window;
using DorlaVia.Utils;
using UnityEngine.Events;
using static Assets.Scripts.Core.Dough.Currency;

namespace Assets.Scripts.Windows.Extensions
{
    public class CurrencyOverlay : MonoBehaviour
    {
        public GameObject CurrecnyItemPrefab;
        public GameObject CurrencyFlyInPrefab;
        public Transform ItemParentTransform;
        public List<CurrencyOverlayItem> CurrencyItems;
        public CurrencyID[] WindowCurrencies = new CurrencyID[0];

        /// <summary>
        /// Fly-ins that have started and not yet reported finishing. Each of their currencies keeps
        /// a visible overlay item even if the window did not ask for it.
        /// </summary>
        private List<CurrencyFlyInAnimator> _activeFlyInAnimators = new List<CurrencyFlyInAnimator>();

        private void Start()
        {
            // Start replaces any list set in the inspector with a fresh list holding one new item.
            // ShowCurrencies does nothing while the list is still null.
            CurrencyItems = new List<CurrencyOverlayItem>();
            AddCurrencyOverlayItem();
        }

        private void OnEnable()
        {
            // Subscribed only while enabled. OnDisable checks the instance first because it may
            // already be gone during teardown.
            Currency.Instance.SignalOnCurrencyChange.AddListener(OnCurrencyChange);
        }

        private void OnDisable()
        {
            if (Currency.Instance) {
                Currency.Instance.SignalOnCurrencyChange.RemoveListener(OnCurrencyChange);
            }
        }

        /// <summary>
        /// Adding the same animator twice is ignored. Each listed fly-in that has not reached its
        /// destination adds half a second of delay; with three listed and one arrived, the new one
        /// waits 1 second.
        /// </summary>
        public void AddCurrencyFlyInAnimatorToActiveList(CurrencyFlyInAnimator flyIn)
        {
            if (!_activeFlyInAnimators.Contains(flyIn))
            {
                int desNotReached = 0;
                foreach (CurrencyFlyInAnimator f in _activeFlyInAnimators)
                {
                    if (!f.DestinationReached)
                    {
                        ++desNotReached;
                    }
                }
                flyIn.Delay = desNotReached * 0.5f;
                _activeFlyInAnimators.Add(flyIn);
                ShowCurrencies();
            }
        }

        /// <summary>
        /// The finished listener is removed before anything else, so a later signal from this
        /// fly-in does not run this again. Layout is rebuilt only when the fly-in was actually in
        /// the list.
        /// </summary>
        public void OnCurrencyFlyInReachedDestination(CurrencyFlyInAnimator flyIn)
        {
            flyIn.SignalOnFinished.RemoveListener(OnCurrencyFlyInReachedDestination);
            if (_activeFlyInAnimators.Remove(flyIn))
            {
                ShowCurrencies();
            }
            // Refreshing the display values is held back until the last fly-in lands, so shown
            // totals do not jump ahead of the animations.
            if (_activeFlyInAnimators.Count == 0)
            {
                Currency.Instance.RefreshAllDisplayValues();
            }
        }

        public void SetWindowCurrencies(CurrencyID[] windowCurrencies)
        {
            // Null is stored as an empty array so ShowCurrencies can always enumerate it.
            WindowCurrencies = windowCurrencies ?? new CurrencyID[0];
            ShowCurrencies();
        }

        /// <summary>
        /// Builds the set of wanted currencies and grows the pool to fit. It shows the first N
        /// items, hides the rest and assigns currencies in set order. Only currencies the window
        /// asked for become clickable.
        /// </summary>
        public void ShowCurrencies()
        {
            if (CurrencyItems == null)
            {
                return;
            }

            // The set drops duplicates, so a currency both requested and flying in gets a single
            // item.
            HashSet<CurrencyID> currencyIDs = new HashSet<CurrencyID>(WindowCurrencies);
            foreach (CurrencyFlyInAnimator activeFlyInAnimator in _activeFlyInAnimators)
            {
                currencyIDs.Add(activeFlyInAnimator.CurrencyID);
            }

            // With nothing to show, every item is hidden and the pool is left at its current size.
            if (currencyIDs.Count == 0)
            {
                for (int i = 0; i < CurrencyItems.Count; ++i)
                {
                    CurrencyItems[i].gameObject.SetActive(false);
                }
                return;
            }

            if (ItemParentTransform == null)
            {
                ItemParentTransform = transform;
            }

            // Items are only ever added, never destroyed, so the pool keeps its largest size and
            // surplus items are just hidden.
            while (CurrencyItems.Count < currencyIDs.Count)
            {
                AddCurrencyOverlayItem();
            }

            HashSet<CurrencyID>.Enumerator e = currencyIDs.GetEnumerator();
            for (int i = 0; i < CurrencyItems.Count; ++i)
            {
                // Visibility is set before the forced layout rebuild so positions are final when
                // fly-ins read their target item.
                CurrencyItems[i].gameObject.SetActive((i < currencyIDs.Count));
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(ItemParentTransform as RectTransform);

            for (int i = 0; i < CurrencyItems.Count; ++i)
            {
                CurrencyOverlayItem c = CurrencyItems[i];
                // The enumerator advances once per pooled item. Past the end of the set, its value
                // is not used because the index check below skips those items.
                e.MoveNext();
                CurrencyID current = e.Current;
                if (i < currencyIDs.Count)
                {
                    c.CurrencyController.CurrencyID = current;

                    bool clickable = false;
                    foreach (CurrencyID currencyID in WindowCurrencies)
                    {
                        if (currencyID == current)
                        {
                            clickable = true;
                            break;
                        }
                    }
                    c.Clickable = clickable;

                    // Every active fly-in of this currency is pointed at this item, including
                    // fly-ins that were already aimed at an item before this rebuild.
                    foreach (CurrencyFlyInAnimator activeAnimator in _activeFlyInAnimators)
                    {
                        if (activeAnimator.CurrencyID == current)
                        {
                            activeAnimator.TargetCurrencyOverlayItem = c;
                        }
                    }
                }
            }
            e.Dispose();
        }

        /// <summary>
        /// Reuses the first hidden item. When every item is visible, a new one is created.
        /// </summary>
        public CurrencyOverlayItem GetFirstDisabledCurrencyOverlayItem()
        {
            CurrencyOverlayItem result = CurrencyItems.Find(ci => !ci.gameObject.activeSelf);
            if (result != null)
            {
                return result;
            }

            return AddCurrencyOverlayItem();
        }

        /// <summary>
        /// When no item has this currency, a hidden or new item takes it over. That item's
        /// visibility is not changed here.
        /// </summary>
        public CurrencyOverlayItem GetCurrencyOverlayItemByCurrencyID(CurrencyID id)
        {
            CurrencyOverlayItem result = CurrencyItems.Find(ci => ci.CurrencyController.CurrencyID == id);
            if (result == null)
            {
                result = GetFirstDisabledCurrencyOverlayItem();
                result.CurrencyController.CurrencyID = id;
            }

            return result;
        }

        /// <summary>
        /// Falls back to this object's own transform as the parent when none is set. It throws if
        /// the prefab lacks a CurrencyOverlayItem, and the new item is added to the pool.
        /// </summary>
        private CurrencyOverlayItem AddCurrencyOverlayItem()
        {
            if (ItemParentTransform == null)
            {
                ItemParentTransform = transform;
            }

            GameObject result = Instantiate(CurrecnyItemPrefab, ItemParentTransform, false);
            if (result == null)
            {
                throw new System.Exception("Unable to instantiate CurrecnyItemPrefab!");
            }
            CurrencyOverlayItem currencyOverlayItem = result.GetComponent<CurrencyOverlayItem>();
            if (currencyOverlayItem == null)
            {
                throw new System.Exception("CurrecnyItemPrefab does not contain CurrencyOverlayItem component!");
            }
            CurrencyItems.Add(currencyOverlayItem);
            return currencyOverlayItem;
        }

        /// <summary>
        /// Runs for every currency change signal. Zero changes and the None currency are ignored.
        /// </summary>
        private void OnCurrencyChange(CurrencyID currencyID, long newValue, long difference, Vector3 position)
        {
            if (difference == 0 || currencyID == CurrencyID.None)
            {
                return;
            }

            CurrencyDefinition currency = Currency.Instance.Definitions.List.FirstOrDefault(c => c.ID == currencyID);
            // Losses, currencies without a definition and currencies that do not animate update
            // the display value immediately, with no fly-in.
            if (currency == null || currency.AnimateChanges == false || difference < 0)
            {
                Currency.Instance.AddCurrencyDisplayValue(currencyID, difference);
                return;
            }

            if (ItemParentTransform == null)
            {
                ItemParentTransform = transform;
            }

            // Fly-ins are placed under the item parent's own parent, so they are not laid out
            // inside the overlay row.
            Transform canvas = ItemParentTransform.parent;
            GameObject result2 = Instantiate(CurrencyFlyInPrefab, canvas, false);
            if (result2 == null)
            {
                throw new System.Exception("Unable to instantiate CurrencyFlyInPrefab!");
            }

            RectTransform rectTransform = result2.GetComponent<RectTransform>();
            if (rectTransform == null)
            {
                throw new System.Exception("CurrencyFlyInPrefab does not contain a RectTransform component!");
            }

            // A zero vector means no source position was given, so the fly-in starts at the top
            // UI. Otherwise it starts at the given x and y, at the top UI's depth.
            if (position != new Vector3())
            {
                rectTransform.position = new Vector3(position.x, position.y, WindowManager.Instance.TopUI.position.z);
            }
            else
            {
                rectTransform.position = WindowManager.Instance.TopUI.position;
            }


            CurrencyFlyInAnimator flyInAnimator = result2.GetComponent<CurrencyFlyInAnimator>();
            if (flyInAnimator == null)
            {
                throw new System.Exception("CurrencyFlyInPrefab does not contain a CurrencyFlyInAnimator component!");
            }

            flyInAnimator.CarriedAmount = difference;
            flyInAnimator.CurrencyID = currencyID;

            // Registration sets the delay and recomputes the targets before the finished listener
            // is attached.
            AddCurrencyFlyInAnimatorToActiveList(flyInAnimator);
            flyInAnimator.SignalOnFinished.AddListener(OnCurrencyFlyInReachedDestination);
        }
    }
}
