/*
 * Loops forever on a named pool. After spawnInterval it spawns an emitter and polls every three
 * seconds until the emitter and its children stop. It then spawns one that is despawned after two
 * seconds, and two seconds later spawns a third that is left running.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

public class ParticleWaitTest : MonoBehaviour {

	public string particlesPoolName;
	public ParticleSystem particleSystemPrefab;
	public float spawnInterval = 0.25f;
	
	// Use this for initialization
	IEnumerator Start () {
		SpawnPool particlesPool = PoolManager.Pools[particlesPoolName];
		ParticleSystem prefab = particleSystemPrefab;
		Vector3 prefabXform = particleSystemPrefab.transform.position;
		Quaternion prefabRot = particleSystemPrefab.transform.rotation;
		
		while(true){
			yield return new WaitForSeconds(spawnInterval);
			ParticleSystem emitter = particlesPool.Spawn(prefab, prefabXform, prefabRot);
			while (emitter.IsAlive(true)){
				yield return new WaitForSeconds(3);
			}
			ParticleSystem inst = particlesPool.Spawn(prefab, prefabXform, prefabRot);
			particlesPool.Despawn(inst.transform, 2f);
			yield return new WaitForSeconds(2);
			particlesPool.Spawn(prefab, prefabXform, prefabRot);
		}
	}
}
