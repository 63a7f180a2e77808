/*
 * Repeatedly instantiates a pool prefab and destroys that pool by name after two seconds. It then
 * instantiates another and destroys all pools two seconds later, looping forever.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

public class DeleteAndCreateInSameFrame : MonoBehaviour {
	public SpawnPool poolPrefab;

	void Start(){
		StartCoroutine( DoIt());
	}

	IEnumerator DoIt(){
		while(true){
			var pool = Instantiate(poolPrefab) as SpawnPool;
			yield return new WaitForSeconds(2);
			
			PoolManager.Pools.Destroy(pool.poolName);
			
			
			pool = Instantiate(poolPrefab) as SpawnPool;
			yield return new WaitForSeconds(2);
			
			PoolManager.Pools.DestroyAll();
		}
	}
}
