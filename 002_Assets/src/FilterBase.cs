/*
 * Shared base for dropdown card filters: a main item opens and closes a roll-down list of options,
 * and a default item clears the filter. Setup must run before any click, since clicks use the
 * signals and manager it stores. Subclasses keep their own selection and override CanShowCard to
 * test a card. After a choice they call UpdateDisplay, which shows the choice on the main item and
 * toggles the list.
 */
using Assets.Scripts.Objects.LeveledCards.Presets;
using I2.Loc;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.Events;

public abstract class FilterBase : MonoBehaviour
{
	protected Signal<FilterBase> _update;

	protected Signal<FilterBase, bool> _select;

	/// <summary>
	/// Tracks whether the roll-down is open; each SelectorClicked call flips it.
	/// </summary>
	private bool _selectorClicked;

	/// <summary>
	/// The option currently shown on the main item; it is hidden from the list and deactivated
	/// whenever the selector is clicked.
	/// </summary>
	protected FilterItem _selectedFilter;

	protected FilterManager _manager;

	public GameObject RollDown;

	public FilterItem MainItem;

	public FilterItem DefaultFilterItem;

	public LocalizedString BaseName;

	/// <summary>
	/// These two buttons are used without a null check, so both must be assigned before the object
	/// is enabled.
	/// </summary>
	public virtual void OnEnable()
	{
		((UnityEvent)MainItem.Button.onClick).AddListener(SelectorClicked);
		((UnityEvent)DefaultFilterItem.Button.onClick).AddListener(DefaultClicked);
	}

	public virtual void OnDisable()
	{
		((UnityEvent)MainItem.Button.onClick).RemoveListener(SelectorClicked);
		((UnityEvent)DefaultFilterItem.Button.onClick).RemoveListener(DefaultClicked);
	}

	/// <summary>
	/// Asks the manager to prepare data for this filter and refreshes which options are active. It
	/// then flips the roll-down and reports the new open state through the select signal.
	/// </summary>
	public virtual void SelectorClicked()
	{
		_manager.SetupFilterMenuData(this);
		SetupFilter();
		if (_selectedFilter != null)
		{
			_selectedFilter.Deactivate();
		}
		_selectorClicked = !_selectorClicked;
		RollDown.SetActive(_selectorClicked);
		_select.Dispatch(this, _selectorClicked);
	}

	public void Setup(Signal<FilterBase> update, Signal<FilterBase, bool> select, FilterManager manager)
	{
		_update = update;
		_select = select;
		_manager = manager;
		MainItem.Name.Term = DefaultFilterItem.Name.Term;
	}

	public void SetDisplayState(bool state)
	{
	}

	/// <summary>
	/// Example: choosing Elves shows Elves on the main item and reveals the default item. It makes
	/// the previously chosen option visible again and hides Elves from the list. The closing
	/// SelectorClicked flips the open state, so a call made from an open list closes it.
	/// </summary>
	public void UpdateDisplay(FilterItem item)
	{
		MainItem.Setup(item);
		if (item != DefaultFilterItem)
		{
			((Component)DefaultFilterItem).gameObject.SetActive(true);
		}
		else
		{
			((Component)DefaultFilterItem).gameObject.SetActive(false);
		}
		if (_selectedFilter != null)
		{
			((Component)_selectedFilter).gameObject.SetActive(true);
		}
		_selectedFilter = item;
		((Component)_selectedFilter).gameObject.SetActive(false);
		SelectorClicked();
	}

	public virtual void DefaultClicked()
	{
	}

	public virtual void SetupFilter()
	{
		ResetFilter();
	}

	public virtual void ResetFilter()
	{
	}

	public abstract bool CanShowCard(CardID card);
}
