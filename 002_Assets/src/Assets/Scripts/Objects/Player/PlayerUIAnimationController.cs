/*
 * Drives three bool parameters on the attached Animator and can switch the Animator component on
 * or off. Awake hashes the configured parameter names into IDs once, and every later write goes
 * through those IDs. The property setters and SetStates update a cached flag only when its ID and
 * the animator exist, otherwise they log a warning and keep the old flag. Every write path ends in
 * UpdateEnabledStates, which sets the Animator's enabled state from _isAnimating.
 */
using UnityEngine;

namespace Assets.Scripts.Objects.Player
{
    /// <summary>
    /// Guarantees an Animator on the same GameObject, so GetComponent in Awake finds one.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class PlayerUIAnimationController : MonoBehaviour
    {
        /// <summary>
        /// Inspector edits to these flags are not sent to the Animator by themselves; only the
        /// property setters and SetStates write them.
        /// </summary>
        [Header("Controls")]
        [SerializeField]
        private bool _isSad;

        [SerializeField]
        private bool _isWaving;

        [SerializeField]
        private bool _isWavingHappy;

        /// <summary>
        /// Starts true, so the Animator stays enabled until IsAnimating is set false.
        /// </summary>
        [SerializeField]
        private bool _isAnimating = true;

        private Animator _animator;

        [Header("Animation parameters")]
        public string SadParam = "sad";
        public string WavingParam = "wave";
        public string WavingHappyParam = "waveHappy";

        /// <summary>
        /// -1 marks a parameter whose name was null or empty in Awake, which makes every setter
        /// skip it and warn.
        /// </summary>
        private int _sadID = -1;
        private int _wavingID = -1;
        private int _wavingHappyID = -1;

        // Animation control properties
        public bool IsSad { get => _isSad; set => SetSad(value); }
        /// <summary>
        /// Assigning goes through a setter that also writes the Animator; if that write is skipped,
        /// reading returns the previous value.
        /// </summary>
        public bool IsWaving { get => _isWaving; set => SetWave(value); }
        public bool IsWavingHappy { get => _isWavingHappy; set => SetWaveHappy(value); }
        public bool IsAnimating { get => _isAnimating; set => SetAnimating(value); }

        private void Awake()
        {
            _animator = GetComponent<Animator>();
            // Names are hashed only here, so changing the string fields after Awake has no effect
            // on which parameters are written.
            if (!string.IsNullOrEmpty(SadParam))
            { 
                _sadID = Animator.StringToHash(SadParam);
            }
            if (!string.IsNullOrEmpty(WavingParam))
            { 
                _wavingID = Animator.StringToHash(WavingParam);
            }
            if (!string.IsNullOrEmpty(WavingHappyParam))
            { 
                _wavingHappyID = Animator.StringToHash(WavingHappyParam);
            }
        }

        /// <summary>
        /// Sets widgets animation states
        /// </summary>
        /// <param name="isSad">whether the widget is sad</param>
        /// <param name="isWaving">whether the widget is waving</param>
        /// <param name="isWavingHappy">whether the widget is happily waving</param>
        public void SetStates(bool isSad, bool isWaving, bool isWavingHappy)
        {
            // With no animator, all three parameters are skipped silently, unlike the single
            // setters, which warn.
            if (_animator != null)
            {
                // Each parameter is handled on its own: a missing one warns but does not stop the
                // others from being set.
                if (_sadID != -1)
                {
                    _isSad = isSad;
                    _animator.SetBool(_sadID, _isSad);
                }
                else
                {
                    Debug.LogWarning($"Either \"Sad\" parmeter is not found or animator reference is null!");
                }

                if (_wavingID != -1)
                {
                    _isWaving = isWaving;
                    _animator.SetBool(_wavingID, _isWaving);
                }
                else
                {
                    Debug.LogWarning($"Either \"Waving\" parmeter is not found or animator reference is null!");
                }

                if (_wavingHappyID != -1)
                {
                    _isWavingHappy = isWavingHappy;
                    _animator.SetBool(_wavingHappyID, _isWavingHappy);
                }
                else
                {
                    Debug.LogWarning($"Either \"WavingHappy\" parmeter is not found or animator reference is null!");
                }
            }
            // Runs even without an animator, where it does nothing.
            UpdateEnabledStates();
        }

        private void SetSad(bool value)
        {
            if (_sadID != -1 && _animator != null)
            {
                _isSad = value;
                _animator.SetBool(_sadID, _isSad);
            }
            else
            {
                Debug.LogWarning($"Either \"Sad\" parmeter is not found or animator reference is null!");
            }
            UpdateEnabledStates();
        }

        private void SetWave(bool value)
        {
            if (_wavingID != -1 && _animator != null)
            {
                _isWaving = value;
                _animator.SetBool(_wavingID, _isWaving);
            }
            else
            {
                Debug.LogWarning($"Either \"Waving\" parmeter is not found or animator reference is null!");
            }
            UpdateEnabledStates();
        }

        private void SetWaveHappy(bool value)
        {
            if (_wavingHappyID != -1 && _animator != null)
            {
                _isWavingHappy = value;
                _animator.SetBool(_wavingHappyID, _isWavingHappy);
            }
            else
            {
                Debug.LogWarning($"Either \"WavingHappy\" parmeter is not found or animator reference is null!");
            }
            UpdateEnabledStates();
        }

        /// <summary>
        /// Needs no parameter ID; it only records the flag and toggles the Animator component.
        /// </summary>
        private void SetAnimating(bool value)
        {
            _isAnimating = value;
            UpdateEnabledStates();
        }

        private void UpdateEnabledStates()
        {
            if (_animator != null)
            {
                // For example, after IsAnimating = false, later SetStates calls still set the
                // bools but leave the Animator disabled.
                _animator.enabled = _isAnimating;
            }
        }
    }
}
