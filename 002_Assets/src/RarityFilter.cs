/*
 * Filters cards by rarity using five items. Clicking an item makes its rarity the only active one
 * and dispatches _update, while the default clears the selection so every card passes. SetupFilter
 * activates the items for rarities found in the manager's FilteredData, and ResetFilter
 * deactivates all five. OnEnable and OnDisable add and remove the button listeners.
 */
using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.Events;

public class RarityFilter : FilterBase
{
  /// <summary>
  /// Clearing first keeps at most one rarity active. Example: clicking Rare after Epic leaves only
  /// Rare.
  /// </summary>
  private void RarityClicked(PlayerRarityTag rarity, FilterItem clickedFilter)
    {
      _activeFilters.Clear();
      if(!_activeFilters.Contains(rarity))
        _activeFilters.Add(rarity);
      UpdateDisplay(clickedFilter);
      _update.Dispatch(this);
    }
    public override void DefaultClicked()
    {
      base.DefaultClicked();
      _activeFilters.Clear();
      UpdateDisplay(DefaultFilterItem);
      _update.Dispatch(this);
    }
    /// <summary>
    /// With no active rarity every card passes; otherwise the card's rarity from LeveledCardPresets
    /// must be the active one.
    /// </summary>
    public override bool CanShowCard(CardID card)
    {
      if(_activeFilters.Count == 0)
        return true;
      CardDefinition cardDefinition = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(card);
      return _activeFilters.Contains(cardDefinition.Rarity);
    }
    public override void ResetFilter()
    {
      Common.Deactivate();
      Rare.Deactivate();
      Epic.Deactivate();
      Legendary.Deactivate();
      Heroic.Deactivate();
    }
    /// <summary>
    /// Each card in FilteredData activates the item for its rarity. The Hero tag maps to the Heroic
    /// item, and any rarity outside the five cases activates nothing.
    /// </summary>
    public override void SetupFilter()
    {
      base.SetupFilter();
      _manager.FilteredData.ForEach(item =>
      {
        switch(Singleton<LeveledCardPresets>.Instance.GetCardDefinition(item).Rarity)
        {
          case PlayerRarityTag.Common:
            Common.Activate();
            break;
          case PlayerRarityTag.Rare:
            Rare.Activate();
            break;
          case PlayerRarityTag.Epic:
            Epic.Activate();
            break;
          case PlayerRarityTag.Legendary:
            Legendary.Activate();
            break;
          case PlayerRarityTag.Hero:
            Heroic.Activate();
            break;
        }
      });
    }
    public override void SelectorClicked()
    {
      base.SelectorClicked();
    }
    /// <summary>
    /// The click delegates are built once and kept in fields, so OnDisable passes RemoveListener
    /// the same instances that were added. Items without a Button are skipped.
    /// </summary>
    public override void OnEnable()
    {
      base.OnEnable();
      if(_commonClicked == null)
      {
        _commonClicked = () => RarityClicked(PlayerRarityTag.Common, Common);
        _rareClicked = () => RarityClicked(PlayerRarityTag.Rare, Rare);
        _epicClicked = () => RarityClicked(PlayerRarityTag.Epic, Epic);
        _legendaryClicked = () => RarityClicked(PlayerRarityTag.Legendary, Legendary);
        _heroicClicked = () => RarityClicked(PlayerRarityTag.Hero, Heroic);
      }
      if(Common.Button != null)
        Common.Button.onClick.AddListener(_commonClicked);
      if(Rare.Button != null)
        Rare.Button.onClick.AddListener(_rareClicked);
      if(Epic.Button != null)
        Epic.Button.onClick.AddListener(_epicClicked);
      if(Legendary.Button != null)
        Legendary.Button.onClick.AddListener(_legendaryClicked);
      if(Heroic.Button != null)
        Heroic.Button.onClick.AddListener(_heroicClicked);
    }
    public override void OnDisable()
    {
      base.OnDisable();
      if(Common.Button != null)
        Common.Button.onClick.RemoveListener(_commonClicked);
      if(Rare.Button != null)
        Rare.Button.onClick.RemoveListener(_rareClicked);
      if(Epic.Button != null)
        Epic.Button.onClick.RemoveListener(_epicClicked);
      if(Legendary.Button != null)
        Legendary.Button.onClick.RemoveListener(_legendaryClicked);
      if(Heroic.Button != null)
        Heroic.Button.onClick.RemoveListener(_heroicClicked);
    }
  public FilterItem Common;
  public FilterItem Rare;
  public FilterItem Epic;
  public FilterItem Legendary;
  public FilterItem Heroic;
  /// <summary>
  /// Rarities a card must match; an empty list means no restriction.
  /// </summary>
  private List<PlayerRarityTag> _activeFilters = new List<PlayerRarityTag>();
  private UnityAction _commonClicked;
  private UnityAction _rareClicked;
  private UnityAction _epicClicked;
  private UnityAction _legendaryClicked;
  private UnityAction _heroicClicked;
}
