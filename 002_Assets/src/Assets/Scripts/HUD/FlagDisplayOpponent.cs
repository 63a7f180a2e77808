/*
 * Fills in the opponent's side of the match HUD (flag, level, clan name and badge, boss
 * background) from either campaign or multiplayer level settings. The campaign overload hides the
 * flag and level and decides the boss background from the match ID alone. The multiplayer overload
 * reads the shared `MultiplayerData.CurrentOpponent`: a non-boss opponent gets level, flag and
 * clan filled through the private setters, while a boss hides all of those and shows the boss
 * background. `HideClans` lets a caller hide the clan widgets afterwards. Flag, clan name and
 * badge are null-checked, but `LevelDisplay` and `BossBackground` must always be assigned.
 */
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DorlaVia.Server.Playfab;

namespace Assets.Scripts.HUD
{
    public class FlagDisplayOpponent : MonoBehaviour
    {
        public Image FlagImage;
        public TextMeshProUGUI FlagText;
        public GameObject LevelDisplay;
        public TextMeshProUGUI LevelText;
        public GameObject BossBackground;

        public TextMeshProUGUI ClanName;
        public BadgeShow ClanBadge;

        public void InitializeFromLevelSettings(CampaignLevelSettings settings)
        {
            // Campaign levels show no flag or level; the boss background appears only when the
            // match ID equals this one literal value.
            if (FlagImage)
                FlagImage.gameObject.SetActive(false);
            LevelDisplay.SetActive(false);
            BossBackground.SetActive(settings.MatchID == "_cmat5");
        }

        public void InitializeFromLevelSettings(MultiplayerLevelSettings settings)
        {
            // Check if opponent is Boss type 
            if (MultiplayerData.CurrentOpponent.Type != Data.Multiplayer.PlayerProfile.Types.BOSS)
            {
                LevelDisplay.SetActive(true);
                BossBackground.SetActive(false);
                if (ClanBadge)
                    ClanBadge.gameObject.SetActive(true);

                // The level shown is derived from the opponent's XP rather than read from a stored
                // level field.
                var level = Data.Multiplayer.PlayerProfile.GetLevelByXP(MultiplayerData.CurrentOpponent.XP);
                SetLevel(level);
                SetFlag(MultiplayerData.CurrentOpponent.Country);
                SetClan(MultiplayerData.CurrentOpponent.ClanName, MultiplayerData.CurrentOpponent.ClanBadgeHash);
            }
            else
            {
                if (FlagImage)
                    FlagImage.gameObject.SetActive(false);
                LevelDisplay.SetActive(false);
                BossBackground.SetActive(true);
                if (ClanBadge)
                    ClanBadge.gameObject.SetActive(false);

                // Hiding the clan name here matters because `SetClan` is skipped for bosses, so a
                // name from a previous opponent would otherwise stay visible.
                if (ClanName)
                    ClanName.gameObject.SetActive(false);
            }
        }

        private void SetFlag(string country)
        {
            if (this.FlagImage == null)
            {
                return;
            }

            // A null country hides the flag image entirely; `FlagText` is only written when a
            // country exists but has no matching sprite.
            FlagImage.gameObject.SetActive(country != null);
            if (country != null)
            {
                // Sprites are looked up by name in a Resources folder, so a country code of "DE"
                // resolves to "Flags/Flag_DE".
                Sprite flag = Resources.Load<Sprite>("Flags/Flag_" + country);
                if (flag != null)
                {
                    FlagImage.sprite = flag;
                }
                else
                {
                    FlagText.text = country;
                }
            }
        }

        private void SetLevel(int level)
        {
            if (LevelText)
                LevelText.text = level.ToString();
        }

        private void SetClan(string clanName, int flag)
        {
            // An empty clan name replaces the badge hash with -1 before it reaches the badge, and
            // below it hides the name label.
            if (clanName == string.Empty)
                flag = -1;

            if (ClanBadge)
                ClanBadge.SetupFlagFromHash(flag);

            if (ClanName)
            {
                if (clanName != string.Empty)
                {
                    ClanName.gameObject.SetActive(true);
                    ClanName.text = clanName;
                }
                else
                {
                    ClanName.gameObject.SetActive(false);
                }
            }
        }
        internal void HideClans()
        {
            if (ClanBadge)
                ClanBadge.gameObject.SetActive(false);

            if (ClanName)
                ClanName.gameObject.SetActive(false);
        }
    }
}
