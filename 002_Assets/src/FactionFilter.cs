/*
 * Filters cards by faction by matching the ClassTag of each card's definition against one chosen
 * race out of five options. Each assigned option button routes to RaceClicked. RaceClicked makes
 * that race the only active one, refreshes the main item through FilterBase.UpdateDisplay and
 * dispatches the update signal. DefaultClicked empties the selection so every card passes.
 * SetupFilter, run when the selector is clicked, enables only the races present in the manager's
 * filtered data.
 */
using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Utils;
using UnityEngine;
using UnityEngine.Events;

public class FactionFilter : FilterBase
{
	public FilterItem Dwarves;

	public FilterItem Elves;

	public FilterItem Human;

	public FilterItem Orcs;

	public FilterItem Undead;

	/// <summary>
	/// Holds at most one tag at a time; an empty list means no faction filter.
	/// </summary>
	private List<PlayerClassTag> _activeFilters = new List<PlayerClassTag>();

	public override void OnEnable()
	{
		base.OnEnable();
		// Buttons left unassigned are skipped. OnDisable removes the same listeners, so enabling
		// the object again does not stack duplicates.
		if ((Object)Dwarves.Button != (Object)null)
		{
			((UnityEvent)Dwarves.Button.onClick).AddListener(DwarvesClicked);
		}
		if ((Object)Elves.Button != (Object)null)
		{
			((UnityEvent)Elves.Button.onClick).AddListener(ElvesClicked);
		}
		if ((Object)Human.Button != (Object)null)
		{
			((UnityEvent)Human.Button.onClick).AddListener(HumanClicked);
		}
		if ((Object)Orcs.Button != (Object)null)
		{
			((UnityEvent)Orcs.Button.onClick).AddListener(OrcsClicked);
		}
		if ((Object)Undead.Button != (Object)null)
		{
			((UnityEvent)Undead.Button.onClick).AddListener(UndeadClicked);
		}
	}

	public override void OnDisable()
	{
		base.OnDisable();
		if ((Object)Dwarves.Button != (Object)null)
		{
			((UnityEvent)Dwarves.Button.onClick).RemoveListener(DwarvesClicked);
		}
		if ((Object)Elves.Button != (Object)null)
		{
			((UnityEvent)Elves.Button.onClick).RemoveListener(ElvesClicked);
		}
		if ((Object)Human.Button != (Object)null)
		{
			((UnityEvent)Human.Button.onClick).RemoveListener(HumanClicked);
		}
		if ((Object)Orcs.Button != (Object)null)
		{
			((UnityEvent)Orcs.Button.onClick).RemoveListener(OrcsClicked);
		}
		if ((Object)Undead.Button != (Object)null)
		{
			((UnityEvent)Undead.Button.onClick).RemoveListener(UndeadClicked);
		}
	}

	private void DwarvesClicked()
	{
		RaceClicked(PlayerClassTag.Dwarfs, Dwarves);
	}

	private void ElvesClicked()
	{
		RaceClicked(PlayerClassTag.Elves, Elves);
	}

	private void HumanClicked()
	{
		RaceClicked(PlayerClassTag.Humans, Human);
	}

	private void OrcsClicked()
	{
		RaceClicked(PlayerClassTag.Orcs, Orcs);
	}

	private void UndeadClicked()
	{
		RaceClicked(PlayerClassTag.Undeads, Undead);
	}

	/// <summary>
	/// Clearing first makes the choice exclusive: picking Orcs after Elves leaves only Orcs.
	/// </summary>
	private void RaceClicked(PlayerClassTag race, FilterItem clickedFilter)
	{
		_activeFilters.Clear();
		if (!_activeFilters.Contains(race))
		{
			_activeFilters.Add(race);
		}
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
	/// Example: with Humans active, a card tagged Humans returns true and one tagged Undeads
	/// returns false.
	/// </summary>
	public override bool CanShowCard(CardID card)
	{
		if (_activeFilters.Count == 0)
		{
			return true;
		}
		CardDefinition cardDefinition = Singleton<LeveledCardPresets>.Instance.GetCardDefinition(card);
		return _activeFilters.Contains(cardDefinition.ClassTag);
	}

	public override void SelectorClicked()
	{
		base.SelectorClicked();
	}

	/// <summary>
	/// Deactivates every race item; SetupFilter then activates again the ones found in the data.
	/// </summary>
	public override void ResetFilter()
	{
		Dwarves.Deactivate();
		Elves.Deactivate();
		Human.Deactivate();
		Orcs.Deactivate();
		Undead.Deactivate();
	}

	public override void SetupFilter()
	{
		base.SetupFilter();
		// A tag outside the five cases activates nothing, so cards with such a tag have no option
		// to select them here.
		_manager.FilteredData.ForEach(delegate(CardID item)
		{
			switch (Singleton<LeveledCardPresets>.Instance.GetCardDefinition(item).ClassTag)
			{
			case PlayerClassTag.Dwarfs:
				Dwarves.Activate();
				break;
			case PlayerClassTag.Elves:
				Elves.Activate();
				break;
			case PlayerClassTag.Humans:
				Human.Activate();
				break;
			case PlayerClassTag.Orcs:
				Orcs.Activate();
				break;
			case PlayerClassTag.Undeads:
				Undead.Activate();
				break;
			}
		});
	}
}
