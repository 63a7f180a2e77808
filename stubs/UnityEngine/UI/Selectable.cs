// Stand-in for UnityEngine.UI's selectables (Unity UI): Selectable, Button and ColorBlock keep their
// values; Button.onClick is a UnityEvent that a test invokes as a tap.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>The colours of a selectable in each of its states (only held in fields by the game).</summary>
    [Serializable]
    public struct ColorBlock
    {
    }

    /// <summary>A UI element that can be pressed, with an interactable switch and a target graphic.</summary>
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool _interactable = true;

        public bool interactable { get { return _interactable; } set { _interactable = value; } }

        /// <summary>Null: nothing hands a selectable its graphic.</summary>
        public Graphic targetGraphic { get; }
    }

    /// <summary>A button: its onClick listeners run when it is tapped.</summary>
    public class Button : Selectable
    {
        /// <summary>The click event of a button.</summary>
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return _onClick; } }
    }
}
