/*
 * Shared UI layer that sits above windows and screens. It shows or hides the navigation bar
 * whenever a screen change starts and passes overlay currencies to the currency overlay. It
 * creates the piggy-bank button on first use and keeps at most one shop window tracked, so a
 * repeat request only switches tabs. It also runs a loading overlay counted by caller. The shop
 * reference is set when the shop opens and cleared by its close callback. The loading-overlay
 * caller list decides when the overlay turns on and off.
 */
using Assets.Scripts.Screens;
using Assets.Scripts.Screens.MainScreen;
using Assets.Scripts.Graphic.Buttons;
using Assets.Scripts.Graphic.Navigation;
using DorlaVia.Utils;
using System.Collections.Generic;
using static Assets.Scripts.Core.Game;
using DorlaVia.View.Window;
using UnityEngine;

namespace Assets.Scripts.Windows.Extensions
{
    public class WindowExtensions : MonoBehaviour
    {
        [SerializeField]
        private GameObject _navigation;
        [SerializeField]
        private CurrencyOverlay _currencyOverlay;

        [SerializeField]
        private GameObject _loadingOverlay;
        /// <summary>
        /// Each caller that has asked for the loading overlay appears here once. The overlay stays
        /// visible while the list is non-empty.
        /// </summary>
        private List<object> _loadingOverlayCallers = new List<object>();

        /// <summary>
        /// Non-null while a shop window opened through ShowShop is open. Repeat ShowShop calls then
        /// retarget that window instead of opening another.
        /// </summary>
        private WindowDetail _shopWindowDetail;

        public GameObject PiggyBankButtonPrefab;
        /// <summary>
        /// Left null until SetPiggyShowState first creates it from PiggyBankButtonPrefab under this
        /// transform.
        /// </summary>
        public GameObject PiggyBankButtonGO;
        public PiggyBankButton PiggyBankButton;

        #region Unity Interface

        private void Start()
        {
            // From here on, every screen change decides whether the navigation bar is visible.
            ScreenMgr.OnScreenStartChangingSignal.AddListener(OnScreenStartChanging);

            // Navigation stays hidden until a screen change enables it, and the currency overlay
            // is given null.
            SetNavigationVisibility(false);
            SetWindowCurrencies(null);
        }
        #endregion

        #region Currencies
        public void SetWindowCurrencies(Core.Dough.CurrencyID[] currencies)
        {
            // With no overlay assigned, the currencies are dropped without error.
            if (_currencyOverlay != null)
            {
                _currencyOverlay.SetWindowCurrencies(currencies);
            }
        }

        public void SetPiggyShowState(bool show)
        {
            // The button is created lazily on the first call. Later calls only toggle it.
            if (PiggyBankButtonGO == null)
            {
                if (PiggyBankButtonPrefab == null)
                {
                    // A missing prefab is logged and the call returns without showing or hiding
                    // anything.
                    Debug.LogError("PiggyBankButtonPrefab not assigned");
                    return;
                }

                PiggyBankButtonGO = Instantiate(PiggyBankButtonPrefab, transform, false);
                PiggyBankButton = PiggyBankButtonGO.GetComponentInChildren<PiggyBankButton>();

                // A prefab with no PiggyBankButton anywhere in its hierarchy is reported with an
                // exception.
                if (PiggyBankButton==null)
                    throw new System.Exception("PiggyBankManager: PiggyBankButtonPrefab does not contain a PiggyBankButton component!");

            }

            PiggyBankButtonGO.SetActive(show);
        }

        #endregion

        #region Navigation
        public void SetNavigationVisibility(bool visible)
        {
            // With no navigation object assigned, all navigation helpers do nothing.
            if (_navigation != null)
            {
                _navigation.SetActive(visible);
            }
        }

        public void UpdateNavigationButtons()
        {
            if (_navigation != null)
            {
                // The controller is looked up on every call, not cached.
                NavigationBarController navigationBarController = _navigation.GetComponent<NavigationBarController>();
                if (navigationBarController != null)
                {
                    navigationBarController.UpdateSelection();
                }
            }
        }

        public GameObject GetNavigationButton(NavigationBarController.NavigationButtons button)
        {
            if (_navigation != null)
            {
                NavigationBarController navigationBarController = _navigation.GetComponent<NavigationBarController>();
                if (navigationBarController != null)
                {
                    return navigationBarController.GetNavigationButton(button);
                }
            }

            // Returns null when there is no navigation object or it has no
            // NavigationBarController.
            return null;
        }

        public void CheckSpecialOfferButtonState()
        {
            if (_navigation != null)
            {
                NavigationBarController navigationBarController = _navigation.GetComponent<NavigationBarController>();
                if (navigationBarController != null)
                {
                    navigationBarController.CheckSpecialOfferButtonState();
                }
            }
        }
        #endregion

        #region Shop
        public void ShowShop(WindowDetail parentWindow, NewShopWindowController.Tab tab = NewShopWindowController.Tab.Chests)
        {
            // Opens a new shop only if none is tracked. With no parentWindow it opens on the root;
            // otherwise it opens as a child of parentWindow. Either way OnShopClosed is registered
            // to clear the tracking field.
            if (_shopWindowDetail == null)
            {
                if (parentWindow==null)
                    _shopWindowDetail = WindowMgr.OpenWindowOnRoot(WindowID.Shop, tab, OnShopClosed);
                else
                    _shopWindowDetail = WindowMgr.OpenWindow(WindowID.Shop, parentWindow, tab, OnShopClosed);
            }
            else
            {
                // If the shop is already open, it switches to the requested tab. A null controller
                // skips the switch.
                NewShopWindowController shopWindowController = (NewShopWindowController)(object)_shopWindowDetail.WindowController;
                if (shopWindowController != null)
                {
                    shopWindowController.SelectTab(tab, true);
                }
            }
        }

        public void ShowShop(NewShopWindowController.Tab tab)
        {
            // The two shorter overloads always open on the root. ShowShop() uses the Chests tab.
            ShowShop(null, tab);
        }

        public void ShowShop()
        {
            ShowShop(null, NewShopWindowController.Tab.Chests);
        }
        #endregion

        #region Loading Overlay
        public void ShowLoadingOverlay(object caller)
        {
            // A second show from the same caller is logged and ignored, so the caller still needs
            // only one hide.
            if (_loadingOverlayCallers.Contains(caller))
            {
                Debug.LogError("Warning: ShowLoadingOverlay() called multiple times by " + caller + " before calling HideLoadingOverlay! " + "Ignoring...");
                return;
            }

            _loadingOverlayCallers.Add(caller);

            // Only the first caller turns the overlay on. For example, A shows (count 1, overlay
            // on), B shows (count 2), A hides (count 1, still on), B hides (count 0, overlay off).
            if ((_loadingOverlayCallers.Count == 1) && (_loadingOverlay != null))
            {
                _loadingOverlay.SetActive(true);
            }
        }

        public void HideLoadingOverlay(object caller)
        {
            // Remove returns false for a caller not in the list. That case is logged and the
            // overlay is left as it is.
            if (_loadingOverlayCallers.Remove(caller))
            {
                if ((_loadingOverlayCallers.Count < 1) && (_loadingOverlay != null))
                {
                    _loadingOverlay.SetActive(false);
                }
            }
            else
            {
                Debug.LogError("Warning: HideLoadingOverlay() called by " + caller + " either multiple times, or without first calling ShowLoadingOverlay()! " + "Ignoring...");
            }
        }
        #endregion

        #region Private Methods
        private void OnScreenStartChanging(global::DorlaVia.View.Screen.BaseScreenController newScreen, global::DorlaVia.View.Screen.BaseScreenController oldScreen)
        {
            PuppetBaseScreenController baseScreenController = null;
            // Only PuppetBaseScreenController screens can show navigation, each through its
            // ShowNavigation flag. A null screen or any other screen type hides it.
            if ((newScreen != null) && (newScreen is PuppetBaseScreenController))
            {
                baseScreenController = (PuppetBaseScreenController)newScreen;
            }

            if (baseScreenController == null)
            {
                SetNavigationVisibility(false);
                return;
            }

            SetNavigationVisibility(baseScreenController.ShowNavigation);
        }

        private void OnShopClosed(WindowReturnData windowReturnData)
        {
            // Unsubscribes and clears the field, so the next ShowShop opens a fresh window instead
            // of retargeting a closed one.
            _shopWindowDetail.OnClosed -= OnShopClosed;
            _shopWindowDetail = null;
        }
        #endregion
    }
}
