using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// A button that switches between on and off with each tap. The on and off objects show the
    /// state, and every change of the state is announced through OnToggleChangedSignal, also when
    /// code sets it.
    /// </summary>
    public class ToggleButton : MonoBehaviour
    {
        public Button Button;
        public GameObject OnState;
        public GameObject OffState;

        [SerializeField]
        private bool _toggled;

        public Signal<ToggleButton> OnToggleChangedSignal { get; } = new Signal<ToggleButton>();

        public bool Toggled
        {
            get { return _toggled; }
            set
            {
                if (_toggled == value)
                {
                    return;
                }

                _toggled = value;
                UpdateState();
                OnToggleChangedSignal.Dispatch(this);
            }
        }

        private void OnEnable()
        {
            if (Button)
            {
                Button.onClick.AddListener(OnClicked);
            }

            UpdateState();
        }

        private void OnDisable()
        {
            if (Button)
            {
                Button.onClick.RemoveListener(OnClicked);
            }
        }

        private void OnClicked()
        {
            Toggled = !Toggled;
        }

        private void UpdateState()
        {
            if (OnState)
            {
                OnState.SetActive(_toggled);
            }

            if (OffState)
            {
                OffState.SetActive(!_toggled);
            }
        }
    }
}
