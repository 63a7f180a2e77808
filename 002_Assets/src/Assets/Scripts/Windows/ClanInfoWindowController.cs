/*
 * Shows one clan's details and members, with actions based on the local player's role: the owner
 * gets Settings and Delete, and a member gets Leave, unless the window was opened show-only.
 * Opening fills the static fields, shows a loading popup and starts loading member info, which
 * OnMembersLoaded later draws into the members list. Leave, delete and member removal go through
 * ClanPlayFab, and leave and delete first ask for confirmation. After leaving, the window checks
 * whether the player is gone from the member list; if so, it resets the shared clan and switches
 * to the friends screen.
 */
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Playfab;
using Assets.Scripts.Windows.Clan;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.I2Utils;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows
{
	public class ClanInfoWindowController : WindowControllerExtended
	{
		public enum ClanMembership
		{
			Owner,
			Member,
			NonMember,
		}

		[Space(10)]
		public ClanData Clan;
		public BadgeShow Badge;
		public TMPro.TextMeshProUGUI TextClanName;
		public TMPro.TextMeshProUGUI TextMembersCount;
		public I2.Loc.Localize TextClanType;
		public TMPro.TextMeshProUGUI TextRequiredTrophies;
		public TMPro.TextMeshProUGUI TextClanCrowns;
		public I2TermSelector TermPrivate;
		public I2TermSelector TermPublic;
		public ClanMembersDisplayController MembersDisplayController;
		public GameObject LoadingPopup;

		public Button ButtonClose;
		public Button ButtonSettings;
		public Button ButtonLeave;
		public Button ButtonDelete;

		/// <summary>
		/// Recomputed on every opening by CheckMembership and read by SetButtons.
		/// </summary>
		public ClanMembership membership = ClanInfoWindowController.ClanMembership.NonMember;

		/// <summary>
		/// Set when the leave or remove flow subscribes to the shared clan's SignalGottenMembers,
		/// so only one such subscription is made until OnMembersLoaded clears it.
		/// </summary>
		private bool _registredLisener;
		/// <summary>
		/// When true, no action button is shown, whatever the membership.
		/// </summary>
		private bool _showOnly = false;

		[Header("Confirmation")]
		public ConfirmationWindowSetup DeleteConfirmSetup;
		public ConfirmationWindowSetup LeaveConfirmSetup;

		public override void PrepareToOpenWindow(object context)
		{
			this.MembersDisplayController.HideDisplays();

			// The two checks are independent; a context of any other type leaves the previous
			// clan, membership and buttons as they were.
			if (context is ClanData data)
			{
				Clan = data;
				_showOnly = false;
				DisplayClanData();
				CheckMembership();
				this.SetButtons();
			}

			if (context is ClanContexData Context)
			{
				this.Clan = Context.Clan;
				this._showOnly = Context.OnlyShow;
				DisplayClanData();
				CheckMembership();
				this.SetButtons();
			}
		}

		private void DisableButtons()
		{
			if (this.ButtonSettings != null)
			{
				this.ButtonSettings.gameObject.SetActive(false);
			}

			if (this.ButtonLeave != null)
			{
				this.ButtonLeave.gameObject.SetActive(false);
			}

			if (this.ButtonDelete != null)
			{
				this.ButtonDelete.gameObject.SetActive(false);
			}
		}

		private void CheckMembership()
		{
			// The owner test comes first, so an owner who also appears in Members is treated as
			// Owner.
			if (Singleton<PlayfabManager>.Instance.PlayfabId == Clan.Owner)
			{
				this.membership = ClanMembership.Owner;
				return;
			}

			for (int i = 0; i < Clan.Members.Count; i++)
			{
				if (Clan.Members[i] == Singleton<PlayfabManager>.Instance.PlayfabId)
				{
					this.membership = ClanMembership.Member;
					return;
				}
			}

			this.membership = ClanMembership.NonMember;
		}

		private void SetButtons()
		{
			// Every action button starts hidden, so a NonMember sees none and a role change
			// between openings never leaves a stale button.
			this.DisableButtons();

			switch (this.membership)
			{
				case ClanMembership.Owner:
					if (this.ButtonSettings != null)
					{
						this.ButtonSettings.gameObject.SetActive(!this._showOnly);
					}

					if (this.ButtonDelete != null)
					{
						this.ButtonDelete.gameObject.SetActive(!this._showOnly);
					}
					break;
				case ClanMembership.Member:
					if (this.ButtonLeave != null)
					{
						this.ButtonLeave.gameObject.SetActive(!this._showOnly);
					}
					break;
				case ClanMembership.NonMember:
					break;
			}
		}

		protected override void ShowWindow()
		{
			base.ShowWindow();

			if (ButtonClose != null)
			{
				this.ButtonClose.onClick.AddListener(OnCloseButtonClicked);
			}

			if (this.ButtonSettings != null)
			{
				this.ButtonSettings.onClick.AddListener(OnSettingsButtonClicked);
			}

			if (this.ButtonLeave != null)
			{
				this.ButtonLeave.onClick.AddListener(OnLeaveButtonClicked);
			}

			if (this.MembersDisplayController != null)
			{
				MembersDisplayController.SignalRemoveClan.AddListener(RemoveMember);
			}

			if (this.ButtonDelete != null)
			{
				this.ButtonDelete.onClick.AddListener(OnDeleteClicked);
			}

			ClanPlayFab.Instance.OnMemberAddToClan.AddListener(AddPlayerToClanResponse);
		}

		protected override void HideWindow()
		{
			base.HideWindow();
			if (this.ButtonClose != null)
			{
				this.ButtonClose.onClick.RemoveListener(OnCloseButtonClicked);
			}

			if (Clan != null)
			{
				Clan.SignalOnMembersLoaded.RemoveListener(OnMembersLoaded);
			}

			if (this.ButtonSettings != null)
			{
				this.ButtonSettings.onClick.RemoveListener(OnSettingsButtonClicked);
			}

			if (this.ButtonLeave != null)
			{
				this.ButtonLeave.onClick.RemoveListener(OnLeaveButtonClicked);
			}

			if (this.MembersDisplayController != null)
			{
				MembersDisplayController.SignalRemoveClan.RemoveListener(RemoveMember);
			}

			if (this.ButtonDelete != null)
			{
				this.ButtonDelete.onClick.RemoveListener(OnDeleteClicked);
			}

			if (ClanPlayFab.Instance)
			{
				ClanPlayFab.Instance.OnMemberAddToClan.RemoveListener(AddPlayerToClanResponse);
			}
		}

		private void DisplayClanData()
		{
			this.ShowLoadingPopup();
			// Subscribed before LoadClanMembersInfo is called so the loaded signal is caught;
			// HideWindow removes this subscription.
			Clan.SignalOnMembersLoaded.AddListener(this.OnMembersLoaded);
			if (Badge)
			{
				Badge.SetupFlagFromHash(Clan.FlagData);
			}

			if (TextClanName)
			{
				TextClanName.text = Clan.ClanName;
			}

			this.DisplayMembersCountText(TextMembersCount);
			if (TextClanType)
			{
				if (Clan.IsPrivate)
				{
					TextClanType.Term = TermPrivate.Term;
				}
				else
				{
					TextClanType.Term = TermPublic.Term;
				}
			}

			if (TextRequiredTrophies)
			{
				TextRequiredTrophies.text = Clan.CrownLimit.ToString();
			}

			if (TextClanCrowns)
			{
				TextClanCrowns.text = Clan.ClanCrowns.ToString();
			}

			Clan.LoadClanMembersInfo();
		}

		private void ShowLoadingPopup()
		{
			if (this.LoadingPopup != null)
			{
				this.LoadingPopup.SetActive(true);
			}
		}

		private void HideLoadingPopup()
		{
			if (this.LoadingPopup != null)
			{
				this.LoadingPopup.SetActive(false);
			}
		}

		private void DisplayMembersCountText(TMPro.TextMeshProUGUI text)
		{
			if (text)
			{
				// Shows members over capacity; 8 members and a MaxMembers of 25 give "8/25".
				text.text = $"{Clan.Members.Count}/{Clan.MaxMembers}";
			}
		}

		private void OnCloseButtonClicked()
		{
			CloseWindow();
		}

		private void OnSettingsButtonClicked()
		{
			WindowManager.Instance.OpenWindowOnRoot(WindowID.CreateClan, Clan);
		}

		private void OnLeaveButtonClicked()
		{
			WindowManager.Instance.OpenWindow(WindowID.Confirmation, this, LeaveConfirmSetup, OnLeaveConfirm);
		}

		private void OnLeaveGotten()
		{
			// Removes itself first so it runs once per leave request.
			ClanPlayFab.Instance.Clan.SignalGottenMembers.RemoveListener(OnLeaveGotten);

			bool isInList = false;
			this.HideLoadingPopup();
			foreach (string member in Clan.Members)
			{
				if (member == Singleton<PlayfabManager>.Instance.PlayfabId)
				{
					isInList = true;
					break;
				}
			}

			// If the player is still listed, only the popup is hidden and the window stays open.
			if (isInList == false)
			{
				CloseWindow();
				// Replaces the shared clan with a new, empty ClanData before switching to the
				// friends screen.
				ClanPlayFab.Instance.Clan = new ClanData();
				Core.Game.ScreenMgr.ChangeScreen(Core.View.Screen.ScreenIDs.FRIENDS_SCREEN);
			}
		}

		private void OnMembersLoaded()
		{
			this.HideLoadingPopup();
			this.MembersDisplayController.DisplayMembers(Clan);
			// When a leave or remove flow set the flag, this clears it and detaches the listener
			// from the shared clan's signal; the listener DisplayClanData adds on Clan stays until
			// HideWindow.
			if (_registredLisener)
			{
				_registredLisener = false;
				ClanPlayFab.Instance.Clan.SignalOnMembersLoaded.RemoveListener(OnMembersLoaded);
			}
		}

		private void OnDeleteClicked()
		{
			WindowManager.Instance.OpenWindow(WindowID.Confirmation, this, DeleteConfirmSetup, OnDeleteConfirm);
		}

		private void OnDeleteConfirm(WindowReturnData windowReturnData)
		{
			// The confirmation result is cast to bool; false does nothing.
			bool _remove = (bool)windowReturnData.Result;
			if (_remove)
			{
				ClanPlayFab.Instance.DeleteClan(Clan.ClanID, DeleteCallBack);
				ShowLoadingPopup();
			}
		}

		private void OnLeaveConfirm(WindowReturnData windowReturnData)
		{
			bool _leave = (bool)windowReturnData.Result;
			if (_leave)
			{
				ClanPlayFab.Instance.RemoveClanMember(Singleton<PlayfabManager>.Instance.PlayfabId);
				ShowLoadingPopup();
				// Subscribes to the shared clan's member refresh only if no leave or remove flow
				// has already done so.
				if (!_registredLisener)
				{
					ClanPlayFab.Instance.Clan.SignalGottenMembers.AddListener(OnLeaveGotten);
					_registredLisener = true;
				}
			}
		}

		private void DeleteCallBack(ExecuteCloudScriptResult obj)
		{
			// The cloud-script result is not inspected; any response closes the window, resets the
			// shared clan and returns to the friends screen.
			this.HideLoadingPopup();
			CloseWindow();
			ClanPlayFab.Instance.Clan = new ClanData();
			Core.Game.ScreenMgr.ChangeScreen(Core.View.Screen.ScreenIDs.FRIENDS_SCREEN);
		}

		private void OnMembersGotten()
		{
			ClanPlayFab.Instance.Clan.SignalGottenMembers.RemoveListener(OnMembersGotten);
			// Redraws the clan after a removal; DisplayClanData subscribes OnMembersLoaded on
			// Clan, and this line adds it on the shared clan as well.
			DisplayClanData();
			ClanPlayFab.Instance.Clan.SignalOnMembersLoaded.AddListener(OnMembersLoaded);
		}

		private void RemoveMember(string ID)
		{
			ShowLoadingPopup();
			ClanPlayFab.Instance.RemoveClanMember(ID);
			// Flags the clan Dirty before the refreshed member list arrives through
			// OnMembersGotten.
			Clan.Dirty = true;
			if (!_registredLisener)
			{
				ClanPlayFab.Instance.Clan.SignalGottenMembers.AddListener(OnMembersGotten);
				_registredLisener = true;
			}
		}

		private void AddPlayerToClanResponse(int result)
		{
			if (result == 0)
			{

			}
		}
	}
}
