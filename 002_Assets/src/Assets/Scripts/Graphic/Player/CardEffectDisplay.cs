/*
 * Drives the effect overlay on a card in play: each Show method forwards one game event to an
 * assigned child display, to a trigger on the shared effects Animator, or to both. Number displays
 * get their value through ValueAnimDisplay.ShowValue or ShowText. Stat changes also fetch a sprite
 * from the LeveledCardPresets singleton. Taunt and stealth banners switch on at once and switch
 * themselves off 1.1 seconds later through Invoke, so a caller only ever needs to call the Show
 * method.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.UI;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Graphic.Player
{
    public class CardEffectDisplay : MonoBehaviour
    {
        public ValueAnimDisplay Health;
        public ValueAnimDisplay Damage;
        public ValueAnimDisplay Poison;
        public ValueAnimDisplay PoisonCure;
        public ValueDisplayWithSprite IncreaseStat;
        public ValueDisplayWithSprite DecreaseStat;
        public Animator effects;
        public GameObject TauntSlideIn;
        public GameObject StealthSlideIn;
        public Graphic.LeveledCards.CardDetailInfoDisplay Stun;

        public void ShowPoison(int damage)
        {
            Poison.ShowValue(damage);
        }

        public void ShowPoisonCure(int damage)
        {
            PoisonCure.ShowValue(damage);
        }

        /// <summary>
        /// Reuses the PoisonCure display with the literal text "X" instead of a number, so both
        /// outcomes play through the same display and trigger.
        /// </summary>
        public void ShowPoisonIgnore()
        {
            PoisonCure.ShowText("X");
        }

        public void ShowDamage(int damage)
        {
            Damage.ShowValue(damage);
        }

        /// <summary>
        /// Forwards to the shown card's detail widget, passing true as the second argument of Set.
        /// </summary>
        public void ShowStun(int value)
        {
            Stun.Set(value, true);
        }

        public void ShowHeal(int heal)
        {
            Health.ShowValue(heal);
        }

        public void ShowUseAbility()
        {
            effects.SetTrigger("AbilityUse");
        }

        public void ShowTauntBreak()
        {
            effects.SetTrigger("TauntBreak");
        }

        /// <summary>
        /// The Unity null check skips the banner when no object is assigned or it was destroyed.
        /// Invoke finds HideTauntSlideIn by name, so renaming that method silently stops the
        /// auto-hide. Calling again within 1.1 seconds queues a second hide, and the first one
        /// still fires on its own schedule.
        /// </summary>
        public void ShowTauntSlideIn()
        {
            if (TauntSlideIn)
            {
                TauntSlideIn.SetActive(true);
                Invoke("HideTauntSlideIn", 1.1f);
                
            }
        }
        public void ShowStealthSlideIn()
        {
            if (StealthSlideIn)
            {
                StealthSlideIn.SetActive(true);
                Invoke("HideStealthSlideIn", 1.1f);

            }
        }

        public void HideTauntSlideIn()
        {
            if (TauntSlideIn)
            { 
                TauntSlideIn.SetActive(false); 
            }
        }
        public void HideStealthSlideIn()
        {
            if (StealthSlideIn)
            {
                StealthSlideIn.SetActive(false);
            }
        }

        /// <summary>
        /// Zero does nothing. A positive value uses the IncreaseStat display and the "Increase"
        /// trigger. A negative value shows its magnitude on DecreaseStat, so -3 shows 3, and fires
        /// "Decrease". The sprite for the stat comes from the presets singleton.
        /// </summary>
        internal void ShowChangeStat(StatsType stats, int value)
        {
            if (value > 0)
            {
                IncreaseStat.UpdateSpriteAndText(Mathf.Abs(value), Singleton<LeveledCardPresets>.Instance.GetStatSprite(stats));
                effects.SetTrigger("Increase");
            }
            if (value < 0)
            {
                DecreaseStat.UpdateSpriteAndText(Mathf.Abs(value), Singleton<LeveledCardPresets>.Instance.GetStatSprite(stats));
                effects.SetTrigger("Decrease");
            }
        }
    }
}
