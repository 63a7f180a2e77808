/*
 * Uses the SpawnPool on the same GameObject to spawn the audio prefab at this transform every
 * spawnInterval seconds, with a random pitch from 0.7 to 1.4. If a music prefab is set, it also
 * runs one timed sequence: spawn and despawn after two seconds, then twice spawn and stop playback
 * after two seconds without despawning.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

public class ReallySimpleAudioSpawner : MonoBehaviour {
	public AudioSource prefab;
	public AudioSource musicPrefab;
	public float spawnInterval  =2f;
	private SpawnPool pool;
	
	void Start(){
		pool = GetComponent<SpawnPool>();
		StartCoroutine(Spawner());
		
		if (musicPrefab != null) 
			StartCoroutine(MusicSpawner());
	}
	
	IEnumerator MusicSpawner(){
		AudioSource music = pool.Spawn(musicPrefab);
		yield return new WaitForSeconds(2f);
		pool.Despawn(music.transform);
		
		yield return new WaitForSeconds(1f);
		music = pool.Spawn(musicPrefab);
		yield return new WaitForSeconds(2f);
		music.Stop();
		
		yield return new WaitForSeconds(1f);
		music = pool.Spawn(musicPrefab);
		yield return new WaitForSeconds(2f);
		music.Stop();
	}

	IEnumerator Spawner(){
		while (true){
			AudioSource clone = pool.Spawn(prefab, transform.position, transform.rotation);
			clone.pitch = Random.Range(0.7f, 1.4f);
			yield return new WaitForSeconds(spawnInterval);
		}
	}
}
