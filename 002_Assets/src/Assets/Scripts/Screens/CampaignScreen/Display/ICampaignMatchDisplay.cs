/*
 * View contract for one campaign match: one flag per star, the locked state and the latest-match
 * state.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Assets.Scripts.Screens.CampaignScreen.Display
{
  public interface ICampaignMatchDisplay
  {
    void SetStars(List<bool> stars);

    void SetLockedState(bool locked);

    void SetLatestState(bool latest);
  }
}
