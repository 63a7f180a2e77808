/*
 * Draws a curved arrow with a LineRenderer between this RectTransform and a target position,
 * coloring it by swapping materials held by the EffectManager singleton. Two flags decide
 * visibility: _showingArrow records that a caller asked for the arrow, and _turnOffArrow is an
 * outside override. The line object is turned on only while the first is set and the second is
 * not. SetAttackArrow computes the shortened endpoint and the material, then DrawArrow samples a
 * parabola between the two points. Start caches the transform, so SetAttackArrow relies on Start
 * having run.
 */
using DorlaVia.ExtensionMethods;
using DorlaVia.Utils;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Graphic.Player;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Team
{
    public class AttackArrow : MonoBehaviour
    {

        private RectTransform _arrowTransform;

        public LineRenderer Arrow;

        public float Bend;

        /// <summary>
        /// Number of points sampled along the curve; it must be at least 2, since each step divides
        /// by STEPS - 1.
        /// </summary>
        public int STEPS = 50;

        public Image Image;

        private bool _turnOffArrow;
        private bool _showingArrow;

        public void Start()
        {
            // The cast throws if this object's transform is not a RectTransform.
            _arrowTransform = ((RectTransform)transform);
            SetActiveVisual(false);
        }

        /// <summary>
        /// Turning the override off brings the arrow back only if a SetAttackArrow call is still in
        /// effect.
        /// </summary>
        public void TurnOffArrow(bool turnOff)
        {
            if (Arrow)
            {
                _turnOffArrow = turnOff;
                Arrow.gameObject.SetActive(!turnOff && _showingArrow);
            }

        }

        /// <summary>
        /// The gap is the distance between the two given points, which the other overload subtracts
        /// from the arrow's length.
        /// </summary>
        public void SetAttackArrow(Vector3 position, Vector3 offset, Color color)
        {
            float offsetDistance = 0f;

            offsetDistance = (position - offset).magnitude;

            SetAttackArrow(position, color ,offsetDistance);
        }

        public void SetActiveForTime(float time)
        {
            StartCoroutine(HigligCorutine(time));
        }

        /// <summary>
        /// Shows the green material for the given scaled-time seconds, then the transparent one.
        /// Only materials change, not the line object's active state, and the Image tint set here
        /// is not reverted.
        /// </summary>
        private IEnumerator HigligCorutine(float time)
        {
            SetActiveVisual(true);
            if (Image)
            {
                Image.color = Singleton<EffectManager>.Instance.ArrowPositiveColor;
            }

            yield return new WaitForSeconds(time);


            SetActiveVisual(false);


        }

        public void SetActiveVisual(bool active)
        {
            if (Arrow)
            {
                if (active)
                {
                    Arrow.material = Singleton<EffectManager>.Instance.MaterialGreen;
                }
                else
                {
                    Arrow.material = Singleton<EffectManager>.Instance.MaterialTrans;
                }
            }
        }

        public void SetAttackArrow(Vector3 position, Color color, float offsetDistance = 0f)
        {
            if (Arrow)
            {
                _showingArrow = true;

                if (!Arrow.gameObject.activeSelf && !_turnOffArrow)
                {
                    Arrow.gameObject.SetActive(true);
                }

                // Works in the XY plane; z is dropped here and restored from this transform below.
                Vector2 direction = position - _arrowTransform.position;

                // Example: a target 100 units away with offsetDistance 20 gives an endpoint 80
                // units along the same direction. An offset larger than the distance gives a
                // negative length, placing the endpoint on the opposite side.
                float distance = direction.magnitude - offsetDistance;
                Vector2 direction2 = direction.normalized * distance;
                Vector3 position1 = new Vector3(direction2.x, direction2.y, 0) + _arrowTransform.position;

                // Colors are compared exactly against the two EffectManager arrow colors; any
                // other color, including Color.clear, gets the transparent material.
                if (color != Color.clear)
                {
                    if (color == Singleton<EffectManager>.Instance.ArrowNegativeColor)
                    {
                        Arrow.material = Singleton<EffectManager>.Instance.MaterialRed;
                    }
                    else if (color == Singleton<EffectManager>.Instance.ArrowPositiveColor)
                    {
                        Arrow.material = Singleton<EffectManager>.Instance.MaterialGreen;
                    }
                    else
                    {
                        Arrow.material = Singleton<EffectManager>.Instance.MaterialTrans;

                    }
                }
                else
                {
                    Arrow.material = Singleton<EffectManager>.Instance.MaterialTrans;
                }

                // The curve runs from the computed endpoint back to this transform. Bend grows
                // with the horizontal gap: a target 100 units to the left gives 2, and one 100
                // units to the right gives -2, so the bulge flips side with direction.
                DrawArrow(position1.WithZ(_arrowTransform.position.z), _arrowTransform.position, (_arrowTransform.position.x - position.x) / 50f);
            }
        }

        private void DrawArrow(Vector3 origin, Vector3 target, float bendParam)
        {
            Vector3 ab = target - origin;

            // Crossing with forward gives a vector in the XY plane perpendicular to AB and as long
            // as AB, so the bulge scales with the arrow's length.
            Vector3 abPerp = Vector3.Cross(ab, Vector3.forward);

            Vector3[] points = new Vector3[STEPS];

            for (int i = 0; i < STEPS; i++)
            {
                float t = i / (STEPS - 1f);  // parameter for the target curve AB
                // GetParabolaY is 0 at both ends and 1 at t = 0.5, so the midpoint is pushed out
                // by bendParam times the perpendicular vector.
                float y = bendParam * this.GetParabolaY(t);  // calculate the curve height

                points[i] = origin + t * ab + y * abPerp;
            }

            if (Arrow != null)
            {
                Arrow.positionCount = STEPS;
                Arrow.SetPositions(points);
                Arrow.widthMultiplier = 2f;
            }

        }

        /// <summary>
        /// Returns 1 - (2x - 1)^2: 0 at x = 0 and x = 1, 1 at x = 0.5, and 0.75 at x = 0.25.
        /// </summary>
        private float GetParabolaY(float x)
        {
            float num = 2f * x - 1f;
            return 1f - num * num;
        }

        /// <summary>
        /// While the override is on, the line object is already inactive, so only the flag changes.
        /// </summary>
        internal void HideArrow()
        {
            _showingArrow = false;
            if (Arrow && !_turnOffArrow)
            {
                Arrow.gameObject.SetActive(false);
            }
        }
    }
}
