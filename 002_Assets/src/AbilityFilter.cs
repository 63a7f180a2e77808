/*
 * Filters cards by defensive ability: the Taunt option selects cards whose definition has
 * DefensePriority 1, and Stealth selects those with -1. A click on either option button makes that
 * ability the only active one. It then refreshes the main item through FilterBase.UpdateDisplay
 * and dispatches the update signal. SetupFilter enables only the options that occur in the
 * manager's filtered data.
 */
using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.Events;

public class AbilityFilter : FilterBase
{
	private enum AFilter
	{
		Taunt,
		Stealth
	}

	public FilterItem Taunt;

	public FilterItem Stealth;

	/// <summary>
	/// Holds at most one entry because each click clears it first; an empty list means no ability
	/// filtering.
	/// </summary>
	private List<AFilter> _activeFilters = new List<AFilter>();

	public override void OnEnable()
	{
		base.OnEnable();
		if ((Object)Taunt.Button != (Object)null)
		{
			((UnityEvent)Taunt.Button.onClick).AddListener(TauntClicked);
		}
		if ((Object)Stealth.Button != (Object)null)
		{
			((UnityEvent)Stealth.Button.onClick).AddListener(StealthClicked);
		}
	}

	public override void OnDisable()
	{
		base.OnDisable();
		if ((Object)Taunt.Button != (Object)null)
		{
			((UnityEvent)Taunt.Button.onClick).RemoveListener(TauntClicked);
		}
		if ((Object)Stealth.Button != (Object)null)
		{
			((UnityEvent)Stealth.Button.onClick).RemoveListener(StealthClicked);
		}
	}

	private void TauntClicked()
	{
		AbilityClicked(AFilter.Taunt, Taunt);
	}

	private void StealthClicked()
	{
		AbilityClicked(AFilter.Stealth, Stealth);
	}

	/// <summary>
	/// Selection is exclusive: the list is cleared before the clicked ability is added, so choosing
	/// Stealth after Taunt leaves only Stealth. UpdateDisplay runs before the update signal is
	/// sent.
	/// </summary>
	private void AbilityClicked(AFilter ability, FilterItem clickedFilter)
	{
		_activeFilters.Clear();
		if (!_activeFilters.Contains(ability))
		{
			_activeFilters.Add(ability);
		}
		UpdateDisplay(clickedFilter);
		_update.Dispatch(this);
	}

	/// <summary>
	/// Emptying the list makes CanShowCard accept every card.
	/// </summary>
	public override void DefaultClicked()
	{
		base.DefaultClicked();
		_activeFilters.Clear();
		UpdateDisplay(DefaultFilterItem);
		_update.Dispatch(this);
	}

	public override bool CanShowCard(CardID card)
	{
		if (_activeFilters.Count == 0)
		{
			return true;
		}
		// Example: with Taunt active, a card of DefensePriority 1 passes, while priority 0 or -1
		// is rejected.
		CardDefinition cardDefinition = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(card);
		if ((cardDefinition.DefensePriority == 1 && _activeFilters.Contains(AFilter.Taunt)) || (cardDefinition.DefensePriority == -1 && _activeFilters.Contains(AFilter.Stealth)))
		{
			return true;
		}
		return false;
	}

	public override void ResetFilter()
	{
		Taunt.Deactivate();
		Stealth.Deactivate();
	}

	public override void SetupFilter()
	{
		base.SetupFilter();
		// Runs after base.SetupFilter has deactivated both items, so an option ends up active only
		// if at least one filtered card carries its priority. Other priorities match no case and
		// change nothing.
		_manager.FilteredData.ForEach(delegate(CardID item)
		{
			switch (Singleton<LeveledCardPresets>.Instance.GetCardDefinition(item).DefensePriority)
			{
			case 1:
				Taunt.Activate();
				break;
			case -1:
				Stealth.Activate();
				break;
			}
		});
	}
}
