/*
 * Enables the required TextMeshProUGUI while its view is shown and disables it while hidden,
 * without touching its GameObject. The reference is cached in Awake and looked up again if show or
 * hide finds it null. The toggle happens before the base handling runs.
 */
using DorlaVia.View.Behaviour;
using UnityEngine;

[RequireComponent(typeof(TMPro.TextMeshProUGUI))]
public class ViewTmpUGUIBehaviour : AViewBehaviour
{
    private TMPro.TextMeshProUGUI _textMeshProUgui;

    protected override void Awake()
    {
        _textMeshProUgui = GetComponent<TMPro.TextMeshProUGUI>();

        base.Awake();
    }

    protected override void OnDestroy()
    {
        _textMeshProUgui = null;

        base.OnDestroy();
    }

    public override void OnShowView(BaseParentViewBehaviour viewBehaviour)
    {
        if (_textMeshProUgui == null)
        {
            _textMeshProUgui = GetComponent<TMPro.TextMeshProUGUI>();
        }

        _textMeshProUgui.enabled = true;
        base.OnShowView(viewBehaviour);
    }

    public override void OnHideView(BaseParentViewBehaviour viewBehaviour)
    {
        if (_textMeshProUgui == null)
        {
            _textMeshProUgui = GetComponent<TMPro.TextMeshProUGUI>();
        }

        _textMeshProUgui.enabled = false;
        base.OnHideView(viewBehaviour);
    }
}
