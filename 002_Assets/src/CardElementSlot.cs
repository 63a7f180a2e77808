using Assets.Scripts.Objects.LeveledCards;
using strange.extensions.signal.impl;
using UnityEngine;

/// <summary>
/// One optional part of a card view. The element is made from its prefab under the parent only
/// while the slot is active, and is removed again when the slot is switched off or when the
/// shared despawn signal of the view fires. A slot without a prefab never holds an element.
/// </summary>
public class CardElementSlot<TElement> where TElement : ACardElement
{
    private readonly GameObject _prefab;
    private readonly Transform _parent;

    protected Signal _despawn;
    protected TElement _element;

    /// <summary>
    /// The live element, or null while the slot is off.
    /// </summary>
    public TElement Element
    {
        get { return _element; }
    }

    public CardElementSlot(GameObject prefab, Transform parent, Signal despawn = null)
    {
        _prefab = prefab;
        _parent = parent;
        _despawn = despawn;
    }

    /// <summary>
    /// Switches the slot on or off; an element that is on is set up again with the card and the
    /// view configuration.
    /// </summary>
    public void Setup(bool active, ICard card, CardViewConfig config)
    {
        SetActive(active);
        if (_element != null)
        {
            _element.Setup(card, config, _despawn);
        }
    }

    protected void SetActive(bool active)
    {
        if (active)
        {
            if (_element == null && _prefab != null)
            {
                GameObject elementObject = Object.Instantiate(_prefab, _parent, false);
                _element = elementObject.GetComponent<TElement>();
                if (_element == null)
                {
                    Debug.LogErrorFormat("[CardElementSlot] Prefab {0} holds no {1}", _prefab.name, typeof(TElement).Name);
                    Object.Destroy(elementObject);
                    return;
                }
                if (_despawn != null)
                {
                    _despawn.AddListener(Despawn);
                }
            }
        }
        else
        {
            Despawn();
        }
    }

    private void Despawn()
    {
        if (_despawn != null)
        {
            _despawn.RemoveListener(Despawn);
        }
        if (_element != null)
        {
            Object.Destroy(_element.gameObject);
        }
        _element = null;
    }
}
