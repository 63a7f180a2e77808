/*
 * Slot that shows one attribute element for a fixed StatsType id. Each Setup overload replaces the
 * stored despawn signal only when given a non-null one. It activates and fills the element only
 * for a true flag or a positive count.
 */
using Assets.Scripts.Graphic.LeveledCards;
using Assets.Scripts.Objects.LeveledCards;
using UnityEngine;

public class CardAttributeSlot<TElement> : CardElementSlot<TElement> where TElement : ACardElement
{
    public StatsType _id;
    
    public CardAttributeSlot(GameObject prefab, Transform parent, StatsType id, strange.extensions.signal.impl.Signal despawn = null) 
        : base(prefab, parent, despawn)
    {
        _id = id;
    }
    
    public void Setup(bool active, ICard card, strange.extensions.signal.impl.Signal despawn)
    {
        if (despawn != null)
        {
            _despawn = despawn;
        }
        
        // A false flag leaves the slot as it was; it is not hidden here.
        if (active)
        {
            SetActive(true);
            _element.SetupBoolAttribute(active, _id);
        }
    }

    public void Setup(int active, ICard card, strange.extensions.signal.impl.Signal despawn)
    {
        if (despawn != null)
        {
            _despawn = despawn;
        }
        
        // A count of 0 or less leaves the slot untouched.
        if (active>0)
        {
            SetActive(true);
            _element.SetupIntAttribute(active, _id);
        }
    }
}
