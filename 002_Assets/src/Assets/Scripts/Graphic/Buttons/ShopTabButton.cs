/*
 * Shop tab button that forwards clicks of its required Button to a single Action supplied by its
 * owner, while ToggleImage supplies the toggled look.
 */
using System;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Core.Graphic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    [RequireComponent(typeof(Button))]
    public class ShopTabButton : ToggleImage
    {
        #region Custom Events

        private Action _clickEvent;
        /// <summary>
        /// Holds one delegate; assigning replaces any earlier handler rather than adding to it.
        /// </summary>
        public Action OnClickEvent
        {
            get { return _clickEvent; }
            set { _clickEvent = value; }
        }
        
        /// <summary>
        /// Does nothing while no handler is set.
        /// </summary>
        public void DispatchClickEvent()
        {
            if (_clickEvent != null)
            {
                _clickEvent();
            }
        }

        #endregion

        #region Private Fields
        private Button _button;
        #endregion

        #region Public Properties

        public Button Button
        {
            get { return _button; }
        }
        #endregion

        #region Utility Methods

        protected override void Awake()
        {
            base.Awake();

            _button = GetComponent<Button>();
        }

        /// <summary>
        /// Awake runs before OnEnable, so _button is already fetched here; the listener exists only
        /// while the object is enabled.
        /// </summary>
        private void OnEnable()
        {
            if (_button != null)
            {
                _button.onClick.AddListener(DispatchClickEvent);
            }
        }

        private void OnDisable()
        {
            if (_button != null)
            {
                _button.onClick.RemoveListener(DispatchClickEvent);
            }
        }

        #endregion
    }
}
