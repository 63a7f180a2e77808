/*
 * Activates the first starsVisible entries of Stars and deactivates the rest, so zero or less
 * hides every star and a count above the array length shows them all.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Player
{
    public class StarsController : MonoBehaviour
    {
        public GameObject[] Stars;

        public void SetVisibleStars(int starsVisible)
        {
            for(int i = 0; i < Stars.Length; i++)
            {
                Stars[i].SetActive((i < starsVisible));
            }
        }
    }
}
