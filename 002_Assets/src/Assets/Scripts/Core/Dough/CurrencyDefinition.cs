using System;
using UnityEngine;

namespace Assets.Scripts.Core.Dough
{
    /// <summary>
    /// How one currency starts and looks: its starting balance, icons and colours, and whether
    /// gains fly into the overlay.
    /// </summary>
    [Serializable]
    public class CurrencyDefinition
    {
        public enum SpriteSize
        {
            Normal,
            Small
        }

        public CurrencyID ID;
        public long DefaultValue;
        public bool AnimateChanges;

        public Sprite NormalSprite;
        public Sprite SmallSprite;
        public Color TextColor = Color.white;
        public Color BackgroundColor = Color.white;

        /// <summary>
        /// The small icon falls back to the normal one when it is not set.
        /// </summary>
        public Sprite GetSprite(SpriteSize size)
        {
            if (size == SpriteSize.Small && SmallSprite != null)
            {
                return SmallSprite;
            }

            return NormalSprite;
        }
    }
}
