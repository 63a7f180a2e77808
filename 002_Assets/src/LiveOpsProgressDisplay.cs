/*
 * Shows live-ops point progress after a mission. UpdateProgression reads the mission's progress
 * update from LiveOpsManager and stores the new total there at once. It then starts
 * AnimateProgress, which counts up the base and bonus rewards through AnimatePoints before writing
 * the final total. The progress button, shown only after a win, opens the LiveOpsProgress window,
 * and its callback refreshes the unclaimed-reward glow and alert. The button listener is added on
 * show and removed on hide.
 */
using System.Collections;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Data.LiveOps;
using Assets.Scripts.Objects;
using Assets.Scripts.Screens.LiveOps;
using DorlaVia.Utils;
using DorlaVia.View.Behaviour;
using DorlaVia.View.Window;
using DorlaVia.View.Window.Behaviour;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LiveOpsProgressDisplay : AWindowBehaviour
{
	[Header("Progress")]
	public TextMeshProUGUI ProgressPoints;

	public TextMeshProUGUI ProgressBonusPoints;

	public TextMeshProUGUI ProgressPointsAmount;

	public GameObject NormalGO;

	public GameObject BonusGO;

	public GameObject NormalImageGO;

	public GameObject BonusImageGO;

	public GameObject ProgressionAlert;

	public GameObject ProgressBtnGlow;

	public GameObject DefeatGO;

	public GameObject RewardsGO;

	/// <summary>
	/// Used as the duration in seconds of each count-up in AnimatePoints, so larger values run
	/// slower.
	/// </summary>
	public float ProgressBarAnimSpeed = 3f;

	public Button ProgressButton;

	public PointsChunksManager ChunkManager;

	private Coroutine _ptsCoroutine;

	private Coroutine _ptsCoroutineBonus;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public override void OnShowView(BaseParentViewBehaviour viewBehaviour)
	{
		base.OnShowView(viewBehaviour);
		if ((bool)(Object)ProgressButton)
		{
			((UnityEvent)ProgressButton.onClick).AddListener(new UnityAction(OnProgressClicked));
		}
	}

	public override void OnHideView(BaseParentViewBehaviour viewBehaviour)
	{
		base.OnHideView(viewBehaviour);
		if ((bool)(Object)ProgressButton)
		{
			((UnityEvent)ProgressButton.onClick).RemoveListener(new UnityAction(OnProgressClicked));
		}
	}

	/// <summary>
	/// Example: PointsBefore 100, MissionBaseReward 20 and TotalChallengeReward 5 set LiveOpsPoints
	/// to 125 at once, while the amount text starts at 100 and becomes 125 only after the
	/// animation. On defeat no points change and the defeat object shows instead of the rewards.
	/// </summary>
	public void UpdateProgression(bool won)
	{
		BonusGO.SetActive(false);
		RewardsGO.SetActive(won);
		DefeatGO.SetActive(!won);
		if (won)
		{
			LiveOpsProgressUpdate progressUpdate = Singleton<LiveOpsManager>.Instance.MissionResultData.ProgressUpdate;
			Singleton<LiveOpsManager>.Instance.LiveOpsPoints = progressUpdate.PointsBefore + progressUpdate.MissionBaseReward + progressUpdate.TotalChallengeReward;
			((TMP_Text)ProgressPointsAmount).text = progressUpdate.PointsBefore.ToString();
			((MonoBehaviour)this).StartCoroutine(AnimateProgress(progressUpdate));
		}
		ProgressBtnGlow.SetActive(Singleton<LiveOpsManager>.Instance.IsAnyRewardUnclaimed());
		ProgressionAlert.SetActive(Singleton<LiveOpsManager>.Instance.IsAnyRewardUnclaimed());
		((Component)ProgressButton).gameObject.SetActive(won);
	}

	private void OnProgressClicked()
	{
		WindowMgr.OpenWindowOnRoot(WindowID.LiveOpsProgress, null, ProgressCallback, null);
	}

	/// <summary>
	/// Recomputes the glow and alert once the LiveOpsProgress window returns.
	/// </summary>
	private void ProgressCallback(WindowReturnData data)
	{
		ProgressBtnGlow.SetActive(Singleton<LiveOpsManager>.Instance.IsAnyRewardUnclaimed());
		ProgressionAlert.SetActive(Singleton<LiveOpsManager>.Instance.IsAnyRewardUnclaimed());
	}

	private IEnumerator AnimateProgress(LiveOpsProgressUpdate progress)
	{
		// Half-second pause before the count-up starts.
		yield return new WaitForSeconds(0.5f);
		float animTime = ProgressBarAnimSpeed;
		NormalGO.SetActive(true);
		_ptsCoroutine = ((MonoBehaviour)this).StartCoroutine(AnimatePoints(ProgressPoints, 0, progress.MissionBaseReward, animTime));
		ChunkManager.PlayerLiveOpsPtsChanged(10, ((Component)ProgressPoints).gameObject.transform.position);
		// The bonus row appears only when TotalChallengeReward is positive; with zero it stays
		// hidden and only the base count-up runs.
		if (progress.TotalChallengeReward > 0)
		{
			BonusGO.SetActive(true);
			_ptsCoroutineBonus = ((MonoBehaviour)this).StartCoroutine(AnimatePoints(ProgressBonusPoints, 0, progress.TotalChallengeReward, animTime));
			ChunkManager.PlayerLiveOpsPtsChanged(10, BonusImageGO.transform.position);
		}
		else
		{
			BonusGO.SetActive(false);
		}
		while (_ptsCoroutine != null && _ptsCoroutineBonus != null)
		{
			yield return null;
		}
		// After this wait the amount text shows the same sum that UpdateProgression stored in
		// LiveOpsManager.
		yield return new WaitForSeconds(0.2f);
		((TMP_Text)ProgressPointsAmount).text = (progress.PointsBefore + progress.MissionBaseReward + progress.TotalChallengeReward).ToString();
	}

	/// <summary>
	/// Counts linearly from startingPoints to targetPoints over durationInSeconds using unscaled
	/// time, so it also advances while Time.timeScale is 0. Example: target 20 over 3 s shows 10
	/// after 1.5 s, and the last step replaces the number with "+20".
	/// </summary>
	private IEnumerator AnimatePoints(TextMeshProUGUI textField, int startingPoints, int targetPoints, float durationInSeconds)
	{
		float progress = 0f;
		while (progress < 1f)
		{
			((TMP_Text)textField).text = Mathf.RoundToInt(Mathf.Lerp(startingPoints, targetPoints, progress)).ToString();
			yield return null;
			progress += Time.unscaledDeltaTime / durationInSeconds;
		}
		((TMP_Text)textField).text = "+" + targetPoints;
		_ptsCoroutine = null;
	}
}
