using Assets.Scripts.Objects.Ability;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    /// <summary>
    /// Charges the ability of the player on the field over ChargeTime seconds of game time. Each
    /// step of the charge and each change of the ability are announced, so the ability button can
    /// redraw.
    /// </summary>
    public class AbilityCharger : MonoBehaviour
    {
        public float ChargeTime = 10f;

        private Ability _ability;
        private float _charged;

        public Signal<AbilityCharger> OnChargeUpdateSignal { get; } = new Signal<AbilityCharger>();
        public Signal<AbilityCharger> OnAbilityChangeSignal { get; } = new Signal<AbilityCharger>();

        public Ability Ability
        {
            get { return _ability; }
            set
            {
                _ability = value;
                _charged = 0f;
                OnAbilityChangeSignal.Dispatch(this);
                OnChargeUpdateSignal.Dispatch(this);
            }
        }

        /// <summary>
        /// Charge from 0 to 1.
        /// </summary>
        public float Progress
        {
            get { return ChargeTime > 0f ? Mathf.Clamp01(_charged / ChargeTime) : 1f; }
        }

        public bool Ready
        {
            get { return _ability != null && Progress >= 1f; }
        }

        private void Update()
        {
            if (_ability == null || Ready)
            {
                return;
            }

            _charged += Time.deltaTime;
            OnChargeUpdateSignal.Dispatch(this);
        }

        /// <summary>
        /// Lets the charge finish within the given seconds: when more charge time is left than
        /// that, the charge jumps ahead. Example: ChargeTime 10, 3 s charged, Finish(2) leaves 2 s.
        /// </summary>
        public void Finish(int seconds)
        {
            _charged = Mathf.Max(_charged, ChargeTime - seconds);
            OnChargeUpdateSignal.Dispatch(this);
        }
    }
}
