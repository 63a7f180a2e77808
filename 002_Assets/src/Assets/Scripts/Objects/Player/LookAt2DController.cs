using UnityEngine;

namespace Assets.Scripts.Objects.Player
{
    /// <summary>
    /// Turns an object in the 2D plane so that its right side points at the target.
    /// </summary>
    public class LookAt2DController : MonoBehaviour
    {
        public Transform Target;

        private void Update()
        {
            if (Target)
            {
                Vector3 direction = Target.position - transform.position;
                float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.Euler(0f, 0f, angle);
            }
        }
    }
}
