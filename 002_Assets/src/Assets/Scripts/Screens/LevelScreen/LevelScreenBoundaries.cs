/*
 * Builds an invisible box around the playing field from a floor height and a field width.
 * UpdateColliders caches the half width and the floor height. UpdatePositions then sizes two
 * walls, the floor, a floor trigger with identical geometry and a ceiling, skipping any unassigned
 * collider.
 */
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class LevelScreenBoundaries : MonoBehaviour
    {
        public BoxCollider2D LeftWall;
        public BoxCollider2D RightWall;
        public BoxCollider2D Floor;
        public BoxCollider2D FloorTrigger;
        public BoxCollider2D Ceiling;
        public float Thickness = 0.2f;
        public float WallOffsetFromField = 0.4f;
        public float PlayableHeight = 20; //-Y FLOOR || Y CEILING

        private float _cachedFloorHeight;
        private float _cachedHalfFieldWidth;

        public void UpdateColliders(float floorHeight, float fieldWidth)
        {
            _cachedFloorHeight = floorHeight;
            _cachedHalfFieldWidth = fieldWidth / 2;
            UpdatePositions();
        }

        private void UpdatePositions()
        {
            if(LeftWall != null)
            {
                LeftWall.size = new Vector2(Thickness, PlayableHeight);
                // With floorHeight 0, fieldWidth 10 and the defaults, the wall centre is at x = -5
                // - 0.4 - 0.1 = -5.5 and y = 10. It spans 0 to 20 vertically, with its inner face
                // 0.4 outside the field.
                LeftWall.offset = new Vector2(-_cachedHalfFieldWidth - WallOffsetFromField - Thickness/2, _cachedFloorHeight + PlayableHeight/2);
            }
            
            if (RightWall != null)
            {
                RightWall.size = new Vector2(Thickness, PlayableHeight);
                RightWall.offset = new Vector2(_cachedHalfFieldWidth + WallOffsetFromField + Thickness / 2, _cachedFloorHeight + PlayableHeight / 2);
            }

            if (Floor != null)
            {
                // Same example: a width of (5 + 0.2 + 0.4) * 2 = 11.2 reaches the outer faces of
                // both walls. The 0.4 tall box centred at -0.2 puts its top exactly at the floor
                // height.
                Floor.size = new Vector2((_cachedHalfFieldWidth + Thickness + WallOffsetFromField) * 2, Thickness * 2);
                Floor.offset = new Vector2(0, _cachedFloorHeight - Thickness);
            }

            if (FloorTrigger != null)
            {
                FloorTrigger.size = new Vector2((_cachedHalfFieldWidth + Thickness + WallOffsetFromField) * 2, Thickness * 2);
                FloorTrigger.offset = new Vector2(0, _cachedFloorHeight - Thickness);
            }

            if (Ceiling != null)
            {
                Ceiling.size = new Vector2((_cachedHalfFieldWidth + Thickness + WallOffsetFromField) * 2, Thickness);
                Ceiling.offset = new Vector2(0, _cachedFloorHeight + PlayableHeight + Thickness / 2);
            }
        }
    }
}
