/*
 * Drives one match button on the campaign map. It forwards the Button's clicks as OnClickEvent,
 * fills the star toggles inherited from ToggleImageArray, and passes lock, latest and star state
 * on to the StadiumBkg background. The click listener is added in OnEnable and removed in
 * OnDisable, so disabling and enabling the object again leaves exactly one registration.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core.Graphic;
using TMPro;
using UnityEngine.UI;

namespace Assets.Scripts.Screens.CampaignScreen.Display
{
    public class SeasonMatchView : ToggleImageArray, ICampaignMatchDisplay
    {
        public MatchBackgrounDisplay StadiumBkg;
        public TextMeshProUGUI LevelNumberText;
        public Button Button;

        #region Events 
        public Action OnClickEvent { get; set; }

        public void DispatchClickEvent()
        {
            if(OnClickEvent != null)
            {
                OnClickEvent();
            }
        }
        #endregion

        private void OnEnable()
        {
            if (Button != null)
            {
                Button.onClick.AddListener(DispatchClickEvent);
            }
        }

        private void OnDisable()
        {
            if (Button != null)
            {
                Button.onClick.RemoveListener(DispatchClickEvent);
            }
        }

        /// <summary>
        /// Copies the flags one to one onto the toggles. Toggles beyond the list's length keep
        /// their current state, and extra list entries are ignored.
        /// </summary>
        public void SetStars(List<bool> stars)
        {
            if (this.ToggleDisplays != null && stars != null)
            {
                int starlen = stars.Count;
                for (int i = 0; i < this.ToggleDisplays.Length; i++)
                {
                    var view = this.ToggleDisplays[i];
                    if (i < starlen)
                    {
                        view.SetState(stars[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Lights the first `stars` toggles: with three toggles and stars = 2 the states are on,
        /// on, off. The same count also picks the background medal.
        /// </summary>
        public void SetStars(int stars)
        {
            if (this.ToggleDisplays != null)
            {
                for (int i = 0; i < this.ToggleDisplays.Length; i++)
                {
                    this.ToggleDisplays[i].SetState(i < stars);
                }
            }

            if (StadiumBkg != null)
            {
                StadiumBkg.Stars = stars;
            }
        }

        public void SetButtonEnabled(bool state)
        {
            if (Button != null)
            {
                Button.enabled = state;
            }
        }

        /// <summary>
        /// The level number is hidden while locked, and this happens only when StadiumBkg is set.
        /// </summary>
        public void SetLockedState(bool locked)
        {
            if (StadiumBkg != null)
            {
                StadiumBkg.IsLocked = locked;
                LevelNumberText.gameObject.SetActive(!locked);
            }
        }

        public void SetLatestState(bool latest)
        {
            if(StadiumBkg != null)
            {
                StadiumBkg.IsLatest = latest;
            }
        }

        public void SetLevelNumber(int levelNumber)
        {
            if(LevelNumberText != null)
            {
                LevelNumberText.text = levelNumber.ToString();
            }
        }
    }
}
