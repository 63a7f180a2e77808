/*
 * Lists clans either as a crown leaderboard or, when opened with the context "join", as joinable
 * clans without ranks. Valid cached clanLeaderBoard data is shown directly. Otherwise ClanPlayFab
 * returns an object keyed by owner ID, and LoadedClans parses it into _clanOwners. GetClanInfo
 * then requests each owner's clan settings, and LoadedClan merges each response with the owner's
 * stats and adds the clans one by one. The search button replaces the rows with the server's
 * matches.
 */
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Playfab;
using Assets.Scripts.Windows.Extensions;
using PlayFab.ClientModels;
using PlayFab.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Clan
{

	/// <summary>
	/// Deserialized from each owner's "Stats" object; crowns and ownerID are not read from that
	/// object but filled in afterwards by LoadedClans.
	/// </summary>
	public class BaseClanState
	{
		public int crownsLimit;
		public int numMembers;
		public int maxMembers;
		public int clanType;
		public int crowns;
		public string ownerID;
	}

	public class ClanLeaderboardWindowController : WindowControllerExtended
	{
		[Space(10)]
		public ClanLeaderboardDisplayController ClansDisplayController;
		public GameObject LoadingPopup;
		public Button ButtonClose;
		public TMPro.TMP_InputField ClanSearchText;
		public Button Search;
		private List<BaseClanState> _clanOwners = new List<BaseClanState>();
		private List<ClanSimpleData> _clans = new List<ClanSimpleData>();

		public override void PrepareToOpenWindow(object context)
		{
			// Moves the rows from a previous opening into the pool. IsLeaderboard must then be set
			// before any AddClan, since each call reads it.
			this.ClansDisplayController.HideEntries();

			if (context is string @string && @string == "join")
			{
                this.ClansDisplayController.IsLeaderboard = false;
                if (Data.GlobalData.ClanDefinition.clanLeaderBoard.IsValid())
				{
					this._clans = Data.GlobalData.ClanDefinition.clanLeaderBoard.Clans;

					for (int i = 0; i < _clans.Count; i++)
					{
						this.ClansDisplayController.AddClan(_clans[i]);
					}
				}
				else
				{
					this.ShowLoadingPopup();
					ClanPlayFab.Instance.GetJoinableClans(LoadedClans);
				}
			}
			else
			{
                this.ClansDisplayController.IsLeaderboard = true;
				if (Data.GlobalData.ClanDefinition.clanLeaderBoard.IsValid())
				{
					this._clans = Data.GlobalData.ClanDefinition.clanLeaderBoard.Clans;

					for (int i = 0; i < _clans.Count; i++)
					{
						this.ClansDisplayController.AddClan(_clans[i]);
					}
				}
				else
				{
					this.ShowLoadingPopup();
					ClanPlayFab.Instance.GetClansLeaderboard(LoadedClans, 0);
				}
			}

			// Starts with Search disabled; the input listener enables it once text is entered.
			this.OnSreachTextChange(string.Empty);
		}

		protected override void ShowWindow()
		{
			base.ShowWindow();

			if (ButtonClose != null)
			{
				this.ButtonClose.onClick.AddListener(OnCloseButtonClicked);
			}

			if (this.Search)
			{
				this.Search.onClick.AddListener(OnSreachClicked);
			}

			if (this.ClanSearchText)
			{
				this.ClanSearchText.onValueChanged.AddListener(OnSreachTextChange);
			}
		}

		protected override void HideWindow()
		{
			base.HideWindow();
			if (this.ButtonClose != null)
			{
				this.ButtonClose.onClick.RemoveListener(OnCloseButtonClicked);
			}

			if (this.Search)
			{
				this.Search.onClick.RemoveListener(OnSreachClicked);
			}

			if (this.ClanSearchText)
			{
				this.ClanSearchText.onValueChanged.RemoveListener(OnSreachTextChange);
			}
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

		private void LoadedClans(ExecuteCloudScriptResult result)
		{
			this._clanOwners.Clear();
			this._clans = new List<ClanSimpleData>();
			if (result.FunctionResult is JsonObject owners && owners.Count >= 1)
			{
				foreach (var pair in owners)
				{
					if (pair.Value is JsonObject os)
					{
						string json = os["Stats"].ToString();
						BaseClanState state = JsonWrapper.DeserializeObject<BaseClanState>(json);
						if (state != null)
						{
                            state.crowns = Convert.ToInt32(os["Crowns"]);
                            state.ownerID = pair.Key;
							_clanOwners.Add(state);
						}
					}
				}
				// _clans is still empty here; LoadedClan appends to it as each clan's settings
				// arrive. The loading popup stays up until the first of those responses.
				Data.GlobalData.ClanDefinition.clanLeaderBoard.SetCatchData(_clans);
				StartCoroutine(GetClanInfo());
			}
			else
			{
				// An empty or non-object result leaves the list empty.
				this.HideLoadingPopup();
				return;
			}
		}

		private void OnCloseButtonClicked()
		{
			CloseWindow();
		}

		private void OnSreachClicked()
		{
			this.ShowLoadingPopup();
			ClanPlayFab.Instance.SreachForClan(this.ClanSearchText.text, OnSreachReturn);
		}

		private void OnSreachReturn(ExecuteCloudScriptResult result)
		{
			this.HideLoadingPopup();
			ClanErrorResponds responds = ClanErrorResponds.ParseResponds(result);
			// A non-zero error code returns without touching the current rows or reporting
			// anything.
			if (responds.Code != 0)
			{
				return;
			}

			object data = result.FunctionResult;
			List<ClanSimpleData> clans = ClanSimpleData.ParseJSONClansTable((JsonObject)data);
			this.ClansDisplayController.HideEntries();
			this.ClansDisplayController.DisplayClans(clans);

		}

		private void OnSreachTextChange(string newValue)
		{
			if (this.Search)
			{
				this.Search.interactable = !(newValue == null || newValue == string.Empty);
			}
		}

		private void LoadedClan(ExecuteCloudScriptResult result)
		{
			this.HideLoadingPopup();
			if (result.FunctionResult == null)
			{
				return;
			}

			ClanSimpleData data = JsonWrapper.DeserializeObject<ClanSimpleData>(result.FunctionResult.ToString());
			if (data == null)
			{
				return;
			}
			// Crowns and member count are taken from the leaderboard entry whose owner ID matches.
			// Each clan is added as it arrives, so leaderboard order comes from AddClan's sorted
			// insertion, not from response order.
			int index = this._clanOwners.FindIndex(x => x.ownerID == data.Owner);
			if (index != -1)
			{
				data.Crowns = _clanOwners[index].crowns;
				data.Members = _clanOwners[index].numMembers;
			}
			this._clans.Add(data);
			this.ClansDisplayController.AddClan(data);
		}

		/// <summary>
		/// Issues one settings request per owner, 0.1 s apart; 20 owners take about 2 s to request.
		/// </summary>
		IEnumerator GetClanInfo()
		{
			for (int i = 0; i < _clanOwners.Count; i++)
			{
				ClanPlayFab.Instance.GetClanSettingsByOwner(_clanOwners[i].ownerID, LoadedClan);
				yield return new WaitForSeconds(0.1f);
			}
		}
	}
}
