/*
 * Renders a card into an off-screen texture for sharing. Initialize gives RenderCamera a
 * RenderTexture of TextureWidth by TextureHeight and saves the card name's color. RenderCard
 * initializes on first use, sets up the card view through DisplayCard, renders the camera once and
 * copies the result into a Texture2D. The background sprite is picked by matching the card's class
 * tag against the serialized BackgroundsByRace list.
 */
using UnityEngine;
using UnityEngine.UI;
using DorlaVia.Utils;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Utils;
using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using I2.Loc;

namespace Social.Sharing
{
    [System.Serializable]
    public class CardScreenshotRenderer
    {
        public Camera RenderCamera;
        /// <summary>
        /// These sizes are read once, by Initialize, and CardsPrerenderer also writes them into the
        /// og:image size tags.
        /// </summary>
        public int TextureWidth = 1200;
        public int TextureHeight = 628;

        [SerializeField]
        private Image Background;
        [SerializeField]
        private CardController CardController;

        [SerializeField]
        private List<BackgroundByRace> BackgroundsByRace = new List<BackgroundByRace>();

        private Color _cardNameColor;

        private bool _isInitialized = false;

        public void Initialize()
        {
            // The texture has a 32-bit depth buffer. Changing the size fields after initialization
            // does not resize it.
            RenderTexture targetTexture = new RenderTexture(TextureWidth, TextureHeight, 32);
            RenderCamera.targetTexture = targetTexture;
            // DisplayCard reapplies this saved color after each LinkCard, so every render uses the
            // color the name had at initialization.
            _cardNameColor = CardController.View.Name.color;
            _isInitialized = true;
        }

        public Texture2D RenderCard(CardDefinition cardDef, int level = -1)
        {
            // Lazy setup: the first call creates the render texture.
            if (!_isInitialized)
                Initialize();
            
            DisplayCard(cardDef, level);

            RenderCamera.Render();

            // RGB24 carries no alpha channel, so the saved image is opaque.
            return RenderCamera.targetTexture.BakeToTexture2D(TextureFormat.RGB24, false);
        }

        private void DisplayCard(CardDefinition cardDef, int level)
        {
            UpdateBackground(cardDef);

            // A level above zero shows the card as an opponent card at that level. With the
            // default of -1, or with 0, OpponentCard is cleared instead.
            if(level > 0)
                CardController.SetAsOpponentCard(level);
            else
                CardController.OpponentCard = false;

            CardController.LinkCard(cardDef.ID);
            CardController.View.Name.color = _cardNameColor;

            if (!CardController.gameObject.activeSelf)
                CardController.gameObject.SetActive(true);
        }

        private void UpdateBackground(CardDefinition cardDef)
        {
            // The first matching entry wins. If no entry matches, the sprite from the previous
            // render stays in place.
            foreach (BackgroundByRace background in BackgroundsByRace)
            {
                if (background.Race == cardDef.ClassTag)
                {
                    Background.sprite = background.Background;
                    break;
                }
            }
        }

        [System.Serializable]
        public class BackgroundByRace
        {
            public PlayerClassTag Race;
            public Sprite Background;
        }
    }
}
