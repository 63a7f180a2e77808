using UnityEngine;
using PathologicalGames;

public class OnCreatedDelegateExample : MonoBehaviour {
	// pool that is currently using manual instantiation delegates has been created and is awake
	// this must be an Awake because the AddOnCreatedDelegate function must be called before the SpawnPool awakens
	public string poolName = "Shapes";

	void Awake () {
		PoolManager.Pools.AddOnCreatedDelegate(poolName, RunMe);
	}

	/// <summary>
	/// Receives the newly created pool; left empty.
	/// </summary>
	public void RunMe(SpawnPool pool){
	}
}
