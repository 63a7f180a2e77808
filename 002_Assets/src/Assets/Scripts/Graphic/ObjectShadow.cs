/*
 * Scales a shadow sprite by how far Target is above it and moves the shadow on X to match Target.
 * The shadow is largest at MinHeight and smallest at MaxHeight, between the bounds in ScaleXLimits
 * and ScaleYLimits. It also updates in edit mode.
 */
using DorlaVia.ExtensionMethods;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Graphic
{
    [RequireComponent(typeof(SpriteRenderer))]
    [ExecuteInEditMode]
    public class ObjectShadow : MonoBehaviour
    {
        public Transform Target;
        public bool Follow = true;
        public float MinHeight = 0f;
        public float MaxHeight;

        /// <summary>
        /// In each limit, x is the scale at MaxHeight and y the scale at MinHeight.
        /// </summary>
        public Vector2 ScaleXLimits = new Vector2(0.5f, 1f);
        public Vector2 ScaleYLimits = new Vector2(0.5f, 1f);

        private Transform _transform;

        private float _scaleXDelta;
        private float _scaleYDelta;

        private float _oneOverHeightDelta;

        void Awake()
        {
            _transform = this.transform;
            // Deltas are computed only here, so changes to the limits or heights take effect only
            // after Awake runs again.
            RecalculateDeltas();
        }
        void Update()
        {
            if(Follow)
            {
                if(Target != null)
                {
                    float newHeight = Target.position.y - _transform.position.y;

                    // With MinHeight 0, MaxHeight 4 and the target 1 unit above the shadow, scale
                    // is 1 - 1 * 0.25 = 0.75 before MathHelper.Saturate. X scale then becomes 0.5
                    // + 0.5 * 0.75 = 0.875.
                    float scale = 1 - (newHeight - MinHeight) * _oneOverHeightDelta;
                    scale = MathHelper.Saturate(scale);

                    _transform.localScale = new Vector3(ScaleXLimits.x + _scaleXDelta * scale, ScaleYLimits.x + _scaleYDelta * scale);
                    // Only X is taken from the target; the shadow keeps its own Y.
                    _transform.position = _transform.position.WithX(Target.position.x);
                }
            }
            
        }

        private void RecalculateDeltas()
        {
            _scaleXDelta = ScaleXLimits.y - ScaleXLimits.x;
            _scaleYDelta = ScaleYLimits.y - ScaleYLimits.x;

            float heightDelta = MaxHeight - MinHeight;

            // Equal heights would divide by zero. The tiny factor instead keeps scale close to 1,
            // so the shadow stays near full size.
            if (heightDelta == 0)
            {
                _oneOverHeightDelta = 0.000001f;
            }
            else
            {
                _oneOverHeightDelta = 1f / (MaxHeight - MinHeight);
            }
        }
    }
}
