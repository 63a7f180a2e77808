/*
 * Transition that fades the old screenshot out above a second sprite layer; the tick loop changes
 * only the first sprite's alpha. Two child sprites are built, with the old-screen sprite sorted
 * above the new one, and each is scaled when its screenshot is assigned. It declares that it needs
 * no second screenshot. StartTransition waits for the end of two frames, drives the alpha along
 * AnimationCurveY over Duration, then calls OnAnimationComplete.
 */
using System.Collections;
using DorlaVia.ExtensionMethods;
using UnityEngine;

namespace DorlaVia.View.Screen.ScreenTransition.transitions
{
    public class SlideTransition : AScreenTransition
    {
        public AnimationCurve AnimationCurveY;
        public float Duration = 0.5f;

        private GameObject _slide1;
        private GameObject _slide2;
        
        public override bool UsesScreenShot2
        {
            get { return false; }
        }

        protected void Awake()
        {
            InitTransitionObjects();
        }

        /// <summary>
        /// AddComponent runs Awake, which builds the child sprites, before Initialize is called on
        /// the new transition.
        /// </summary>
        public static GameObject CreateSlideTransitionObject(TransitionManager manager, out SlideTransition transition)
        {
            var go = new GameObject("SlideTransition");
            transition = go.AddComponent<SlideTransition>();
            transition.Initialize(manager);
            return go;
        }

        public override void Initialize(TransitionManager manager)
        {
            InitTransitionObjects();

            base.Initialize(manager);
        }

        public override Texture2D ScreenShot1
        {
            set
            {
                // The factor scales a full-screen capture at 100 pixels per unit to 7.2 units
                // high; at 1080 pixels the sprite is 10.8 units and the factor 0.667 brings it to
                // 7.2, the view height of an orthographic camera of size 3.6.
                float multiplier = 720f / UnityEngine.Screen.height;
                _slide1.transform.localScale = new Vector3(multiplier, multiplier);
                base.ScreenShot1 = value;
            }
        }

        public override Texture2D ScreenShot2
        {
            set
            {
                float multiplier = 720f / UnityEngine.Screen.height;
                _slide2.transform.localScale = new Vector3(multiplier, multiplier);
                base.ScreenShot2 = value;
            }
        }

        public override IEnumerator StartTransition(Cube.TransitionParams transitionParams = null)
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            yield return Manager.StartCoroutine(TickProgressPropertyInMaterial(Duration));
            OnAnimationComplete();
        }

        public IEnumerator TickProgressPropertyInMaterial(float duration, bool reverseDirection = false)
        {
            float start = reverseDirection ? 1 : 0,
                end = reverseDirection ? 0 : 1,
                elapsed = 0f;


            while (elapsed < duration)
            {
                elapsed += Manager.DeltaTime;

                // The curve is sampled at the elapsed fraction and the alpha is set to 1 - step,
                // so a curve rising from 0 to 1 fades the old screen from opaque to clear.
                var step = Mathf.Lerp(start, end, AnimationCurveY.Evaluate(elapsed / duration));
                var height = Manager.TransitionCamera.orthographicSize * 2;

                var color = SpriteRenderer1.color;
                color.a = 1 - step;
                SpriteRenderer1.color = color;

                yield return null;
            }

            // Alpha is set back to opaque after the loop so the next run starts fully visible.
            var tmp = SpriteRenderer1.color;
            tmp.a = 1;
            SpriteRenderer1.color = tmp;
        }

        public override void SetToPreAnimationState(Cube.TransitionParams transitionParams = null)
        {
            base.SetToPreAnimationState(transitionParams);
            // The second slide is moved one full view height down, for example 7.2 units below
            // with orthographic size 3.6.
            _slide2.transform.localPosition =
                _slide2.transform.localPosition.WithY(-Manager.TransitionCamera.orthographicSize * 2);
        }
        
        private void InitTransitionObjects()
        {
            _slide1 = new GameObject("Slide1");
            _slide1.transform.parent = transform;
            _slide1.transform.localPosition = Vector3.zero;
            SpriteRenderer1 = _slide1.AddComponent<SpriteRenderer>();
            // Sorting order 1 against 0 draws the old screen over the new one, so fading it
            // reveals the layer below.
            SpriteRenderer1.sortingOrder = 1;
            
            var color = SpriteRenderer1.color;
            color.a = 1;
            SpriteRenderer1.color = color;

            _slide2 = new GameObject("Slide2");
            _slide2.transform.parent = transform;
            _slide2.transform.localPosition = Vector3.zero;
            SpriteRenderer2 = _slide2.AddComponent<SpriteRenderer>();
            SpriteRenderer2.sortingOrder = 0;
        }
    }
}
