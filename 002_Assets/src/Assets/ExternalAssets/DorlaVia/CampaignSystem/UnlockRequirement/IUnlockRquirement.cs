/*
 * Contract for an unlock condition that links to and unlinks from a campaign manager and reports
 * enabled, unlocked and progress values.
 */
using System;
using UnityEngine;
namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement
{
  public interface IUnlockRquirement
  {
    bool IsEnabled { get; }

    void LinkToSourceObject(ACampaignsManager aCampaignsManager);

    void UnlinkFromSourceObject();

    bool Unlocked { get; }

    float Progress { get; }
  }
}
