using UnityEngine;

namespace Assets.Scripts.Core.Utils
{
    /// <summary>
    /// Switches the "active" animation of an object on and off through a bool parameter of its
    /// Animator, e.g. the wobble of a chest that can be opened.
    /// </summary>
    public class ActiveAnimationController : MonoBehaviour
    {
        public Animator Animator;
        public string ActiveParameter = "Active";

        private bool _isActive;

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                if (Animator != null)
                {
                    Animator.SetBool(ActiveParameter, value);
                }
            }
        }
    }
}
