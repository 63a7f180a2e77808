/*
 * Shows the clan's open card requests, lets the player donate cards to clanmates, and tracks the
 * player's own request timer. Opening the window either reuses the cached donation list or clears
 * the rows and loads each member's donation from the server one at a time. Each loaded or updated
 * donation adds, refreshes or removes a row. The list of rows and the list of donation data are
 * kept in step, index by index. A donation goes through a server call whose result waits at least
 * a minimum time before it is applied, and then the donation limits are recomputed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Playfab;
using Assets.Scripts.UI;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows.Clan;
using Assets.Scripts.Windows.Extensions;
using DorlaVia;
using DorlaVia.I2Utils;
using DorlaVia.Server.Playfab;
using DorlaVia.Timer;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.EntityModels;
using PlayFab.Json;
using strange.extensions.signal.impl;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ClanDonationsWindowController : WindowControllerExtended
{
	/// <summary>
	/// Raised every frame while the local request is still open, with the seconds left until it
	/// expires.
	/// </summary>
	public Signal<int> OnTimerChanged
	{
		get
		{
			return this._onTimerChanged;
		}
	}

	/// <summary>
	/// Makes sure the row list exists. Each call starts a new data list, which the cache or the row
	/// updates then fill. Nothing else happens unless the player is signed in and in a clan.
	/// </summary>
	public override void PrepareToOpenWindow(object context)
	{
		if (this._donations == null)
		{
			this._donations = new List<ClanCardDonationEntryDisplay>();
		}
		this._donationsData = new List<ClanCardDonation>();
		if (!(PlayfabManager.Instance.Player == null) && !(ClanPlayFab.Instance.Clan == null) && ClanPlayFab.Instance.Clan.IsInClan)
		{
			this._clan = ClanPlayFab.Instance.Clan;
			this.UpdateLimits();
			// If the cache is not valid, all rows are destroyed and reloaded from the server. The
			// new, still empty data list is handed to the cache before loading adds to it.
			if (!GlobalData.ClanDefinition.donationsCached.IsValid())
			{
				for (int i = 0; i < this._donations.Count; i++)
				{
					UnityEngine.Object.Destroy(this._donations[i].gameObject);
				}
				this._donations.Clear();
				base.StartCoroutine(this.LoadDonations());
				GlobalData.ClanDefinition.donationsCached.SetCatchData(this._donationsData);
				if (this.LoadingPopUp)
				{
					this.LoadingPopUp.SetActive(true);
				}
			}
			else
			{
				List<ClanCardDonation> donations = GlobalData.ClanDefinition.donationsCached.Donations;
				// Destroys the rows beyond the cached count, so that each remaining row index
				// lines up with a cached donation.
				if (this._donations.Count > donations.Count)
				{
					for (int j = donations.Count; j < this._donations.Count; j++)
					{
						UnityEngine.Object.Destroy(this._donations[j].gameObject);
					}
					this._donations.RemoveRange(donations.Count, this._donations.Count - donations.Count);
				}
				// Rows whose objects were destroyed elsewhere compare equal to null in Unity, so
				// this drops them before they are reused by index.
				this._donations.RemoveAll((ClanCardDonationEntryDisplay x) => x == null);
				for (int k = 0; k < donations.Count; k++)
				{
					if (!(donations[k] == null))
					{
						PlayerProfileModel profile = null;
						if (this._clan.MembersInfo != null)
						{
							int index = this._clan.MembersInfo.FindIndex((PlayerProfileModel x) => x.PlayerId == donations[k].UserID);
							profile = ((index == -1) ? null : this._clan.MembersInfo[index]);
						}
						// Reuses an existing row at the same index when there is one. Otherwise a
						// new row is created, and AddDonation skips donations that are already
						// fully met.
						if (this._donations.Count > k)
						{
							this._donations[k].SetData(donations[k], profile, this);
							this._donationsData.Add(donations[k]);
						}
						else
						{
							this.AddDonation(donations[k], profile);
						}
					}
				}
			}
		}
	}

	protected override void ShowWindow()
	{
		base.ShowWindow();
		// The listeners added here are removed in HideWindow. Delegates built from the same method
		// and instance compare equal, so the removal finds them.
		if (this.RequestCards)
		{
			this.RequestCards.onClick.AddListener(new UnityAction(this.OnRequestClicked));
		}
		if (this.CloseBtn)
		{
			this.CloseBtn.onClick.AddListener(new UnityAction(this.CloseWindow));
		}
	}

	protected override void HideWindow()
	{
		base.HideWindow();
		if (this.RequestCards)
		{
			this.RequestCards.onClick.RemoveListener(new UnityAction(this.OnRequestClicked));
		}
		if (this.CloseBtn)
		{
			this.CloseBtn.onClick.RemoveListener(new UnityAction(this.CloseWindow));
		}
	}

	private void OnRequestClicked()
	{
		base.CloseWindow();
		WindowManager.Instance.OpenWindowOnRoot(WindowID.ClanCardsRequest, null, null, null);
	}

	/// <summary>
	/// While the local request is unmet and has not expired, this shows its countdown. Once the
	/// request is met or has expired, the timer is hidden and the final state is applied to its
	/// row. LocalDonation is then cleared so this happens only once.
	/// </summary>
	private void Update()
	{
		if (this._clan == null)
		{
			return;
		}
		if (this._clan.LocalDonation != null && this._clan.LocalDonation.Donated < this._clan.LocalDonation.Requested && this._clan.LocalDonation.Expire > TimerUtils.GetTimeStampUTCForNow())
		{
			if (this.RequestRunnigTimer && !this.RequestRunnigTimer.activeSelf)
			{
				this.RequestRunnigTimer.SetActive(true);
			}
			if (this.TimerText)
			{
				// Expire and the current time are both UTC timestamps in seconds. For example,
				// 1000 minus 940 leaves 60 seconds on the timer.
				int secondsLeft = this._clan.LocalDonation.Expire - TimerUtils.GetTimeStampUTCForNow();
				this.OnTimerChanged.Dispatch(secondsLeft);
				this.TimerText.text = DateTimeHelper.TimeToStringHighest2(Convert.ToDouble(secondsLeft));
				return;
			}
		}
		else
		{
			if (this.RequestRunnigTimer && this.RequestRunnigTimer.activeSelf)
			{
				this.RequestRunnigTimer.SetActive(false);
			}
			if (this._clan.LocalDonation != null)
			{
				this.UpdateDonation(this._clan.LocalDonation);
				this._clan.LocalDonation = null;
			}
		}
	}

	/// <summary>
	/// Rebuilds the request and donation limit displays for the clan's level. The level is 0 when
	/// there is no clan data.
	/// </summary>
	private void UpdateLimits()
	{
		ClanDefinitionAndData clanDefinition = GlobalData.ClanDefinition;
		ClanData clan = ClanPlayFab.Instance.Clan;
		int clanLevel = 0;
		if (clan != null)
		{
			clanLevel = clan.ClanLevel;
		}
		if (this.RequestLimits != null)
		{
			int[] requestLimitsByClanLevel = clanDefinition.GetRequestLimitsByClanLevel(clanLevel);
			this.RequestLimits.Initialize(requestLimitsByClanLevel);
		}
		if (this.DonationLimits != null)
		{
			int donationLimitByClanLevel = clanDefinition.GetDonationLimitByClanLevel(clanLevel);
			int[] convertUnit = clanDefinition.ConvertUnit;
			int[] limitsInUnits = new int[convertUnit.Length];
			for (int i = 0; i < convertUnit.Length; i++)
			{
				// The remaining allowance is divided by each conversion unit, and integer division
				// truncates. For example, a limit of 100 with 40 already donated and units {1, 5,
				// 20} gives {60, 12, 3}.
				limitsInUnits[i] = (donationLimitByClanLevel - clanDefinition.Donated) / convertUnit[i];
			}
			this.DonationLimits.Initialize(limitsInUnits);
		}
		if (this.Message)
		{
			this.Message.SetUpMessage(GlobalData.ClanDefinition.DonationMessage);
		}
	}

	/// <summary>
	/// Waits 4 real-time seconds first, then sends one request per member, 0.2 seconds apart. Each
	/// response arrives in LoadedObjects.
	/// </summary>
	private IEnumerator LoadDonations()
	{
		List<string> Members = this._clan.Members;
		yield return new WaitForSecondsRealtime(4f);
		for (int i = 0; i < Members.Count; i++)
		{
			// A profile is only asked for when the member is not yet in MembersInfo.
			bool LoadInfo = true;
			if (this._clan.MembersInfo != null)
			{
				int memberIndex = this._clan.MembersInfo.FindIndex((PlayerProfileModel x) => x.PlayerId == Members[i]);
				LoadInfo = (memberIndex == -1);
			}
			ClanPlayFab.Instance.GetMemberDonationAndInfo(Members[i], this._clan.GetTitleEntityKey(Members[i]), LoadInfo, new Action<ExecuteCloudScriptResult>(this.LoadedObjects));
			yield return new WaitForSecondsRealtime(0.2f);
		}
		yield break;
	}

	/// <summary>
	/// Adds a row only for a donation that still needs cards. The row and its data are appended
	/// together, so their indices match.
	/// </summary>
	private void AddDonation(ClanCardDonation donation, PlayerProfileModel profile)
	{
		if (donation.Requested <= donation.Donated)
		{
			return;
		}
		GameObject entry = UnityEngine.Object.Instantiate<GameObject>(this.DonationEntryPrefab, this.ListParent);
		ClanCardDonationEntryDisplay component = entry.GetComponent<ClanCardDonationEntryDisplay>();
		if (component)
		{
			if (profile == null && this._clan.MembersInfo != null)
			{
				int index = this._clan.MembersInfo.FindIndex((PlayerProfileModel x) => x.PlayerId == donation.UserID);
				profile = ((index == -1) ? null : this._clan.MembersInfo[index]);
			}
			component.SetData(donation, profile, this);
			this._donations.Add(component);
			this._donationsData.Add(donation);
			return;
		}
		// The prefab instance has no display component, so it is discarded and nothing is
		// recorded.
		UnityEngine.Object.Destroy(entry);
	}

	/// <summary>
	/// Finds the row by requesting user. A donation that is still open updates the row in place. A
	/// donation that is now met removes the row and its data at the same index.
	/// </summary>
	private void UpdateDonation(ClanCardDonation donation)
	{
		int index = this._donations.FindIndex((ClanCardDonationEntryDisplay x) => x.Data.UserID == donation.UserID);
		if (index == -1)
		{
			return;
		}
		if (donation.Donated < donation.Requested)
		{
			this._donations[index].UpdateDonation(donation);
			this._donationsData[index] = donation;
			return;
		}
		UnityEngine.Object.Destroy(this._donations[index].gameObject);
		this._donations.RemoveAt(index);
		this._donationsData.RemoveAt(index);
	}

	/// <summary>
	/// The first response to arrive hides the loading popup. A response without a "Donation" object
	/// is ignored.
	/// </summary>
	private void LoadedObjects(ExecuteCloudScriptResult obj)
	{
		if (this.LoadingPopUp)
		{
			this.LoadingPopUp.SetActive(false);
		}
		if (!(obj.FunctionResult is JsonObject))
		{
			return;
		}
		JsonObject jsonObject = (JsonObject)obj.FunctionResult;
		if (!jsonObject.ContainsKey("Donation"))
		{
			return;
		}
		PlayerProfileModel playerProfileModel = null;
		if (jsonObject.ContainsKey("PlayerProfile") && jsonObject["PlayerProfile"] != null)
		{
			playerProfileModel = JsonWrapper.DeserializeObject<PlayerProfileModel>(jsonObject["PlayerProfile"].ToString());
			if (playerProfileModel != null)
			{
				// The received profile is merged into MembersInfo. It replaces an entry with the
				// same player ID, or is added if there is none, so later lookups by player ID find
				// it.
				if (this._clan.MembersInfo == null)
				{
					this._clan.MembersInfo = new List<PlayerProfileModel>();
					this._clan.MembersInfo.Add(playerProfileModel);
				}
				else
				{
					int memberIndex = this._clan.MembersInfo.FindIndex((PlayerProfileModel x) => x.PlayerId == playerProfileModel.PlayerId);
					if (memberIndex == -1)
					{
						this._clan.MembersInfo.Add(playerProfileModel);
					}
					else
					{
						this._clan.MembersInfo[memberIndex] = playerProfileModel;
					}
				}
			}
		}
		// Donations are keyed by clan ID, and only the entry for the current clan becomes a row.
		JsonObject donationsByClan = jsonObject["Donation"] as JsonObject;
		if (donationsByClan.ContainsKey(this._clan.ClanID))
		{
			ClanCardDonation donation = JsonWrapper.DeserializeObject<ClanCardDonation>(donationsByClan[this._clan.ClanID].ToString());
			this.AddDonation(donation, playerProfileModel);
		}
	}

	private void RemoveEntryByUserID(string ID)
	{
		int index = this._donations.FindIndex((ClanCardDonationEntryDisplay x) => x.Data.UserID == ID);
		if (index == -1)
		{
			return;
		}
		UnityEngine.Object.Destroy(this._donations[index].gameObject);
		this._donations.RemoveAt(index);
		this._donationsData.RemoveAt(index);
	}

	/// <summary>
	/// Remembers the target user and the start time. DonateResult and DonateCallBack use these
	/// after the server answers.
	/// </summary>
	internal void Donate(string userID, int count)
	{
		PlayFab.EntityModels.EntityKey titleEntityKey = this._clan.GetTitleEntityKey(userID);
		string clanID = this._clan.ClanID;
		this._donateTarget = userID;
		this.time = Time.time;
		ClanPlayFab.Instance.ClanDonateCard(clanID, titleEntityKey, count, new Action<ExecuteCloudScriptResult>(this.DonateCallBack));
		if (this.LoadingPopUp)
		{
			this.LoadingPopUp.SetActive(true);
		}
	}

	/// <summary>
	/// Keeps the loading popup up for at least _waitTime. For example, an answer after 0.4 seconds
	/// is applied 1.1 seconds later, and an answer after 2 seconds is applied at once.
	/// </summary>
	private void DonateCallBack(ExecuteCloudScriptResult obj)
	{
		float elapsed = Time.time - this.time;
		if (elapsed >= this._waitTime)
		{
			this.DonateResult(obj);
			return;
		}
		base.StartCoroutine(this.DelayDonateResult(obj, this._waitTime - elapsed));
	}

	private IEnumerator DelayDonateResult(ExecuteCloudScriptResult result, float delay)
	{
		yield return new WaitForSecondsRealtime(delay);
		this.DonateResult(result);
		yield break;
	}

	private void DonateResult(ExecuteCloudScriptResult obj)
	{
		if (this.LoadingPopUp)
		{
			this.LoadingPopUp.SetActive(false);
		}
		if (!(obj.FunctionResult is JsonObject))
		{
			return;
		}
		JsonObject jsonObject = (JsonObject)obj.FunctionResult;
		// A result without "errorcode" returns here, before the target is cleared and before the
		// limits are refreshed.
		if (!jsonObject.ContainsKey("errorcode"))
		{
			return;
		}
		ClanErrorResponds clanErrorResponds = ClanErrorResponds.ParseResponds(jsonObject["errorcode"]);
		ClanCardDonation clanCardDonation = null;
		CurrencyAmount currencyAmount = null;
		if (jsonObject.ContainsKey("donate") && jsonObject["donate"] != null)
		{
			clanCardDonation = JsonWrapper.DeserializeObject<ClanCardDonation>(jsonObject["donate"].ToString());
		}
		if (jsonObject.ContainsKey("reward") && jsonObject["reward"] is JsonObject)
		{
			currencyAmount = Currency.ParseCurrencyAmount((JsonObject)jsonObject["reward"]);
			// A reward worth zero is treated as no reward at all.
			if (currencyAmount.Value == 0L)
			{
				currencyAmount = null;
			}
		}
		switch (clanErrorResponds.Code)
		{
		// On success, the reward is credited and the donated cards are taken from the player's
		// collection as a negative count. The period total is updated, and the row is refreshed or
		// removed.
		case 0:
			if (currencyAmount != null)
			{
				Currency.Instance.AddCurrencyLocal(currencyAmount);
			}
			if (clanCardDonation != null)
			{
				if (jsonObject.ContainsKey("data") && jsonObject["data"] != null && jsonObject["data"] is JsonObject)
				{
					JsonObject data = (JsonObject)jsonObject["data"];
					if (data.ContainsKey("NumDonated"))
					{
						CardUtils.AddCards(CardIDUtils.ToEnum(clanCardDonation.CardID), -1 * Convert.ToInt32(data["NumDonated"]), true);
					}
					if (data.ContainsKey("NewPeriodDonated"))
					{
						GlobalData.ClanDefinition.Donated = Convert.ToInt32(data["NewPeriodDonated"]);
					}
				}
				this.UpdateDonation(clanCardDonation);
			}
			FirebaseManager.LogClanCardDonated();
			break;
		// These codes show a network error and resync the player's data from the server.
		case 104:
		case 105:
		case 111:
		case 113:
			if (this.ShowError)
			{
				this.ShowError.ShowErrorLog(this.ErrorNetwork.GetTranslation(), -1);
			}
			PlayfabManager.Instance.ResyncData();
			break;
		// Shows the limit message and removes the target user's row.
		case 110:
			if (this.ShowError)
			{
				this.ShowError.ShowErrorLog(this.ErrorLimit.GetTranslation(), -1);
			}
			this.RemoveEntryByUserID(this._donateTarget);
			break;
		// Shows the limit message and takes the server's period total, so the limits recomputed
		// below are correct.
		case 112:
			if (this.ShowError)
			{
				this.ShowError.ShowErrorLog(this.ErrorLimit.GetTranslation(), -1);
			}
			if (jsonObject.ContainsKey("data") && jsonObject["data"] != null && jsonObject["data"] is JsonObject)
			{
				JsonObject data = (JsonObject)jsonObject["data"];
				if (data.ContainsKey("NewPeriodDonated"))
				{
					GlobalData.ClanDefinition.Donated = Convert.ToInt32(data["NewPeriodDonated"]);
				}
			}
			break;
		}
		// Clears the target and recomputes the limits, which reflect any change to
		// ClanDefinition.Donated.
		this._donateTarget = string.Empty;
		this.UpdateLimits();
	}

	public Button RequestCards;

	public GameObject RequestRunnigTimer;

	public TextMeshProUGUI TimerText;

	public GameObject DonationEntryPrefab;

	public Transform ListParent;

	public GameObject LoadingPopUp;

	public Button CloseBtn;

	public ErrorShow ShowError;

	public I2TermSelector ErrorNetwork;

	public I2TermSelector ErrorClaimed;

	public I2TermSelector ErrorLimit;

	public MessageDisplay Message;

	[Header("Limits")]
	public ClanCardLimitsDisplay RequestLimits;

	public ClanCardLimitsDisplay DonationLimits;

	private readonly Signal<int> _onTimerChanged = new Signal<int>();

	private ClanData _clan;

	/// <summary>
	/// Rows shown in the list. Index i matches index i of _donationsData.
	/// </summary>
	private List<ClanCardDonationEntryDisplay> _donations;

	private List<ClanCardDonation> _donationsData;

	/// <summary>
	/// The user being donated to while a donation call is pending. Code 110 uses it to remove that
	/// user's row.
	/// </summary>
	private string _donateTarget = string.Empty;

	/// <summary>
	/// The Time.time when the last donation call started.
	/// </summary>
	private float time;

	/// <summary>
	/// The minimum number of seconds between sending a donation and applying its result.
	/// </summary>
	private float _waitTime = 1.5f;
}
