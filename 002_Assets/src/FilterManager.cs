/*
 * Keeps a set of filters and a card list and decides which cards pass them. Awake hands every
 * filter the two shared signals and this manager. While enabled, a FilterSelect dispatch toggles
 * the shadow and the display state of every other filter. SetupFilterMenuData rebuilds
 * FilteredData from Data while treating the clicked filter as passing, so each card is judged by
 * the other filters only.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Objects.LeveledCards.Presets;
using strange.extensions.signal.impl;
using UnityEngine;

public class FilterManager : MonoBehaviour
{
  public List<FilterBase> Filters;
  public GameObject Shadow;

  /// <summary>
  /// Example: with filters A and B and B clicked, a card is kept when A accepts it. With an empty
  /// Filters list the inner loop never runs, so passes stays false and FilteredData ends empty.
  /// </summary>
  public void SetupFilterMenuData(FilterBase clickedfilter)
    {
      FilteredData.Clear();
      foreach(BaseCardController datum in Data)
      {
        bool passes = false;
        foreach(FilterBase filter in Filters)
        {
          if(filter != clickedfilter)
          {
            passes = filter.CanShowCard(datum.LinkedCardID);
            if(!passes)
              break;
          }
          else
            passes = true;
        }
        if(passes)
          FilteredData.Add(datum.LinkedCardID);
      }
    }
    /// <summary>
    /// Every filter must accept the card, and the first refusal ends the check; an empty Filters
    /// list accepts all cards.
    /// </summary>
    public bool CanShowCard(CardID card)
    {
      foreach(FilterBase filter in Filters)
      {
        if(!filter.CanShowCard(card))
          return false;
      }
      return true;
    }
    public void FilterSelectClicked(FilterBase selectedFilter, bool state)
    {
      Shadow.SetActive(state);
      foreach(FilterBase filter in Filters)
      {
        if(selectedFilter != filter)
          filter.SetDisplayState(state);
      }
    }
  public Signal<FilterBase> FilterUpdated = new Signal<FilterBase>();
  public Signal<FilterBase, bool> FilterSelect = new Signal<FilterBase, bool>();
  public List<BaseCardController> _data = new List<BaseCardController>();
  public List<BaseCardController> Data
  {
    get
    {
      return _data;
    }
    set
    {
      _data = value;
    }
  }
  public List<CardID> FilteredData { get; private set; } = new List<CardID>();
  private void Awake()
    {
      foreach(FilterBase filter in Filters)
        filter.Setup(FilterUpdated, FilterSelect, this);
    }
  private void OnEnable()
    {
      FilterSelect.AddListener(new Action<FilterBase, bool>(FilterSelectClicked));
    }
  private void OnDisable()
    {
      // A new delegate over the same method and target compares equal, so this removes the
      // listener added in OnEnable.
      FilterSelect.RemoveListener(new Action<FilterBase, bool>(FilterSelectClicked));
    }
}
