/*
 * Animates a gain of live-ops points as a stream of UI chunk sprites flying from a screen position
 * to TweenTargetPos. A coroutine splits the total into roughly DesiredChunkCount chunks and spawns
 * one every TimeIntervalBetweenChunks seconds. Each chunk is instantiated under UICanvas, fades
 * in, follows a parabola with a random bend, hides and is destroyed.
 */
using System.Collections;
using Assets.Scripts.Utils;
using DG.Tweening;
using DorlaVia.DataStructures.MinMax;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Assets.Scripts.DorlaVia.External.DOTween.LorvitorExtensions;

namespace Assets.Scripts.Objects
{
    public class PointsChunksManager : MonoBehaviour
    {
        [FormerlySerializedAs("ChunkCount")]
        public int DesiredChunkCount = 10;
        public float TimeIntervalBetweenChunks = 0.06f;
        public float TweenDuration = 0.5f;
        public float MaxParabolaAmplitude = 50f;
        public Transform TweenTargetPos;

        [FormerlySerializedAs("PunchDuration")]
        [Header("XP Bar Punch Anim")]
        public float PunchRotationDuration = 0.2f;
        public Vector3 PunchRotationAngle = new Vector3(0f, 0f, 3f);
        public int PunchRotationVibrato = 10;
        public float PunchRotationElasticity = 1f;

        [Space(5)]
        public float PunchPositionDuration = 0.2f;
        public float PunchPositionStrength = 2f;
        public int PunchPositionVibrato = 1;
        public float PunchPositionElasticity = 1f;
        [MinMax(-360f, 360f)]
        public MinMaxPair PunchPositionAngle = new MinMaxPair(290, 350);

        public GameObject XPChunkPrefab;
        public Canvas UICanvas;

        /// <summary>
        /// position must have a value; reading Value on a null one throws.
        /// </summary>
        public void PlayerLiveOpsPtsChanged(int diff, Vector3? position)
        {
            StartCoroutine(ShowChunks(diff, position.Value));
        }

        /// <summary>
        /// Example: xpDelta 25 with DesiredChunkCount 10 gives a chunk size of ceil(2.5) = 3; seven
        /// chunks of 3 leave 4, which is under 6 and goes out whole, so eight chunks add up to 25.
        /// A delta of zero or less spawns nothing. The wait comes before each spawn, including the
        /// first.
        /// </summary>
        IEnumerator ShowChunks(int xpDelta, Vector3 position)
        {
            int minChunkSize = Mathf.CeilToInt((float) xpDelta/DesiredChunkCount);

            while (xpDelta > 0)
            {
                yield return new WaitForSeconds(TimeIntervalBetweenChunks);

                int currentChunkSize = minChunkSize;
                // The remainder is sent whole once it is under two chunks, so the last chunk holds
                // at least minChunkSize and less than twice it.
                if (xpDelta < 2 * minChunkSize)
                {
                    currentChunkSize = xpDelta;
                }
                SpawnXPChunk(currentChunkSize, position);
                xpDelta -= currentChunkSize;
            }
        }

        void SpawnXPChunk(int chunkSize, Vector3 position)
        {
            // A signed random amplitude makes chunks arc to either side of the straight path.
            float randomAmplitude = Random.Range(-MaxParabolaAmplitude, MaxParabolaAmplitude);

            GameObject chunk = Instantiate(XPChunkPrefab, UICanvas.transform);
            chunk.transform.position = position;
            Image chunkImage = chunk.transform.GetComponentInChildren<Image>();
            // Starts transparent and fades in over half a second while the move sequence runs
            // alongside.
            chunkImage.SetAlpha(0);
            chunkImage.DOFade(1, 0.5f);

            Sequence sequence = DOTween.Sequence();
            sequence.Append(chunk.transform.DOMoveParabola(TweenTargetPos, Vector3.zero, Vector3.forward, randomAmplitude, TweenDuration).SetEase(Ease.InQuad));
            sequence.AppendCallback(() => { chunkImage.SetAlpha(0); } );                    // Hide image after animation. This prevents the image to be visible on the edges.
            sequence.AppendInterval(.25f);                                                  // Wait 0.25 seconds after chunk reached the point and the image hides itself
            sequence.OnComplete(() => { Destroy(chunk); });                                 //Destroy the chunk at the end of the animation
        }
    }
}
