/*
 * Shares cards and the player's deck through the Facebook sharing base. A plain card is shared as
 * a link to an HTML page built from the root URL, version, card ID and level. A card with an
 * alternate name, and the deck, are rendered instead: a window prefab is instantiated, its texture
 * is saved as a JPG in persistent data, and the file is shared as a screenshot. Each render
 * coroutine logs an analytics event after sharing and then destroys its temporary window.
 */
using Assets.Scripts.Data.Cards;
using Assets.Scripts.DorlaVia.Social.Sharing;
using Assets.Scripts.DorlaVia.Social.Sharing.Facebook;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Utils;
using System.Collections;
using System.IO;
using UnityEngine;

namespace Social.Sharing
{
	public class ShadowDeckSharingManager : FacebookSharingManager<ShadowDeckSharingManager>
	{
		public ShareScreenWindowController ShareScreenWindowPrefab;
		public ShareDeckWindowController ShareDeckWindowPrefab;

		public int VersionId = 1;
		public string FacebookAppId = "YOUR_FACEBOOK_APP_ID";
		public string PageTitle = "Shadow Deck";
		public string PostTitle = "Check out my {0}!";
		public string PostDesc = "Shadow Deck: Magic Card Battles TCG";
		public string GooglePlayLink = "https://play.google.com/store/apps/details?id=com.example.shadow.deck.card.ccg";
		public string AppleStoreLink = "http://itunes.apple.com/us/app/shadow-deck-magic-card-ccg/idYOUR_APPLE_APP_ID?mt=8";
		public string RootURL = "http://cards.example/games/ShadowDeck/";
		public string ShareCardDetailID = "CardDetail";

		public void ShareCardDetail(Card card)
		{
			ShareCardDetail(card.Definition, card.Data);
		}

		public void ShareCardDetail(CardDefinition cardDef, CardData cardData)
		{
			// An empty AltName goes to the link share by ID and level. Any AltName goes to an
			// image rendered from the definition alone, so the level is not used.
			if (string.IsNullOrEmpty(cardData.AltName))
			{
				ShareCardDetail(cardDef.ID, cardData.Level);
			}
			else
			{
				StartCoroutine(ShareCustomCard(cardDef));
			}
		}

		public void ShareCurrentDeck()
		{
			StartCoroutine(ShareDeck());
		}

		private IEnumerator ShareCustomCard(CardDefinition cardDef)
		{
			var shareWindow = Instantiate(ShareScreenWindowPrefab);
			// Waiting one frame lets the new window's Start run, which initializes its renderer
			// before RenderSingleCard uses it.
			yield return null;

			Texture2D texture = shareWindow.RenderSingleCard(cardDef);
			yield return null;

			yield return ShareImage(texture);
			FirebaseManager.LogShareCustomCardDetail();

			Destroy(shareWindow.gameObject);
		}

		private IEnumerator ShareDeck()
		{
			var shareWindow = Instantiate(ShareDeckWindowPrefab);
			yield return null;

			shareWindow.ShowPlayerProfile();

			Texture2D texture = shareWindow.RenderCurrentState();

			yield return ShareImage(texture);
			FirebaseManager.LogShareDeck();

			Destroy(shareWindow.gameObject);
		}

		public void ShareCardDetail(CardID cardID, int level)
		{
			string url = GetHTMLURL(cardID, level);

			ShareLink(url, (result) =>
			{
				// The share is logged as successful unless the result reports cancellation.
				FirebaseManager.LogShareCardDetail(!result.Cancelled);
			});
		}

		public string GetHTMLURL(CardID cardID, int level)
		{
			// With VersionId 1 this yields RootURL + "v1/html/" + filename + ".html".
			return RootURL + "v" + VersionId + "/html" + "/" + GetFilenameWithoutExtension(cardID, level) + ".html";
		}

		public string GetFilenameWithoutExtension(CardID cardID, int level)
		{
			// The level is padded to at least two digits: level 3 gives "ID_03" and level 12 gives
			// "ID_12", where ID is the CardID's string form.
			return string.Format("{0}_{1:00}", cardID, level);
		}

		private IEnumerator ShareImage(Texture2D texture)
		{
			string filepath = Path.Combine(Application.persistentDataPath, "screenshot.jpg");
			// The file name is fixed, so each share replaces the previous image.
			File.WriteAllBytes(filepath, texture.EncodeToJPG());
			yield return null;

			yield return new WaitForFile(filepath, 5);

			ShareScreenshot(filepath, "#ShadowDeck");
		}
	}
}
