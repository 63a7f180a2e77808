/*
 * Shows a live-ops requirement as localized text and can pulse to draw attention to it. Setup
 * stores the requirement and sets the success toggle. For rarity or race requirements it writes
 * the card count to PARAM1 and the translated name to PARAM2, then picks the matching term. Any
 * other requirement type keeps the previous term and parameters. AlertNotPassed starts a pulse
 * only when none is running.
 */
using Assets.Scripts.Core.Graphic;
using Assets.Scripts.Data.LiveOps;
using Assets.Scripts.Objects.LeveledCards;
using DG.Tweening;
using I2.Loc;
using DorlaVia.I2Utils;
using DorlaVia.Utils;
using UnityEngine;

public class LiveOpsRequirementDisplay : MonoBehaviour
{
  public Localize Localize;
  public LocalizationParamsManager LocalizationParamsManager;
  public I2TermSelector RaceTerm;
  public I2TermSelector RarityTerm;
  public ToggleAllDisplays ToggleDisplay;
  public ILiveOpsRequirement Requirement;
  private Sequence _runningSeq;
  public void Setup(ILiveOpsRequirement requirement, bool success)
    {
      this.Requirement = requirement;
      if(this.ToggleDisplay != null)
        this.ToggleDisplay.SetState(success);
      RarityRequirement rarityRequirement = requirement as RarityRequirement;
      if(rarityRequirement != null)
      {
        string numCards = rarityRequirement.NumCards.ToString();
        string rarityName = Singleton<LeveledCardPresets>.Instance.GetPlayerRarityTerm(rarityRequirement.Rarity).GetTranslation();
        this.LocalizationParamsManager.SetParameterValue("PARAM1", numCards, true);
        this.LocalizationParamsManager.SetParameterValue("PARAM2", rarityName, true);
        this.Localize.Term = this.RarityTerm.Term;
      }
      RaceRequirement raceRequirement = requirement as RaceRequirement;
      if(raceRequirement != null)
      {
        string numCards = raceRequirement.NumCards.ToString();
        string raceName = Singleton<LeveledCardPresets>.Instance.GetRaceData(raceRequirement.Race).Localization.GetTranslation();
        this.LocalizationParamsManager.SetParameterValue("PARAM1", numCards, true);
        this.LocalizationParamsManager.SetParameterValue("PARAM2", raceName, true);
        this.Localize.Term = this.RaceTerm.Term;
      }
    }
    public void AlertNotPassed(int numStarted)
    {
      if(this._runningSeq != null)
        return;
      this._runningSeq = this.AlertSequence(numStarted);
    }
    /// <summary>
    /// Scales from the current scale to 1.1 times it over 0.2 s and back, looped 5 times, for 2 s
    /// in total. The scale is read when the pulse starts. OnComplete clears _runningSeq so the next
    /// alert can start.
    /// </summary>
    private Sequence AlertSequence(int numStarted)
    {
      Vector3 localScale = this.transform.localScale;
      float stepDuration = 0.2f;
      return DOTween.Sequence().Append(this.transform.DOScale(1.1f * localScale, stepDuration).SetEase(Ease.InOutSine)).Append(this.transform.DOScale(localScale, stepDuration).SetEase(Ease.InOutSine)).SetLoops(5).OnComplete(() => this._runningSeq = null);
    }
}
