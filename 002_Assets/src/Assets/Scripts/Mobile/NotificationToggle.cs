/*
 * Base behaviour for a button that flips an on/off setting: a click writes the inverse of
 * GetToggleState through SetToggleState and redraws the ToggleImage. Subclasses supply the stored
 * value, since the base always reports true and ignores writes.
 */
using Assets.Scripts.Core.Graphic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Mobile
{
    [RequireComponent(typeof(Button))]
    public class NotificationToggle :  MonoBehaviour
    {
        public ToggleImage ToglImage;

        private Button _button;

        private void Awake()
        {
            _button = GetComponent<Button>();
        }

        /// <summary>
        /// The listener is added on enable and removed on disable, so repeated enables never
        /// register it twice; the image is refreshed on every enable.
        /// </summary>
        private void OnEnable()
        {
            _button.onClick.AddListener(OnClick);
            
            UpdateState();
        }

        private void OnDisable()
        {
            _button.onClick.RemoveListener(OnClick);
        }
        
        public  void UpdateState()
        {
            if (ToglImage != null)
            {
                ToglImage.SetState(GetToggleState());                
            }
        }

        protected virtual  bool GetToggleState()
        {
            return true;
        }
        
        protected virtual void SetToggleState(bool state)
        {            
        }

        private void OnClick()
        {
           SetToggleState(!GetToggleState());
           UpdateState();
        }      
    }
}
