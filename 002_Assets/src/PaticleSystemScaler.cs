/*
 * Multiplies a particle system's start size, speed, rotation and its transform's local scale by
 * one factor, then stops it. Start applies pScale once.
 */
using UnityEngine;

public class PaticleSystemScaler : MonoBehaviour
{
    public float pScale = 1f;

    void Start()
    {
        ScaleParticle(GetComponent<ParticleSystem>(), pScale);
    }


    public static void ScaleParticle(ParticleSystem particle, float scale)
    {
        particle.startSize *= scale;
        particle.startSpeed *= scale;
        particle.startRotation *= scale;
        particle.transform.localScale *= scale;
        particle.Stop();
    }
}
