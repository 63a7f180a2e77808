using UnityEngine;

namespace Assets.Scripts.Objects.Player
{
    /// <summary>
    /// Base of the objects that move on the 2D field; subclasses extend its Awake.
    /// </summary>
    public class Phys2DObjectController : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }
    }
}
