/*
 * Shows a player avatar's sprite for a chosen ability index on whichever views are assigned, a UI
 * Image or a SpriteRenderer. A missing view, definition or Card reference is skipped.
 */
using Assets.Scripts.Objects.LeveledCards.Presets;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.LeveledCards.Player
{
    public class PlayerAvatarController : MonoBehaviour
    {
        public PlayerAvatarImageView ImageView;
        public PlayerAvatarSpriteView SpriteView;

        private int _selectedAbility;

        /// <summary>
        /// The same index goes to GetSprite for both views, so when both are set they show the same
        /// sprite.
        /// </summary>
        public void SetPlayer(PlayerAvatarDefinition playerAvatarDefinition, int selecteAbility = 0)
        {
            _selectedAbility = selecteAbility;

            if (ImageView != null && playerAvatarDefinition != null && ImageView.Card != null)
            {
                ImageView.Card.sprite = playerAvatarDefinition.GetSprite(_selectedAbility);
            }

            if (SpriteView != null && playerAvatarDefinition != null && SpriteView.Card != null)
            {
                SpriteView.Card.sprite = playerAvatarDefinition.GetSprite(_selectedAbility);
            }
        }
    }

    public class PlayerAvatarImageView : MonoBehaviour
    {
        public Image Card;
    }

    public class PlayerAvatarSpriteView : MonoBehaviour
    {
        public SpriteRenderer Card;
    }
}
