/*
 * Tints a background image and a set of building images by the hour of day. From the color points
 * it finds the nearest point at or before the current hour and the nearest at or after it,
 * wrapping around midnight. It then blends their colors linearly.
 */
using UnityEngine;
using UnityEngine.UI;

public class DaytimeLightingChange : MonoBehaviour
{
    public Image BackgroundImage;
    public Image[] Buildings;

    public int MockTime;
    public bool UseMockTime;

    public ColorPoint[] ColorPoints;

    [ContextMenu("update colors")]
    public void UpdateColors()
    {
        // With no points the colors are left untouched; a single point is applied as is, whatever
        // the hour.
        if (ColorPoints.Length == 0)
        {
            return;
        }

        if (ColorPoints.Length == 1)
        {
            SetColors(ColorPoints[0].ColorBackground, ColorPoints[0].ColorBuilding);
            return;
        }
        
        int time = System.DateTime.Now.Hour;
        if (UseMockTime)
        {
            time = MockTime;
        }

        // The sentinels -1 and 25 lie outside 0 to 23, so they mean "not found". before tracks the
        // latest point at or before now and after the earliest at or after now. The Closest pair
        // track the latest and earliest points overall, for wrapping.
        ColorPoint before = new ColorPoint() {Hour = -1};
        ColorPoint beforeClosest = new ColorPoint() {Hour = -1 };
        ColorPoint after = new ColorPoint() {Hour = 25};
        ColorPoint afterClosest = new ColorPoint() {Hour = 25 };
        foreach (ColorPoint ch in ColorPoints)
        {
            if (ch.Hour > before.Hour && ch.Hour <= time)
            {
                before = ch;
            }

            if (ch.Hour > beforeClosest.Hour)
            {
                beforeClosest = ch;
            }

            if (ch.Hour < after.Hour && ch.Hour >= time)
            {
                after = ch;
            }

            if (ch.Hour < afterClosest.Hour)
            {
                afterClosest = ch;
            }
        }

        // If no point lies at or before now, this wraps to the day's latest point; the next check
        // likewise wraps to the earliest point.
        if (before.Hour == -1)
        {
            //no earlier than now
            before = beforeClosest;
        }

        if (after.Hour == 25)
        {
            after = afterClosest;
        }

        InterpolateAndSetColor(before, after, time);
    }

    private void InterpolateAndSetColor(ColorPoint point1, ColorPoint point2, int currentTime)
    {
        if (point1.Hour < point2.Hour)
        {
            float t = Mathf.InverseLerp(point1.Hour, point2.Hour, currentTime);
            SetColors(Color.Lerp(point1.ColorBackground, point2.ColorBackground, t),
                Color.Lerp(point1.ColorBuilding, point2.ColorBuilding, t));
        }
        else
        {
            // For a wrapped pair, the later end is shifted by 24 hours. With points at 20 and 6,
            // the hour 22 gives InverseLerp(20, 30, 22) = 0.2, and the hour 3 becomes 27, giving
            // 0.7. When now equals a point's hour, both ends are that point and t is 0.
            float t;
            if (currentTime >= point1.Hour)
            {
                t = Mathf.InverseLerp(point1.Hour, point2.Hour + 24, currentTime);
            }
            else
            {
                t = Mathf.InverseLerp(point1.Hour, point2.Hour + 24, currentTime + 24);
            }
            SetColors(Color.Lerp(point1.ColorBackground, point2.ColorBackground, t),
                    Color.Lerp(point1.ColorBuilding, point2.ColorBuilding, t));
        }
    }

    private void SetColors(Color colorBackground, Color colorBuilding)
    {
        if (BackgroundImage)
        {
            BackgroundImage.color = colorBackground;
        }
        SetBuildingsColor(colorBuilding);
    }

    private void SetBuildingsColor(Color c)
    {
        foreach (Image building in Buildings)
        {
            if (building)
            {
                building.color = c;
            }
        }
    }
    
    [System.Serializable]
    public struct ColorPoint
    {
        public int Hour;
        public Color ColorBuilding;
        public Color ColorBackground;
    }
}
