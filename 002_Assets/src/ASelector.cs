/*
 * Abstract UI stepper that moves an integer index with optional previous and next buttons, while
 * subclasses supply the bounds and the storage through the four abstract methods. Every change,
 * from a button, the SelectedIndex setter or OnEnable, goes through SetSelectedIndexInternal. That
 * method either clamps or wraps the value, depending on bCycleValues, and then refreshes which
 * buttons are interactable. OnEnable attaches the button listeners and OnDisable detaches them,
 * with _bListenersRegistered keeping repeated enable and disable calls from adding or removing a
 * listener twice.
 */
using strange.extensions.dispatcher.eventdispatcher.api;
using UnityEngine;
using UnityEngine.UI;

public abstract class ASelector : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Button ButtonPrev;
    [SerializeField] private Button ButtonNext;
    /// <summary>
    /// When true, stepping past either end wraps to the other end and both buttons stay
    /// interactable; when false, values are clamped and the button at the reached bound is
    /// disabled.
    /// </summary>
    [SerializeField] private bool bCycleValues;

    private bool _bListenersRegistered;

    /// <summary>
    /// Assignments go through the clamp or wrap path, so an out-of-range value is never handed to
    /// SetSelectedIndex unchanged.
    /// </summary>
    public int SelectedIndex
    {
        get
        {
            return GetSelectedIndex();
        }
        set
        {
            SetSelectedIndexInternal(value);
        }
    }

    public int MinIndex
    {
        get
        {
            return GetMinIndex();
        }
    }

    public int MaxIndex
    {
        get
        {
            return GetMaxIndex();
        }
    }

    protected virtual void OnEnable()
    {
        RegisterListeners();
        // Re-applying the stored index pulls it into the current range and sets the button states
        // as soon as the selector is enabled.
        SetSelectedIndexInternal(GetSelectedIndex());
    }

    protected virtual void OnDisable()
    {
        UnregisterListeners();
    }

    /// <summary>
    /// The bounds are inclusive; wrap mode divides by MaxIndex - MinIndex + 1, so it needs MaxIndex
    /// &gt;= MinIndex.
    /// </summary>
    protected abstract int GetMinIndex();

    protected abstract int GetMaxIndex();

    protected abstract int GetSelectedIndex();

    protected abstract void SetSelectedIndex(int index);

    private void RegisterListeners()
    {
        if (!_bListenersRegistered)
        {
            if (ButtonPrev != null)
            {
                ButtonPrev.onClick.AddListener(OnButtonPrevPressed);
            }

            if (ButtonNext != null)
            {
                ButtonNext.onClick.AddListener(OnButtonNextPressed);
            }

            _bListenersRegistered = true;
        }
    }

    private void UnregisterListeners()
    {
        if (_bListenersRegistered)
        {
            if (ButtonPrev != null)
            {
                ButtonPrev.onClick.RemoveListener(OnButtonPrevPressed);
            }

            if (ButtonNext != null)
            {
                ButtonNext.onClick.RemoveListener(OnButtonNextPressed);
            }

            _bListenersRegistered = false;
        }
    }

    private void OnButtonPrevPressed()
    {
        SetSelectedIndexInternal(SelectedIndex - 1);
    }

    private void OnButtonNextPressed()
    {
        SetSelectedIndexInternal(SelectedIndex + 1);
    }

    private void SetSelectedIndexInternal(int value)
    {
        if (!bCycleValues)
        {
            SetSelectedIndexClamped(value);
        }
        else
        {
            SetSelectedIndexMod(value);
        }

        RefreshButtonsState();
    }

    private void RefreshButtonsState()
    {
        if (ButtonPrev)
        {
            // Example in clamp mode with range 0..4: at index 0, Prev is disabled and Next is
            // enabled.
            ButtonPrev.interactable = bCycleValues || !(SelectedIndex == MinIndex);
        }
        if (ButtonNext)
        {
            ButtonNext.interactable = bCycleValues || !(SelectedIndex == MaxIndex);
        }
    }

    private void SetSelectedIndexClamped(int value)
    {
        int clampedIndex = Mathf.Clamp(value, GetMinIndex(), GetMaxIndex());
        SetSelectedIndex(clampedIndex);
    }

    private void SetSelectedIndexMod(int value)
    {
        int minIndex = GetMinIndex();
        int maxIndex = GetMaxIndex();
        int rangeSize = maxIndex - minIndex + 1;
        // Example with range 0..4 (size 5): -1 gives (-1 + 5) % 5 = 4, and 5 gives (5 + 5) % 5 =
        // 0. Adding rangeSize keeps the dividend non-negative down to minIndex - rangeSize, which
        // covers the single steps the buttons make.
        int modIndex = minIndex + (value - minIndex + rangeSize) % rangeSize;
        SetSelectedIndex(modIndex);
    }
}
