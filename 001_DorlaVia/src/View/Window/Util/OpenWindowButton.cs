/*
 * Opens a window on the WindowManager singleton's root when the Button on this GameObject is
 * clicked. When that window closes, its WindowReturnData is forwarded to the listeners configured
 * in the CloseCallbackEvents UnityEvent. The click listener is added in Awake and removed in
 * OnDestroy.
 */
namespace DorlaVia.View.Window.Util
{
    using System;

    using DorlaVia.Utils;

    using UnityEngine;
    using UnityEngine.UI;

    

    /// <summary>
    /// This is a concrete, serializable subclass of the generic UnityEvent, so listeners that take
    /// a WindowReturnData can be assigned in the Inspector.
    /// </summary>
    [Serializable]
    public class CloseWindowCallback : UnityEngine.Events.UnityEvent<WindowReturnData> { }
    
    public class OpenWindowButton : MonoBehaviour
    {
        public WindowDefinition   WindowDefinition;
        public string             OrWindowID;
        public CloseWindowCallback CloseCallbackEvents = null;
        
        private Button _button;

        private void Awake()
        {
            _button = GetComponent<Button>();
            _button.onClick.AddListener(OnClick);
        }

        private void OnDestroy()
        {
            _button.onClick.RemoveListener(OnClick);
            _button = null;
        }
        
        private void OnClick()
        {
            // A WindowDefinition asset takes precedence, and OrWindowID is used only when no asset
            // is assigned.
            if (WindowDefinition != null)
            {
                Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowDefinition, null, CloseCallback, null);
            }
            else
            {
                Singleton<WindowManager>.Instance.OpenWindowOnRoot(OrWindowID, null, CloseCallback, null);
            }
        }

        private void CloseCallback(WindowReturnData windowReturnData)
        {
            // The field is initialised to null in code, so it is checked before invoking.
            if (CloseCallbackEvents != null)
            {
                CloseCallbackEvents.Invoke(windowReturnData);
            }
        }
    }
}
