/*
 * Fills one clan row from ClanSimpleData and opens that clan's window when its button is clicked.
 * The click listener is added in OnEnable and removed in OnDisable, so rows that the display
 * controller pools by deactivating and reactivating never hold it twice.
 */
using Assets.Scripts.Data.Multiplayer;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Clan
{
	public class ClanLeaderboardEntryDisplay : MonoBehaviour
	{
		public TMPro.TextMeshProUGUI TextClanName;
		public BadgeShow Badge;
		public TMPro.TextMeshProUGUI TextMembersNubmers;
		public TMPro.TextMeshProUGUI TextCrownsNumber;
		public TMPro.TextMeshProUGUI TextPosition;
		public Image BgPosition;
		public GameObject Position;
		public GameObject Locked;
		public Button EntryButton;
		public Sprite[] Medails;

		public ClanSimpleData Data;

		private void OnEnable()
		{
			if (this.EntryButton)
			{
				this.EntryButton.onClick.AddListener(OpenClan);
			}
		}

		private void OnDisable()
		{
			if (this.EntryButton)
			{
				this.EntryButton.onClick.RemoveListener(OpenClan);
			}
		}

		/// <summary>
		/// A null clan returns early and leaves the previous Data and texts in place; Data is what
		/// the display controller compares crowns against when sorting.
		/// </summary>
		public void DisplayData(ClanSimpleData clanData, int position)
		{
			if (clanData == null)
			{
				return;
			}
			this.Data = clanData;

			if (this.TextClanName)
			{
				this.TextClanName.text = clanData.ClanName;
			}
			if (this.Badge)
			{
				this.Badge.SetupFlagFromHash(clanData.ClanFlag);
			}

            if (this.TextMembersNubmers)
			{
				TextMembersNubmers.text = $"{clanData.Members}/{clanData.ClanMaxMembers}";
			}
			this.UpdatePosition(position);

			if (this.TextCrownsNumber)
			{
				TextCrownsNumber.text = clanData.Crowns.ToString();
			}
			if (this.Locked)
			{
				this.Locked.SetActive(clanData.Private);
			}
		}

		/// <summary>
		/// A value of -1 means no rank and hides Position. For a rank within the medal array, the
		/// sprite at pos - 1 is shown, so rank 2 uses Medails[1]; ranks past the array's length
		/// hide the background.
		/// </summary>
		public void UpdatePosition(int pos)
		{
			if (this.Position)
			{
				this.Position.SetActive(pos != -1);
			}
			if (pos != -1)
			{
				if (this.TextPosition)
				{
					this.TextPosition.text = pos.ToString();
				}

				if (this.BgPosition)
				{
					if (Medails != null && pos - 1 < Medails.Length)
					{
						this.BgPosition.gameObject.SetActive(true);
						this.BgPosition.sprite = Medails[pos - 1];
					}
					else
					{
						this.BgPosition.gameObject.SetActive(false);
					}
				}
			}
		}

		private void OpenClan()
		{
			WindowManager.Instance.OpenWindowOnRoot(WindowID.OtherClan, this.Data.ClanID);
		}
	}
}
