/*
 * Damage number that shows a value prefixed with a minus sign, restarts its animation on each
 * enable, and dispatches itself with true or false whenever it is enabled or disabled.
 */
using strange.extensions.signal.impl;
using TMPro;
using UnityEngine;

public class DamageDisplay : MonoBehaviour
{
    public TextMeshProUGUI DamageValueText;

    public Animator Animator;
    private readonly int _animatorHashRestart = Animator.StringToHash("Restart");

    private readonly Signal<DamageDisplay, bool> _signalOnActiveChanged = new Signal<DamageDisplay, bool>();
    public Signal<DamageDisplay, bool> SignalOnActiveChanged => _signalOnActiveChanged;

    private void OnEnable()
    {
        Animator.SetTrigger(_animatorHashRestart);
        SignalOnActiveChanged.Dispatch(this, true);
    }

    private void OnDisable()
    {
        SignalOnActiveChanged.Dispatch(this, false);
    }

    /// <summary>
    /// The text is set before activation, so the restart in OnEnable plays with the new value; if
    /// the object is already active, only the text changes and neither the restart nor the signal
    /// fires.
    /// </summary>
    public void ShowWithValue(int value)
    {
        DamageValueText.text = "-" + value;
        gameObject.SetActive(true);
    }
}
