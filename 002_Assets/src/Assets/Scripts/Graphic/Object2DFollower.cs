/*
 * Moves this object toward Target every frame on the enabled X and Y axes, either snapping to it
 * or easing by a fixed fraction; Z is never changed.
 */
using UnityEngine;

namespace Assets.Scripts.Graphic
{
    public class Object2DFollower : MonoBehaviour
    {

        public Transform Target;
        public bool Follow = true;

        public bool UpdateX = true;
        public bool UpdateY = true;

        [Range(0, 1)]
        public float Smoothing = 1f;

        /// <summary>
        /// Cached in Awake so Update doesn't fetch the transform every frame.
        /// </summary>
        private Transform _transform;

        void Awake()
        {
            _transform = this.transform;
        }

        void Update()
        {
            if (Follow)
            {
                if (Target != null)
                {
                    // newPos starts at the current position, so a disabled axis and Z are kept
                    // from the current position.
                    Vector3 newPos = _transform.position;
                    Vector3 pos = _transform.position;

                    if (UpdateX)
                    {
                        // Each frame covers the Smoothing fraction of the remaining gap: moving
                        // from x 0 toward a target at 10 with Smoothing 0.5 gives 5, then 7.5,
                        // then 8.75. The step is per frame, not per second, so the speed depends
                        // on frame rate, and Smoothing 0 never moves.
                        if (Smoothing < 1)
                        {
                            newPos.x = pos.x + (Target.position.x - pos.x) * Smoothing;
                        }
                        else
                        {
                            newPos.x = Target.position.x;
                        }
                    }
                    if (UpdateY)
                    {
                        if (Smoothing < 1)
                        {
                            newPos.y = pos.y + (Target.position.y - pos.y) * Smoothing;
                        }
                        else
                        {
                            newPos.y = Target.position.y;
                        }
                    }

                    _transform.position = newPos;
                }
            }
        }
    }
}
