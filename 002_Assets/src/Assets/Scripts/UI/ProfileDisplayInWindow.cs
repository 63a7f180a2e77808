/*
 * Shows the player's name, level, level progress and clan in a window, kept current through
 * PlayfabManager signals while the view is shown. AddXP adds experience and plays a fly-in effect,
 * then AddinProgressAnimation fills the bar once for each level gained before easing to the new
 * progress. Each full bar pauses on a level-up window until it closes. While _xpAnimationRunning
 * is set, the signal handlers leave the bar and the level label alone, so that the animation is
 * not overwritten mid-way.
 */
using System.Collections;
using Assets.Scripts.Core.Dough.View;
using Assets.Scripts.Playfab;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Behaviour;
using DorlaVia.View.Window;
using DorlaVia.View.Window.Behaviour;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
	public class ProfileDisplayInWindow : AWindowBehaviour
	{
		[Space(10f)]
		public TextMeshProUGUI NameText;

		public TextMeshProUGUI LevelNumber;

		public Image ProgressFill;

		public Image ProgressFillAdditional;

		public GameObject XPFly;

		public BadgeShow Badge;

		public TextMeshProUGUI ClanName;

		/// <summary>
		/// Set by AddXP and cleared at the end of AddinProgressAnimation. While it is set,
		/// UpdateProgress and UpdateLevel do nothing.
		/// </summary>
		private bool _xpAnimationRunning;

		/// <summary>
		/// Prevents registering the three listeners twice, and removing listeners that were never
		/// added.
		/// </summary>
		private bool _bListenerRegistered;

		/// <summary>
		/// Level before XP was added. AddinProgressAnimation subtracts it from the current level to
		/// count the full bars to play.
		/// </summary>
		private int _levelBeforeAnim;

		private float _progressBeforeAnim;

		/// <summary>
		/// True while a level-up window opened by CheckLevelUp is open; the animation loop waits on
		/// it.
		/// </summary>
		private bool _openedLevelUp;

		public override void OnShowView(BaseParentViewBehaviour viewBehaviour)
		{
			base.OnShowView(viewBehaviour);
			UpdateAll();
			Subscribe();
		}

		public override void OnHideView(BaseParentViewBehaviour viewBehaviour)
		{
			base.OnHideView(viewBehaviour);
			Unsubscribe();
		}

		private void Subscribe()
		{
			if (!_bListenerRegistered)
			{
				_bListenerRegistered = true;
				Singleton<PlayfabManager>.Instance.SignalOnPlayerInfoLoaded.AddListener(UpdateName);
				Singleton<PlayfabManager>.Instance.Player.SignalOnLevelChanged.AddListener(UpdateLevel);
				Singleton<PlayfabManager>.Instance.Player.SignalOnXPChanged.AddListener(UpdateProgress);
			}
		}

		private void Unsubscribe()
		{
			if (_bListenerRegistered)
			{
				_bListenerRegistered = false;
				if (Singleton<PlayfabManager>.Instance != null)
				{
					Singleton<PlayfabManager>.Instance.SignalOnPlayerInfoLoaded.RemoveListener(UpdateName);
					Singleton<PlayfabManager>.Instance.Player.SignalOnLevelChanged.RemoveListener(UpdateLevel);
					Singleton<PlayfabManager>.Instance.Player.SignalOnXPChanged.RemoveListener(UpdateProgress);
				}
			}
		}

		private void UpdateAll()
		{
			UpdateName();
			UpdateProgress();
			UpdateLevel();
			UpdateClan();
		}

		private void UpdateClan()
		{
			// Without a clan, or with an empty ClanID, the badge gets -1 and the clan label is
			// hidden.
			int flagData = -1;
			string text = string.Empty;
			if (ClanPlayFab.Instance.Clan != null && ClanPlayFab.Instance.Clan.ClanID != string.Empty)
			{
				flagData = ClanPlayFab.Instance.Clan.FlagData;
				text = ClanPlayFab.Instance.Clan.ClanName;
			}
			if ((bool)Badge)
			{
				Badge.SetupFlagFromHash(flagData);
			}
			if ((bool)ClanName)
			{
				if (text != string.Empty)
				{
					ClanName.gameObject.SetActive(value: true);
					ClanName.text = text;
				}
				else
				{
					ClanName.gameObject.SetActive(value: false);
				}
			}
		}

		/// <summary>
		/// The argument is ignored. The default value lets this method serve both as the XP signal
		/// listener and as a direct call.
		/// </summary>
		private void UpdateProgress(int obj = -1)
		{
			if ((bool)ProgressFill && !_xpAnimationRunning)
			{
				ProgressFill.fillAmount = Singleton<PlayfabManager>.Instance.Player.GetProgressInLevel();
			}
		}

		private void UpdateLevel()
		{
			if (!_xpAnimationRunning && (bool)LevelNumber)
			{
				LevelNumber.text = Singleton<PlayfabManager>.Instance.Player.Level.ToString();
			}
		}

		private void CheckLevelUp()
		{
			// -1 means there is no level to announce.
			int levelToAnnounce = Singleton<PlayfabManager>.Instance.Player.FirstUnsubscribeLevel();
			if (levelToAnnounce != -1)
			{
				Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.PlayerLevelUp, levelToAnnounce, OnCloseLevelUp);
				_openedLevelUp = true;
			}
		}

		private void OnCloseLevelUp(WindowReturnData windowReturnData)
		{
			_openedLevelUp = false;
		}

		/// <summary>
		/// Overload matching the level signal's int argument.
		/// </summary>
		private void UpdateLevel(int obj)
		{
			UpdateLevel();
		}

		private void UpdateName()
		{
			if ((bool)NameText)
			{
				NameText.text = Singleton<PlayfabManager>.Instance.PlayerName;
			}
		}

		/// <summary>
		/// All three branches record the level, add the XP and set the running flag, then reach
		/// FinishedAnimationXP. With a usable fly prefab that happens through the animation's
		/// callback; otherwise it happens immediately.
		/// </summary>
		public void AddXP(int amount, Vector3 startPosition)
		{
			if ((bool)XPFly)
			{
				GameObject obj = Object.Instantiate(XPFly, Singleton<WindowManager>.Instance.TopUI);
				XPFlyAnimation component = obj.GetComponent<XPFlyAnimation>();
				if ((bool)component)
				{
					_xpAnimationRunning = true;
					component.Initialize(amount, startPosition, LevelNumber.GetComponent<RectTransform>().position, FinishedAnimationXP);
					_levelBeforeAnim = Singleton<PlayfabManager>.Instance.Player.Level;
					Singleton<PlayfabManager>.Instance.Player.XP += amount;
					component.transform.SetAsLastSibling();
					component.transform.localPosition = Vector3.zero;
					_progressBeforeAnim = ProgressFill.fillAmount;
				}
				else
				{
					Object.Destroy(obj.gameObject);
					_xpAnimationRunning = true;
					_levelBeforeAnim = Singleton<PlayfabManager>.Instance.Player.Level;
					Singleton<PlayfabManager>.Instance.Player.XP += amount;
					FinishedAnimationXP();
				}
			}
			else
			{
				_xpAnimationRunning = true;
				_levelBeforeAnim = Singleton<PlayfabManager>.Instance.Player.Level;
				Singleton<PlayfabManager>.Instance.Player.XP += amount;
				FinishedAnimationXP();
			}
		}

		private void FinishedAnimationXP()
		{
			StartCoroutine(AddinProgressAnimation());
		}

		/// <summary>
		/// Example: level 4 at 0.6 progress rises to level 6 at 0.3. That gives levelsGained 2. The
		/// bar fills 0.6→1, the level-up window is awaited, the bar resets and the label shows 5.
		/// It then fills 0→1 and the label shows 6. Finally it eases 0→0.3. Each tween runs for
		/// about one second of scaled time.
		/// </summary>
		private IEnumerator AddinProgressAnimation()
		{
			int levelsGained = Singleton<PlayfabManager>.Instance.Player.Level - _levelBeforeAnim;
			float actualprogress = Singleton<PlayfabManager>.Instance.Player.GetProgressInLevel();
			float t = 0f;
			if ((bool)ProgressFillAdditional)
			{
				ProgressFillAdditional.gameObject.SetActive(value: true);
			}
			while (levelsGained > 0)
			{
				// The additional fill previews the target: full during each level bar, then the
				// final progress.
				if ((bool)ProgressFillAdditional)
				{
					ProgressFillAdditional.fillAmount = 1f;
				}
				float before = ProgressFill.fillAmount;
				t = 0f;
				while (t <= 1f)
				{
					t += Time.deltaTime;
					ProgressFill.fillAmount = Mathf.Lerp(before, 1f, t);
					yield return null;
				}
				CheckLevelUp();
				while (_openedLevelUp)
				{
					yield return null;
				}
				ProgressFill.fillAmount = 0f;
				levelsGained--;
				LevelNumber.text = (Singleton<PlayfabManager>.Instance.Player.Level - levelsGained).ToString();
			}
			if ((bool)ProgressFillAdditional)
			{
				ProgressFillAdditional.fillAmount = actualprogress;
			}
			float before2 = ProgressFill.fillAmount;
			t = 0f;
			while (t <= 1f)
			{
				t += Time.deltaTime;
				ProgressFill.fillAmount = Mathf.Lerp(before2, actualprogress, t);
				yield return null;
			}
			if ((bool)ProgressFillAdditional)
			{
				ProgressFillAdditional.gameObject.SetActive(value: false);
			}
			// Clears the flag before refreshing, so the real values are written, and then checks
			// again for any level still to announce.
			_xpAnimationRunning = false;
			UpdateProgress();
			UpdateLevel();
			CheckLevelUp();
		}
	}
}
