/*
 * Computes an end-of-level coin bonus and pays it once. RewardAndDisplayBonus multiplies each
 * per-event rate by its count, shows each part and the total, and marks the bonus ready.
 * OnAnimationFinished pays the total so the coins come from the total display's position. If the
 * object is disabled before that, OnDisable pays from the origin instead. _rewardApplied keeps one
 * enable cycle from paying twice and is reset in OnEnable.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Core.Dough.View;
using static Assets.Scripts.Data.GlobalData;
using UnityEngine;

namespace Assets.Scripts.Graphic.Rewards
{
    public class AfterLevelBonusDisplay : MonoBehaviour
    {
        public CurrencyDisplay Goals;
        public CurrencyDisplay PowerUps;
        public CurrencyDisplay Saves;
        public CurrencyDisplay GoalHits;
        public CurrencyDisplay Abilities;

        public CurrencyDisplayMultiplied CurrencyDisplayMultiplied;
        
        /// <summary>
        /// Coins per event, set in the inspector. Each one multiplies the matching count passed to
        /// RewardAndDisplayBonus.
        /// </summary>
        [Space(10)]
        public int RewardGoals = 0;

        public int RewardPowerUps = 0;
        public int RewardSaves = 0;
        public int RewardGoalHits = 0;
        public int RewardAbilities = 0;

        /// <summary>
        /// Sum of the unmultiplied part rewards. It is kept between enable cycles until
        /// RewardAndDisplayBonus recomputes it.
        /// </summary>
        private int _sum;

        private bool _rewardApplied;

        private bool _ready;

        private void OnEnable()
        {
            _rewardApplied = false;
        }

        /// <summary>
        /// Pays anything still owed when the window closes early. It needs a computed, non-zero sum
        /// that hasn't been paid yet.
        /// </summary>
        private void OnDisable()
        {
            if (!_rewardApplied && _ready && _sum != 0)
            {
                ApplyReward();
            }
        }

        /// <summary>
        /// Example: RewardGoals 10 with 3 goals gives 30, and RewardSaves 5 with 2 saves gives 10.
        /// Other parts at zero give _sum 40, which is shown on the total display. Part displays
        /// that aren't assigned are skipped, but their value still counts toward the sum.
        /// </summary>
        public void RewardAndDisplayBonus(int goals, int powerUps, int saves, int goalHits, int abilities)
        {
            _sum = 0;

            var val = RewardGoals * goals;
            _sum += val;
            if (Goals != null)
            {
                Goals.SetCurrency(CurrencyID.Coins, val);
            }
            val = RewardPowerUps * powerUps;
            _sum += val;
            if (PowerUps != null)
            {
                PowerUps.SetCurrency(CurrencyID.Coins, val);
            }
            val = RewardSaves * saves;
            _sum += val;
            if (Saves != null)
            {
                Saves.SetCurrency(CurrencyID.Coins, val);
            }
            val = RewardGoalHits * goalHits;
            _sum += val;
            if (GoalHits != null)
            {
                GoalHits.SetCurrency(CurrencyID.Coins, val);
            }
            val = RewardAbilities * abilities;
            _sum += val;
            if (Abilities != null)
            {
                Abilities.SetCurrency(CurrencyID.Coins, val);
            }

            if (CurrencyDisplayMultiplied != null)
            {
                CurrencyDisplayMultiplied.SetCurrency(CurrencyID.Coins, _sum);
            }

            _ready = true;
        }

        public void OnAnimationFinished()
        {
            var pos = Vector3.zero;
            if (CurrencyDisplayMultiplied != null)
            {
                var rectTransform = CurrencyDisplayMultiplied.GetComponent<RectTransform>();
                if (rectTransform != null)
                {
                    pos = rectTransform.position;
                }
            }
            ApplyReward(pos);

        }

        /// <summary>
        /// The paid amount is _sum times CoinsMultiplier, so 40 with a multiplier of 2 adds 80
        /// coins.
        /// </summary>
        private void ApplyReward(Vector3 pos = default(Vector3))
        {
            if (!_rewardApplied)
            {
                Core.Dough.Currency.Instance.AddCoins(_sum * ApplicationData.CoinsMultiplier, pos, true);
                _rewardApplied = true;
            }
        }
    }
}
