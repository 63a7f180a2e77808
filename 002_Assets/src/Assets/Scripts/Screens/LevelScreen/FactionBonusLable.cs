/*
 * Shows queued faction badges one at a time. ShowFactionBonus appends a tag and starts the display
 * only when the queue was empty. Setup resets the animator, shows the badge of the first tag and
 * schedules TurnOff. Deactivate is not called in this class; it removes the shown tag and then
 * either sets up the next one or hides the object.
 */
using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class FactionBonusLable : MonoBehaviour
    {
        public Animator animControl;
        public Image FactionIcon;
        private bool _showed;
        List<PlayerClassTag> _buffer = new List<PlayerClassTag>();
        public float ShowTime = 2f;
        public float ShowLabelBeforeAdd = 0.5f;

        /// <summary>
        /// Create faction bonus label, and show after ready board success
        /// </summary>
        /// <param name="faction"></param>
        public void ShowFactionBonus(PlayerClassTag faction)
        {
            _buffer.Add(faction);

            if (_buffer.Count == 1)
            {
                gameObject.SetActive(true);
                Setup();
            }
        }

        /// <summary>
        /// Faction bonus label setup
        /// </summary>
        private void Setup()
        {
            animControl.SetTrigger("Reset");
            if (FactionIcon)
            {
                FactionIcon.sprite = Singleton<LeveledCardPresets>.Instance.GetRaceData(_buffer[0]).RaceBadge;
            }

            // With the defaults the deactivate trigger fires 2 + 0.5 = 2.5 seconds after setup.
            Invoke("TurnOff", ShowTime + ShowLabelBeforeAdd);
        }

        private void TurnOff()
        {
            animControl.SetTrigger("Deactivate");
        }

        public void Deactivate()
        {
            // Expects a queued tag; on an empty list RemoveAt throws.
            _buffer.RemoveAt(0);
            if (_buffer.Count > 0)
            {
                Setup();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
