/*
 * Plays the piggy shaking sound effect from the shared SoundModel whenever PlayShakeSound is
 * invoked.
 */
using Assets.Scripts.Data;
using UnityEngine;

namespace Assets.Scripts.Graphic
{
    public class PiggyBankAnimEventHandler : MonoBehaviour
    {
        public void PlayShakeSound()
        {
            SoundManager.PlaySFX(SoundModel.Instance.PiggyShaking);
        }
    }
}
