/*
 * Builds the clan member list from a pool of row objects that is reused across calls. Rows are
 * created only when there are more members than rows, and leftover rows are hidden. While each row
 * is filled, the member's crowns are added up. If that sum differs from the clan's recorded crowns
 * by more than 1000, the mismatch is logged and the server is asked to set the clan statistic to
 * the sum. Removing a member raises SignalRemoveClan with the player id and throws away the whole
 * pool.
 */
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Playfab;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab.ClientModels;
using strange.extensions.signal.impl;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Windows.Clan
{
	public class ClanMembersDisplayController : MonoBehaviour
	{
		public Signal<string> SignalRemoveClan => this._signalRemoveClan;

		public GameObject MemberEntryPrefab;
		/// <summary>
		/// Reset at the start of DisplayMembers and added to by DisplayMember for each member.
		/// </summary>
		public int MembersSums;
		private Signal<string> _signalRemoveClan = new Signal<string>();
		private List<ClanMemberEntryDisplay> Entries = new List<ClanMemberEntryDisplay>();

		public void DisplayMembers(ClanData clan)
		{
			MembersSums = 0;
			int i = 0;
			// The index carries over into the second loop. With 5 pooled rows and 3 members, rows
			// 0 to 2 are reused and rows 3 and 4 are hidden.
			for (; i < clan.MembersInfo.Count; i++)
			{
				PlayerProfileModel member = clan.MembersInfo[i];
				ClanMemberEntryDisplay display;
				if (Entries.Count > i)
				{
					display = Entries[i];
					display.gameObject.SetActive(true);
				}
				else
				{
					GameObject newEntry = Instantiate(MemberEntryPrefab, base.transform);
					display = newEntry.GetComponent<ClanMemberEntryDisplay>();
					Entries.Add(display);
				}
				DisplayMember(display, clan, member);
			}
			for (; i < Entries.Count; i++)
			{
				Entries[i].gameObject.SetActive(false);
			}
			// Example: recorded crowns 12000 and summed 10500 gives a gap of 1500, so a fix is
			// sent with 10500. A gap of exactly 1000 is tolerated.
			if (Mathf.Abs(MembersSums - clan.ClanCrowns) > 1000)
			{
				Debug.LogError("Clan Error. In clan " + clan.ClanName + " have " + clan.ClanCrowns + " but sum  is " + MembersSums);
				ClanPlayFab.Instance.FixClanStatistics(clan.Owner, MembersSums);
			}
		}
		
		public void HideDisplays()
		{
			if (Entries == null)
			{
				return;
			}
			for (int i = 0; i < Entries.Count; i++)
			{
				Entries[i].gameObject.SetActive(false);
			}
		}
		private void DisplayMember(ClanMemberEntryDisplay entryDisplay, ClanData clan, PlayerProfileModel member)
		{
			// Controls appear only when the local player owns the clan, and never on the owner's
			// own row.
			bool showControl = clan.Owner == Singleton<PlayfabManager>.Instance.PlayfabId && member.PlayerId != Singleton<PlayfabManager>.Instance.PlayfabId;
			bool IsLeader = clan.Owner == member.PlayerId;
			if (entryDisplay)
			{
				entryDisplay.Parent = this;
				// The position is 1-based, taken from the member's index in MembersInfo.
				entryDisplay.SetData(member, clan.MembersInfo.IndexOf(member) + 1, IsLeader, showControl);
				// When several MPPoints entries exist, the one with the highest Version counts
				// toward the sum. Starting at -1 lets any version of 0 or more win, and a member
				// with none adds 0.
				List<StatisticModel> StatisticsCrowns = member.Statistics.FindAll((StatisticModel x) => x.Name == "MPPoints");
				int Amount = 0;
				int CurrentVersion = -1;
				if (StatisticsCrowns != null)
				{
					for (int j = 0; j < StatisticsCrowns.Count; j++)
					{
						if (StatisticsCrowns[j].Version > CurrentVersion)
						{
							CurrentVersion = StatisticsCrowns[j].Version;
							Amount = StatisticsCrowns[j].Value;
						}
					}
				}
				MembersSums += Amount;
			}
		}

		/// <summary>
		/// Every row is destroyed, not just the removed member's, so the next DisplayMembers call
		/// builds the pool again from the prefab.
		/// </summary>
		public void RemoveClanMember(string ID)
		{
			this._signalRemoveClan.Dispatch(ID);
			foreach(var Entry in Entries)
            {
				Destroy(Entry.gameObject);
            }
			Entries.Clear();
		}
	}
}
