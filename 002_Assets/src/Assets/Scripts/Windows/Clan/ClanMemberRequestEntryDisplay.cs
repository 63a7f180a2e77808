/*
 * Shows one pending join application: the applicant's name, flag and crowns, with Accept, Decline
 * and Info buttons. SetData stores the profile, the application and the parent controller that
 * every handler relies on, so it must run first. Accept and Decline call the clan server and
 * disable both buttons until a reply comes. On success the row updates the parent's application
 * list and destroys itself. An accept error either drops the application as well or re-enables the
 * buttons so the action can be retried.
 */
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Data.Multiplayer.Clan;
using Assets.Scripts.Playfab;
using I2.Loc;
using DorlaVia.I2Utils;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using PlayFab.ClientModels;
using PlayFab.EntityModels;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Clan
{
	public class ClanMemberRequestEntryDisplay : MonoBehaviour
	{
		public TextMeshProUGUI TextPlayerName;
		public Localize TextAcceptRank;
		public I2TermSelector TermRankLeader;
		public TextMeshProUGUI TextPlayerCrownAmount;
		public FlagDisplayMember FlagDisplay;
		public Button Accept;
		public Button Remove;
		public Button Info;

		/// <summary>
		/// Filled by SetData, which the parent calls right after instantiating the row.
		/// </summary>
		private PlayerProfileModel _user;
		private ClanMembersRequestDisplayController _parentController;
		private GroupApplication _application;

		public void OnEnable()
		{
			if (Accept)
			{
				Accept.onClick.AddListener(AcceptMember);
			}
			if (Remove)
			{
				Remove.onClick.AddListener(DeclineMember);
			}
			if (Info)
			{
				Info.onClick.AddListener(ShowProfile);
			}
		}
		public void OnDisable()
		{
			if (Accept)
			{
				Accept.onClick.RemoveListener(AcceptMember);
			}
			if (Remove)
			{
				Remove.onClick.RemoveListener(DeclineMember);
			}
			if (Info)
			{
				Info.onClick.RemoveListener(ShowProfile);
			}
		}

		public void SetData(PlayerProfileModel user, GroupApplication application, ClanMembersRequestDisplayController parentController)
		{
			_user = user;
			_application = application;
			_parentController = parentController;
			if (TextPlayerName)
			{
				TextPlayerName.text = user.DisplayName;
			}
			if (FlagDisplay && _user.Locations.Count >= 1)
			{
				FlagDisplay.SetFlag(_user.Locations[0].CountryCode.ToString());
			}
			foreach (StatisticModel item in _user.Statistics)
			{
				if (item.Name == "MPPoints" && TextPlayerCrownAmount)
				{
					TextPlayerCrownAmount.text = item.Value.ToString();
				}
			}
		}

		public void AcceptMember()
		{
			// Both buttons are disabled straight after sending, so a second click can't send
			// another request while this one is pending. Only the accept error branches turn them
			// back on.
			ClanPlayFab.Instance.AcceptMemberRequest(_application.Entity, new Action<ExecuteCloudScriptResult>(AcceptCallBack));
			if (Accept)
			{
				Accept.interactable = false;
			}
			if (Remove)
			{
				Remove.interactable = false;
			}
		}
		public void DeclineMember()
		{
			// Decline sends only the entity key, while accept passes the whole entity.
			ClanPlayFab.Instance.DeclineMemberRequest(_application.Entity.Key, new Action<EmptyResult>(DeclineCallBack));
			if (Accept)
			{
				Accept.interactable = false;
			}
			if (Remove)
			{
				Remove.interactable = false;
			}
		}

		private void AcceptCallBack(ExecuteCloudScriptResult result)
		{
			// Code 0 is success: the parent removes the application and marks the clan dirty, and
			// the return keeps the switch below from running.
			ClanErrorResponds respond = ClanErrorResponds.ParseResponds(result);
			if (respond.Code == 0)
			{
				_parentController.AcceptApplications(_application, _user);
				Destroy(base.gameObject);
				return;
			}
			switch (respond.Code)
			{
				// The parent shows the term mapped to this code ("Error/IsOtherClanMember"). The
				// application is dropped and the row is destroyed, so no retry is offered.
				case 102:
					_parentController.RemoveApplications(_application);
					_parentController.ShowError(respond.Code);
					Destroy(base.gameObject);
					break;
				// The parent shows the term mapped to this code ("Error/ClanIsFull"). The row
				// stays and its buttons are re-enabled.
				case 107:
					_parentController.ShowError(respond.Code);
					if (Accept)
					{
						Accept.interactable = true;
					}
					if (Remove)
					{
						Remove.interactable = true;
					}
					break;
				// Any other code is only logged, with nothing shown to the player, and the buttons
				// come back so the action can be tried again.
				default:
					Debug.LogError("ClanErrorCode: " + respond.Code + " Error: " + respond.Message);
					if (Accept)
					{
						Accept.interactable = true;
					}
					if (Remove)
					{
						Remove.interactable = true;
					}
					break;
			}
		}
		/// <summary>
		/// The result is not inspected: any reply removes the application and destroys the row.
		/// </summary>
		private void DeclineCallBack(EmptyResult empty)
		{
			_parentController.RemoveApplications(_application);
			Destroy(base.gameObject);
		}

		/// <summary>
		/// Passes the same profile dictionary as the member row. An applicant with no locations
		/// gets an empty country.
		/// </summary>
		public void ShowProfile()
		{
			((WindowManager)(Singleton<WindowManager>.Instance)).OpenWindowOnRoot(WindowID.PlayerProfile, (object)new Dictionary<string, string>
			{
				{
					"ID",
					_user.PlayerId
				},
				{
					"Name",
					_user.DisplayName
				},
				{
					"Country",
					_user.Locations.Count >= 1 ? _user.Locations[0].CountryCode.ToString() : string.Empty
				},
				{
					"ShowType",
					"ShowFromClan"
				}
			}, null, null);
		}
	}
}
