/*
 * Shows another clan's details by its ID and lets the player join it or request to join.
 * PrepareToOpenWindow asks ClanPlayFab for the clan, and the reply is parsed into a ClanData. Once
 * that clan's members arrive, ClanComplete fills the name, badge, member count, trophies and
 * faction background, works out membership and picks which join control to show. Join and request
 * clicks share one response handler, which reloads the view for a joined clan, records a pending
 * application or shows a translated error. A failed load shows an error with a countdown that
 * closes the window.
 */
using UnityEngine;
using DorlaVia.View.Behaviour;
using DorlaVia.View.Window;
using DorlaVia.Utils;
using System.Collections;
using TMPro;
using System.Collections.Generic;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Playfab;
using UnityEngine.UI;
using DorlaVia.Server.Playfab;
using PlayFab.ClientModels;
using PlayFab.EntityModels;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Extensions;
using Assets.Scripts.Objects.LeveledCards;
using DorlaVia.I2Utils;
using PlayFab.Json;

public class OtherClanWindowController : WindowControllerExtended
{
	[Space(10)]
	public DaytimeLightingChange LightingChange;

	public ClanData Clan;

	public TextMeshProUGUI TextClanName;
	public TextMeshProUGUI TextMembersCount;
	public TextMeshProUGUI TextClanTrophies;
	public BadgeShow	   Badge;

	public GameObject 	   LoadingPopup;
	public Button		   ButtonClose;
	public Button		   ButtonInfo;

	public GameObject      WaitingResponds;

	public Button		   ButtonJoin;
	public Button		   ButtonRequestToJoin;

	public GameObject 	   InfoPanel;
	public GameObject 	   Buildings;
	public Image 		   BackGround;
	
	public GameObject      ErrorNotLoadClan;
	public ErrorShow	   ErrorShowHelper;
	public I2TermSelector  ErrorNetwork;
	public I2TermSelector  ErrorYouAreInClan;
	public I2TermSelector  ErrorTrophiesLimit;
	public I2TermSelector  ErrorClanFull;
	public TextMeshProUGUI Timer;

	/// <summary>
	/// Clan ID from the open context; SetButtons compares it with the player's pending
	/// applications.
	/// </summary>
	string clanID;

	/// <summary>
	/// Set by CheckMembership; true when the player owns the clan or appears in its member list.
	/// </summary>
	bool IsMember = false;

	/// <summary>
	/// Background prefab instance created under BackGround; it is destroyed before a replacement is
	/// made and when the window closes.
	/// </summary>
	GameObject _animatedBG;

	/// <summary>
	/// Only a string context is handled, taken as the clan ID; any other context leaves the window
	/// unchanged. Join controls stay hidden until the clan data arrives.
	/// </summary>
	public override void PrepareToOpenWindow(object context)
	{
		if(context is string)
		{
			// Retrieve clan
			ClanPlayFab.Instance.GetClan((string) context, ClanDataRetrieved);
			clanID = (string) context;
			DisableButtons();
		}
	}

	public override void OnShowView(BaseParentViewBehaviour parentView) 
	{
		base.OnShowView(parentView);

		// Content stays hidden behind the loading popup until ClanComplete calls HideLoadingPopup.
		DisplayLoadingPopup();

		if (ButtonClose)        ButtonClose.onClick.AddListener(OnCloseButtonClicked);
		if (ButtonInfo)         ButtonInfo.onClick.AddListener(OnInfoButtonClicked);
		if (ButtonJoin) 		ButtonJoin.onClick.AddListener(OnJoinButtonClicked);
		if (ButtonRequestToJoin)ButtonRequestToJoin.onClick.AddListener(OnRequestToJoinButtonClicked);

		ClanPlayFab.Instance.OnMemberAddToClan.AddListener(AddPlayerToClanResponse);
	}

	public override void OnHideView(BaseParentViewBehaviour parentView) 
	{
		base.OnHideView(parentView);

		if (ButtonClose)        ButtonClose.onClick.RemoveListener(OnCloseButtonClicked);
		if (ButtonInfo)         ButtonInfo.onClick.RemoveListener(OnInfoButtonClicked);
		if (ButtonJoin) 	  	ButtonJoin.onClick.RemoveListener(OnJoinButtonClicked);
		if (ButtonRequestToJoin)ButtonRequestToJoin.onClick.RemoveListener(OnRequestToJoinButtonClicked);

		if (ClanPlayFab.Instance)	ClanPlayFab.Instance.OnMemberAddToClan.RemoveListener(AddPlayerToClanResponse);
	}

	void ClanDataRetrieved(ExecuteCloudScriptResult result)
	{
		// A non-zero code means the clan could not be loaded: the loading popup is hidden and
		// ShowError(5) counts down before closing the window.
		ClanErrorResponds responds = ClanErrorResponds.ParseResponds(result.FunctionResult);
		if(responds.Code != 0)
		{
			if(LoadingPopup)
			{
				LoadingPopup.SetActive(false);
			}

			ShowError(5);
			return;
		}
			
		// The cloud script result is turned back into JSON text and read as a GetObjectsResponse.
		// Drawing waits for the members signal, because membership and the member count need the
		// member list.
		GetObjectsResponse objectResponds	= JsonWrapper.DeserializeObject<GetObjectsResponse>(result.FunctionResult.ToString());
		Clan 				= new ClanData();
		Clan.SetUpClanSettings(objectResponds.Objects);
		Clan.SignalGottenMembers.AddListener(ClanComplete);
	}

	/// <summary>
	/// Runs once members are known and again after the info window closes. It unsubscribes itself,
	/// so a later members signal does not redraw the window.
	/// </summary>
	void ClanComplete()
	{
		LightingChange.UpdateColors();
		DisplayLoadedClanData();
		CheckMembership();
		SetButtons();
		Clan.SignalGottenMembers.RemoveListener(ClanComplete);

		HideLoadingPopup();
	}
		
	void DisplayLoadedClanData()
	{
		if(TextClanName)		TextClanName.text 						= Clan.ClanName;

		if(Badge)
		{
			Badge.SetupFlagFromHash(Clan.FlagData);
			Badge.SetupFlag();
		}

		DisplayMembersCountText(TextMembersCount);

		if(TextClanTrophies)	TextClanTrophies.text 					= Clan.ClanCrowns.ToString();

		if(BackGround)
		{

			var raceData = Singleton<LeveledCardPresets>.Instance.GetRaceData(Clan.Faction);
		
			if (raceData != null && raceData.ClanBackgroundPrefab != null)
			{
				// Destroying the old instance first keeps repeated ClanComplete calls from
				// stacking backgrounds.
				if(_animatedBG != null)
				{
					Destroy(_animatedBG);
					_animatedBG = null;
				}

				_animatedBG 		= Instantiate(raceData.ClanBackgroundPrefab, BackGround.transform);
			}
			else
			{
				Debug.LogError("Not set backgroun for clan faction index: "+Clan.Faction);
			}
		}
	}

	void DisplayMembersCountText(TextMeshProUGUI text)
	{
		if(text && Clan.Members != null)
		{
			// Shown as current over maximum; for example, 12 members with a maximum of 50 gives
			// "12/50".
			text.text = Clan.Members.Count + "/" + Clan.MaxMembers;	
		}
	}

	void DisplayLoadingPopup()
	{
		if(LoadingPopup)		LoadingPopup.SetActive(true);
		if(ButtonInfo)			ButtonInfo.gameObject.SetActive(false);
		if(InfoPanel)			InfoPanel.SetActive(false);
		if(Buildings)			Buildings.SetActive(false);
	}

	void HideLoadingPopup()
	{
		if(LoadingPopup)		LoadingPopup.SetActive(false);
		if(ButtonInfo)			ButtonInfo.gameObject.SetActive(true);
		if(InfoPanel)			InfoPanel.SetActive(true);
		if(Buildings)			Buildings.SetActive(true);
	}

	void CheckMembership()
	{
		if(PlayfabManager.Instance.PlayfabId == Clan.Owner)
		{
			IsMember = true;
		}
		else // Check if player is a member.
		{
			// The owner is checked first; otherwise the player's PlayFab ID is searched for in the
			// member list, and no match sets IsMember to false.
			foreach(var member in Clan.Members)
			{
				if(member == PlayfabManager.Instance.PlayfabId)
				{
					IsMember = true;
					return;
				}
			}

			IsMember = false;
		}
	}
		
	/// <summary>
	/// Every control is hidden first, then at most one is shown. Nothing appears for a member, when
	/// the player's own clan data is missing, when the player is already in a clan, or when the
	/// clan's crown limit exceeds the player's crowns (for example, a limit of 400 against 350
	/// crowns).
	/// </summary>
	void SetButtons()
	{
		DisableButtons();

		// Check player results.
		if(!IsMember && ClanPlayFab.Instance.Clan != null && !ClanPlayFab.Instance.Clan.IsInClan && Clan.CrownLimit <= PlayfabManager.Instance.Crowns)
		{
			if(Clan.IsPrivate) // Is Private? Let's see if he sets a request to join.
			{
				// A private clan shows the request button unless an application for this clan ID
				// is already recorded, in which case the waiting indicator shows instead.
				if(ClanPlayFab.Instance.Clan.Applications == null || ClanPlayFab.Instance.Clan.Applications.FindIndex(app => app.Group.Id == clanID) == -1)
				{
					if(ButtonRequestToJoin)ButtonRequestToJoin.gameObject.SetActive(true);
				}
				else // Seems he sent an asking letter.
				{
					if(WaitingResponds)WaitingResponds.SetActive(true);
				}
			}
			else if(ButtonJoin)
			{
				ButtonJoin.gameObject.SetActive(true);
			}
		}
	}

	void DisableButtons()
	{
		if(WaitingResponds) WaitingResponds.SetActive(false);
		if(ButtonJoin) 	  	ButtonJoin.gameObject.SetActive(false);
		if(ButtonRequestToJoin) ButtonRequestToJoin.gameObject.SetActive(false);
	}

	void OnCloseButtonClicked()
	{
		CloseWindow();
	}

	/// <summary>
	/// Destroys the instantiated background before the base close handling runs.
	/// </summary>
	public override void OnWindowClosed(bool onPreload)
	{
		if(_animatedBG != null)
		{
			Destroy(_animatedBG);
			_animatedBG = null;
		}

		base.OnWindowClosed(onPreload);
	}

	void OnInfoButtonClicked()
	{
		ClanContexData data = new ClanContexData();
		data.Clan = Clan;
		data.OnlyShow = true;
		WindowManager.Instance.OpenWindowOnRoot(WindowID.ClanInfo, data, ClosedWindow, null);
	}

	/// <summary>
	/// Redraws the clan after the info window closes by reusing ClanComplete.
	/// </summary>
	void ClosedWindow (WindowReturnData windowReturnData)
	{
		ClanComplete();
	}

	void OnJoinButtonClicked()
	{
		ClanPlayFab.Instance.ApplyToClan(Clan.ClanID, ApplyClanRespons);
		// The button stays non-interactable until ApplyClanRespons restores it, so a second
		// request cannot be sent while one is pending.
		ButtonJoin.interactable = false;
	}

	void OnRequestToJoinButtonClicked()
	{
		ClanPlayFab.Instance.ApplyToClan(Clan.ClanID, ApplyClanRespons);
		ButtonRequestToJoin.interactable = false;
	}

	void ApplyClanRespons(ExecuteCloudScriptResult respons)
	{
		// A result that is not a JsonObject skips straight to re-enabling the buttons.
		var functionResult = respons.FunctionResult as PlayFab.Json.JsonObject;
		if (functionResult != null)
		{
			var result = ClanErrorResponds.ParseResponds(functionResult);

			// OK? Good.
			if(result.Code == 0)
			{
				// SetUpClan returning true is treated as the player now being in a clan. The
				// leaderboard is marked dirty, and the view is refreshed either by reloading the
				// friends screen or by reopening this window for the player's clan ID. The early
				// return skips the button reset, and the reopen path hides the buttons through
				// DisableButtons.
				if(ClanPlayFab.Instance.SetUpClan(respons))
				{
					Assets.Scripts.Data.GlobalData.ClanDefinition.clanLeaderBoard.SetDirty();

					if(Assets.Scripts.Core.Game.ScreenMgr.CurrentScreenID == Assets.Scripts.Core.View.Screen.ScreenIDs.FRIENDS_SCREEN)
					{	
						WindowManager.Instance.CloseAllWindows();
						Assets.Scripts.Core.Game.ScreenMgr.ChangeScreen(Assets.Scripts.Core.View.Screen.ScreenIDs.FRIENDS_SCREEN);
					}
					else
					{
						PrepareToOpenWindow(ClanPlayFab.Instance.Clan.ClanID);
					}
					return;
				}
				else
				{
					// Otherwise the reply is read as an application. When it targets this clan, it
					// is added to the player's local application list so that SetButtons shows the
					// waiting indicator.
					var applicationResult      = PlayFab.Json.JsonWrapper.DeserializeObject<ApplyToGroupResponse>(respons.FunctionResult.ToString());

					if(applicationResult.Group.Id == Clan.ClanID)
					{
						var application = new GroupApplication
						{
							Entity		= applicationResult.Entity,
							Expires		= applicationResult.Expires,
							Group		= applicationResult.Group
						};

						if(ClanPlayFab.Instance.Clan.Applications == null) ClanPlayFab.Instance.Clan.Applications = new List<GroupApplication>();

						ClanPlayFab.Instance.Clan.Applications.Add(application);
					}
				}
			}
			else // Something went wrong! and try to adverse why..
			{
				if(ErrorShowHelper == null)
					return;

				switch(result.Code)
				{
				case 108: // Network not availiable.
					ErrorShowHelper.ShowErrorLog(ErrorNetwork.GetTranslation());
					break;
				case 113: // Trophies not enough.
					ErrorShowHelper.ShowErrorLog(ErrorTrophiesLimit.GetTranslation());
					break;
				case 107: // Clan is full
					ErrorShowHelper.ShowErrorLog(ErrorClanFull.GetTranslation());
					break;
				case 102: // You are in clan, not joinable
					ErrorShowHelper.ShowErrorLog(ErrorYouAreInClan.GetTranslation());
					break;
				default:
					break;
				}
			}
		}

		// Both buttons become interactable again, and SetButtons recomputes which one, if any, is
		// visible.
		if(ButtonJoin) 	  	ButtonJoin.interactable = true;
		if(ButtonRequestToJoin) ButtonRequestToJoin.interactable = true;


		SetButtons();
	}

	/// <summary>
	/// A positive CloseTime shows the timer and starts a countdown that closes the window; zero or
	/// less only shows the error, with the timer hidden.
	/// </summary>
	void ShowError(int CloseTime)
	{
		if(ErrorNotLoadClan)
		{
			ErrorNotLoadClan.SetActive(true);
		}

		if(CloseTime > 0)
		{
			if(Timer)
				Timer.gameObject.SetActive(true);

			StartCoroutine(RunTimer(CloseTime));
		}
		else if(Timer)
		{
			Timer.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Steps every 0.2 seconds, showing the remaining time rounded to whole seconds, and closes the
	/// window once the time drops below zero. A value of 5 gives about five seconds, with the
	/// display counting down from 5.
	/// </summary>
	IEnumerator RunTimer(int secondsToShow)
	{
		float time = secondsToShow;
		while(time >= 0)
		{
			time-= 0.2f;

			if(Timer)
			{
				Timer.text = Mathf.Round(time).ToString();
			}

			yield return new WaitForSeconds(0.2f);
		}

		CloseWindow();
	}

	void AddPlayerToClanResponse(int result)
	{
		if(result == 0)
		{
		}
	}
}
