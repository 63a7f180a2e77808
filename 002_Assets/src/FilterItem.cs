using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One option of an album filter, or the header that shows the chosen option. An option the
/// other filters leave no card for is switched off.
/// </summary>
public class FilterItem : MonoBehaviour
{
    public Button Button;

    public Localize Name;

    /// <summary>
    /// Shows the label of the chosen option on this header.
    /// </summary>
    public void Setup(FilterItem source)
    {
        Name.Term = source.Name.Term;
    }

    public void Activate()
    {
        Button.interactable = true;
    }

    public void Deactivate()
    {
        Button.interactable = false;
    }
}
