/*
 * Animator-driven transition that puts the old and new screenshots on two perpendicular faces of a
 * cube in front of the transition camera and fires one of four animator triggers. The direction
 * comes from TransitionParams and is Left by default. SetToPreAnimationState stores the direction
 * so the ScreenShot1 setter can lay out the cube early, and StartAnimation lays it out again with
 * the direction it is given. UpdateCube sizes each face to fill the camera view at
 * DistanceFromCamera and sets the faces half a face width or height from the cube centre.
 */
using DorlaVia.ExtensionMethods;
using UnityEngine;

namespace DorlaVia.View.Screen.ScreenTransition.transitions.Cube
{
    public class CubeTransition : AnimatorTransition
    {
        public Transform CubeTransform;
        public float DistanceFromCamera = 6;

        /// <summary>
        /// The hashes are computed once; the names must match the trigger parameters in the
        /// Animator controller.
        /// </summary>
        private static int animateLeft = Animator.StringToHash("Left");
        private static int animateRight = Animator.StringToHash("Right");
        private static int animateUp = Animator.StringToHash("Up");
        private static int animateDown = Animator.StringToHash("Down");

        private TransitionParams.AnimationDirection _currentDirection;

        public override void SetToPreAnimationState(TransitionParams transitionParams = null)
        {
            base.SetToPreAnimationState(transitionParams);
            // Left is set first so that, with no params, an earlier transition's direction does
            // not carry over.
            _currentDirection = TransitionParams.AnimationDirection.Left;

            if (transitionParams != null)
            {
                _currentDirection = transitionParams.Direction;
            }
        }

        public override Texture2D ScreenShot1
        {
            set
            {
                base.ScreenShot1 = value;
                // This uses the direction last stored by SetToPreAnimationState; Left is the
                // enum's default value, so it applies if none was stored.
                UpdateCube(_currentDirection, Manager.TransitionCamera);
            }
        }

        protected override void StartAnimation(TransitionParams transitionParams)
        {
            base.StartAnimation(transitionParams);
                
            if (transitionParams != null)
            {
                UpdateCube(transitionParams.Direction, Manager.TransitionCamera);
                switch (transitionParams.Direction)
                {
                    // Putting default with Left means any value outside the four cases animates
                    // left.
                    default:
                    case TransitionParams.AnimationDirection.Left:
                        Animator.SetTrigger(animateLeft);
                        break;
                    case TransitionParams.AnimationDirection.Right:
                        Animator.SetTrigger(animateRight);
                        break;
                    case TransitionParams.AnimationDirection.Up:
                        Animator.SetTrigger(animateUp);
                        break;
                    case TransitionParams.AnimationDirection.Down:
                        Animator.SetTrigger(animateDown);
                        break;
                }
            }
            else
            {
                UpdateCube(TransitionParams.AnimationDirection.Left, Manager.TransitionCamera);
                Animator.SetTrigger(animateLeft);
            }
        }

        void UpdateCube(TransitionParams.AnimationDirection direction, Camera camera)
        {
            Transform sprite1 = SpriteRenderer1.gameObject.transform;
            Transform sprite2 = SpriteRenderer2.gameObject.transform;

            // The view's corners at that depth, turned into world points, give the visible width
            // and height; for example, an orthographic camera of size 3.6 at 16:9 gives 12.8 by
            // 7.2.
            var pos = new Vector3(0, 0, DistanceFromCamera);
            Vector3 origin = camera.ViewportToWorldPoint(pos);
            pos.Set(1, 1, DistanceFromCamera);
            Vector3 oppPoint = camera.ViewportToWorldPoint(pos);
            float width = (oppPoint.x - origin.x);
            float height = (oppPoint.y - origin.y);

            // Scale is the view size divided by the sprite size, so a 1280x720 sprite at 100
            // pixels per unit (12.8 by 7.2) gets scale 1. If the second renderer has no sprite,
            // the first sprite's size is used for it as well.
            var size = SpriteRenderer1.sprite.bounds.size;
            sprite1.localScale = new Vector3(width / size.x, height / size.y, 1);
            if (SpriteRenderer2.sprite != null)
            {
                size = SpriteRenderer2.sprite.bounds.size;
            }
            sprite2.localScale = new Vector3(width / size.x, height / size.y, 1);

            switch (direction)
            {
                case TransitionParams.AnimationDirection.Left:
                    CubeTransform.localRotation = Quaternion.identity;
                    break;
                case TransitionParams.AnimationDirection.Right:
                    // For Right and Down the cube is turned 90 degrees in advance and the two
                    // faces swap slots, so the old screen still faces the camera and the new one
                    // sits on the opposite side from the Left and Up layout.
                    CubeTransform.localRotation = Quaternion.Euler(0f, 90f, 0f);
                    //flip sprites
                    Transform temp = sprite1;
                    sprite1 = sprite2;
                    sprite2 = temp;
                    break;
                case TransitionParams.AnimationDirection.Up:
                    CubeTransform.localRotation = Quaternion.identity;
                    break;
                case TransitionParams.AnimationDirection.Down:
                    CubeTransform.localRotation = Quaternion.Euler(90f, 0f, 0f);
                    //flip sprites
                    temp = sprite1;
                    sprite1 = sprite2;
                    sprite2 = temp;
                    break;
            }

            // The cube centre is pushed back by half a face so the front face sits exactly at
            // DistanceFromCamera; with width 12.8 the centre is at local z 12.4 and the front face
            // at -6.4 from it, which is 6.
            if (direction == TransitionParams.AnimationDirection.Left ||
                direction == TransitionParams.AnimationDirection.Right)
            {
                float offset = width / 2;
                CubeTransform.localPosition = new Vector3(0, 0, DistanceFromCamera + offset);
                sprite1.localPosition = new Vector3(0, 0, -offset);
                sprite2.localPosition = new Vector3(offset, 0, 0);

                sprite1.localRotation = Quaternion.identity;
                // The side face sits half a width to the right and is turned -90 degrees about Y,
                // making it perpendicular to the front face.
                sprite2.localRotation = Quaternion.Euler(0, -90, 0);
            }
            else
            {
                float offset = height / 2;
                CubeTransform.localPosition = new Vector3(0, 0, DistanceFromCamera + offset);
                sprite1.localPosition = new Vector3(0, 0, -offset);
                sprite2.localPosition = new Vector3(0, -offset, 0);
                
                sprite1.localRotation = Quaternion.identity;
                sprite2.localRotation = Quaternion.Euler(-90, 0, 0);
            }
        }

        /// <summary>
        /// Makes this object the cube and gets or adds its Animator; it reuses direct children
        /// named OldScreen and NewScreen, or creates them, so another call adds no duplicates.
        /// </summary>
        void InitializeStructure()
        {
            CubeTransform = transform;
            Animator = CubeTransform.GetOrAddComponent<Animator>();

            Transform child = CubeTransform.Find("OldScreen");
            if (child != null && child.parent == CubeTransform)
            {
                SpriteRenderer1 = child.GetOrAddComponent<SpriteRenderer>();
            }
            else
            {
                child = new GameObject("OldScreen").transform;
                child.parent = CubeTransform;
                SpriteRenderer1 = child.GetOrAddComponent<SpriteRenderer>();
            }

            child = CubeTransform.Find("NewScreen");
            if (child != null && child.parent == CubeTransform)
            {
                SpriteRenderer2 = child.GetOrAddComponent<SpriteRenderer>();
            }
            else
            {
                child = new GameObject("NewScreen").transform;
                child.parent = CubeTransform;
                SpriteRenderer2 = child.GetOrAddComponent<SpriteRenderer>();
            }
        }
    }
}
