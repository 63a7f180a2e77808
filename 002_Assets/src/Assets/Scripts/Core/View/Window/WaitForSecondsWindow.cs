/*
 * A coroutine wait that counts time scaled by the window's WindowTimeScale rather than by
 * Time.timeScale, measured from Time.realtimeSinceStartup.
 */
using DorlaVia.View.Window;
using UnityEngine;

namespace Assets.Scripts.Core.View.Window
{
    public class WaitForSecondsWindow : CustomYieldInstruction
    {
        private float waitTime;
        private float _previousRTime;
        private float _currentTime;

        private BaseWindowController _windowController;

        public override bool keepWaiting => CalculateTimeScale();

        public WaitForSecondsWindow(BaseWindowController windowController, float time)
        {
            _previousRTime = Time.realtimeSinceStartup;
            _windowController = windowController;
            waitTime = time;
        }

        private bool CalculateTimeScale()
        {
            var rTime = Time.realtimeSinceStartup;
            // Each poll adds the real time elapsed times the window scale. At a scale of 0.5, a 2
            // second wait lasts about 4 real seconds, and a scale of 0 halts it.
            _currentTime += ((rTime - _previousRTime) * _windowController.WindowTimeScale);
            _previousRTime = rTime;
            return _currentTime < waitTime;
        }
    }
}
