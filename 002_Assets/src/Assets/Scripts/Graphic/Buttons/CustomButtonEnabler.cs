/*
 * Forwards clicks from the required Button to one replaceable Action and tracks an enabled State,
 * which is shown by hiding or showing an overlay image. The click listener is attached in OnEnable
 * and removed in OnDisable, so clicks dispatch only while the component is enabled. Awake caches
 * the Button and seeds State from the overlay's visibility.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Buttons
{
    [RequireComponent(typeof(Button))]
    public class CustomButtonEnabler : MonoBehaviour
    {
        public Image DisabledSprite;
        private bool _state;
        private Button _button;
        
        private event Action ClickEvent;
        
        /// <summary>
        /// Assigning replaces every existing handler rather than adding one.
        /// </summary>
        public Action OnClickEvent
        {
            get
            {
                return ClickEvent;
            }
            set
            {
                ClickEvent = value;
            }
        }
        
        public void DispatchClickEvent()
        {
            // With no handler assigned, a click does nothing.
            if(ClickEvent != null)
                ClickEvent();
        }

        public Button Button
        {
            get
            {
                return _button;
            }
        }
        
        private void Awake()
        {
            _button = GetComponent<Button>();
            if (DisabledSprite != null)
            {
                // A hidden overlay means enabled, so State starts true when the overlay is
                // inactive; without a DisabledSprite it stays false.
                _state = !DisabledSprite.gameObject.activeSelf;
            } 
                
        }

        private void OnEnable()
        {
            if(_button != null)
                _button.onClick.AddListener(DispatchClickEvent);
        }
        private void OnDisable()
        {
            if(_button != null)
                _button.onClick.RemoveListener(DispatchClickEvent);
        }
        
        public bool State
        {
            get
            {
                return _state;
            }
            set
            {
                // Only a real change touches the overlay, and the Button's interactable flag is
                // left unchanged.
                if (_state != value)
                {
                    _state = value;
                    if (DisabledSprite != null)
                    {
                        DisabledSprite.gameObject.SetActive(!_state);
                    }
                }
            }
        }
    }
}
