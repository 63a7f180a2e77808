using UnityEngine;

namespace Assets.Scripts.Core
{
    /// <summary>
    /// An on-screen control of the level (move, jump, kick, ability). The level lays the controls
    /// out by the chosen preset and the ability button switches it on and off with itself; nothing
    /// reads its presses, so it holds nothing more.
    /// </summary>
    public class PointerDownListener : MonoBehaviour
    {
    }
}
