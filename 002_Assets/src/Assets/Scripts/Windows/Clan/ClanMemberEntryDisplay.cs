/*
 * Shows one row of the clan member list from a player profile: name, list position, flag from the
 * first location, the crowns and donated statistics, a rank label for the leader and a remove
 * button when controls are allowed. SetData must run before either button is clicked, because both
 * click handlers read the stored profile. Remove forwards the member's id to the parent list
 * controller, and Profile opens the player profile window with that member's details.
 */
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Data.Multiplayer.Clan;
using Assets.Scripts.Playfab;
using Facebook.Unity;
using I2.Loc;
using DorlaVia.I2Utils;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using PlayFab.ClientModels;
using PlayFab.EntityModels;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Clan
{
	public class ClanMemberEntryDisplay : MonoBehaviour
	{
		public TextMeshProUGUI TextMemberName;
		public Localize TextMemberRank;
		public I2TermSelector TermRankLeader;
		public TextMeshProUGUI TextPositionNumber;
		public TextMeshProUGUI TextCrownsAmount;
		public TextMeshProUGUI TextDonatedAmount;
		public FlagDisplayMember FlagDisplay;

		public Button RemoveBtn;
		public Button ProfileBtn;

		public ClanMembersDisplayController Parent;

		/// <summary>
		/// Set by SetData and read by both click handlers, so a click before SetData has no profile
		/// to use.
		/// </summary>
		private PlayerProfileModel _player;

		/// <summary>
		/// Listeners are added on enable and removed on disable, so a row that the parent hides and
		/// shows again never holds two copies of a handler.
		/// </summary>
		private void OnEnable()
		{
			if (RemoveBtn)
			{
				RemoveBtn.onClick.AddListener(RemoveMemeber);
			}
			if (ProfileBtn)
			{
				ProfileBtn.onClick.AddListener(ShowProfile);
			}
		}
		private void OnDisable()
		{
			if (RemoveBtn)
			{
				RemoveBtn.onClick.RemoveListener(RemoveMemeber);
			}
			if (ProfileBtn)
			{
				ProfileBtn.onClick.RemoveListener(ShowProfile);
			}
		}
		public void SetData(PlayerProfileModel player, int position, bool IsLeader, bool ShowControl = false)
		{
			_player = player;
			if (TextMemberName)
			{
				TextMemberName.text = player.DisplayName;
			}
			if (TextPositionNumber)
			{
				TextPositionNumber.text = position.ToString();
			}
			// Only the first location is used, and with no locations the flag is left untouched.
			if (FlagDisplay && player.Locations.Count >= 1)
			{
				FlagDisplay.SetFlag(player.Locations[0].CountryCode.ToString());
			}
			// A statistic that is absent leaves its text as it was, and if a name appears twice
			// the later entry's value is the one shown.
			foreach (StatisticModel item in player.Statistics)
			{
				if (item.Name == "MPPoints" && TextCrownsAmount)
				{
					TextCrownsAmount.text = item.Value.ToString();
				}
				if (item.Name == "ClanDonated" && TextDonatedAmount)
				{
					TextDonatedAmount.text = item.Value.ToString();
				}
			}
			// The rank label is shown only for the leader, and only when TermRankLeader is
			// assigned.
			if(TermRankLeader != null)
			{
				TextMemberRank.gameObject.SetActive(IsLeader);
			}			
			if (RemoveBtn) 
			{
				RemoveBtn.gameObject.SetActive(ShowControl);
			}
		}

		/// <summary>
		/// The parent dispatches the id on its remove signal and then destroys every row, including
		/// this one.
		/// </summary>
		public void RemoveMemeber()
		{
			Parent.RemoveClanMember(_player.PlayerId);
		}

		/// <summary>
		/// Makes the same count check on Locations as SetData, so a member with no location opens
		/// with an empty country.
		/// </summary>
		public void ShowProfile()
		{
			((WindowManager)(Singleton<WindowManager>.Instance)).OpenWindowOnRoot(WindowID.PlayerProfile, (object)new Dictionary<string, string>
			{
				{
					"ID",
					_player.PlayerId
				},
				{
					"Name",
					_player.DisplayName
				},
				{
					"Country",
					_player.Locations.Count >= 1 ? _player.Locations[0].CountryCode.ToString() : string.Empty
				},
				{
					"ShowType",
					"ShowFromClan"
				}
			}, null, null);
		}
	}
}
