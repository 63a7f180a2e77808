/*
 * Transition written as a plain class rather than a MonoBehaviour; it builds its own quad
 * GameObject under the manager's container and runs its coroutines through the manager.
 * ShowScreenOverlay sets the material colour and shows the quad, which is textured with the first
 * screenshot. StartTransition ramps the shader's _Progress from 0 to 1 over half the duration,
 * switches the texture to the second screenshot, then ramps it back to 0 over the other half.
 */
using System.Collections;
using DorlaVia.ExtensionMethods;
using DorlaVia.View.Screen.ScreenTransition.transitions.Cube;
using UnityEngine;

namespace DorlaVia.View.Screen.ScreenTransition.transitions
{
    public class FadeTransition2 : IScreenTransition
    {
        public Color fadeToColor = Color.black;
        public float duration = 0.5f;
        public float fadedDelay = 0f;

        private GameObject _rootGameObject;
        private MeshRenderer _meshRenderer;
        private MeshFilter _meshFilter;
        private Mesh _mesh;

        private Texture2D tex1;
        private Texture2D tex2;

        private strange.extensions.signal.impl.Signal _onTransitionCompleteSignal;
        private TransitionManager _manager;

        public strange.extensions.signal.impl.Signal OnTransitionComplete
        {
            get { return _onTransitionCompleteSignal ?? (_onTransitionCompleteSignal = new strange.extensions.signal.impl.Signal()); }
        }

        public void Initialize(TransitionManager manager)
        {
            _manager = manager;

            _rootGameObject = new GameObject();
            _rootGameObject.name = "FadeTransition";
            _rootGameObject.transform.SetParent(manager.TransitionsContainer.transform);
            _rootGameObject.transform.localPosition = new Vector3(0, 0, 1);
            // The x scale is halved, so the quad is half as wide as the mesh that generateQuadMesh
            // builds.
            _rootGameObject.transform.localScale = _rootGameObject.transform.localScale.WithX(0.5f); 

            _meshFilter = _rootGameObject.AddComponent<MeshFilter>();
            _meshRenderer = _rootGameObject.AddComponent<MeshRenderer>();

            var shader = Shader.Find("prime[31]/Transitions/Fader");

            // Reading material gives this renderer its own material instance, so the colour,
            // texture and _Progress changes affect only this quad.
            _meshRenderer.material.shader = shader;

            _mesh = generateQuadMesh();
            _meshFilter.mesh = _mesh;

            _meshRenderer.enabled = false;
        }

        public void ShowScreenOverlay(TransitionParams transitionParams = null)
        {
            _meshRenderer.material.color = fadeToColor;
            _meshRenderer.enabled = true;
        }

        public IEnumerator StartTransition(TransitionParams transitionParams = null)
        {
            // Each half takes duration / 2, so the default 0.5 gives 0.25 to fade in and 0.25 to
            // fade back out.
            yield return _manager.StartCoroutine(tickProgressPropertyInMaterial(duration / 2));
            // The swap happens at the midpoint, when _Progress is at or near 1.
            _meshRenderer.material.mainTexture = tex2;
            yield return _manager.StartCoroutine(tickProgressPropertyInMaterial(duration / 2, true));
        }

        /// <summary>
        /// Progress follows the square of the elapsed fraction, an ease-in. With duration 0.25 and
        /// elapsed 0.125, t is 0.25, giving 0.25 going forward or 0.75 in reverse. Mathf.Lerp
        /// clamps t, so overshooting on the last frame still stays within 0..1.
        /// </summary>
        public IEnumerator tickProgressPropertyInMaterial(float duration, bool reverseDirection = false)
        {
            float start = reverseDirection ? 1 : 0,
                end = reverseDirection ? 0 : 1,
                elapsed = 0f;


            while (elapsed < duration)
            {
                elapsed += _manager.DeltaTime;

                var step = Mathf.Lerp(start, end, Mathf.Pow(elapsed / duration, 2));

                _meshRenderer.material.SetFloat("_Progress", step);

                yield return null;
            }
        }

        /// <summary>
        /// Builds a quad 10 units high (h is half the height) at z 10, with its width matched to
        /// the screen's aspect; at 1920x1080, w is about 8.89. The two triangles share the diagonal
        /// between vertices 1 and 2.
        /// </summary>
        private Mesh generateQuadMesh()
        {
            var h = 5f;
            var w = h * ((float)UnityEngine.Screen.width / (float)UnityEngine.Screen.height);

            var m = new Mesh
            {
                vertices = new[]
                {
                    new Vector3(-w, -h, 10),
                    new Vector3(-w, h, 10),
                    new Vector3(w, -h, 10),
                    new Vector3(w, h, 10)
                },
                uv = new[]
                {
                    new Vector2(0f, 0f),
                    new Vector2(0f, 1f),
                    new Vector2(1f, 0f),
                    new Vector2(1f, 1f)
                },

                triangles = new[]
                {
                    0, 1, 2,
                    3, 2, 1
                }
            };

            return m;
        }

        public bool UsesScreenShot1
        {
            get { return true; }
        }

        public bool UsesScreenShot2
        {
            get { return true; }
        }

        public Texture2D ScreenShot1
        {
            set
            {
                tex1 = value;
                // The first screenshot goes onto the material at once so the overlay shows the old
                // screen; the second is only stored until StartTransition reaches its midpoint.
                _meshRenderer.material.mainTexture = tex1;
            }
            get { return tex1; }
        }

        public Texture2D ScreenShot2
        {
            set { tex2 = value; }
            get { return tex2; }
        }
    }
}
