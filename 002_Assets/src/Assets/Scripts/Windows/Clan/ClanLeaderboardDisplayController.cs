/*
 * Shows a list of clan rows as children of this object and reuses row objects instead of
 * destroying them. In leaderboard mode AddClan keeps rows sorted by descending crowns: it inserts
 * each clan before the first row with fewer crowns and renumbers the rows behind it. Otherwise
 * rows are appended without a rank. HideEntries moves every visible row into a hidden pool, and
 * GetEntry takes rows from that pool before instantiating ClanEntryPrefab.
 */
using Assets.Scripts.Data.Multiplayer;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Windows.Clan
{
	public class ClanLeaderboardDisplayController : MonoBehaviour
	{
		public bool IsLeaderboard { get; internal set; }

		public GameObject ClanEntryPrefab;
		/// <summary>
		/// Visible rows in display order; in leaderboard mode index i holds rank i + 1.
		/// </summary>
		private List<ClanLeaderboardEntryDisplay> _entries = new List<ClanLeaderboardEntryDisplay>();
		private List<ClanLeaderboardEntryDisplay> _hiddenEntries = new List<ClanLeaderboardEntryDisplay>();

		public void DisplayClans(List<ClanSimpleData> clans)
		{
			foreach (ClanSimpleData clan in clans)
			{
				AddClan(clan);
			}
		}

		public void HideEntries()
		{
			for (int i = 0; i < _entries.Count; i++)
			{
				_entries[i].gameObject.SetActive(false);
			}

			// Swaps the two lists instead of allocating: the visible list absorbs the pool and
			// becomes the pool, and the old pool list, already copied, is cleared and reused as
			// the empty visible list.
			List<ClanLeaderboardEntryDisplay> tmpEntries = this._hiddenEntries;
			this._entries.AddRange(this._hiddenEntries);
			this._hiddenEntries = _entries;
			this._entries = tmpEntries;
			this._entries.Clear();
		}

		public void AddClan(ClanSimpleData clan)
		{
			if (!ClanEntryPrefab)
			{
				return;
			}

			if (this.IsLeaderboard)
			{
				bool isPlaced = false;
				for (int i = 0; i < _entries.Count; i++)
				{
					if (!isPlaced)
					{
						// Equal crowns do not trigger insertion, so a tie lands after the existing
						// rows. Example: rows with 50, 30 and 10 crowns and a new clan with 20
						// insert at index 2 as rank 3; the list grows, so the loop goes on to
						// renumber the old 10 row as rank 4.
						if (_entries[i].Data.Crowns < clan.Crowns)
						{
							ClanLeaderboardEntryDisplay newEntry = this.GetEntry();
							newEntry.DisplayData(clan, i + 1);
							this._entries.Insert(i, newEntry);
							newEntry.transform.SetSiblingIndex(i);
							isPlaced = true;
						}
					}
					else
					{
						this._entries[i].UpdatePosition(i + 1);
						this._entries[i].transform.SetSiblingIndex(i);
					}
				}

				if (!isPlaced)
				{
					ClanLeaderboardEntryDisplay newEntry = this.GetEntry();
					newEntry.DisplayData(clan, this._entries.Count + 1);
					this._entries.Add(newEntry);
				}
			}
			else
			{
				ClanLeaderboardEntryDisplay newEntry = this.GetEntry();
				newEntry.DisplayData(clan, -1);
				this._entries.Add(newEntry);
			}
		}

		private ClanLeaderboardEntryDisplay GetEntry()
		{
			ClanLeaderboardEntryDisplay entry;
			if (_hiddenEntries.Count > 0)
			{
				entry = this._hiddenEntries[this._hiddenEntries.Count - 1];
				entry.gameObject.SetActive(true);
				this._hiddenEntries.RemoveAt(this._hiddenEntries.Count - 1);
				entry.transform.SetAsLastSibling();
			}
			else
			{
				GameObject entryGameObject = Instantiate(this.ClanEntryPrefab, this.transform);
				entry = entryGameObject.GetComponent<ClanLeaderboardEntryDisplay>();
			}
			return entry;
		}

		public void ClearDisplay()
		{
			for (int i = 0; i < this._entries.Count; i++)
			{
				Destroy(this._entries[i].gameObject);
			}
			this._entries.Clear();
		}
	}
}
