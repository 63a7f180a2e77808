/*
 * Empty handlers for spawn and despawn notifications, each receiving the SpawnPool involved.
 */
using UnityEngine;
using PathologicalGames;


public class OnSpawnedExample : MonoBehaviour {
	void OnSpawned(SpawnPool pool){
	}
	void OnDespawned(SpawnPool pool){
	}
}
