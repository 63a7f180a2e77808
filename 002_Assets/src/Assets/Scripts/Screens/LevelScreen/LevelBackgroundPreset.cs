/*
 * Component that exposes two spectator animators and a league cup sprite renderer for assignment
 * in the Inspector.
 */
using UnityEngine;

namespace Assets.Scripts.Screens.LevelScreen
{
    public class LevelBackgroundPreset : MonoBehaviour
    {
        public Animator SpectatorsLeft;
        public Animator SpectatorsRight;

        public SpriteRenderer LeagueCup;
    }
}
