/*
 * Singleton that picks, prepares and runs a transition between two named screens. Initialize makes
 * or reuses a container GameObject holding a camera tagged "Transition", moves the manager to z
 * -100 and deactivates the container. Start then calls Initialize on the default transition and
 * once on each distinct preset transition. A screen change runs PrepareTransition to choose a
 * transition and its params, OnOldScreenClosing and OnNewScreenLoaded to capture screenshots,
 * EnableTransitionOverlay and Animate. PrepareTransition has to run first because the other steps
 * read the transition it stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DorlaVia.EditorUtils.EditorAttributes;
using DorlaVia.Utils;
using DorlaVia.View.Screen.ScreenTransition.transitions.Cube;
using UnityEngine;

namespace DorlaVia.View.Screen.ScreenTransition
{
    public class TransitionManager : Singleton<TransitionManager>
    {
        public bool UseUnscaledDeltaTime;
        [DisableInInspector] public Texture2D Texture1;
        [DisableInInspector] public Texture2D Texture2;

        public AScreenTransition DefaultTransition;
        public TransitionParams DefaultTransitionParams;
        public TransitionPreset[] TransitionPresets;


        private AScreenTransition _currentTransition;
        private TransitionParams _currentTransitionParams;
        [SerializeField] private GameObject _transitionsContainer;
        private readonly Vector3 _defaultPosition = new Vector3(0, 0, -100);

        public Camera TransitionCamera;

        /// <summary>
        /// Unscaled time keeps transitions moving while Time.timeScale is 0.
        /// </summary>
        public float DeltaTime => UseUnscaledDeltaTime ? Time.unscaledDeltaTime : Time.deltaTime;

        public GameObject TransitionsContainer
        {
            get => _transitionsContainer;
            private set => _transitionsContainer = value;
        }

        protected override void Initialize()
        {
            base.Initialize();

            if (_transitionsContainer == null)
            {
                _transitionsContainer = new GameObject("Transitions Container");
                _transitionsContainer.transform.SetParent(transform);
            }

            // The camera lives on the container, so setting Active also turns the transition
            // camera on or off.
            TransitionCamera = _transitionsContainer.GetComponent<Camera>();

            if (TransitionCamera == null)
            {
                TransitionCamera = _transitionsContainer.gameObject.AddComponent<Camera>();
            }

            TransitionCamera.tag = "Transition";
            transform.position = _defaultPosition;
            // The container stays inactive until EnableTransitionOverlay turns it on.
            Active = false;
        }

        void Start()
        {
            // The IndexOf check stops a transition shared by several presets from being
            // initialized more than once; 5 is only the starting capacity.
            List<AScreenTransition> transitions = new List<AScreenTransition>(5);
            if (DefaultTransition != null)
            {
                transitions.Add(DefaultTransition);
            }

            if (TransitionPresets != null)
            {
                for (int i = 0; i < TransitionPresets.Length; i++)
                {
                    AScreenTransition transition = TransitionPresets[i].Transition;
                    if (transitions.IndexOf(transition) == -1)
                    {
                        transitions.Add(transition);
                    }
                }
            }

            for (int i = 0; i < transitions.Count; i++)
            {
                AScreenTransition transition = transitions[i];
                transition.Initialize(this);
            }
        }

        /// <summary>
        /// An orthographic size of 3.6 makes the visible area 7.2 world units high; the negative
        /// near plane keeps objects slightly behind the camera in view.
        /// </summary>
        void ResetCamera()
        {
            TransitionCamera.orthographic = true;
            TransitionCamera.orthographicSize = 3.6f;
            TransitionCamera.nearClipPlane = -1;
            TransitionCamera.farClipPlane = 30;
        }

        public IEnumerator OnOldScreenClosing(Camera screenCamera)
        {
            // The screenshot is assigned only after the capture coroutine finishes, so the
            // transition builds its sprite from the new texture.
            if (_currentTransition.UsesScreenShot1 && screenCamera != null)
            {
                yield return GetTexture1(screenCamera);
                _currentTransition.ScreenShot1 = Texture1;
            }
        }

        public IEnumerator OnNewScreenLoaded(Camera screenCamera)
        {
            if (_currentTransition != null && _currentTransition.UsesScreenShot2)
            {
                yield return GetTexture2(screenCamera);
                _currentTransition.ScreenShot2 = Texture2;
            }
        }

        public void PrepareTransition(String oldScreen, String newScreen)
        {
            AScreenTransition transition;
            TransitionParams transitionParams;//transition params have properties specific to transitions

            //get the correct transition for this screen change
            if (!GetTransition(oldScreen, newScreen, out transition, out transitionParams))
            {
                // With no matching preset the defaults are used; if DefaultTransition is null,
                // EnableTransitionOverlay and Animate then do nothing.
                transition = DefaultTransition;
                transitionParams = DefaultTransitionParams;
            }

            _currentTransition = transition;
            _currentTransitionParams = transitionParams;
        }

        public void EnableTransitionOverlay()
        {
            if (_currentTransition == null)
            {
                return;
            }

            if (!Active)
            {
                Active = true;
            }

            _currentTransition.ShowScreenOverlay(_currentTransitionParams);
        }

        public IEnumerator Animate(bool deactivateOnComplete = true)
        {
            if (_currentTransition == null)
            {
                yield break;
            }

            // The transition's coroutine is run on the manager and awaited, so the container is
            // deactivated only after the transition finishes.
            yield return StartCoroutine(_currentTransition.StartTransition(_currentTransitionParams));

            // Passing false keeps the container and camera active after the animation.
            if (deactivateOnComplete)
            {
                Active = false;
            }
        }

        public bool Active
        {
            get => _transitionsContainer.activeSelf;
            set => _transitionsContainer.SetActive(value);
        }

        /// <summary>
        /// The first matching preset in array order wins, and each preset's forward match is
        /// checked before its reverse. Example: a preset from "Menu" to "Game" with
        /// UseReverseTransition set also serves Game to Menu, using ReverseTransitionParams.
        /// </summary>
        private bool GetTransition(String oldScreen, String newScreen, out AScreenTransition transition,
            out TransitionParams transitionParams)
        {
            if (TransitionPresets != null)
            {
                for (int i = 0; i < TransitionPresets.Length; i++)
                {
                    TransitionPreset preset = TransitionPresets[i];
                    if (preset.FromScreen == oldScreen && preset.ToScreen == newScreen)
                    {
                        transition = preset.Transition;
                        transitionParams = preset.TransitionParams;
                        return true;
                    }
                    else if (preset.UseReverseTransition && preset.FromScreen == newScreen &&
                             preset.ToScreen == oldScreen)
                    {
                        transition = preset.Transition;
                        transitionParams = preset.ReverseTransitionParams;
                        return true;
                    }
                }
            }

            transition = null;
            transitionParams = null;
            return false;
        }

        IEnumerator GetTexture1(Camera screenCamera)
        {
            // Waiting for the end of the frame lets this frame's rendering finish before the
            // camera is rendered again for the capture.
            yield return new WaitForEndOfFrame();
            if (Texture1 != null)
            {
                // Textures are Unity objects that need Destroy to free their memory, so the
                // previous capture is destroyed before it is replaced.
                Destroy(Texture1);
            }
            Texture1 = getScreenshotTexture(screenCamera);
        }

        IEnumerator GetTexture2(Camera screenCamera)
        {
            yield return new WaitForEndOfFrame();
            if (Texture2 != null)
            {
                Destroy(Texture2);
            }
            Texture2 = getScreenshotTexture(screenCamera);
        }

        /// <summary>
        /// Renders the camera into a temporary render texture at screen size with a 24-bit depth
        /// buffer, then copies the pixels into a new RGB24 texture with no alpha; the caller owns
        /// the returned texture.
        /// </summary>
        private Texture2D getScreenshotTexture(Camera screenCamera)
        {
            int resWidth = UnityEngine.Screen.width; 
            int resHeight = UnityEngine.Screen.height;
            RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);

            RenderTexture originalTarget = screenCamera.targetTexture;
            screenCamera.targetTexture = rt;
            screenCamera.Render();
            RenderTexture.active = rt;
            Texture2D tex = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
            tex.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
            tex.Apply();
            // The camera's own target and the active render texture are put back so later
            // rendering goes where it did before.
            screenCamera.targetTexture = originalTarget;
            RenderTexture.active = null;
            Destroy(rt);
            return tex;
        }
        
        void cleanup()
        {
        }
    }
}
