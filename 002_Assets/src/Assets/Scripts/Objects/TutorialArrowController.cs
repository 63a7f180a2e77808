/*
 * Points a tutorial arrow at a target object. If enabled, it sets itself up when it starts;
 * Initialize can also fill in its settings from code. SetArrow moves the arrow under the target
 * and returns it to a stored local start position. It then turns the arrow about Z for the chosen
 * direction, shifts it along one axis by the offset and flips its Y scale.
 */
using DorlaVia.ExtensionMethods;
using UnityEngine;

namespace Assets.Scripts.Objects
{
    public class TutorialArrowController : MonoBehaviour
    {
        public GameObject TargetObject;
        public ArrowDirection Direction;
        public float OffsetFromCenter;
        public bool Enabled = true;
        public Vector3 Scale = Vector3.one;

        /// <summary>
        /// Local position that SetArrow returns to on each call, so repeated calls don't stack
        /// offsets.
        /// </summary>
        private Vector3 StartPosition;


        private void Start()
        {
            if (Enabled)
            {
                SetArrow();
            }
        }

        public void Initialize(GameObject targetObject, Vector3 scale, float offsetFromCenter = 0, ArrowDirection direction = ArrowDirection.ToDown)
        {
            TargetObject = targetObject;
            Scale = scale;
            OffsetFromCenter = offsetFromCenter;
            Direction = direction;
            // This is only a provisional start position, because SetArrow captures it again if it
            // has to reparent.
            StartPosition = transform.localPosition;
        }

        [global::DorlaVia.EditorUtils.EditorAttributes.ShowAsButton]
        public void SetArrow()
        {
            // Reparenting happens only once. SetParent keeps the world position, so the new local
            // position becomes the start.
            if (TargetObject != null && transform.parent != TargetObject.transform)
            {
                transform.SetParent(TargetObject.transform);
                transform.SetAsLastSibling();
                StartPosition = transform.localPosition;
            }

            transform.localPosition = StartPosition;
            // Resetting the rotation first stops Rotate from adding onto earlier turns.
            transform.rotation = Quaternion.identity;

            switch (Direction)
            {
                case (ArrowDirection.ToDown):
                    transform.Rotate(new Vector3(0, 0, 0));
                    transform.localPosition = transform.localPosition.WithY(transform.localPosition.y + OffsetFromCenter);
                    break;
                case (ArrowDirection.ToUp):
                    transform.Rotate(new Vector3(0, 0, 180));
                    transform.localPosition = transform.localPosition.WithY(transform.localPosition.y - OffsetFromCenter);
                    break;
                case (ArrowDirection.ToLeft):
                    transform.Rotate(new Vector3(0, 0, -90));
                    transform.localPosition = transform.localPosition.WithX(transform.localPosition.x + OffsetFromCenter);
                    break;
                case (ArrowDirection.ToRight):
                    transform.Rotate(new Vector3(0, 0, 90));
                    transform.localPosition = transform.localPosition.WithX(transform.localPosition.x - OffsetFromCenter);
                    break;
                default:
                    // This only happens when an integer outside the four enum values is cast to
                    // ArrowDirection.
                    throw new System.ArgumentOutOfRangeException();
            }
            // A Scale of (1,1,1) becomes a localScale of (1,-1,1).
            transform.localScale = Scale.WithY(Scale.y * (-1));
        }

        public enum ArrowDirection
        {
            ToDown,
            ToUp, 
            ToLeft,
            ToRight
        }
    }
}
