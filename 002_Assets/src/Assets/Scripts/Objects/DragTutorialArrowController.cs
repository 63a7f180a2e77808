/*
 * Every frame, also in the editor, places ArrowTransform LerpPositionValue of the way from
 * StartPosition to EndPosition. A value of 0 puts it at the start, 0.5 midway and 1 at the end.
 */
using UnityEngine;

namespace Assets.Scripts.Objects
{
    [ExecuteInEditMode]
    public class DragTutorialArrowController : MonoBehaviour
    {
        public float LerpPositionValue;

        public Vector3 StartPosition = new Vector3();
        public Vector3 EndPosition = new Vector3();
        public RectTransform ArrowTransform;

        public void SetupDrag(Vector3 startPosition, Vector3 endPosition)
        {
            StartPosition = startPosition;
            EndPosition = endPosition;
        }

        private void Update()
        {
            if (ArrowTransform)
            {
                ArrowTransform.position = Vector3.Lerp(StartPosition, EndPosition, LerpPositionValue);
            }
        }
    }
}
