using UnityEngine;

namespace Assets.Scripts.Screens.MatchUI
{
    /// <summary>
    /// Celebrates a won match: spawns the fireworks prefab over the player's side of the field, or
    /// over the opponent's side for false.
    /// </summary>
    public class FireworksInstantiator : MonoBehaviour
    {
        public GameObject FireworksPrefab;
        public Transform PlayerSide;
        public Transform OpponentSide;

        public void CreateFireworks(bool playerSide)
        {
            if (!FireworksPrefab)
            {
                return;
            }

            Transform parent = playerSide ? PlayerSide : OpponentSide;
            Instantiate(FireworksPrefab, parent ? parent : transform);
        }
    }
}
