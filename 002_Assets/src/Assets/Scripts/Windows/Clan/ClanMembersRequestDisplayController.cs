/*
 * Shows one page of pending join applications. CheckLoadedUsers collects the ids on the page whose
 * profiles are not cached yet, requests them and shows a loading popup. Each response is cached,
 * and once the expected count has arrived DisplayUsers rebuilds the rows. If every profile on the
 * page is already cached, the rows are rebuilt at once. DisplayRequests must run first, because it
 * stores the clan that the other methods read. Rows call back to remove applications, mark the
 * clan dirty on accept, and show an error text that hides after 10 seconds.
 */
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Playfab;
using I2.Loc;
using PlayFab.ClientModels;
using PlayFab.EntityModels;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Windows.Clan
{
	public class ClanMembersRequestDisplayController : MonoBehaviour
	{
		public GameObject RequestEntryPrefab;
		public GameObject LoadingPopUp;
		public Localize ErrorText;
		/// <summary>
		/// The page size, which is the number of application rows built at one time.
		/// </summary>
		public int ShowApllications = 6;
		private ClanData _clan;
		private int _showStartIndex = 0;
		private int _numToLoad = 0;
		/// <summary>
		/// The profile cache keeps its entries across pages and calls, so revisiting a page loads
		/// nothing new.
		/// </summary>
		private List<PlayerProfileModel> _loadedUsers = new List<PlayerProfileModel>();
		private PlayerProfileViewConstraints _profileConstraints = new PlayerProfileViewConstraints
		{
			ShowDisplayName = true,
			ShowLocations = true,
			ShowStatistics = true
		};

		public void DisplayRequests(ClanData clan)
		{
			_clan = clan;
			CheckLoadedUsers();
		}
		public void CheckLoadedUsers(int startIndex = 0)
		{
			// With no application list, nothing is loaded or rebuilt, and any rows already shown
			// stay in place.
			if (_clan.Applications == null)
			{
				return;
			}
			List<string> userIDsToLoad = new List<string>();
			this._showStartIndex = startIndex;
			// The page runs from startIndex to startIndex plus the page size, capped at the list
			// length. With a start of 6, a page size of 6 and 10 applications, indices 6 to 9 are
			// shown.
			for (int i = this._showStartIndex; i < Mathf.Min(this._showStartIndex + ShowApllications, _clan.Applications.Count); i++)
			{
				string id = ClanData.GetPlayfabIDFromLineage(_clan.Applications[i].Entity);
				int findIndex = _loadedUsers.FindIndex((PlayerProfileModel x) => x.PlayerId == id);
				if (findIndex == -1)
				{
					userIDsToLoad.Add(id);
				}
			}
			if (userIDsToLoad.Count > 0)
			{
				ClanPlayFab.Instance.GetUsersProfiles(userIDsToLoad.ToArray(), _profileConstraints, LoadedUser, 1.4f);
				// Each profile response decrements this counter in LoadedUser.
				_numToLoad = userIDsToLoad.Count;
				if (LoadingPopUp)
				{
					LoadingPopUp.SetActive(true);
				}
			}
			else
			{
				DisplayUsers();
			}
		}
		private void DisplayUsers()
		{
			if (LoadingPopUp)
			{
				LoadingPopUp.SetActive(false);
			}
			// Existing request rows are removed before the current page's rows are instantiated.
			foreach (Transform child in base.transform)
			{
				if (child.GetComponent<ClanMemberRequestEntryDisplay>())
				{
					Destroy(child.gameObject);
				}
			}
			// Uses the same page bounds as CheckLoadedUsers, so every id here was either cached or
			// just requested.
			for (int i = _showStartIndex; i < Mathf.Min(_showStartIndex + ShowApllications, _clan.Applications.Count); i++)
			{
				GameObject newEntry = Instantiate(RequestEntryPrefab, base.transform);
				ClanMemberRequestEntryDisplay display = newEntry.GetComponent<ClanMemberRequestEntryDisplay>();
				if (display)
				{
					string id = ClanData.GetPlayfabIDFromLineage(_clan.Applications[i].Entity);
					PlayerProfileModel player = _loadedUsers.Find((PlayerProfileModel x) => x.PlayerId == id);
					display.SetData(player, _clan.Applications[i], this);
				}
			}
		}
		private void LoadedUser(GetPlayerProfileResult result)
		{
			// The rows are built only when the last expected profile arrives. Because the check is
			// <= 0, an extra response just triggers another rebuild.
			_loadedUsers.Add(result.PlayerProfile);
			_numToLoad--;
			if (_numToLoad <= 0)
			{
				DisplayUsers();
			}
		}
		
		internal void RemoveApplications(GroupApplication application)
		{
			// Only the list changes; no rows are rebuilt, since the calling row destroys itself.
			_clan.Applications.Remove(application);
		}
		internal void ShowError(int code)
		{
			if (ErrorText)
			{
				ErrorText.gameObject.SetActive(true);
				// Codes other than 102 and 107 show the text with whatever term it already had.
				switch (code)
				{
					case 102:
						ErrorText.SetTerm("Error/IsOtherClanMember");
						break;
					case 107:
						ErrorText.SetTerm("Error/ClanIsFull");
						break;
				}
				// Each error schedules its own hide, so an earlier schedule can hide a later error
				// before that error's 10 seconds are up.
				Invoke("HideError", 10f);
			}
		}
		private void HideError()
		{
			if (ErrorText)
			{
				ErrorText.gameObject.SetActive(false);
			}
		}

		internal void AcceptApplications(GroupApplication application, PlayerProfileModel player)
        {
			RemoveApplications(application);
			// Marks the clan data as dirty after removing the accepted application.
			_clan.Dirty = true;
        }
    }
}
