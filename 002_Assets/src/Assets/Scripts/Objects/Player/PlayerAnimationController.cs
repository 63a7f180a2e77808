using UnityEngine;

namespace Assets.Scripts.Objects.Player
{
    /// <summary>
    /// Drives the animator of a player on the field; IsDead switches its knocked-out state.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class PlayerAnimationController : MonoBehaviour
    {
        public string DeadParam = "dead";

        [SerializeField]
        private bool _isDead;

        private Animator _animator;

        public bool IsDead
        {
            get { return _isDead; }
            set
            {
                _isDead = value;
                if (_animator)
                {
                    _animator.SetBool(DeadParam, value);
                }
            }
        }

        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }
    }
}
