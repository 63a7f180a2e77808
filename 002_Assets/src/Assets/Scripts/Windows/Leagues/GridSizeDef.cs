/*
 * Serializable size settings for a grid: cell width, cell height, scale and a maximum card count,
 * which the three-argument constructor sets to 0.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Windows.Leagues
{
    [Serializable]
    public struct GridSizeDef
    {
        public int MaxCard;

        public float WidthCell;
        public float HightCell;

        public float Scale;

        public GridSizeDef(float width, float hight, float scale) : this(width, hight, scale, 0)
        {
        }

        public GridSizeDef(float width, float hight, float scale, int maxCard)
        {
            MaxCard = maxCard;
            WidthCell = width;
            HightCell = hight;
            Scale = scale;
        }
    }
}
