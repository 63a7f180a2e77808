using DorlaVia.Utils;
using UnityEngine;

namespace DorlaVia.Unlockables.Requirements
{
    /// <summary>
    /// A requirement on a whole number that a subclass reads from the game (SourceValue): it is met
    /// when the number compares to the activation value by the activation rule. Progress counts
    /// from the start value to the activation value.
    /// </summary>
    public abstract class AIntRequirement : ARequirement, INumericValueRequirement
    {
        [SerializeField] private NumberActivationRule _activationRule;
        [SerializeField] private int _activationValue;
        [SerializeField] private int _startValue;

        protected AIntRequirement(NumberActivationRule activationRule, int activationVal = 0, int startVal = 0)
        {
            _activationRule = activationRule;
            _activationValue = activationVal;
            _startValue = startVal;
        }

        /// <summary>
        /// The game's current value of the number.
        /// </summary>
        public abstract int SourceValue { get; }

        public float CurrentValue
        {
            get { return SourceValue; }
        }

        public float ActivationValue
        {
            get { return _activationValue; }
        }

        public float StartValue
        {
            get { return _startValue; }
        }

        public override bool Unlocked
        {
            get
            {
                var value = SourceValue;
                switch (_activationRule)
                {
                    case NumberActivationRule.EqualsTo:
                        return value == _activationValue;
                    case NumberActivationRule.GreaterThan:
                        return value > _activationValue;
                    case NumberActivationRule.LessThan:
                        return value < _activationValue;
                    case NumberActivationRule.GreaterOrEqualsTo:
                        return value >= _activationValue;
                    case NumberActivationRule.LessOrEqualsTo:
                        return value <= _activationValue;
                    default:
                        return false;
                }
            }
        }

        public override float GetUnlockedRatio()
        {
            if (Unlocked)
            {
                return 1f;
            }

            if (_activationValue == _startValue)
            {
                return 0f;
            }

            return MathHelper.Saturate((SourceValue - _startValue) / (float)(_activationValue - _startValue));
        }

        public void LoadCurrentValueAsStartValue()
        {
            _startValue = SourceValue;
        }
    }
}
