/*
 * Builds an off-screen snapshot of the player's clan for sharing. On Start it points RenderCamera
 * at a new render texture of TextureWidth by TextureHeight. It then fills the clan view, faction
 * badge, faction name and trophy limit from ClanPlayFab's current clan. RenderCurrentState renders
 * that camera once and bakes the result into a Texture2D, and OnDestroy frees the render texture.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Playfab;
using Assets.Scripts.Utils;
using I2.Loc;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Social.Sharing
{
    public class ShareClanWindowController : MonoBehaviour
    {
        public Camera RenderCamera;
        public YourClanController ClanDisplay;
        public Image RaceIcon;
        public Localize RaceNameTxt;
        public TextMeshProUGUI TextRequiredTrophies;

        public int TextureWidth = 1000;
        public int TextureHeight = 1280;

        private RenderTexture _renderTexture;

        private void Start()
        {
            Initialize();
        }

        private void OnDestroy()
        {
            if (_renderTexture != null)
            {
                // The camera is detached first, and only if it still targets this texture. This
                // keeps it from pointing at a released texture and leaves alone any texture other
                // code has set.
                if (RenderCamera != null && RenderCamera.targetTexture == _renderTexture)
                {
                    RenderCamera.targetTexture = null;
                }
                _renderTexture.Release();
                Destroy(_renderTexture);
                _renderTexture = null;
            }
        }

        public Texture2D RenderCurrentState()
        {
            // Forces a render now instead of waiting for the frame. The result has an RGB24 format
            // with no alpha, and it relies on Initialize having set targetTexture.
            RenderCamera.Render();
            return RenderTextureExtensions.BakeToTexture2D(RenderCamera.targetTexture, TextureFormat.RGB24, false);
        }

        private void Initialize()
        {
            // The third argument is the depth buffer size in bits.
            _renderTexture = new RenderTexture(TextureWidth, TextureHeight, 32);
            RenderCamera.targetTexture = _renderTexture;

            ClanData clanData = ClanPlayFab.Instance.Clan;
            if (ClanDisplay != null)
            {
                ClanDisplay.UpdateVisual();
            }
            var raceData = LeveledCardPresets.Instance.GetRaceData(clanData.Faction);
            // Without race data for the clan's faction, the icon and name keep whatever they
            // showed before.
            if (raceData != null)
            {
                if (RaceIcon != null)
                {
                    RaceIcon.sprite = raceData.RaceBadge;
                }
                if (RaceNameTxt != null)
                {
                    RaceNameTxt.Term = raceData.Localization.Term;
                }
            }
            if (TextRequiredTrophies)
            {
                TextRequiredTrophies.text = clanData.CrownLimit.ToString();
            }
        }
    }
}
