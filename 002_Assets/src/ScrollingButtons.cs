/*
 * Steps an index through ItemsCount items with previous and next buttons. It either clamps at the
 * ends or wraps when IsCycling is set, and dispatches the new index through SignalOnIndexChanged.
 * Setting CurrentIndex follows the same path, and button interactability is refreshed after each
 * change.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.signal.impl;

public class ScrollingButtons : MonoBehaviour
{
    public int ItemsCount;
    public bool IsCycling;

    private int _currentIndex;
    public int CurrentIndex
    {
        get { return _currentIndex; }
        set { SetCurrentIndex(value); }
    }

    private readonly Signal<int> _signalOnIndexChanged = new Signal<int>();

    public Signal<int> SignalOnIndexChanged
    {
        get { return _signalOnIndexChanged; }
    }

    public Button ButtonPrev;
    public Button ButtonNext;
    public TextMeshProUGUI displayedText;

    void Start()
    {
        RefreshButtons();
    }
        
    void OnEnable()
    {
        if (ButtonPrev)
        {
            ButtonPrev.onClick.AddListener(LeftClick);
        }
        if (ButtonNext)
        {
            ButtonNext.onClick.AddListener(RightClick);
        }

        RefreshButtons();
    }

    void OnDisable()
    {
        if (ButtonPrev != null)
        {
            // Removes every click listener on both buttons, not just the ones added in OnEnable.
            ButtonPrev.onClick.RemoveAllListeners();
        }

        if (ButtonNext != null)
        {
            ButtonNext.onClick.RemoveAllListeners();
        }
    }
        
    public void LeftClick()
    {
        SetCurrentIndex(_currentIndex - 1);
    }

    public void RightClick()
    {
        SetCurrentIndex(_currentIndex + 1);
    }

    private void SetCurrentIndex(int value)
    {
        // This compares the requested value, not the result. A non-cycling request past an end is
        // clamped back to the current index but still refreshes and dispatches.
        if (value == _currentIndex)
        {
            return;
        }


        if (IsCycling)
        {
            if (value < 0)
            {
                // In C#, % keeps the sign of the left operand. With 5 items, -1 % 5 is -1, giving
                // index 4, and 5 % 5 gives 0.
                _currentIndex = ItemsCount + (value % ItemsCount);
            }
            else
            {
                _currentIndex = value % ItemsCount;
            }
        }
        else
        {
            _currentIndex = Mathf.Clamp(value, 0, ItemsCount - 1);
        }
        RefreshButtons();
        SignalOnIndexChanged.Dispatch(CurrentIndex);
    }

    public void RefreshButtons()
    {
        if (ButtonPrev != null)
        {
            ButtonPrev.interactable = IsCycling || _currentIndex != 0;
        }

        if (ButtonNext != null)
        {
            ButtonNext.interactable = IsCycling || _currentIndex != ItemsCount - 1;
        }
    }
}
