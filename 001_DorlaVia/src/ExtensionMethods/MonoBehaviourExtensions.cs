using System;
using System.Collections;
using UnityEngine;

namespace DorlaVia.ExtensionMethods
{
    /// <summary>
    /// MonoBehaviour helpers for delayed calls.
    /// </summary>
    public static class MonoBehaviourExtensions
    {
        /// <summary>
        /// Invoke given method after given delay (unscaled time). Can be used from every MonoBehavior instance.
        /// </summary>
        public static void InvokeMethodDelayed(this MonoBehaviour mb, Action method, float delay)
        {
            // The coroutine belongs to mb, so disabling or destroying it cancels the call.
            mb.StartCoroutine(InvokeDelayedCoroutine(method, delay));
        }

        private static IEnumerator InvokeDelayedCoroutine(Action method, float delay)
        {
            // Realtime wait, so the delay ignores timeScale and still runs while the game is
            // paused.
            yield return new WaitForSecondsRealtime(delay);

            method?.Invoke();
        }
    }
}
