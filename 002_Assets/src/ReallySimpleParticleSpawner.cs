/*
 * Spawns the particle prefab at this transform every spawnInterval seconds, forever. The pool is
 * looked up by poolName again on each iteration.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

public class ReallySimpleParticleSpawner : MonoBehaviour {
	public string poolName;
	public ParticleSystem prefab;
	public float spawnInterval  = 1f;
	
	void Start(){
		StartCoroutine(ParticleSpawner());
	}
	
	IEnumerator ParticleSpawner(){
		while (true){
			PathologicalGames.PoolManager.Pools[poolName].Spawn(prefab, transform.position, transform.rotation);
			yield return new WaitForSeconds(spawnInterval);
		}
	}
}
