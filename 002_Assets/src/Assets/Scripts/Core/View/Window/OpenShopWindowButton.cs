/*
 * Opens the shop on the tab set in TabToOpen when the attached Button is clicked. Awake caches the
 * Button, and also the parent shop controller when InShop is set. OnEnable adds the click listener
 * and OnDisable removes it, so clicks act only while the component is enabled.
 */
using Assets.Scripts.Windows;
using static Assets.Scripts.Core.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Core.View.Window
{
    public class OpenShopWindowButton : MonoBehaviour
    {
        public bool InShop;

        public NewShopWindowController.Tab TabToOpen;

        private Button _button;
        private NewShopWindowController _shopWindow;

        private void Awake()
        {
            _button = GetComponent<Button>();

            if (InShop)
                _shopWindow = GetComponentInParent<NewShopWindowController>();
        }

        private void OnEnable()
        {
            _button.onClick.AddListener(OpenShopWindow);
        }

        private void OnDisable()
        {
            _button.onClick.RemoveListener(OpenShopWindow);
        }

        private void OpenShopWindow()
        {
            // With no parent controller found, it falls back to opening the shop through
            // WindowExt.
            if (InShop && _shopWindow != null)
            {
                _shopWindow.SelectTab(TabToOpen, true);
            }
            else
            {
                WindowExt.ShowShop(TabToOpen);
            }
        }
    }
}
