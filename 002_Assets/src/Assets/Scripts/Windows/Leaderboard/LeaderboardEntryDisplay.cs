/*
 * Fills one leaderboard row and opens the player's profile when the row is clicked. The entry
 * overload pulls the name, stat, country code and tags from a PlayFab PlayerLeaderboardEntry and
 * hands them to the value overload. That overload writes the texts, flag, background, medal,
 * rank-change arrow and tournament crowns. It also stores the ID, name and country that OnClicked
 * passes to the profile window. The caller sets the stat icon afterwards with SetIcon.
 */
using Assets.Scripts.Playfab;
using Assets.Scripts.UI;
using I2.Loc;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using PlayFab.ClientModels;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Leaderboard
{
    public class LeaderboardEntryDisplay : MonoBehaviour
    {
        public Image PositionBg;
        public TextMeshProUGUI PositionNumber;
        public TextMeshProUGUI NameText;
        public Image Background;
        public TextMeshProUGUI CrownsNumber;
        public Image CrownsImage;
        public Image Country;
        public TextMeshProUGUI CountryText;
        public UnityEngine.UI.Button ClickButton;
        public ValueDisplay UpdateUp;
        public ValueDisplay UpdateDown;
        public GameObject CrownsDaily;
        public GameObject CrownsWeekly;
        public GameObject CrownsMonthly;

        private string _playerName = null;
        private string _playfabID = null;
        private string _playerCountry = null;

        /// <summary>
        /// A null entry returns without touching the row. Position arrives zero-based and is shown
        /// one higher.
        /// </summary>
        public void Initialize(PlayerLeaderboardEntry entry, Color? backgroundColor = null, Sprite positionBg = null, int overridePosition = 0)
        {
            if (entry is null)
            {
                return;
            }
            string countryCode = "";
            string name = "";
            // Without a profile, the arrows are hidden, the click handler is removed, and the
            // display name fills both the name and the country value.
            if (entry.Profile == null)
            {
                if (UpdateUp)
				{
                    UpdateUp.gameObject.SetActive(false);
				}
                if (UpdateDown)
				{
                    UpdateDown.gameObject.SetActive(false);
                }
                // After this removal the row does not open a profile until OnEnable adds the
                // listener again.
                ClickButton.onClick.RemoveListener(OnClicked);
                countryCode = entry.DisplayName;
                name = entry.DisplayName;
            }
            else
            {
                // Uses the country code of the first location; without one the code stays empty.
                var locations = entry.Profile.Locations;
                if (locations != null && locations.Count > 0 && locations[0].CountryCode.HasValue)
                {
                    // CountryCode is an enum in PlayFab's client models, so ToString yields the
                    // member name, which later forms the flag resource name.
                    countryCode = locations[0].CountryCode.Value.ToString();
                }
                name = entry.DisplayName;
            }
            if (entry != null)
			{
                List<TagModel> playerTags = null;
                if (entry.Profile != null)
				{
                    playerTags = entry.Profile.Tags;
                }
                Initialize(entry.Position + 1, name, entry.StatValue, entry.PlayFabId, countryCode, backgroundColor, positionBg, overridePosition, playerTags);
            }
            else
			{
                Initialize(-1, global::DorlaVia.Utils.Singleton<PlayfabManager>.Instance.PlayerName, -1, global::DorlaVia.Utils.Singleton<PlayfabManager>.Instance.PlayfabId, "---", backgroundColor, positionBg, overridePosition, null);
            }
        }

        public void Initialize(int position, string playerName, int statValue, string playfabID, string country, Color? backgroundColor = null, Sprite positionBg = null, int overridePosition = 0, List<TagModel> PlayerTags = null)
        {
            // A position of zero or less shows "---", and so does a stat value of -1.
            PositionNumber.text = position > 0 ? position.ToString() : "---";

            NameText.text = playerName;
            CrownsNumber.text = statValue != -1 ? statValue.ToString() : "---";
            if (Country != null)
            {
                // Flags are loaded by name from Resources, for example Flags/Flag_ followed by the
                // country string; when no sprite is found, the country string is written into
                // CountryText instead.
                var countryFlag = Resources.Load<Sprite>("Flags/Flag_" + country);
                if (countryFlag != null)
                {
                    Country.sprite = countryFlag;
                }
                else
                {
                    CountryText.text = country;
                }
            }
            
            _playfabID = playfabID;
            _playerName = playerName;
            _playerCountry = country;

            if (backgroundColor.HasValue)
            {
                Background.color = backgroundColor.Value;
            }
            if (PositionBg)
            {
                if (positionBg != null)
                {
                    PositionBg.gameObject.SetActive(true);
                    PositionBg.sprite = positionBg;
                }
                else
                {
                    PositionBg.gameObject.SetActive(false);
                }
            }

            // Both arrows are hidden first, so a reused row does not keep an earlier arrow.
            if (UpdateUp != null)
			{
                UpdateUp.gameObject.SetActive(false);
			}

            if (UpdateDown != null)
			{
                UpdateDown.gameObject.SetActive(false);
			}

            // The sign picks the arrow. A positive value, meaning the position number grew, shows
            // UpdateDown; a negative one shows UpdateUp with its absolute value; 0 shows neither.
            if (overridePosition != 0)
            {
				if (overridePosition > 0)
				{
                    if (UpdateDown != null)
					{
                        UpdateDown.UpdateAmountText(overridePosition);
                        UpdateDown.gameObject.SetActive(true);
                    }
				}
				else
				{
                    if (UpdateUp != null)
					{
                        UpdateUp.UpdateAmountText(Mathf.Abs(overridePosition));
                        UpdateUp.gameObject.SetActive(true);
                    }
				}
            }

            if (PlayerTags != null && PlayerTags.Count > 0)
            {
                foreach (TagModel tagList in PlayerTags)
                {
                    // Only the part after the last dot is compared, so a value ending in
                    // ".TournamentWinnerWeekly" turns on the weekly crown, and a tag without a dot
                    // is compared whole. Crowns are only switched on here, never off.
                    string[] func = tagList.TagValue.Split('.');
                    string tag = func[func.Length - 1];

                    if (tag == "TournamentWinnerDaily" && CrownsDaily != null)
                    {
                        CrownsDaily.SetActive(true);
                    }
                    else if (tag == "TournamentWinnerWeekly" && CrownsWeekly != null)
                    {
                        CrownsWeekly.SetActive(true);
                    }
                    else if (tag == "TournamentWinnerMonthly" && CrownsMonthly != null)
                    {
                        CrownsMonthly.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Paired with OnDisable, so re-enabling the row does not add a second click handler.
        /// </summary>
        void OnEnable()
        {
            if (ClickButton != null)
			{
                ClickButton.onClick.AddListener(OnClicked);
            }
        }

        void OnDisable()
        {
            if (ClickButton != null)
            {
                ClickButton.onClick.RemoveListener(OnClicked);
            }
        }

        /// <summary>
        /// Sends the ID, name and country stored by the last Initialize as string values under the
        /// keys ID, Name and Country.
        /// </summary>
        void OnClicked()
        {
            var data = new Dictionary<string, string>
            {
                {"ID", _playfabID},
                {"Name", _playerName},
                {"Country", _playerCountry},
            };
            WindowManager.Instance.OpenWindowOnRoot(WindowID.PlayerProfile, data);
        }

        /// <summary>
        /// Returns when either the image or the icon is missing, so a null icon leaves the previous
        /// sprite and visibility unchanged.
        /// </summary>
        public void SetIcon(Sprite icon)
        {
            if (CrownsImage == null || icon == null)
            {
                return;
            }
            CrownsImage.gameObject.SetActive(icon != null);
            CrownsImage.sprite = icon;
        }
    }
}
