/*
 * Describes one tutorial as a ScriptableObject asset: a serialized list of step setups plus the
 * run-time state needed to step through them on a TutorialMainWindow. FillTutorialSetups first
 * binds target transforms to steps by index. Initialize then copies the window's UI references,
 * wires GetNextPart to the hole's button and the continue button, and shows step 0. Each
 * GetNextPart advances the index and closes the window after the last step; otherwise it
 * recomputes the target point, asks the window to move the hole, updates the guide text and
 * dispatches the new index. Because the asset is shared, its target bindings carry over until the
 * next fill.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Objects;
using DorlaVia.ExtensionMethods;
using DorlaVia.I2Utils;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Windows.Tutorial
{
    [CreateAssetMenu(fileName = "TutorialTask", menuName = "DorlaVia/Tutorial/TutorialTask")]
    public class TutorialTask : ScriptableObject
    {
        [Serializable]
        public class TutorialPart
        {
            /// <summary>
            /// Applied as the localScale of the hole's image, so (2, 1) doubles its width.
            /// </summary>
            public Vector2 HoleScale = Vector2.one;
            /// <summary>
            /// Added in root-canvas space to the target point; it is not applied when the step has
            /// no target.
            /// </summary>
            public Vector2 PointerOffset;
            public TutorialArrowController.ArrowDirection ArrowDirection;
            public float ArrowOffsetFromCenter;
            /// <summary>
            /// The anchored position of the guide panel for this step.
            /// </summary>
            public Vector2 TutorialPosition;
            public I2TermSelector TutorialTerm;
            /// <summary>
            /// Shows the continue button and hides the arrow for this step.
            /// </summary>
            public bool TextOnly;
            /// <summary>
            /// A property, so Unity does not serialize it; FillTutorialSetups sets it at run time.
            /// </summary>
            public Transform PointerPosition { get; set; }
        }

        [Header("Setups")]
        public List<TutorialPart> TutorialSetups;

        protected int CurrentIndex = 0;

        protected TutorialMainWindow WindowRef;
        protected object ActiveWindowRef;

        private RectTransform _windowCanvasRT;
        private TutorialArrowController _tutorialArrow;
        private GameObject _tutorialHole;
        private Image _bck1;
        private Image _bck2;
        private Image _bck3;
        private Image _bck4;
        private Image _pointingbck;
        private GameObject _newpointingbck;
        private GameObject _tutorialGuide;
        private GameObject _tutorialBackground;
        private Button _actionButton;
        private Button _continueButton;
        private bool _reactOnClick;

        private TutorialPart _currentPart;
        private Vector2 _pointerPos;
        private Vector2 _lastPointerPos;

        private Vector2 _guidePos;
        private Vector2 _finalPos;

        /// <summary>
        /// Marks a step with no target: the hole and arrow are placed at this point, and the next
        /// move away from it is made instantly.
        /// </summary>
        private Vector2 _voidPosition = new Vector2(-1000, -1000);

        /// <summary>
        /// Dispatched with the new index after each advance that does not close the window.
        /// </summary>
        private Signal<int> _nextStepSignal = new Signal<int>();

        /// <summary>
        /// Removes the handlers this task put on the cached buttons, along with every signal
        /// listener. Initialize calls it first to drop the wiring from a previous run.
        /// </summary>
        void OnDisable()
        {
            if (_actionButton != null)
            {
                _actionButton.onClick.RemoveListener(GetNextPart);
            }
            if (_continueButton != null)
            {
                _continueButton.onClick.RemoveListener(GetNextPart);
            }
            _nextStepSignal.RemoveListenerAll();
        }

        /// <summary>
        /// Binds targets to steps by index. On a length mismatch it logs an error and binds only
        /// the shorter count. Example: 3 transforms for 4 setups fill setups 0 to 2, and setup 3
        /// keeps any target from an earlier fill.
        /// </summary>
        public void FillTutorialSetups(List<Transform> objectPositions)
        {
            var maxLength = objectPositions.Count;
            if (objectPositions.Count != TutorialSetups.Count)
            {
                Debug.LogError("Tutorial steps has no excepted length!");
                maxLength = Mathf.Min(objectPositions.Count, TutorialSetups.Count);
            }

            for (var i = 0; i < maxLength; i++)
            {
                TutorialSetups[i].PointerPosition = objectPositions[i];
            }
        }

        public void Initialize(TutorialMainWindow windowRef, object activeWindowRef, bool react, bool shadow, Action<int> nexStepAction)
        {
            // This must run before the new references are cached, since it unhooks the buttons
            // still held from the last run.
            OnDisable();
            WindowRef = windowRef;
            ActiveWindowRef = activeWindowRef;
            _tutorialArrow = windowRef.TutorialArrow;
            _tutorialHole = WindowRef.TutorialHole;        
            _tutorialBackground = WindowRef.TutorialBackground;
            _tutorialGuide = WindowRef.TutorialGuide;
            _windowCanvasRT = WindowRef.CanvasRT;
            _bck1 = WindowRef.bck1;
            _bck2 = WindowRef.bck2;
            _bck3 = WindowRef.bck3;
            _bck4 = WindowRef.bck4;  
            _newpointingbck = WindowRef.newpointingbck;
            _pointingbck = WindowRef.pointingbck;
            // GetComponentInChildren also finds a Button on the hole itself. The button's Image
            // must exist, and its raycastTarget follows react, so without react clicks on the hole
            // do not advance the step.
            _actionButton = _tutorialHole.GetComponentInChildren<Button>();
            if (_actionButton != null)
            {           
                _actionButton.GetComponent<Image>().raycastTarget = react;
                if (react)
                {
                    _actionButton.onClick.AddListener(GetNextPart);
                }
            }

            CurrentIndex = 0;
            // At least one setup is needed, otherwise this index throws.
            _currentPart = TutorialSetups[CurrentIndex];

            _continueButton = WindowRef.Continue;
            if (_continueButton != null)
            {
                // The continue button always advances, but it is shown only on text-only steps.
                _continueButton.onClick.AddListener(GetNextPart);            
            }

            if (_currentPart.TextOnly && _continueButton != null)
            {
                _continueButton.gameObject.SetActive(true);
            }
            else if (_continueButton != null)
            {
                _continueButton.gameObject.SetActive(false);
            }


            if (nexStepAction != null)
            {
                _nextStepSignal.AddListener(nexStepAction);
            }

            // Step 0 is placed directly; later steps move through the window's coroutine instead.
            ComputePointerPos();
            UpdatePointerPos();
            InitializeArrow();
            DisplayTutorialGuide();

            // The shadow state is set once here and kept for every step.
            ShowShadow(shadow);
        }

        /// <summary>
        /// Shows either the plain background or the four shading images with the pointing image,
        /// never both.
        /// </summary>
        public void ShowShadow(bool show)
        {
            _tutorialBackground.SetActive(!show);
            _bck1.gameObject.SetActive(show);
            _bck2.gameObject.SetActive(show);
            _bck3.gameObject.SetActive(show);
            _bck4.gameObject.SetActive(show);
            _pointingbck.enabled = show;
        }

        private void DisplayTutorialGuide()
        {
            // Positions the guide and sets its localized term for the current step.
            _tutorialGuide.GetComponent<RectTransform>().anchoredPosition = _currentPart.TutorialPosition;
            WindowRef.GuideText.SetTerm(_currentPart.TutorialTerm.Term);
        }

        /// <summary>
        /// The window calls this when the hole reaches its target. The arrow snaps to the hole's
        /// world position, its local z is zeroed, and it is set up for the current step.
        /// </summary>
        public void MoveHoleAnimDone()
        {
            _tutorialArrow.transform.position = _tutorialHole.transform.position;
            _tutorialArrow.transform.localPosition = _tutorialArrow.transform.localPosition.WithZ(0);

            InitializeArrow();
        }

        private void ComputePointerPos()
        {
            // The old point is stored first so GetNextPart can tell whether the hole is coming
            // from the void position.
            _lastPointerPos = _pointerPos;
            if (_currentPart.PointerPosition == null)
            {
                _pointerPos = _voidPosition;
                return;
            }

            if (_currentPart.PointerPosition != null)
            {
                var canvas = _currentPart.PointerPosition.GetComponentInParent<Canvas>();
                // Converts the target's world position into the local space of its root canvas,
                // and the offset is added after that. Example: a target at (200, 150) with offset
                // (0, -40) gives (200, 110). The target needs a parent Canvas.
                _pointerPos = canvas.rootCanvas.transform.InverseTransformPoint(_currentPart.PointerPosition.position);
            }

            _pointerPos += _currentPart.PointerOffset;

        }

        private void UpdatePointerPos()
        {
            // Maps the root-canvas point back to world space through the hole's root canvas, so it
            // lines up with the target when both share that root canvas. The local z is then
            // flattened to 0.
            var canvas = _tutorialHole.GetComponentInParent<Canvas>();
            _tutorialHole.transform.position = canvas.rootCanvas.transform.TransformPoint(_pointerPos);
            _tutorialArrow.transform.position = canvas.rootCanvas.transform.TransformPoint(_pointerPos);
            _tutorialHole.transform.localPosition = _tutorialHole.transform.localPosition.WithZ(0);
            _tutorialArrow.transform.localPosition = _tutorialArrow.transform.localPosition.WithZ(0);

            // HoleScale goes on the first Image found on the hole or its children.
            _tutorialHole.GetComponentInChildren<Image>().transform.localScale = _currentPart.HoleScale;
        }

        private void InitializeArrow()
        {
            // Hidden on text-only steps, though the arrow is still configured with this step's
            // offset and direction.
            if (_currentPart.TextOnly)
            {
                _tutorialArrow.gameObject.SetActive(false);
            }
            else
            {
                _tutorialArrow.gameObject.SetActive(true);
            }

            _tutorialArrow.Initialize(null, Vector3.one, _currentPart.ArrowOffsetFromCenter, _currentPart.ArrowDirection);
            _tutorialArrow.SetArrow();
        }

        /// <summary>
        /// Lets other code advance the tutorial exactly as a click would.
        /// </summary>
        public void ContinueInTutorial()
        {
            GetNextPart();
        }

        protected virtual void GetNextPart()
        {
            CurrentIndex++;
            // The index is incremented before the check, so with 3 setups a click at index 2
            // reaches 3 and closes the window without dispatching the signal.
            if (CurrentIndex == TutorialSetups.Count)
            {
                WindowRef.CloseWindow();
            }
            else
            {
                if (WindowRef)
                {
                    WindowRef.NextStep(CurrentIndex);
                }

                _currentPart = TutorialSetups[CurrentIndex];
                ComputePointerPos();

                // The continue button's visibility is refreshed for the new step.
                if (_currentPart.TextOnly && _continueButton != null)
                {
                    _continueButton.gameObject.SetActive(true);
                }
                else if (_continueButton != null)
                {
                    _continueButton.gameObject.SetActive(false);
                }

                // Coming from the void position, the hole jumps into place instead of sliding in
                // from far away.
                if (_lastPointerPos == _voidPosition)
                {
                    WindowRef.MoveHoleAnim(_pointerPos, true);
                }
                else
                {
                    WindowRef.MoveHoleAnim(_pointerPos);
                }

                DisplayTutorialGuide();
                // Dispatched last, so listeners see the new step already on screen.
                _nextStepSignal.Dispatch(CurrentIndex);
            }
        }
    }
}
