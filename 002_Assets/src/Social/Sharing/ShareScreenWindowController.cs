/*
 * Holds a card screenshot renderer that is initialized in Start. It renders one card definition to
 * a texture, or renders all cards through a prerenderer coroutine created on first use. When the
 * window is destroyed, it destroys the renderer camera's target texture.
 */
using Assets.Scripts.Objects.LeveledCards;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Social.Sharing
{
	public class ShareScreenWindowController : MonoBehaviour
	{
		[NonSerialized] public CardsPrerenderer CardsPrerenderer;

		public CardScreenshotRenderer CardScreenshotRenderer = new CardScreenshotRenderer();

		void Start()
		{
			CardScreenshotRenderer.Initialize();
		}

		void OnDestroy()
		{
			Destroy(CardScreenshotRenderer.RenderCamera.targetTexture);
		}

		public void PrerenderAllCards()
		{
			if(CardsPrerenderer == null)
			{
				// The prerenderer is created once and reused by later calls.
				CardsPrerenderer = new CardsPrerenderer(CardScreenshotRenderer);
			}

			StartCoroutine(CardsPrerenderer.RenderAllCards());
		}

		public Texture2D RenderSingleCard(CardDefinition cardDef)
		{
			return CardScreenshotRenderer.RenderCard(cardDef, -1);
		}
	}
}
