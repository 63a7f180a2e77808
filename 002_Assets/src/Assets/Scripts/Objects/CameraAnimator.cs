/*
 * Plays a win shot on the camera. StartWinAnim picks the winning player, disables the camera
 * Animator and starts a coroutine. Over WinAnimLen seconds the coroutine shrinks the orthographic
 * size, tilts the camera and moves it toward that player. ResetCamera returns the camera to size 4
 * at (0, 0, -10) with no rotation and restores the offsets saved in Start.
 */
using System.Collections;
using Assets.Scripts.Objects.Player;
using UnityEngine;

namespace Assets.Scripts.Objects
{
    public class CameraAnimator : MonoBehaviour
    {
        public bool Reversed;
        public PlayerController Player1;
        public PlayerController Player2;
        [Space]
        public float WinAnimLen = 2.0f;
        public float WinAnimCamEndSize = 1.7f;
        public float WinAnimXOffset = 1.5f;
        public float WinAnimYOffset = 0.8f;
        public float WinAnimZRotation;

        public Camera MainCamera;
        public Animator CamAnimator;

        private float _defaultXOffset;
        private float _defaultZRotation;
        
        void Start()
        {
            // These are saved so ResetCamera can undo the sign flip that StartWinAnim applies for
            // the right player.
            _defaultXOffset = WinAnimXOffset;
            _defaultZRotation = WinAnimZRotation;
        }

        public void StartWinAnim(bool rightPlayer)
        {
            Reversed = rightPlayer;
            if (CamAnimator != null)
            {
                // The Animator is disabled first so it stops driving the camera while the
                // coroutine moves it.
                CamAnimator.enabled = false;
            }

            if (MainCamera != null)
            {
                PlayerController target = Reversed ? Player2 : Player1;
                // The offset and tilt are negated in place to mirror the shot, so ResetCamera has
                // to run before the next call to restore them.
                WinAnimXOffset = Reversed ? -WinAnimXOffset : WinAnimXOffset;
                WinAnimZRotation = Reversed ? -WinAnimZRotation : WinAnimZRotation;
                StartCoroutine(ShowWinAnim(target));
            }
        }

        public void ResetCamera()
        {
            if (MainCamera != null)
            {
                MainCamera.orthographicSize = 4.0f;
            }

            if (MainCamera != null)
            {
                MainCamera.transform.rotation = Quaternion.identity;
                MainCamera.transform.position = new Vector3(0.0f, 0.0f, -10.0f);
            }

            WinAnimXOffset = _defaultXOffset;
            WinAnimZRotation = _defaultZRotation;
        }

        IEnumerator ShowWinAnim(PlayerController player)
        {
            float elapsedTime = 0.0f;

            float startCamSize = MainCamera.orthographicSize;

            Quaternion startRotation = MainCamera.transform.rotation;
            Quaternion rotationTarget = Quaternion.Euler(0.0f, 0.0f, WinAnimZRotation);

            Vector3 startPosition = MainCamera.transform.position;
            // The target is the player's position plus the offsets, with z set to 0.
            Vector3 target = new Vector3(player.transform.position.x + WinAnimXOffset, player.transform.position.y + WinAnimYOffset, 0);

            while (elapsedTime < WinAnimLen)
            {
                // portion runs from 0 toward 1. With WinAnimLen 2, at 1 second the size has gone
                // halfway, so from 4 to 1.7 it reads 2.85. The loop stops once elapsed time
                // reaches WinAnimLen, so the last step applied is just under 1.
                float portion = elapsedTime / WinAnimLen;

                MainCamera.orthographicSize = Mathf.Lerp(startCamSize, WinAnimCamEndSize, portion);

                MainCamera.transform.rotation = Quaternion.Lerp(startRotation, rotationTarget, portion);
                MainCamera.transform.position = Vector3.Lerp(startPosition, target, portion);

                elapsedTime += Time.deltaTime;

                yield return null;
            }
        }
    }
}
