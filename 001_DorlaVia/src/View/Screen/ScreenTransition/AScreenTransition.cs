/*
 * Base MonoBehaviour for transitions that show the outgoing and incoming screens as two sprites.
 * TransitionManager calls Initialize once, which stores the manager and hides both renderers.
 * Screenshots assigned through ScreenShot1 and ScreenShot2 become centred sprites on the matching
 * renderer, and ShowScreenOverlay turns both renderers on before StartTransition runs.
 * OnAnimationComplete, which a subclass calls when its animation ends, hides the sprites again and
 * fires OnTransitionComplete.
 */
using DorlaVia.View.Screen.ScreenTransition.transitions.Cube;
using UnityEngine;

namespace DorlaVia.View.Screen.ScreenTransition
{
    public abstract class AScreenTransition : MonoBehaviour, IScreenTransition
    {
        public SpriteRenderer SpriteRenderer1;
        public SpriteRenderer SpriteRenderer2;
        public Color ClearColor;

        [Header("Camera")]
        public CameraClearFlags CameraClear = CameraClearFlags.Nothing;

        private strange.extensions.signal.impl.Signal _onTransitionCompleteSignal;
        private Sprite _sprite1;
        private Sprite _sprite2;
        private Texture2D _texture1;
        private Texture2D _texture2;

        protected TransitionManager Manager;

        public strange.extensions.signal.impl.Signal OnTransitionComplete
        {
            // The signal is created on first read, so every listener added through this property
            // shares one instance.
            get { return _onTransitionCompleteSignal ?? (_onTransitionCompleteSignal = new strange.extensions.signal.impl.Signal()); }
        }

        /// <summary>
        /// Subclass overrides can read Manager from here on; CubeTransition's ScreenShot1 setter,
        /// for example, uses Manager.TransitionCamera.
        /// </summary>
        public virtual void Initialize(TransitionManager manager)
        {
            Manager = manager;
            SpriteRenderer1.enabled = false;
            SpriteRenderer2.enabled = false;
        }

        public void ShowScreenOverlay(TransitionParams transitionParams = null)
        {
            if (Manager.TransitionCamera != null)
            {
            }

            SetToPreAnimationState(transitionParams);
        }

        /// <summary>
        /// Overrides call this base first so both renderers are visible before they lay out their
        /// own objects.
        /// </summary>
        public virtual void SetToPreAnimationState(TransitionParams transitionParams = null)
        {
            SpriteRenderer1.enabled = true;
            SpriteRenderer2.enabled = true;
        }

        public abstract System.Collections.IEnumerator StartTransition(TransitionParams transitionParams = null);

        public virtual Texture2D ScreenShot1
        {
            set
            {
                _texture1 = value;

                if (_texture1 != null)
                {
                    // The rect covers the whole texture, the pivot is the centre and there are 100
                    // pixels per unit, so a 1280x720 screenshot becomes a sprite 12.8 by 7.2 world
                    // units.
                    _sprite1 = Sprite.Create(_texture1,
                        new Rect(0, 0, _texture1.width, _texture1.height),
                        new Vector2(0.5f, 0.5f),
                        100);

                    if (SpriteRenderer1 != null)
                    {
                        SpriteRenderer1.sprite = _sprite1;
                    }
                }
                else
                {
                    // Assigning null clears the sprite so an earlier screenshot is not shown
                    // again.
                    _sprite1 = null;
                    SpriteRenderer1.sprite = null;
                }
            }
            get { return _texture1; }
        }

        public virtual Texture2D ScreenShot2
        {
            set
            {
                _texture2 = value;

                if (_texture2 != null)
                {
                    _sprite2 = Sprite.Create(_texture2,
                        new Rect(0, 0, _texture2.width, _texture2.height),
                        new Vector2(0.5f, 0.5f),
                        100);


                    if (SpriteRenderer2 != null)
                    {
                        SpriteRenderer2.sprite = _sprite2;
                    }
                }
                else
                {
                    _sprite2 = null;
                    SpriteRenderer2.sprite = null;
                }
            }
            get { return _texture2; }
        }

        /// <summary>
        /// TransitionManager reads these flags before capturing; an override that returns false
        /// skips that capture, as SlideTransition does for the second screenshot.
        /// </summary>
        public virtual bool UsesScreenShot1
        {
            get { return true; }
        }

        public virtual bool UsesScreenShot2
        {
            get { return true; }
        }

        /// <summary>
        /// The renderers are hidden before dispatch, so listeners run with the overlay already
        /// gone; dispatch is skipped if OnTransitionComplete was never read.
        /// </summary>
        protected virtual void OnAnimationComplete()
        {
            SpriteRenderer1.enabled = false;
            SpriteRenderer2.enabled = false;
            _onTransitionCompleteSignal?.Dispatch();
        }
    }
}
