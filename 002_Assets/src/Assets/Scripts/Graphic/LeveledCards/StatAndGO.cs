/*
 * Serializable pair linking a stat kind to a GameObject.
 */
namespace Assets.Scripts.Graphic.LeveledCards
{
  [System.Serializable]
    public struct StatAndGO
    {
        public StatsType Stat;
        public UnityEngine.GameObject GameObject;
    }

}
