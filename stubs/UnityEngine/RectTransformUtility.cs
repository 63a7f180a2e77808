// Stand-in for UnityEngine.RectTransformUtility (Unity UI): screen points against UI rectangles.
namespace UnityEngine
{
    /// <summary>Tests screen points against UI rectangles.</summary>
    public static class RectTransformUtility
    {
        /// <summary>
        /// Whether the screen point falls inside the rectangle; cam is the canvas camera, null for
        /// a screen-space overlay canvas (where screen and world points are the same).
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector3 world;
            if (cam == null)
            {
                world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            }
            else
            {
                var distance = (Quaternion.Inverse(cam.transform.rotation) * (rect.position - cam.transform.position)).z;
                world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, distance));
            }
            return rect.rect.Contains(rect.InverseTransformPoint(world));
        }
    }
}
