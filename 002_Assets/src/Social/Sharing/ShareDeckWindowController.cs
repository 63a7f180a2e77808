/*
 * Fills an off-screen deck panel with the player's name, country flag, level, clan badge and
 * campaign team. It then renders the panel through its own camera and bakes the result into a
 * Texture2D. The render texture is created in Start, so the object must have lived one frame
 * before RenderCurrentState is called. OnDestroy detaches the texture from the camera and frees
 * it.
 */
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Social.Sharing
{
	public class ShareDeckWindowController : MonoBehaviour
	{
		public Camera RenderCamera;
		[Space(5)]
		[SerializeField]
		TextMeshProUGUI PlayerName;
		[SerializeField]
		TextMeshProUGUI Level;
		[SerializeField]
		Image Flag;
		[SerializeField]
		TextMeshProUGUI FlagText;
		[SerializeField]
		BadgeShow ClanBadge;
		[SerializeField]
		List<CardController> slots;

		public int TextureWidth = 1200;
		public int TextureHeight = 1060;

		RenderTexture renderTexture;

		void Start()
		{
			Initialize();
		}

		public void ShowPlayerProfile()
		{
			SetPlayerName(PlayfabManager.Instance.PlayerName);
			SetCountryFlag(PlayfabManager.Instance.PlayerCountry);
			SetLevel(PlayfabManager.Instance.Player.Level);
			if (ClanBadge != null)
			{
				// A value of -1 stands for no clan. The badge is shown only when the flag hash is
				// positive, so a hash of zero also hides it.
				int flagData = -1;
				ClanData cd = ClanPlayFab.Instance.Clan;
				if(cd != null)
				{
					flagData = cd.FlagData;
				}
				ClanBadge.SetupFlagFromHash(flagData);
				ClanBadge.gameObject.SetActive(flagData > 0);
			}

			CardID[] team = Assets.Scripts.Data.GlobalData.CampaignGlobalData.GetPlayerTeam();

			for (int i = 0; i < slots.Count; i++)
			{
				// Slots past the end of the team, or holding Undefined, are hidden. For example, a
				// 5-entry team with 8 slots shows at most the first 5.
				bool activate = i < team.Length && team[i] != CardID.Undefined;
				slots[i].gameObject.SetActive(activate);
				if (activate)
				{
					slots[i].OpponentCard = false;
					slots[i].LinkCard(team[i]);
				}
			}
		}

		public Texture2D RenderCurrentState()
		{
			RenderCamera.Render();
			return RenderCamera.targetTexture.BakeToTexture2D(TextureFormat.RGB24);
		}

		void Initialize()
		{
			renderTexture = new RenderTexture(TextureWidth, TextureHeight, 32);
			RenderCamera.targetTexture = renderTexture;
		}

		void OnDestroy()
		{
			if (renderTexture != null)
			{
				// The camera is unhooked only if it still targets this texture, and only then is
				// the texture released and destroyed.
				if (RenderCamera != null && RenderCamera.targetTexture == renderTexture)
				{
					RenderCamera.targetTexture = null;
				}
				renderTexture.Release();
				Destroy(renderTexture);
				renderTexture = null;
			}
		}


		void SetPlayerName(string playerName)
		{
			if (PlayerName != null)
			{
				PlayerName.text = playerName;
			}
		}

		void SetCountryFlag(string playerCountry)
		{
			Sprite flagSprite = Resources.Load<Sprite>("Flags/Flag_" + playerCountry);
			bool isSetFlag = (flagSprite != null);
			// An unknown country code falls back to the XX sprite, and the raw code is shown in
			// FlagText instead.
			if (!isSetFlag)
			{
				flagSprite = Resources.Load<Sprite>("Flags/Flag_XX");
			}

			if (Flag != null)
			{
				Flag.sprite = flagSprite;
			}

			if (FlagText != null)
			{
				FlagText.gameObject.SetActive(!isSetFlag);
				FlagText.text = playerCountry;
			}
		}

		void SetLevel(int lvl)
		{
			if (Level != null)
			{
				Level.text = lvl.ToString();
			}
		}
	}
}
