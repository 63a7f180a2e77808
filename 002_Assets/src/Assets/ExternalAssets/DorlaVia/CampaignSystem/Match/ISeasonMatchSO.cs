/*
 * Describes a campaign match record: its ID, unlock flag, star count, change callback and default
 * reset.
 */
using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Match
{
  public interface ISeasonMatchSO
  {
    string ID { get; set; }
    bool Unlocked { get; set; }
    int Stars { get; set; }
    Action<CampMatchSOChangeType> OnChangeEvent { get; set; }

    void WriteDefaults();
  }
}
