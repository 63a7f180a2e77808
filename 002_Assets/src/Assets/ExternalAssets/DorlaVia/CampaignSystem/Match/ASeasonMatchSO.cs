/*
 * Serializable save record for one match: its ID, unlocked flag and star count. The Unlocked and
 * Stars setters store a value and raise ChangeEvent only when it differs from the current one,
 * tagging the change as Unlock or Stars. Reset writes both fields directly and always raises a
 * single Reset event, even if nothing changed. ASeasonMatch subscribes through OnChangeEvent and
 * relays these events as match-level signals.
 */
using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Match
{
    [Serializable]
    public class ASeasonMatchSO : ISeasonMatchSO
    {
        [SerializeField]
        private string _id;
        [SerializeField]
        private bool _unlocked;
        [SerializeField]
        private int _stars;

        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public bool Unlocked
        {
            get { return _unlocked; }
            set { SetUnlocked(value); }
        }
        public int Stars
        {
            get { return _stars; }
            set { SetStars(value); }
        }

        private event Action<CampMatchSOChangeType> ChangeEvent;
        /// <summary>
        /// Exposes the private event's delegate as a property so outside code can use += and -= on
        /// it; each such operation reads, combines and writes back the whole delegate.
        /// </summary>
        public Action<CampMatchSOChangeType> OnChangeEvent { get { return ChangeEvent; } set { ChangeEvent = value; } }
        
        private void SetUnlocked(bool unlocked)
        {
            if (_unlocked != unlocked)
            {
                _unlocked = unlocked;
                if (ChangeEvent != null) ChangeEvent(CampMatchSOChangeType.Unlock);
            }
        }

        private void SetStars(int stars)
        {
            if (_stars != stars)
            {
                _stars = stars;
                if (ChangeEvent != null) ChangeEvent(CampMatchSOChangeType.Stars);
            }
        }

        /// <summary>
        /// Bypasses SetUnlocked and SetStars, so listeners get one Reset notification instead of
        /// separate Unlock and Stars events.
        /// </summary>
        internal void Reset(bool unlocked, int stars)
        {
            _unlocked = unlocked;
            _stars = stars;
            if (ChangeEvent != null) ChangeEvent(CampMatchSOChangeType.Reset);
        }

        /// <summary>
        /// Empty hook; subclasses override it to set up their own fields, calling this base first.
        /// </summary>
        public virtual void WriteDefaults()
        {

        }
    }
}
