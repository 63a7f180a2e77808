/*
 * Shows a challenge's condition through the base display, plus a reward taken as a percentage of
 * basereward. Example: basereward 200 and reward 15 give 30, which Setup returns only on success
 * and otherwise returns 0.
 */
using Assets.Scripts.Data.LiveOps;
using Assets.Scripts.UI;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class LiveOpsChallengeDisplay : LiveOpsRequirementDisplay
{
  public Localize RewardLocalize;
  public LocalizationParamsManager RewardLocalizationParamsManager;
  public Image RewardType;
  public ValueDisplay Reward;
  public int Setup(LiveOpsChallenge challenge, int basereward, bool success)
    {
      this.Setup(challenge.Condition, success);
      float reward = challenge.GetReward();
      if(this.Reward != null)
        this.Reward.UpdateAmountText(Mathf.RoundToInt(basereward * (reward / 100f)));
      if(success)
        return Mathf.RoundToInt(basereward * (reward / 100f));
      return 0;
    }
}
