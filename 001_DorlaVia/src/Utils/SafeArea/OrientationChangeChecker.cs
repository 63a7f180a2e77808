/*
 * Polls the screen orientation every frame and raises a static event with the new value whenever
 * it differs from the last recorded one.
 */
using UnityEngine;
using UnityEngine.Events;

namespace DorlaVia.Utils.SafeArea
{
    public class OrientationChangeChecker : MonoBehaviour
    {
        private ScreenOrientation _orientation;

        public static event UnityAction<ScreenOrientation> OrientationChangedEvent;

        private void Start()
        {
            // Seeded here so the starting orientation is not reported as a change.
            _orientation = Screen.orientation;
        }

        public void Update()
        {
            if (_orientation != Screen.orientation)
            {
                _orientation = Screen.orientation;
                OrientationChangedEvent?.Invoke(_orientation);
            }
        }
    }
}
